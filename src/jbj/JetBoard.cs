/*
 * Drives the player's jet board: vertical thrust and down-thrust through a Lerper on motion_v,
 * horizontal world wraparound that carries the camera along, air and ground friction, and the jump
 * attack. InitJump sets JumpLock and a boost velocity. Update bleeds that boost off with squared
 * air friction, and CatchPlayer or a side pushback ends the attack through EndJump, which restores
 * the gravity InitJump zeroed. While the player is striking, doCollisionDetection swaps in the
 * taller cbounds_large for the projectile pass only. The pgen_hboost settings are shared, and
 * every AddHBoostParticles call rewrites their angles, speeds and tint.
 */
using System;
using System.Linq;
using com.alremex.meat;
using com.alremex.meat.particles;
using com.alremex.meat.motion;
using com.galvetia.genericarcade;
using Math = System.Math;

namespace com.alremex.jbj
{
	public class JetBoard : Board
	{
		/// <summary>
		/// Indexes into loc: LEFT and HORIZONTAL are x, VERTICAL is y.
		/// </summary>
		private const int LEFT = 0;
		private const int HORIZONTAL = 0;
		private const int VERTICAL = 1;

		public JetBoard()
		{
			// The board's own boundary becomes cbounds_small; cbounds_large keeps its X and width
			// but takes the Y and height of the blast-front actor, so expanding the bounds during
			// a strike changes only the vertical reach.
			this.cbounds_small = this.CollisionBoundary;
			this.cbounds_large = CollisionBoundary.FromRect (this.cbounds_small.BoundingBox.X, JBJGame.Game.actor_board_blast_front.CollisionBounds.Y, this.cbounds_small.BoundingBox.Width, JBJGame.Game.actor_board_blast_front.CollisionBounds.Height);
			this.InitParticleGenerator ();
			this.Affiliation = Affiliation.Good;
			this.DamageInflicted = 0;
			// Refills the pistol from the shared player state each time a board is built.
			DefaultWeapon.Ammo = DefaultWeapon.DefaultAmmo;
			// Sets gravity and the three-quarter vertical speed cap, and clears DownThrust, so a
			// new board starts with normal falling.
			this.NormaliseGravity ();
			this.AccelerationV = JBJGame.Game.BOARD_THRUST;
			// One Lerper serves both up and down thrust, and each path sets its own Amount and
			// Acceleration before calling Lerp.
			this.lerper_vvelocity = new Lerper ();
			this.lerper_vvelocity.Acceleration = this.AccelerationV;
			this.motion_v.MaxVelocity = JBJGame.Game.BOARD_MAX_V_VELOCITY;
		}

		private bool carrying_player;
		/// <summary>
		/// Timer id set by AddBlast and matched in timerEvent.
		/// </summary>
		private const byte EVENT_ADD_BLAST = 1;
		private CollisionBoundary cbounds_small;
		private CollisionBoundary cbounds_large;
		/// <summary>
		/// Shared particle settings. AddHBoostParticles overwrites angles, velocities and tint
		/// before each burst, so changes made here to those fields do not survive a burst.
		/// </summary>
		public ParticleEmitterState pgen_hboost;
		private ParticleEmitter emitter_hboost;
		private Lerper lerper_vvelocity;

		private void DownThrustImpl()
		{
			this.DownThrustImplLerp ();
		}

		public override void ThrustVertical ()
		{
			// A board without a rider never thrusts and reports VerticalThrustActive as false.
			if (!this.CarryingRider) {
				this.VerticalThrustActive = false;
				return;
			}
			if (this.vthrust_disabled) {
				// Disabled thrust re-enables itself once the wall-clock time since
				// time_vthrust_disabled exceeds duration_vthrust_disabled; until then each call
				// reports thrust inactive and returns.
				if ((System.DateTime.Now - this.time_vthrust_disabled) > this.duration_vthrust_disabled) {
					this.vthrust_disabled = false;
				} else {
					this.VerticalThrustActive = false;
					return;
				}
			}
			this.VerticalThrustActive = true;

			this.ThrustVerticalLerp ();
			return;
		}

