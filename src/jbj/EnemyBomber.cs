/*
 * Moves an enemy in short thrust bursts along one axis, brakes to rest, pauses, then thrusts
 * again, sometimes first growing a carried bomb that it releases on the next thrust. update counts
 * down thrust_counter, then removes acceleration and adds resistance until both velocities fall
 * below 0.1. It then schedules EVENT_ADD_BOMB or EVENT_ACTIVATE_THRUST after the "pause" stat and
 * sets idle, which holds movement until the event fires. Running into blocks turns the motion
 * through a right angle through the Pushback overrides. The carried bomb is a separate Bomb sprite
 * pinned below the bomber every frame; dropping it swaps in a new dropped Bomb.
 */
using System;
using com.alremex.meat;
using com.alremex.meat.motion;


namespace com.alremex.jbj {
	public class EnemyBomber : EnemyGeneric, IEnemy {
		
		private Bomb bomb;
		/// <summary>
		/// A bomb is added only when randRange(bomb_frequency) returns 0.
		/// </summary>
		protected int bomb_frequency = 3;
		
		private bool thrust_active;
		private int thrust_counter;
		private const byte EVENT_ACTIVATE_THRUST = 1;
		private const byte EVENT_ADD_BOMB = 2;
		private Directions last_direction;
		/// <summary>
		/// Remembered from side collisions so that the next thrust goes up while the block's top is
		/// still at or above the bomber's bottom.
		/// </summary>
		private Block block;
		/// <summary>
		/// Set when a pause is scheduled and cleared by ActivateThrust(); while set, update only
		/// keeps the bomb in place and emits particles.
		/// </summary>
		private bool idle;
		private bool addbomb;
		
		public EnemyBomber() : base(JBJGame.Game.actor_enemy_bomber_left) {
			IntroLevel = 2;
			ScannerIcon = Scanner.actor_enemy_bomber;
		}
	
		public override int DamageInflicted {
			get { return 5; }
		}
		
		public override bool PushbackUp(Block block) {
			// A vertical hit while moving the matching way becomes horizontal travel toward the
			// player.
			if (moveby_vm.Velocity > 0) {
				RedirectHorizontal();
			}
			return base.PushbackUp(block);
		}
		
		public override bool PushbackDown(Block block) {
			if (moveby_vm.Velocity < 0) {
				RedirectHorizontal();
			}
			return base.PushbackDown(block);
		}
		
		public override bool PushbackLeft(Block block) {
			this.block = block;
			
			// A side hit with non-negative vertical velocity turns the motion upward.
			if (moveby_vm.Velocity >= 0) {
				RedirectVertical();
			}
			return base.PushbackLeft(block);
		}
		
		public override bool PushbackRight(Block block) {
			this.block = block;
			if (moveby_vm.Velocity >= 0) {
				RedirectVertical();
			}
			return base.PushbackRight(block);
		}
		
		private void RedirectHorizontal() {
			if (RealDistanceFromPlayer > 0) {
				// Vertical speed becomes horizontal speed with its sign taken from the player's
				// side, e.g. vertical -3 with RealDistanceFromPlayer > 0 gives horizontal -3.
				// Acceleration and friction move across with it, and the vertical axis is zeroed.
				moveby_hm.Velocity = -System.Math.Abs(moveby_vm.Velocity);
				last_direction = Directions.Left;
			} else {
				moveby_hm.Velocity = System.Math.Abs(moveby_vm.Velocity);
				last_direction = Directions.Right;
			}
			moveby_hm.Acceleration = moveby_vm.Acceleration;
			moveby_hm.Friction = moveby_vm.Friction;
			moveby_vm.Acceleration = 0;
			moveby_vm.Friction = 0;
		}
		
		private void RedirectVertical() {
			// A moving bomber keeps its speed magnitude but turns it upward; a stationary one
			// starts a fresh upward thrust instead.
			if (moveby_hm.Velocity != 0) {
				moveby_vm.Velocity = -System.Math.Abs(moveby_hm.Velocity);
				moveby_vm.Acceleration = moveby_hm.Acceleration;
				moveby_vm.Friction = moveby_hm.Friction;
				moveby_hm.Acceleration = 0;
				moveby_hm.Friction = 0;
				last_direction = Directions.Up;
			} else {
				ActivateThrust(Directions.Up);
			}
		}
		
