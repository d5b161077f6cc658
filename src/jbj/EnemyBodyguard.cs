/*
 * Drives a surfer enemy that either roams free, thrusting in its facing direction at a random
 * cruising height, or attaches itself as one of at most two guards to a surfer that is abducting
 * or trying to abduct a baby. Each frame IdleHorizontal checks that the ward is still valid,
 * dropping it and searching again if not, and otherwise steers toward a guard post. IdleVertical
 * keeps the guard at cruising height or level with the ward. FindSomeoneToProtect scans the enemy
 * list for the best candidate, and OnBabyAbducted reruns that search for every bodyguard. The
 * guard registers with its ward in GotWard only once within five grid cells, and its index in the
 * ward's list decides which side it holds.
 */
namespace com.alremex.jbj {
	
	public class EnemyBodyguard : EnemySurfer {
		
		/// <summary>
		/// Compared with loc[1] in IdleVertical: thrust is applied whenever loc[1] is at or past
		/// this value. It is set to randRange(GameHeight / 4) offset by GameHeight / 4.
		/// </summary>
		private float cruising_height;
		/// <summary>
		/// Non-null means chosen, not necessarily registered; registration with the ward happens in
		/// GotWard.
		/// </summary>
		private EnemySurfer ward;
		
#region INITIALIZATION
		
		public EnemyBodyguard() : base(JBJGame.Game.actor_enemy_bodyguard_surf[0]) {
			SurfActor = JBJGame.Game.actor_enemy_bodyguard_surf;
			
			ChasesBabies = false;
			
			AggroRangeH = com.alremex.generic.MenuMovie.GameWidth;
			AggroRangeV = JBJGame.World.Height;
			
			ChasesBabies = false;
			
			ReactionTimeH = System.TimeSpan.FromSeconds(0.1); 
			ReactionTimeV = System.TimeSpan.FromSeconds(0.1); 
			ReactionTimeFire = System.TimeSpan.FromSeconds(0.05); 
			HoldTimeFire = System.TimeSpan.FromSeconds(1f);
			
			RandomizeCruisingHeight();
			
			PincerMovementFrequency = int.MaxValue;
			
			IntroLevel = 6;
			LevelUpRate = 3;
		}
				
		/// <summary>
		/// Deregistering before exploding frees the slot on the ward so another guard can take it.
		/// </summary>
		public override void Explode() {
			if (ward != null) {
				ward.RemoveBodyguard(this);
			}
			base.Explode();
		}
		
		protected override void AggroOn() {
			base.AggroOn();
			if (ward != null) {
				AggroRangeH = com.alremex.generic.MenuMovie.GameWidth;
			}
		}
		
		protected override void AggroOff() {
			base.AggroOff();
			if (ward != null) {
				AggroRangeH = Board.WeaponRange;
			} else {
				// When aggro drops, a guard with a ward falls back to its weapon range and a free
				// one to two grid cells.
				AggroRangeH = com.galvetia.genericarcade.ArcadeGame.GRID_SIZE * 2;
			}
		}
	#region PROPERTIES
		
		public override Board Board {
			set { 
				base.Board = value;
				// Speed and acceleration limits are fractions of the player's board constants,
				// e.g. the horizontal top speed is 40% of BOARD_MAX_H_VELOCITY.
				AggroRangeH = Board.Weapon.Range;
				AccelerationH = JBJGame.Game.BOARD_ACCELERATION * 0.25f; 
				MaxHVelocity = JBJGame.Game.BOARD_MAX_H_VELOCITY * 0.4f;
				MaxVVelocity = JBJGame.Game.BOARD_MAX_V_THRUST_VELOCITY * 0.50f;
				AccelerationV = JBJGame.Game.BOARD_THRUST * 0.9f; 
				SafeVVelocity = MaxVVelocity;
				
				// The reload interval is raised to at least 0.25 seconds, so the guard never fires
				// faster than that.
				if (Board.Weapon.ReloadRate < System.TimeSpan.FromSeconds(0.25)) {
					Board.Weapon.ReloadRate = System.TimeSpan.FromSeconds(0.25);
				}
				
				RandomizeDirection();
			}
		}
#endregion
#endregion 
		
#region MOVEMENT
		