		private void ThrustVerticalLerp ()
		{
			// Negative vertical velocity is upward, so the target of -0.8 times
			// BOARD_MAX_V_VELOCITY eases the board toward a climb, using Amount 0.11 and the
			// multiplied acceleration.
			this.lerper_vvelocity.Acceleration = this.AccelerationV * this.AccelerationVMultipler;
			this.lerper_vvelocity.Amount = 0.11f;
			this.motion_v.Velocity = this.lerper_vvelocity.Lerp (this.motion_v.Velocity, - JBJGame.Game.BOARD_MAX_V_VELOCITY * 0.8f);
			this.Rider.ThrustAction ();
		}

		private void DownThrustImplLerp ()
		{
			this.lerper_vvelocity.Acceleration = this.AccelerationV * this.AccelerationVMultipler;
			this.lerper_vvelocity.Amount = 0.1f;
			// Pulls downward speed toward 0.66 of BOARD_MAX_V_VELOCITY only while the board is
			// below that, so a faster fall from gravity is left as it is.
			if (this.motion_v.Velocity < JBJGame.Game.BOARD_MAX_V_VELOCITY * 0.66f) {
				this.motion_v.Velocity = this.lerper_vvelocity.Lerp (this.motion_v.Velocity, JBJGame.Game.BOARD_MAX_V_VELOCITY * 0.66f);
			}
		}

		/// <summary>
		/// Non-lerped thrust that subtracts a scaled acceleration from vertical velocity and then
		/// clamps the climb speed.
		/// </summary>
		public void ThrustVerticalOrg()
		{
			float v0 = this.motion_v.Velocity;
			float acc = this.AccelerationV;
			float max_velo;
			max_velo = MaxVVelocity * AccelerationVMultipler;
			if (!(this.motion_v.Velocity > 0)) //if board is ascending
			{				
				// When ascending or still, acc is scaled by (MaxVVelocity - velocity) /
				// MaxVVelocity and then by the multiplier; with MaxVVelocity 10 the factor is 1 at
				// velocity 0 and 15/10 = 1.5 at velocity -5.
				float x = this.MaxVVelocity - this.motion_v.Velocity;
				float speedfrac = x / MaxVVelocity;
				acc *= speedfrac;
				acc *= AccelerationVMultipler;
				
			}
			if (this.motion_v.Velocity > 0) { //if board is descending
				this.motion_v.Velocity -= acc;
			} else {
				this.motion_v.Velocity -= acc;
			}
			//enforce the max ascending velocity (upward)
			
			if (this.motion_v.Velocity < -max_velo && v0 >= -max_velo) {
				this.motion_v.Velocity = -max_velo;
			}
			else if (this.motion_v.Velocity < -MaxVVelocity) {
				this.motion_v.Velocity = -MaxVVelocity;		
			}

			this.Rider.ThrustAction ();
		}

		public void NormaliseGravity ()
		{
			this.motion_v.Acceleration = JBJGame.Game.BOARD_GRAVITY;
			// The climb cap is three quarters of the board maximum; ThrustVerticalOrg reads
			// MaxVVelocity.
			this.MaxVVelocity = JBJGame.Game.BOARD_MAX_V_VELOCITY * 0.75f;
			this.DownThrust = false;

		}

		public void IncreaseGravity (float amount)
		{
			// Only flags down-thrust. Update applies it every frame while a rider is aboard, and
			// NormaliseGravity clears it.
			this.DownThrust = true;
		}

		private void InitParticleGenerator ()
		{
			// The emitter comes from the shared explosion particle pool and is marked permanent so
			// it stays with this board; doCollisionDetection moves it to the board on every call.
			this.emitter_hboost = Explosions.particles.RetrieveEmitter ();
			this.emitter_hboost.IsPermanent = true;
			// Built in a local and copied into the field once fully configured.
			ParticleEmitterState pgen_hboost = new ParticleEmitterState ();
			
			pgen_hboost.Actor = JBJGame.Game.actor_particles_static_square_3;
			pgen_hboost.VelocityDeviation = JBJGame.SRC_GRAPHICS_SCALE * 4;
			pgen_hboost.Velocity = JBJGame.SRC_GRAPHICS_SCALE * 2;
			pgen_hboost.StartAngle = 260;
			pgen_hboost.StopAngle = 280;
			pgen_hboost.SpawnDeviationX = 0;
			pgen_hboost.SpawnDeviationY = 0;
			pgen_hboost.ParticleDuration = TimeSpan.FromSeconds (0.5);
			pgen_hboost.ParticleDurationDeviation = TimeSpan.FromSeconds(0.5);
			pgen_hboost.TweenAlgorithm = new Tween.TweenAlgorithm (Tween.SineEaseOut);
			// Particles slow by the square of air friction, matching the friction that update
			// applies twice per frame.
			pgen_hboost.Decceleration = JBJGame.Game.BOARD_AIR_FRICTION_H * JBJGame.Game.BOARD_AIR_FRICTION_H;
			pgen_hboost.Gravity = 0;
			pgen_hboost.Tint = JBJGame.color_mid_light;
			this.pgen_hboost = pgen_hboost;
		}