		/// <summary>
		/// Chooses the next burst. Against a live, fair-game player the axes alternate: after
		/// horizontal travel it goes vertically toward the player's y, and after vertical travel or
		/// none it goes horizontally toward the player. Otherwise it cycles Left to Up, Right to
		/// Down, Up to Right and Down to Left, and from None it does nothing.
		/// </summary>
		private void ActivateThrust() {
			Player player = JBJGame.Game.player;
			
			if (bomb != null) {
				// Any carried bomb is released at the start of every burst.
				DropBomb();
			}
			idle = false;
			
			if (block != null && block.CTop <= CBottom) {
				ActivateThrust(Directions.Up);
				return;
			}
			
			block = null;
			
			if (JBJGame.Game.player.IsFairGame && !JBJGame.Game.player.IsDead) {
				switch (last_direction) {
					case Directions.Left :
					case Directions.Right : 
					if (loc[1] > player.loc[1]) {
						ActivateThrust(Directions.Up);
					} else {
						ActivateThrust(Directions.Down);
					}
					return;
					
					case Directions.None :
					case Directions.Up :
					case Directions.Down :
					if (RealDistanceFromPlayer > 0) {
						ActivateThrust(Directions.Left);
					} else {
						ActivateThrust(Directions.Right);
					}
					return;
					
				}
			}
			
			switch (last_direction) {
				case Directions.Left :
				ActivateThrust(Directions.Up);
				return;
				
				case Directions.Right : 
				ActivateThrust(Directions.Down);
				return;
				
				case Directions.Up :
				ActivateThrust(Directions.Right);
				return;
				
				case Directions.Down :
				ActivateThrust(Directions.Left);
				return;
				
			}
		}
		
		private void ActivateThrust(Directions d) {
			// Speed is board acceleration times the velocity_multiplier stat; the chosen axis gets
			// it as both velocity and acceleration.
			float vel = JBJGame.Game.BOARD_ACCELERATION * StatValue("velocity_multiplier");
			
			moveby_hm.Resistance = 1;
			moveby_vm.Resistance = 1;
			
			switch (d) {
				case Directions.Up :
				moveby_vm.Velocity = -vel;
				moveby_vm.Acceleration = vel;
				break;

				case Directions.Down :
				moveby_vm.Velocity = vel;
				moveby_vm.Acceleration = vel;
				break;
				
				case Directions.Left :
				moveby_hm.Velocity = -vel;
				moveby_hm.Acceleration = vel;
				break;

				case Directions.Right :
				moveby_hm.Velocity = vel;
				moveby_hm.Acceleration = vel;
				break;
				
				case Directions.None :
				moveby_hm.Acceleration = 0;
				moveby_vm.Acceleration = 0;
				break;
			}
			// Each burst lasts 10 plus randRange(10) calls to update.
			thrust_counter = 10 + com.alremex.meat.Movie.randRange(10);
			last_direction = d;
		}
		
		protected override void InitialiseMotion() {
			moveby_hm = MoveBy.FromPool();
			moveby_hm.Velocity = 0;
			moveby_hm.Resistance = 0;
			moveby_hm.Friction = 0.75f;
			moveby_hm.AccelerationMode = 1;
			HMotion = moveby_hm;
			
			moveby_vm = MoveBy.FromPool();
			moveby_vm.Velocity = 0;
			moveby_vm.Resistance = 0;
			moveby_vm.Friction = 0.75f;
			moveby_vm.AccelerationMode = 1;
			VMotion = moveby_vm;
		}

		public override void timerEvent(byte id) {
			switch (id) {
				case EVENT_ACTIVATE_THRUST :
				ActivateThrust();
				break;
				
				case EVENT_ADD_BOMB :
				AddBomb();
				// The bomb appears first and the thrust fires 30 later, and that thrust drops it.
				setTimedEvent(30, EVENT_ACTIVATE_THRUST);
				break;
				
				default :
				base.timerEvent(id);
				break;
			}
		}
		private void AddBomb() {
			bomb = new Bomb();
			PositionBomb();
			bomb.channel = channel + 1;
			JBJGame.World.Enemies.addSprite(bomb);
			JBJGame.PopIn(bomb);
		}
		
		private void DropBomb() {
			// The carried sprite is replaced rather than reused: a fresh Bomb takes the dropped
			// look and position and starts its oscillate, shake and detonate chain. The carried
			// one is killed and the field cleared so AddBomb can run again.
			Bomb drop = new Bomb();
			drop.Actor = JBJGame.Game.actor_enemy_bomb;
			drop.loc[0] = bomb.loc[0];
			drop.loc[1] = bomb.loc[1];
			drop.channel = bomb.channel;
			drop.Drop();
			drop.Oscillate();
			JBJGame.World.Enemies.addSprite(drop);
			bomb.kill();
			bomb = null;
		}
		
