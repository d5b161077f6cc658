/*
 * A slow enemy that periodically re-aims at the player, fires homing bullets, trails particles
 * and, when destroyed, spawns a ring of children. Teleporting in starts the EVENT_SEEK timer. Each
 * Seek sets a target velocity vector, and every later update steps the motion toward it by
 * Acceleration. Block pushbacks flip the vector and the velocity and start a 20-step collision
 * particle burst. A block hit on the left or right is remembered so the next Seek can steer upward
 * past it.
 */
using System;
using com.alremex.meat;
using com.alremex.meat.motion;
using com.alremex.meat.particles;
using com.galvetia.genericarcade;


namespace com.alremex.jbj
{
	public class EnemyMother : EnemyGeneric
	{
		const byte EVENT_SEEK = 0x01;
		protected ParticleEmitter emitter;
		protected ParticleEmitterState emitter_state;
		protected MEATVector vector = new MEATVector();
		Block block;
		/// <summary>
		/// Counts down once per update after a bounce or death; while above 0, the particles fan
		/// out instead of forming the steady pair.
		/// </summary>
		int collision_counter;
		/// <summary>
		/// Stays at -1 until the first eligible update, which seeds it with a random phase.
		/// </summary>
		int fire_counter;
		bool seeking;

		public EnemyMother() : base(Actor.FromPool(JBJGame.Game.actor_enemy_mother))
		{
			ScannerIcon = Scanner.actor_enemy_mother;
			emitter = Explosions.particles.RetrieveEmitter();
			emitter.AttachToSprite(this, 0, 0);
			emitter.IsPermanent = true;
			var epe = new ParticleEmitterState();
			epe.Actor = JBJGame.Game.actor_particles_static_square_1;
			epe.VelocityDeviation = 0;
			epe.Velocity = ArcadeGame.GRID_SIZE / 12f;
			epe.StartAngle = 0;
			epe.StopAngle = 0;
			epe.ParticleDuration = ParticleDuration;
			epe.ParticleDurationDeviation = TimeSpan.FromSeconds(.1);
			epe.TweenAlgorithm = Tween.Delayed50SmoothEaseOut;
			epe.Decceleration = 1;
			epe.SpawnDeviationX = 0;
			epe.SpawnDeviationY = 0;
			epe.Gravity = 0;
			epe.Tint = JBJGame.color_mid_light;
			emitter_state = epe;

			
			moveby_hm.Resistance = .98f;
			// With Friction 1 the inherited pushbacks would not damp; this class's own pushbacks
			// damp by .75 instead.
			moveby_hm.Friction = 1;
			moveby_vm.Resistance = .98f;
			moveby_vm.Friction = 1;
			Acceleration = JBJGame.Game.BOARD_ACCELERATION / 4;

			MaxVelocity = JBJGame.Game.BOARD_MAX_V_VELOCITY * .4f;
			fire_counter = -1;
			FireFrequency = 180;
			IntroLevel = 5;
			LevelUpRate = 3;
		}
		public override void OnTeleportedIn()
		{
			setTimedEvent(EVENT_SEEK, 1);
			base.OnTeleportedIn();
		}
		public override int CashValue
		{
			get
			{
				return 0;
			}
		}
		public override void Explode()
		{
			base.Explode();
			GiveBirth();
		}