		/// <summary>
		/// Emits two bursts from the same emitter, both facing by FlipHorizontal: first eight
		/// faster mid-light particles in a 60-degree fan, then four slower light particles in a
		/// 20-degree fan.
		/// </summary>
		public void AddHBoostParticles ()
		{
			float spawn_x;
			float spawn_y = JBJGame.SRC_GRAPHICS_SCALE * 1.5f;

			if (this.FlipHorizontal) {
				spawn_x = JBJGame.SRC_GRAPHICS_SCALE * 10;

				this.pgen_hboost.StartAngle = 240;
				this.pgen_hboost.StopAngle = 300;

			} else {
				spawn_x = JBJGame.SRC_GRAPHICS_SCALE * 10;

				this.pgen_hboost.StartAngle = 60;
				this.pgen_hboost.StopAngle = 120;
			}
			this.pgen_hboost.VelocityDeviation = JBJGame.SRC_GRAPHICS_SCALE * 4;
			this.pgen_hboost.Velocity = JBJGame.SRC_GRAPHICS_SCALE * 2;
			this.pgen_hboost.Tint = JBJGame.color_mid_light;

			this.emitter_hboost.OriginX = spawn_x;
			this.emitter_hboost.OriginY = spawn_y;
			this.emitter_hboost.AddParticles (this.pgen_hboost, 8);


			// Narrows the fan for the second burst. The next call resets every field changed here,
			// so these values do not carry into its first burst.
			if (this.FlipHorizontal) {
				this.pgen_hboost.StartAngle = 260;
				this.pgen_hboost.StopAngle = 280;			
			} else {
				this.pgen_hboost.StartAngle = 80;
				this.pgen_hboost.StopAngle = 100;
			}
			this.pgen_hboost.VelocityDeviation = JBJGame.SRC_GRAPHICS_SCALE * 2;
			this.pgen_hboost.Velocity = JBJGame.SRC_GRAPHICS_SCALE;
			this.pgen_hboost.Tint = JBJGame.color_light;

			this.emitter_hboost.AddParticles (this.pgen_hboost, 4);
		}

		public override bool LockedToPlayer {
			get { 
				// True whenever either CarryingRider or JumpLock holds; wrapping, camera movement,
				// rider positioning and friction all key off this.
				return this.CarryingRider || this.JumpLock;
			}
		}

		//the period inbetween Jump Attack and catching the rider
		public bool JumpLock {
			get;
			set;
		}

		public override void timerEvent (byte id)
		{
			// Only raises a game flag, so the next blast is added on the next game update rather
			// than from inside the timer.
			if (id == EVENT_ADD_BLAST) {
				JBJGame.Game.AddBoardBlastAtNextUpdate = true;
			}
		}

		public bool DownThrust {
			get;
			private set;
		}