		public void AddVThrustParticles() {
			// Particles are emitted only while flag 512 is set.
			if (!getFlag(512)) {
				return;
			}
			// One shared emitter state is changed between calls: one light particle at each of ±4
			// scale units, then two mid-light particles at each, all inheriting the bomber's
			// velocity.
			com.alremex.meat.particles.ParticleEmitterState pgen_mgen = Explosions.pgen_bomber_vthrust;
			(pgen_mgen as com.alremex.meat.particles.ParticleEmitterState).InitialVelocityY = VMotion.Velocity;
			(pgen_mgen as com.alremex.meat.particles.ParticleEmitterState).Tint = JBJGame.color_light;
			float emitterx;
			float emittery = loc[1] + JBJGame.SRC_GRAPHICS_SCALE * 3f;
			(pgen_mgen as com.alremex.meat.particles.ParticleEmitterState).InitialVelocityX = HMotion.Velocity;
			(pgen_mgen as com.alremex.meat.particles.ParticleEmitterState).SpawnDeviationX = JBJGame.SRC_GRAPHICS_SCALE;
			emitterx = loc[0] - JBJGame.SRC_GRAPHICS_SCALE * 4f;
			Explosions.particles_optimised.AddParticles(pgen_mgen, emitterx, emittery, 1);
			(pgen_mgen as com.alremex.meat.particles.ParticleEmitterState).InitialVelocityX = HMotion.Velocity;
			emitterx = loc[0] + JBJGame.SRC_GRAPHICS_SCALE * 4f;
			Explosions.particles_optimised.AddParticles(pgen_mgen, emitterx, emittery, 1);
			(pgen_mgen as com.alremex.meat.particles.ParticleEmitterState).InitialVelocityX = HMotion.Velocity;
			(pgen_mgen as com.alremex.meat.particles.ParticleEmitterState).SpawnDeviationX = JBJGame.SRC_GRAPHICS_SCALE;
			(pgen_mgen as com.alremex.meat.particles.ParticleEmitterState).Tint = JBJGame.color_mid_light;
			emitterx = loc[0] - JBJGame.SRC_GRAPHICS_SCALE * 4f;
			Explosions.particles_optimised.AddParticles(pgen_mgen, emitterx, emittery, 2);
			(pgen_mgen as com.alremex.meat.particles.ParticleEmitterState).InitialVelocityX = HMotion.Velocity;
			emitterx = loc[0] + JBJGame.SRC_GRAPHICS_SCALE * 4f;
			Explosions.particles_optimised.AddParticles(pgen_mgen, emitterx, emittery, 2);
		}
		
		public override bool update() {
			// While teleporting nothing runs, not even the base update.
			if (IsTeleporting) {
				return true;
			}
			if (bomb != null) {
				PositionBomb();
			}
			
			if (idle) {
				AddVThrustParticles();
				return true;
			}
			
			if (thrust_counter > 0) {
				thrust_counter--;
			} else { 
				// The counter stops at -1, so from then until the next ActivateThrust braking and
				// the rest test run on every frame.
				if (thrust_counter == 0) {
					thrust_counter--;
				}
				moveby_hm.Acceleration = 0;
				moveby_vm.Acceleration = 0;
				moveby_hm.Resistance = 0.9f;
				moveby_vm.Resistance = 0.9f;
				if (System.Math.Abs(HMotion.Velocity) < 0.1f && System.Math.Abs(VMotion.Velocity) < 0.1f) {
					 // A bomb is added only when none is carried, the random roll hits, and the
					 // player is alive and fair game; otherwise another thrust is scheduled.
					 if (bomb == null && com.alremex.meat.Movie.randRange(bomb_frequency) == 0 && !JBJGame.Game.player.IsDead && JBJGame.Game.player.IsFairGame) {
						setTimedEvent((int)StatValue("pause"), EVENT_ADD_BOMB);
						idle = true;
					} else {
						setTimedEvent((int)StatValue("pause"), EVENT_ACTIVATE_THRUST);
						idle = true;
					}
				}
			}
			AddVThrustParticles();
			return base.update();
		}
		
		public override void Explode() {
			base.Explode();
			if (bomb != null) {
				// Only the carried bomb dies with the bomber; dropped bombs are independent
				// sprites.
				bomb.kill();
			}
		}
		
		private void PositionBomb() {
			bomb.loc[0] = loc[0] - JBJGame.SRC_GRAPHICS_SCALE;
			bomb.loc[1] = loc[1] + JBJGame.SRC_GRAPHICS_SCALE * 2;
		}

		public override EnemyTypes Type {
			get { return EnemyTypes.Bomber; }
		}

		protected override void InitUpgrades() {
			AddStat("health", 15, 200);
			AddStat("difficulty", 3, 60);
			AddStat("pause", 60, 0);
			AddStat("velocity_multiplier", 0.5f, 0.75f);
			
			LevelUpRate = 2;
		}
		
	}
}