		private void RandomizeDirection() {
			if (com.alremex.meat.Movie.randRange(2) == 0) {
				Board.FlipHorizontal = true;
			} else {
				Board.FlipHorizontal = false;
			}
			Board.PositionRider();
		}
		
		private void RandomizeCruisingHeight() {
			cruising_height = com.alremex.meat.Movie.randRange(com.alremex.generic.MenuMovie.GameHeight / 4) + com.alremex.generic.MenuMovie.GameHeight / 4;
		}
		
		protected override void IdleVertical() {
			if (ward == null) {
				// Without a ward the guard thrusts when blocked or at cruising height; each such
				// frame has a 1-in-500 chance of picking a new height.
				if (Board.PathObstructedH || loc[1] >= cruising_height) {
					VerticalThrust = true;
					
					if (com.alremex.meat.Movie.randRange(500) == 0) {
						RandomizeCruisingHeight();
					}
				} else {
					base.IdleVertical();
				}
			} else {
				// With a ward the guard thrusts while its collision top is past the ward's y, and
				// otherwise cuts thrust.
				if (Board.PathObstructedH || CTop > ward.loc[1]) {
					VerticalThrust = true;
				} else {
					VerticalThrust = false;
				}
			}
		}
		
		private void FindSomeoneToProtect() {
			// A guard already registered with its ward keeps it and skips the search.
			if (ward != null && ward.BodyguardIndexOf(this) >= 0) {
				return;
			}
			
			com.alremex.meat.Sprite node = JBJGame.World.Enemies.Root;
			EnemySurfer closest_so_far = null;
			float distance = float.MaxValue;
			while (node != null) {
				if (node is EnemySurfer) {
					EnemySurfer surfer = (node as EnemySurfer);
					
					if (surfer.IsAbductingBaby || surfer.IsTryingToAbductBaby) {
						// Candidates need fewer than two guards and flag 64. The score is the
						// absolute horizontal distance to the candidate plus that candidate's
						// distance from its hostage, e.g. 100 away with a hostage 50 further
						// scores 150, and the lowest score wins.
						if (surfer.BodyguardCount < 2 && surfer.getFlag(64)) {
							float d = System.Math.Abs(RealDistanceFrom(surfer.loc[0])) + surfer.DistanceFromPotentialHostage;
							if (d < distance) {
								distance = d;
								closest_so_far = surfer;
							}
						}
					}
				}
				node = node.next;
			}
			// Null when no candidate qualified; the guard then roams free.
			ward = closest_so_far;
			if (ward != null) {
				AggroRangeH = Board.WeaponRange;
				MaxHVelocity = JBJGame.Game.BOARD_MAX_H_VELOCITY * 0.5f;
			}
		}
		
		private void ProtectWard() {
			float d = RealDistanceFrom(ward.loc[0]);
			
			// Beyond five grid cells the guard only closes in, thrusting left when the signed
			// distance is positive, and returns; within range it registers and takes up its post.
			if (System.Math.Abs(d) < com.galvetia.genericarcade.ArcadeGame.GRID_SIZE * 5) {
				GotWard();
			} else {
				if (d > 0) {
					HorizontalThrust = com.alremex.meat.Directions.Left;
				} else {
					HorizontalThrust = com.alremex.meat.Directions.Right;
				}
				return;
			}
			
			//find offset
			
			float offset;
			
			// Guard 0 and guard 1 stand three grid cells to opposite sides of the ward, and the
			// sides swap with the sign of the ward's distance from the player.
			if (ward.RealDistanceFromPlayer > 0) {
				if (ward.BodyguardIndexOf(this) == 0) {
					offset = ward.loc[0] - com.galvetia.genericarcade.ArcadeGame.GRID_SIZE * 3;
				} else {
					offset = ward.loc[0] + com.galvetia.genericarcade.ArcadeGame.GRID_SIZE * 3;
				}
			} else {
				if (ward.BodyguardIndexOf(this) == 0) {
					offset = ward.loc[0] + com.galvetia.genericarcade.ArcadeGame.GRID_SIZE * 3;
				} else {
					offset = ward.loc[0] - com.galvetia.genericarcade.ArcadeGame.GRID_SIZE * 3;
				}
			}
			// The post may lie past the world's seam, so it is mapped back into world coordinates
			// before the distance is measured.
			offset = JBJGame.World.ToOnscreenLocation(offset);
			
			float rd = RealDistanceFrom(offset);
			// Within a dead zone of 1.5 grid cells the guard stops and turns to face the player
			// instead of hovering around the post.
			if (System.Math.Abs(rd) > com.galvetia.genericarcade.ArcadeGame.GRID_SIZE * 1.5f) {
				if (rd > 0) {
					HorizontalThrust = com.alremex.meat.Directions.Left;
				} else {
					HorizontalThrust = com.alremex.meat.Directions.Right;
				}
			} else {
				HorizontalThrust = com.alremex.meat.Directions.None;
				if (RealDistanceFromPlayer > 0) {
					Board.FlipHorizontal = false;
				} else {
					Board.FlipHorizontal = true;
				}
				Board.PositionRider();
			}
		}
		