		public override bool update ()
		{
			// Wraps x back into 0..World.Width and clears the previous horizontal position so the
			// jump does not count as travel. While the board holds the player, the camera and
			// CameraX shift by the same width and the rider is repositioned, keeping the view
			// continuous.
			if (this.loc [LEFT] < 0) {
				this.loc [LEFT] += JBJGame.World.Width;
				this.ResetPreviousPositionH ();
				if (this.CarryingRider || this.LockedToPlayer) {
					JBJGame.Game.Camera.WrapLeft ();
					JBJGame.World.CameraX += JBJGame.World.Width;
					this.PositionRider ();
					this.Rider.ResetPreviousPositionH ();
				}
			} else if (this.loc [LEFT] > JBJGame.World.Width) {
				this.loc [LEFT] -= JBJGame.World.Width;
				this.ResetPreviousPositionH ();
				if (this.CarryingRider || this.LockedToPlayer) {
					JBJGame.Game.Camera.WrapRight ();
					JBJGame.World.CameraX -= JBJGame.World.Width;
					this.PositionRider ();
					this.Rider.ResetPreviousPositionH ();
				}
			}

			float speed_h = Math.Abs (this.motion_h.Velocity);
			// Unridden or over-speed boards coast under air friction instead of running
			// base.update. The factor is applied twice, so with a friction of 0.9 the speed falls
			// to 0.81 of itself per update.
			if (!this.CarryingRider || speed_h > JBJGame.Game.BOARD_MAX_H_VELOCITY) {
				if (!this.Player.IsFalling && speed_h > JBJGame.Game.BOARD_MAX_H_VELOCITY) {
					this.AddHBoostParticles ();
				}
				this.motion_h.Velocity *= JBJGame.Game.BOARD_AIR_FRICTION_H;
				this.motion_h.Velocity *= JBJGame.Game.BOARD_AIR_FRICTION_H;
				// When speed drops from above BOARD_MAX_H_VELOCITY to at or below it, MaxVelocity
				// returns from the boost value set by InitJump to the normal cap.
				if (Math.Abs (this.motion_h.Velocity) <= JBJGame.Game.BOARD_MAX_H_VELOCITY && speed_h > JBJGame.Game.BOARD_MAX_H_VELOCITY) {
					this.motion_h.MaxVelocity = JBJGame.Game.BOARD_MAX_H_VELOCITY;
				}
				// A falling player at normal speed gets gravity back.
				if (speed_h < JBJGame.Game.BOARD_MAX_H_VELOCITY && this.Player.IsFalling) {
					this.EndJump ();
				}
			} else {
				base.update ();
			}
			// Without the player attached, nothing keeps pushing the board sideways.
			if (!this.LockedToPlayer) {
				this.motion_h.Acceleration = 0;
			}					
			// During the jump gap, dust is added on frames where Movie.movie.on(2) holds, and only
			// while the board sits flush on top of block_landing and within its left and right
			// edges.
			if (this.JumpLock && this.block_landing != null && Movie.movie.on(2)) {
				if (CBottom == this.block_landing.CTop && this.CLeft >= this.block_landing.CLeft && this.CRight <= this.block_landing.CRight) {
					this.AddDustParticles (1); 
				}
			}
			// Holds the board animation on its first frame while the player falls; InitJump thaws
			// it.
			if (this.Player.IsFalling) {
				this.BoardActor.Frame = 0;
				this.BoardActor.freeze ();
			}
			// Down-thrust needs a rider and runs on every update until NormaliseGravity clears it.
			if (this.DownThrust && this.CarryingRider) {
				this.DownThrustImpl ();
			}
			return true;
		}

		public void InitJump ()
		{
			// A jump attack only starts while the board carries the rider.
			if (!this.CarryingRider) {
				return;
			}
			MEAT.Platform.MediaInterface.Play (JBJGame.SFX_JUMP_ATTACK, 1, JBJGame.SFX_VOLUME_GENERIC);
			this.AddHBoostParticles ();
			// Zeroing vertical velocity and gravity keeps the boosted dash flat until EndJump
			// restores gravity.
			this.motion_v.Velocity = 0;
			this.motion_v.Acceleration = 0;
			this.motion_h.MaxVelocity = JBJGame.Game.BOARD_H_BOOST_VELOCITY;
			this.motion_h.Acceleration = 0;
			// Flipped boards dash toward positive x and the others toward negative x, at
			// BOARD_H_BOOST_VELOCITY, which update later bleeds down.
			if (this.FlipHorizontal) {
				this.motion_h.Velocity = this.motion_h.MaxVelocity;
			} else {
				this.motion_h.Velocity = -this.motion_h.MaxVelocity;
			}
			// JumpLock is set before AddBlast because AddBlast returns early unless the board is
			// locked to the player while not carrying the rider.
			this.JumpLock = true;
			this.Player.Jump (this.motion_h.Velocity);
			// The camera takes the board's speed so it keeps pace with the dash.
			JBJGame.Game.camera_velocity = this.motion_h.Velocity;
			this.AddBlast ();
			this.BoardActor.thaw ();
		}

		private void EndJump ()
		{
			// Only restores gravity; MaxVelocity is restored separately in update.
			this.motion_v.Acceleration = JBJGame.Game.BOARD_GRAVITY;
		}

		public void CatchPlayer ()
		{
			MEAT.Platform.Debug ("End Jump: " + Movie.movie.Frame);
			this.JumpLock = false;
			this.Player.State = Player.STATE_ALIVE;
			// Clearing the player's own motions hands its movement back to the board, which places
			// it with PositionRider.
			this.Player.VMotion = null;
			this.Player.HMotion = null;
			this.PositionRider ();
			this.EndJump ();
		}

