/*
 * A scene that owns one Gate sprite and the particle streams around it. The first update only
 * takes three emitters from the shared pool and builds their states; the next update starts the
 * gate's arrival through Gate.TeleportIn. Once the gate has finished appearing, every update
 * spawns a few particles from the centre, left and right emitters. doCollisionDetection watches
 * for the player standing just above the gate, then hands off to the game's teleport-out state and
 * switches the gate to its blink effect.
 */
using System;
using com.alremex.meat;
using com.alremex.meat.particles;
using com.galvetia.genericarcade;

namespace com.alremex.jbj
{
	public class Warpgate : Scene, IScannerItem
	{
		private Gate sprite_gate;

		private ParticleEmitterState pgen_left;
		private ParticleEmitterState pgen_right;
		private ParticleEmitterState pgen_centre;

		private ParticleEmitter emitter_left;
		private ParticleEmitter emitter_right;
		private ParticleEmitter emitter_centre;
		private bool centre_on = true;

		private bool inited = false;

		private int counter = 0;

		private int actor_frame;

		static Warpgate ()
		{
		}

		public Warpgate ()
		{
			channel = 300;

			sprite_gate = new Gate (this);
			addSprite (sprite_gate, 5);

			calculateDefaultBoundsWithCollisionRects ();
		}
			
		public int ColShift { get; set; }

		/// <summary>
		/// The early return on the first call means TeleportIn runs on the second update, after the
		/// emitters exist.
		/// </summary>
		public override bool update ()
		{
			if (!inited) {
				InitParticleGenerators ();
				inited = true;
				return base.update ();
			}

			// TeleportIn sets IsAppearing before the check below, so no particles spawn here until
			// Gate's final timed event clears it.
			if (!sprite_gate.IsActivated) {
				sprite_gate.TeleportIn ();
				sprite_gate.IsActivated = true;
			}

			if (!sprite_gate.IsAppearing) {
				UpdatePGenCentre ();
				UpdatePGenLeft ();
				UpdatePGenRight ();
			}

			return base.update ();
		}

		/// <summary>
		/// The three emitters are taken once from Explosions.particles and kept in fields, and
		/// every later spawn reuses them. The three states differ only in tint, and all use angle 0
		/// for both start and stop, so their particles share one heading.
		/// </summary>
		private void InitParticleGenerators ()
		{
			Actor particle_actor;
			emitter_left = Explosions.particles.RetrieveEmitter ();
			emitter_left.IsPermanent = true;
			emitter_right = Explosions.particles.RetrieveEmitter ();
			emitter_right.IsPermanent = true;
			emitter_centre = Explosions.particles.RetrieveEmitter ();
			emitter_centre.IsPermanent = true;

			particle_actor = JBJGame.Game.actor_particles_static_square_1;
			pgen_centre = new ParticleEmitterState () {
				Actor = particle_actor,
				VelocityDeviation = 0,
				Velocity = ArcadeGame.GRID_SIZE / 12f, 
				StartAngle = 0,
				StopAngle = 0,
				ParticleDuration = TimeSpan.FromSeconds (1),
				ParticleDurationDeviation = TimeSpan.FromSeconds (0.1),
				TweenAlgorithm = Tween.Delayed50SmoothEaseOut,
				Decceleration = 1,
				SpawnDeviationX = 0,
				SpawnDeviationY = 0,
				Gravity = 0,
				Tint = JBJGame.color_light
			};

			pgen_left = new ParticleEmitterState () {
				Actor = particle_actor,
				VelocityDeviation = 0,
				Velocity = ArcadeGame.GRID_SIZE / 12f, 
				StartAngle = 0,
				StopAngle = 0,
				ParticleDuration = TimeSpan.FromSeconds (1),
				ParticleDurationDeviation = TimeSpan.FromSeconds (0.1),
				TweenAlgorithm = Tween.Delayed50SmoothEaseOut,
				Decceleration = 1,
				SpawnDeviationX = 0,
				SpawnDeviationY = 0,
				Gravity = 0,
				Tint = JBJGame.color_mid_light
			};

			pgen_right = new ParticleEmitterState () {
				Actor = particle_actor,
				VelocityDeviation = 0,
				Velocity = ArcadeGame.GRID_SIZE / 12f, 
				StartAngle = 0,
				StopAngle = 0,
				ParticleDuration = TimeSpan.FromSeconds (1),
				ParticleDurationDeviation = TimeSpan.FromSeconds (0.1),
				TweenAlgorithm = Tween.Delayed50SmoothEaseOut,
				Decceleration = 1,
				SpawnDeviationX = 0,
				SpawnDeviationY = 0,
				Gravity = 0,
				Tint = JBJGame.color_mid_light
			};
		}
			
