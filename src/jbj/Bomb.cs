/*
 * Models a bomb that is either carried, dealing no collision damage and ignoring projectiles, or
 * dropped, after which it runs a timed chain. Oscillate sets an elliptical vertical motion and
 * schedules a shake 600 later. Shake jitters it sideways and schedules detonation 240 later.
 * Detonation damages and pushes the player by distance, then explodes the bomb. Damage and recoil
 * both fall linearly from full at zero distance to nothing at MAX_RANGE, with horizontal distance
 * measured the short way across the world's wrap-around seam.
 */
namespace com.alremex.jbj {
	
	public class Bomb : com.alremex.meat.Sprite, IEnemy {
		
		private const int MAX_DAMAGE_INFLICTED = 40;
		/// <summary>
		/// Radius of three grid cells beyond which a detonation has no effect on the player.
		/// </summary>
		private float MAX_RANGE = com.galvetia.genericarcade.ArcadeGame.GRID_SIZE * 3f;
		private float MAX_RECOIL = JBJGame.Game.BOARD_MAX_V_VELOCITY * 0.66f;
		/// <summary>
		/// Shared by every bomb, so its contents mean something only within one call; InflictDamage
		/// and PlayerRecoil each refill it before reading it.
		/// </summary>
		private static com.alremex.meat.MEATVector vector_scratch = new com.alremex.meat.MEATVector();
		
		public const byte EVENT_DETONATE = 1;
		public const byte EVENT_OSCILLATE = 2;
		public const byte EVENT_SHAKE = 3;
		
		/// <summary>
		/// Set only by Drop; until then DamageInflicted reports 0.
		/// </summary>
		private bool dropped;
		
		public Bomb() : base(JBJGame.Game.actor_enemy_bomb_held) {
		}
		
		public void Drop() {
			dropped = true;
		}
		
		public void Oscillate() {
			com.alremex.meat.motion.ElipticalMotion em = new com.alremex.meat.motion.ElipticalMotion();
			em.Radius = JBJGame.SRC_GRAPHICS_SCALE * 2;
			em.Velocity = 12f;
			VMotion = em;
			setTimedEvent(600, EVENT_SHAKE);
		}
		
		public void Shake() {
			com.alremex.meat.motion.MoveBy m = com.alremex.meat.motion.MoveBy.FromPool();
			m.MinRange = loc[0] - JBJGame.SRC_GRAPHICS_SCALE / 2f;
			m.MaxRange = loc[0] + JBJGame.SRC_GRAPHICS_SCALE / 2f;
			m.Velocity = JBJGame.SRC_GRAPHICS_SCALE / 2f;
			HMotion = m;
			// Jumping to the left end of the range makes the MoveBy sweep the full width of the
			// jitter.
			loc[0] = m.MinRange;
			setTimedEvent(240, EVENT_DETONATE);
		}
		
		public override void timerEvent(byte id) {
			switch (id) {
				case EVENT_DETONATE :
				InflictDamage();
				Explode();
				break;
				
				case EVENT_SHAKE :
				Shake();
				break;
				
				case EVENT_OSCILLATE :
				Oscillate();
				break;
				
				default :
				base.timerEvent(id);
				break;
			}
		}
		
		public void Explode() {
			kill();
			// The bomb is killed either way; the visual explosion is spawned only when flag 512 is
			// set.
			if (getFlag(512)) {
				Explosions.BasicExplosion(CLeft + (CRight - CLeft) / 2, CTop + (CBottom - CTop) / 2);
			}
		}
		
		private void InflictDamage() {
			float d;
			float x_diff = JBJGame.Game.player.loc[0] - loc[0];
			// Takes the shorter way around the seam, e.g. with width 1000, player at 950 and bomb
			// at 50 the raw 900 exceeds 500 and becomes -100.
			if (x_diff < -JBJGame.World.Width / 2) {
				x_diff += JBJGame.World.Width;
			}
			else if (x_diff > JBJGame.World.Width / 2) {
				x_diff -= JBJGame.World.Width;
			}
			float y_diff = JBJGame.Game.player.loc[1] - loc[1];
			vector_scratch[0] = x_diff;
			vector_scratch[1] = y_diff;
			d = vector_scratch.Length;
			if (d < MAX_RANGE) {
				// A player at half MAX_RANGE gives r = 0.5 and damage 40 * 0.5 = 20.
				float r = d / MAX_RANGE;
				JBJGame.Game.player.TakeDamage(MAX_DAMAGE_INFLICTED * (1 - r));
				PlayerRecoil();
			}
		}
		
		private void PlayerRecoil() {
			Player player = JBJGame.Game.player;
			// Recoil applies only while player.State is 0, and the distance is recomputed here so
			// that CollidedWithPlayer can call this on its own.
			if (player.State == 0) {
				float x_diff = JBJGame.Game.player.loc[0] - loc[0];
				if (x_diff < -JBJGame.World.Width / 2) {
					x_diff += JBJGame.World.Width;
				}
				else if (x_diff > JBJGame.World.Width / 2) {
					x_diff -= JBJGame.World.Width;
				}
				float y_diff = JBJGame.Game.player.loc[1] - loc[1];
				vector_scratch[0] = x_diff;
				vector_scratch[1] = y_diff;
				float d = vector_scratch.Length;
				if (d < MAX_RANGE) {
					float r = d / MAX_RANGE;
					float v = MAX_RECOIL * (1 - r);
					// The unit vector points from bomb to player, so adding it pushes the board
					// away; each axis changes only if the board has a motion on it.
					float[] vn = vector_scratch.Normalized;
					com.alremex.meat.motion.Motion m1;
					if ((m1 = player.Board.HMotion) != null) {
						m1.Velocity += vn[0] * v;
					}
					com.alremex.meat.motion.Motion m2;
					if ((m2 = player.Board.VMotion) != null) {
						m2.Velocity += vn[1] * v;
					}
				}
			}
		}
		
		// necessary members for IEnemy adherence
		public int DamageInflicted {
			get { return (dropped ? MAX_DAMAGE_INFLICTED : 0); }
		}
		public EnemyDefinition Definition { get; set; }
		
		public int Score { get; }
		public int CashValue { get; }
		
		public bool PlayerCollisionsDisabled { get; set; }
		
		public void CollidedWithPlayer(Player player) {
			Explode();
			// Contact deals the full 40 regardless of distance; the recoil that follows still
			// scales with distance.
			player.TakeDamage(MAX_DAMAGE_INFLICTED);
			PlayerRecoil();
		}
		public void CollidedWithProjectile(IProjectile projectile) {
			// A carried bomb is not destroyed by projectiles.
			if (!dropped) {
				return;
			}
			InflictDamage();
			Explode();
		}
		
		public com.alremex.meat.Actor ScannerIcon {
			get { return com.alremex.meat.Actor.blank_actor; }
		}
		
		public void PositionBatch(System.Collections.Generic.List<IEnemy> enemies) {
		}
		
		public int Difficulty {
			get { return 0; }
		}
		public int Level {
			get { return 0; } set { }
		}
		
		public virtual int MinBatchSize {
			get { return 1; }
		}
		
		public virtual int MaxBatchSize {
			get { return 24; }
		}
		
		public EnemyTypes Type {
			get { return EnemyTypes.None; }
		}
		
		public int IntroLevel { get; protected set; }
		public int LevelUpRate { get; protected set; }
		
		public bool MustBeDestroyedToClearLevel {
			get { return false; }
		}
		
		public int SkullIndex {
			get { return int.MaxValue; }
		}
		public int NBones {
			get {return 0;}
		}
	}
}