		public override bool doCollisionDetection ()
		{
			base.doCollisionDetection ();
			if (this.LockedToPlayer) {
				this.PositionRider ();
				if (this.FlipHorizontal) {
					this.Rider.FlipHorizontal = true;
				} else {
					this.Rider.FlipHorizontal = false;
				}
			}
			// The larger bounds are in place only around the projectile pass and are contracted
			// straight after, so the base checks and later frames use cbounds_small.
			if (this.Player.State == Player.STATE_STRIKING) {
				this.ExpandCollisionBounds ();
				JBJGame.doProjectileCollisionDetection (this);
				this.ContractCollisionBounds ();
			}
			// Keeps the permanent boost emitter on the board, so bursts spawn at OriginX/OriginY
			// offsets from it.
			this.emitter_hboost.LocationX = this.loc [HORIZONTAL];
			this.emitter_hboost.LocationY = this.loc [VERTICAL];
			return true;
		}

		private void ExpandCollisionBounds ()
		{
			this.CollisionBoundary = this.cbounds_large;
		}

		private void ContractCollisionBounds ()
		{
			this.CollisionBoundary = this.cbounds_small;
		}

		public void AddBlast ()
		{					
			// Blasts are only spawned while the board is locked to the player without carrying the
			// rider, which is the jump attack gap.
			if (this.CarryingRider || !this.LockedToPlayer) {
				return;
			}
			MEAT.Platform.Debug ("BLAST " + JBJGame.Game.BOARD_H_BOOST_VELOCITY + " " + JBJGame.Game.BOARD_MAX_H_VELOCITY + " " + this.HMotion.Velocity);
			Sprite sprt_back = Sprite.FromPool (Actor.FromPool (JBJGame.Game.actor_board_blast_back));
			Sprite sprt_front = Sprite.FromPool (Actor.FromPool (JBJGame.Game.actor_board_blast_front));
			// Blast sprites drift opposite to the dash: a flipped board dashes toward positive x,
			// so its blasts move toward negative x.
			float velocity = JBJGame.SRC_GRAPHICS_SCALE * 2;
			if (this.FlipHorizontal) {
				velocity = -velocity;
			}
			// Blasts start at the board's right edge when flipped and at its left edge otherwise,
			// at the board's height.
			if (this.FlipHorizontal) {
				sprt_back.FlipHorizontal = true;
				sprt_front.FlipHorizontal = true;
				sprt_back.loc [LEFT] = this.BoardSprite.Right;
				sprt_front.loc [LEFT] = this.BoardSprite.Right;
			} else {
				sprt_back.loc [LEFT] = this.BoardSprite.Left;
				sprt_front.loc [LEFT] = this.BoardSprite.Left;
			}
			sprt_back.loc [VERTICAL] = this.BoardSprite.loc [VERTICAL];
			sprt_front.loc [VERTICAL] = this.BoardSprite.loc [VERTICAL];
			// Draw order 99 for the back sprite and 101 for the front sprite.
			this.addSprite (sprt_back, 99);
			this.addSprite (sprt_front, 101);
			MoveBy motion = MoveBy.FromPool ();
			motion.Velocity = velocity;
			motion.Resistance = JBJGame.Game.BOARD_AIR_FRICTION_H * JBJGame.Game.BOARD_AIR_FRICTION_H * JBJGame.Game.BOARD_AIR_FRICTION_H;
			sprt_back.HMotion = motion;
			// Each sprite takes its own pooled MoveBy, so their motions are independent.
			motion = MoveBy.FromPool ();
			motion.Velocity = velocity;
			motion.Resistance = JBJGame.Game.BOARD_AIR_FRICTION_H * JBJGame.Game.BOARD_AIR_FRICTION_H * JBJGame.Game.BOARD_AIR_FRICTION_H;
			sprt_front.HMotion = motion;
			//must be careful with bot velocity constant and blast anmimation frame count, as they will effect the timing of the camera wraparound
			//and hence the blank bg valley effect.
			if (Math.Abs (this.HMotion.Velocity) >= JBJGame.Game.BOARD_MAX_H_VELOCITY) {
				// While the board still moves at or above the normal maximum speed,
				// EVENT_ADD_BLAST is queued 18 frames ahead, scaled to the frame rate.
				this.setTimedEvent (JBJGame.Game.ScaleDurationForFrameRate (18), EVENT_ADD_BLAST);
			}
		}