		public override bool drawToScreen (float h, float v, Graphics g)
		{
			counter++;
			return base.drawToScreen (h, v, g);
		}

		public override bool doCollisionDetection ()
		{
			// No check is made while the gate is appearing or already teleporting, so the hand-off
			// below does not fire again during the blink.
			if (sprite_gate.IsAppearing || sprite_gate.IsTeleporting) {
				return true;
			}

			Player player = JBJGame.Game.player;
			Board player_board = player.Board;

			// The player must be in state 0, with the board's y above the gate's but no more than
			// four grid cells above it, and with the board's collision edges inside the gate's
			// Left and Right. For example, with the gate at y 400 and a grid of 16, board y 340
			// qualifies, while 335 and 400 do not.
			if (player.State == 0
				&& player_board.loc [1] < this.loc [1] 
				&& player_board.loc [1] >= (this.loc [1] - ArcadeGame.GRID_SIZE * 4)
				&& player_board.CLeft >= Left
				&& player_board.CRight <= Right) {
				JBJGame.Game.InitStatePlayerTeleportOut(this);
				sprite_gate.IsTeleporting = true;
			}

			return base.doCollisionDetection ();
		}

		/// <summary>
		/// The left emitter's X follows the gate's animation frame, moving from 12.5 source-scale
		/// units left of the gate at frame 0 to 10 units right at frame 5. Y is 13 units above and,
		/// unlike X, is not passed through ToOnscreenLocation.
		/// </summary>
		private void UpdatePGenLeft ()
		{
			float offset = 0;

			emitter_left.LocationY = loc [1] - JBJGame.SRC_GRAPHICS_SCALE * 13;

			switch (sprite_gate.Actor.Frame) {
			case 0:
				emitter_left.LocationX = loc [0] - JBJGame.SRC_GRAPHICS_SCALE * 12.5f;
				break;
			case 1:
				emitter_left.LocationX = loc [0] - JBJGame.SRC_GRAPHICS_SCALE * 9;
				break;
			case 2:
				emitter_left.LocationX = loc [0] - JBJGame.SRC_GRAPHICS_SCALE * 5;
				break;
			case 3:
				emitter_left.LocationX = loc [0] + JBJGame.SRC_GRAPHICS_SCALE * 1;
				break;
			case 4:
				emitter_left.LocationX = loc [0] + JBJGame.SRC_GRAPHICS_SCALE * 6;
				break;
			case 5:
				emitter_left.LocationX = loc [0] + JBJGame.SRC_GRAPHICS_SCALE * 10;
				break;
			}

			emitter_left.LocationX = JBJGame.World.ToOnscreenLocation (emitter_left.LocationX);

			switch (Movie.randRange (3)) {
			case 0:
				pgen_left.Tint = JBJGame.color_mid_light;
				break;
			case 1:
				pgen_left.Tint = JBJGame.color_light;
				break;
			case 2:
				pgen_left.Tint = JBJGame.color_mid;
				break;
			}

			offset = 0;
			emitter_left.OriginY = 0;

			// One of three three-particle patterns is picked, with origin offsets in source-scale
			// units of 0, -1, 0 or 0, 2, 3 or 0, -1, -3.
			switch (Movie.randRange (3)) {
			case 0:
				emitter_left.OriginX = offset;
				emitter_left.AddParticles (pgen_left, 1);

				offset += 0 - JBJGame.SRC_GRAPHICS_SCALE;
				emitter_left.OriginX = offset;
				emitter_left.AddParticles (pgen_left, 1);

				offset += JBJGame.SRC_GRAPHICS_SCALE;
				emitter_left.OriginX = offset;
				emitter_left.AddParticles (pgen_left, 1);

				break;
			case 1:
				emitter_left.OriginX = offset;
				emitter_left.AddParticles (pgen_left, 1);

				offset += JBJGame.SRC_GRAPHICS_SCALE * 2;
				emitter_left.OriginX = offset;
				emitter_left.AddParticles (pgen_left, 1);

				offset += JBJGame.SRC_GRAPHICS_SCALE;
				emitter_left.OriginX = offset;
				emitter_left.AddParticles (pgen_left, 1);

				break;
			case 2:
				emitter_left.OriginX = offset;
				emitter_left.AddParticles (pgen_left, 1);

				offset += 0 - JBJGame.SRC_GRAPHICS_SCALE;
				emitter_left.OriginX = offset;
				emitter_left.AddParticles (pgen_left, 1);

				offset += 0 - JBJGame.SRC_GRAPHICS_SCALE * 2;
				emitter_left.OriginX = offset;
				emitter_left.AddParticles (pgen_left, 1);
				break;
			}


		}
			