		private void GiveBirth()
		{
			const float child_dist = 4.0f;
			// MEATVector.Unit is shared, so it is reset to a unit vector along +y before each
			// birth and rotated after each child.
			MEATVector.Unit[0] = 0;
			MEATVector.Unit[1] = 1;
			MEATVector.Unit.Length = 1;
			// Children by level for the 3 to 8 table: 3, 3, 4, 4, 5, 5, 6, 6, 7, 8.
			var children = (int)StatValue("children");
			for (int i = 0; i < children; ++i)
			{

				var child = new EnemyChild(this);
				child.loc[0] = loc[0] + MEATVector.Unit[0] * JBJGame.SRC_GRAPHICS_SCALE * child_dist;
				child.loc[1] = loc[1] + MEATVector.Unit[1] * JBJGame.SRC_GRAPHICS_SCALE * child_dist;
				child.HMotion.Velocity = MEATVector.Unit[0] * child.MaxVelocity * .3f;
				child.VMotion.Velocity = MEATVector.Unit[1] * child.MaxVelocity * .3f;
				// Each child gets timed event 1 after 45 plus a random delay of up to 45 updates.
				child.setTimedEvent(45 + Movie.randRange(45), 1);
				JBJGame.World.Enemies.addSprite(child);
				// Rotating by 360/children spaces the children evenly, e.g. 90 degrees apart for
				// 4.
				MEATVector.Unit.Rotate(360f / children);
			}
			MEAT.Platform.MediaInterface.Play(JBJGame.SFX_BIRTH, 1, JBJGame.SFX_VOLUME_GENERIC);
			Explosions.particles.EmitParticles(Explosions.pgen_birth, loc[0], loc[1], 4, 10);
		}

		public override int DamageInflicted
		{
			get { return 25; }
		}



		public override void OnHealthDepleted()
		{
			// Starts a particle burst before the base class drops booty and explodes.
			collision_counter = 20;
			base.OnHealthDepleted();
		}
		public override void timerEvent(byte id)
		{
			if (id == EVENT_SEEK)
			{
				Seek();
				// Seeks again after 40 plus a random delay of up to 40 updates, so the aim is
				// refreshed now and then rather than every update.
				setTimedEvent(40 + Movie.randRange(40), EVENT_SEEK);
				return;
			}
			base.timerEvent(id);
		}

		protected void Fire()
		{
			var p = new HomingBullet(loc[0], loc[1] + JBJGame.SRC_GRAPHICS_SCALE * 4);
			JBJGame.World.Projectiles.addSprite(p);
			p.Fire();
		}


		protected virtual void Seek()
		{
			seeking = true;
			if (JBJGame.Game.player.IsFairGame && !JBJGame.Game.player.IsDead)
			{
				// Points toward the player; the horizontal part negates RealDistanceFromPlayer.
				vector[0] = -RealDistanceFromPlayer;
				vector[1] = JBJGame.Game.player.loc[1] - loc[1];
			}
			else
			{
				Idle();
			}
			// The target speed is MaxVelocity whichever way the vector was set.
			vector.Length = MaxVelocity;
			// While the remembered block still reaches above the mother's bottom edge, the
			// vertical target is forced negative; otherwise the block is forgotten.
			if (block != null && block.CTop < CBottom)
			{
				vector[1] = -Math.Abs(vector[1]);
			}
			else
			{
				block = null;
			}
		}
		protected virtual void Idle()
		{
			vector[0] = 0;
			// With no player to chase, the mother oscillates vertically: each idle seek flips the
			// vertical target, starting from 1.
			if (vector[1] != 0)
			{
				vector[1] = -vector[1];
			}
			else
			{
				vector[1] = 1;
			}
		}


		public override bool update()
		{
			if (IsTeleporting) return true;
			if(this.getFlag(512))
			{
				if(collision_counter <= 0)
				{
					AddHorizontalParticles();
				}
				else
				{
					--collision_counter;
					AddCollisionParticles();
				}
			}

			if (FireFrequency > 0 && JBJGame.Game.player.IsFairGame && !JBJGame.Game.player.IsDead)
			{
				// With FireFrequency 180 and a seed of 100, the first shot comes 80 updates later,
				// then one every 180.
				if (fire_counter == -1) fire_counter = Movie.randRange(FireFrequency);
				++fire_counter;
				if (fire_counter == FireFrequency)
				{
					Fire();
					fire_counter = 0;
				}
			}

			// Motion only steers once the first Seek has set the vector.
			if (seeking) UpdateMotion();
			return base.update();
		}
		void UpdateMotion()
		{
			// Each axis moves by one Acceleration per update toward its target.
			if (vector[0] < moveby_hm.Velocity) moveby_hm.Velocity -= Acceleration;
			else if (vector[0] > moveby_hm.Velocity) moveby_hm.Velocity += Acceleration;
			if (vector[1] < moveby_vm.Velocity)
			{
				moveby_vm.Velocity -= Acceleration;
			}
			else if (vector[1] > moveby_vm.Velocity)
			{
				moveby_vm.Velocity += Acceleration;
			}

		}