		public Player Player {
			get {
				return this.Rider as Player;
			}
		}

		public override bool IsWeaponised {
			get {
				return (this.Player.State == Player.STATE_STRIKING);
			}
		}

		public override int DamageInflicted {
			get {
				// Damage comes from the shared JetBoardState only while the player is striking;
				// otherwise the board inflicts nothing.
				if (this.Player.State == Player.STATE_STRIKING) {
					return JBJGame.Game.JetBoardState.DamageInflicted;
				}
				else return 0;
			}
		}

		//use pushback as its subsumed by tiles pushback and thats where were initially hit.
		//this saves us from checking tiles pushback separatley...
		public override bool PushbackLeft (Block block)
		{	
			// Velocity is saved before base.PushbackLeft can change it, so LoseBoardMidJump
			// receives the speed at impact.
			float velo_safe = this.HMotion.Velocity;
			// Impact shake and bone disturbance happen only when the held board was moving
			// sideways, even if the base pushback then declines.
			if (this.LockedToPlayer && this.motion_h.Velocity != 0) {
				JBJGame.Game.ImpactEffect (Math.Abs (this.motion_h.Velocity), Math.Abs (this.motion_v.Velocity / 2));
				EnemyBones.DisturbBones (block.CLeft, block.CRight, this.motion_h.Velocity);
			}			
			// When the base declines the pushback, rider loss and EndJump are skipped.
			if (!base.PushbackLeft (block)) {
				return false;
			}
			//loose rider if jump attacking.
			if (this.Rider.State == Player.STATE_STRIKING && this.LockedToPlayer) {
			
				this.Player.LoseBoardMidJump (velo_safe);
			}
			this.EndJump ();
			return true;
		}

		public override bool PushbackUp (Block block)
		{
			// The impact needs downward speed above one frame of gravity, so resting on a block
			// does not shake the screen; with gravity 0.5, a landing at 3 triggers it and one at
			// 0.4 does not.
			if (this.LockedToPlayer && this.motion_v.Velocity > Math.Abs (this.motion_v.Acceleration)) {
				JBJGame.Game.ImpactEffect (Math.Abs (this.motion_h.Velocity / 2), Math.Abs(this.motion_v.Velocity));
			}			
			EnemyBones.DisturbBones ( this);
			bool result = base.PushbackUp (block);
			if (this.DownThrust) {
				// Down-thrust landings keep half their vertical speed after the base pushback.
				this.VMotion.Velocity *= 0.5f;
			}
			return result;
		}

		public override bool PushbackRight (Block block)
		{
			// Mirrors PushbackLeft for the right side: the saved velocity goes to
			// LoseBoardMidJump, and a declined base pushback skips the rest.
			float velo_safe = this.HMotion.Velocity;
			if (this.LockedToPlayer && this.motion_h.Velocity != 0) {
				JBJGame.Game.ImpactEffect (Math.Abs (this.motion_h.Velocity), Math.Abs (this.motion_v.Velocity / 2));
				EnemyBones.DisturbBones (block.CLeft, block.CRight, this.motion_h.Velocity);
			}
			if (!base.PushbackRight (block)) {
				return false;
			}
			//This sounds like it might be too harsh
			if (this.Rider.State == Player.STATE_STRIKING && this.LockedToPlayer) {
				
				this.Player.LoseBoardMidJump (velo_safe);
			}
			this.EndJump ();
			return true;
		}

		public override void OnLanding ()
		{
			// Ground friction applies only outside the jump gap and when nothing is accelerating
			// the board. Speeds within one SRC_GRAPHICS_SCALE of zero snap to 0, so the board
			// stops instead of creeping.
			if (!this.JumpLock && motion_h.Acceleration == 0) {
				motion_h.Acceleration = 0;
				this.motion_h.Velocity *= JBJGame.Game.BOARD_GROUND_FRICTION_H; 
							
				if (motion_h.Velocity <= JBJGame.SRC_GRAPHICS_SCALE && motion_h.Velocity >= -JBJGame.SRC_GRAPHICS_SCALE) {
					motion_h.Velocity = 0;
				}
			}
		}

		public static Weapon DefaultWeapon {
			// Looked up from the player state on each access.
			get { return JBJGame.Game.GetWeaponFromPlayerState<Pistol> (); }
		}
	}
}