		private void GotWard() {
			MaxHVelocity = JBJGame.Game.BOARD_MAX_H_VELOCITY * 0.6f;
			// Runs on every frame the guard is within five cells of the ward, and raises the
			// guard's top speed to 60%.
			ward.AddBodyguard(this);
		}
		
		public void ForgetWard() {
			// Requires a non-null ward. The link is cleared before searching, so the early return
			// in FindSomeoneToProtect cannot keep the old ward.
			ward.RemoveBodyguard(this);
			ward = null;
			AggroRangeH = com.alremex.generic.MenuMovie.GameWidth;
			FindSomeoneToProtect();
			MaxHVelocity = JBJGame.Game.BOARD_MAX_H_VELOCITY * 0.4f;
		}
		
		protected override void IdleHorizontal() {
			if (ward != null) {
				// Because && binds tighter than ||, the ward is dropped when it loses flag 64, or
				// when it already has two guards and this guard is not one of them.
				if (!ward.getFlag(64) || ward.BodyguardCount >= 2 && ward.BodyguardIndexOf(this) < 0) {
					ForgetWard();
				}
			}
			
			if (ward == null) {
				AggroRangeH = Board.WeaponRange;
				// A free guard has a 1-in-600 chance per frame of a new facing, and thrusts that
				// way only while the player is alive and not teleporting.
				if (com.alremex.meat.Movie.randRange(600) == 0) {
					RandomizeDirection();
				}
				
				if (!JBJGame.Game.player.IsDefinitelyDead && !JBJGame.Game.player.IsTeleporting) {
					if (FlipHorizontal) {
						HorizontalThrust = com.alremex.meat.Directions.Right;
					} else {
						HorizontalThrust = com.alremex.meat.Directions.Left;
					}
				} else {
					HorizontalThrust = com.alremex.meat.Directions.None;
				}
			} else {
				ProtectWard();
			}
		}
		
		public override bool update() {
			return base.update();
		}
		
#endregion
#region ENEMY INTERFACE

		protected override void InitUpgrades() {
			AddStat("health", 40, 400);
			AddStat("difficulty", 7, 70);
		}

		public override EnemyTypes Type {
			get { return EnemyTypes.Bodyguard; }
		}

		public override int MinBatchSize {
			get { return 1; }
		}
		
		public override int MaxBatchSize {
			get { return 8; }
		}

#endregion
		
#region HIGHER LEVEL METHODS

		/// <summary>
		/// Gives every bodyguard a chance to retarget after an abduction; guards already registered
		/// with a ward keep it.
		/// </summary>
		public static void OnBabyAbducted() {
			com.alremex.meat.Sprite node = JBJGame.World.Enemies.Root;
			while (node != null) {
				if (node is EnemyBodyguard) {
					(node as EnemyBodyguard).FindSomeoneToProtect();
				}
				node = node.next;
			}
		}
		
#endregion
	}
}