		public override bool PushbackUp(Block block)
		{
			// Points the target away from the block. Velocity reverses, damped to .75, only when
			// the mother was moving into the block.
			vector[1] = -Math.Abs(vector[1]);
			if (moveby_vm.Velocity > 0)
			{
				moveby_vm.Velocity = -moveby_vm.Velocity;
				moveby_vm.Velocity *= .75f;
				collision_counter = 20;
			}
			return true;
		}
		public override bool PushbackDown(Block block)
		{
			vector[1] = Math.Abs(vector[1]);
			if (moveby_vm.Velocity < 0)
			{
				moveby_vm.Velocity = -moveby_vm.Velocity;
				moveby_vm.Velocity *= .75f;
				collision_counter = 20;
			}
			return true;
		}
		public override bool PushbackLeft(Block block)
		{
			vector[0] = -Math.Abs(vector[0]);
			if (moveby_hm.Velocity > 0)
			{
				moveby_hm.Velocity = -moveby_hm.Velocity;
				moveby_hm.Velocity *= .75f;
				this.block = block;
				collision_counter = 20;
			}
			return true;
		}
		public override bool PushbackRight(Block block)
		{
			vector[0] = Math.Abs(vector[0]);
			if (moveby_hm.Velocity < 0)
			{
				moveby_hm.Velocity = -moveby_hm.Velocity;
				moveby_hm.Velocity *= .75f;
				this.block = block;
				collision_counter = 20;
			}
			return true;
		}

		protected virtual void AddHorizontalParticles()
		{
			emitter_state.StartAngle = 90;
			emitter_state.StopAngle = 90;
			emitter_state.SpawnDeviationX = 0;
			emitter_state.SpawnDeviationY = JBJGame.SRC_GRAPHICS_SCALE * 3;
			emitter.AddParticles(emitter_state, 1);
			emitter_state.StartAngle = 270;
			emitter_state.StopAngle = 270;
			emitter.AddParticles(emitter_state, 1);
		}

		protected virtual void AddCollisionParticles()
		{
			// Particles fan out 2 degrees per remaining count on each side of 90 and 270: plus or
			// minus 40 at 20, closing to a single angle at 0.
			emitter_state.StartAngle = 90 - (collision_counter * 2);
			emitter_state.StopAngle = 90 + (collision_counter * 2);
			emitter_state.SpawnDeviationX = 0;
			emitter_state.SpawnDeviationY = JBJGame.SRC_GRAPHICS_SCALE * 3;
			emitter.AddParticles(emitter_state, 1);
			emitter_state.StartAngle = 270 - (collision_counter * 2);
			emitter_state.StopAngle = 270 + (collision_counter * 2);
			emitter.AddParticles(emitter_state, 1);
		}

		protected float Acceleration { get; set; }
		protected float MaxVelocity { get; set; }
		protected int FireFrequency { get; set; }
		protected virtual TimeSpan ParticleDuration
		{
			get { return TimeSpan.FromSeconds(.25); }
		}

		protected override void InitUpgrades()
		{
			AddStat("health", 20, 200);
			AddStat("difficulty", 7, 70);
			AddStat("children", 3, 8);
		}

		public override EnemyTypes Type
		{
			get { return EnemyTypes.Mother; }
		}
	}
}