		/// <summary>
		/// Mirrors the left emitter: frame 0 sits 13 units right of the gate and frame 5 sits 9
		/// units left, with the same tint choices and spawn patterns.
		/// </summary>
		private void UpdatePGenRight ()
		{
			float offset = 0;

			emitter_right.LocationY = loc [1] - JBJGame.SRC_GRAPHICS_SCALE * 13;

			switch (sprite_gate.Actor.Frame) {
			case 5:
				emitter_right.LocationX = loc [0] - JBJGame.SRC_GRAPHICS_SCALE * 9f;
				break;
			case 4:
				emitter_right.LocationX = loc [0] - JBJGame.SRC_GRAPHICS_SCALE * 5;
				break;
			case 3:
				emitter_right.LocationX = loc [0] - JBJGame.SRC_GRAPHICS_SCALE * 1;
				break;
			case 2:
				emitter_right.LocationX = loc [0] + JBJGame.SRC_GRAPHICS_SCALE * 6;
				break;
			case 1:
				emitter_right.LocationX = loc [0] + JBJGame.SRC_GRAPHICS_SCALE * 10;
				break;
			case 0:
				emitter_right.LocationX = loc [0] + JBJGame.SRC_GRAPHICS_SCALE * 13;
				break;
			}

			emitter_right.LocationX = JBJGame.World.ToOnscreenLocation (emitter_right.LocationX);

			switch (Movie.randRange (3)) {
			case 0:
				pgen_left.Tint = JBJGame.color_mid_light;
				break;
			case 1:
				pgen_left.Tint = JBJGame.color_light;
				break;
			case 2:
				pgen_left.Tint = JBJGame.color_mid;
				break;
			}

			offset = 0;
			emitter_right.OriginY = 0;

			switch (Movie.randRange (3)) {
			case 0:
				emitter_right.OriginX = offset;
				emitter_right.AddParticles (pgen_left, 1);

				offset += 0 - JBJGame.SRC_GRAPHICS_SCALE;
				emitter_right.OriginX = offset;
				emitter_right.AddParticles (pgen_left, 1);

				offset += JBJGame.SRC_GRAPHICS_SCALE;
				emitter_right.OriginX = offset;
				emitter_right.AddParticles (pgen_left, 1);

				break;
			case 1:
				emitter_right.OriginX = offset;
				emitter_right.AddParticles (pgen_left, 1);

				offset += JBJGame.SRC_GRAPHICS_SCALE * 2;
				emitter_right.OriginX = offset;
				emitter_right.AddParticles (pgen_left, 1);

				offset += JBJGame.SRC_GRAPHICS_SCALE;
				emitter_right.OriginX = offset;
				emitter_right.AddParticles (pgen_left, 1);

				break;
			case 2:
				emitter_right.OriginX = offset;
				emitter_right.AddParticles (pgen_left, 1);

				offset += 0 - JBJGame.SRC_GRAPHICS_SCALE;
				emitter_right.OriginX = offset;
				emitter_right.AddParticles (pgen_left, 1);

				offset += 0 - JBJGame.SRC_GRAPHICS_SCALE * 2;
				emitter_right.OriginX = offset;
				emitter_right.AddParticles (pgen_left, 1);
				break;
			}
		}

		private void UpdatePGenCentre ()
		{
			float offset = 0;

			// The centre emitter sits half a source-scale unit right of the gate and a sixth of a
			// unit above it, and each update adds one particle at a random horizontal origin of
			// -1, 0 or +1 unit.
			emitter_centre.LocationX = JBJGame.World.ToOnscreenLocation (loc [0] + JBJGame.SRC_GRAPHICS_SCALE / 2f);
			emitter_centre.LocationY = loc [1] - JBJGame.SRC_GRAPHICS_SCALE / 6f;

			switch (Movie.randRange (3)) {
			case 0:
				offset = 0;
				break;
			case 1:
				offset = 0 - JBJGame.SRC_GRAPHICS_SCALE;
				break;
			case 2:
				offset = JBJGame.SRC_GRAPHICS_SCALE;
				break;
			}

			emitter_centre.OriginX = offset;
			emitter_centre.OriginY = 0;
			emitter_centre.AddParticles (pgen_centre, 1);
		}

		/// <summary>
		/// Removes the scene with kill; no particles are made here.
		/// </summary>
		public void Explode ()
		{
			kill ();
		}

		public Actor ScannerIcon {
			get {
				return Scanner.actor_warpgate;
			}
		}
	}

}
