/*
 * Drives a rideable board that moves under gravity and player thrust, collides with terrain and
 * can carry a weapon. Thrust methods set MoveBy velocities and accelerations, and update applies
 * friction, wraps the board around the world's width and ticks the weapon. doCollisionDetection
 * clears the ground and obstruction flags before Block.CheckCollisions runs, because the Pushback
 * callbacks set those flags during that call. Afterwards it places the rider on top and positions
 * the weapon attachment. A rider must be added before most members run, since CarryingRider reads
 * Rider.State. A weapon must be set before the first update. A riderless board can explode, drop
 * booty or be picked up by the player.
 */
using com.alremex.meat;
using com.alremex.meat.motion;
using com.alremex.meat.particles;

namespace com.alremex.jbj {

	public class Board : Scene, IEntity, IProjectile {

		public const bool ALLOW_BOUNCES = false;

		private Rider rider;

		protected MoveBy motion_v;
		protected MoveBy motion_h;

		private bool on_ground = false;
		private bool path_obstructed_h = false;
		private bool path_obstructed_v = false;

		protected Block block_landing = null;

		private Sprite sprite_board;
		private Sprite sprite_attachment;

		public Affiliation Affiliation { get; set; }

		public const int CHANNEL_BOARD = 100;

		private Weapon weapon;

		private float max_hvelocity;
		private float max_vvelocity;

		private Block last_obstruction;

		protected bool vthrust_disabled = false;

		/// <summary>
		/// The scene's bounds start at the full int range. Vertical motion starts with gravity, and
		/// horizontal motion starts with zero acceleration until thrust sets it. motion_h must
		/// exist before MaxHVelocity is assigned, because that setter writes into it.
		/// </summary>
		public Board() : base(0, 0, int.MaxValue, int.MaxValue) {

			sprite_board = new Sprite(JBJGame.Game.actor_board);
			addSprite(sprite_board,CHANNEL_BOARD);

			motion_v = new MoveBy();
			motion_v.Acceleration = JBJGame.Game.BOARD_GRAVITY;
			motion_v.AccelerationMode = 0;
			VMotion = motion_v;

			motion_h = new MoveBy();
			motion_h.Acceleration = 0;
			motion_h.AccelerationMode = 2;
			HMotion = motion_h;

			TrackPreviousCollisionBounds = true;

			// Bounds are recomputed from collision rects after the board sprite is added, so they
			// cover it.
			calculateDefaultBoundsWithCollisionRects();
			ClipShape = null;

			sprite_attachment = new Sprite();
			addSprite(sprite_attachment,101);

			// Horizontal acceleration is half of BOARD_ACCELERATION. The same value is also used
			// in update to brake a board that is sliding against its facing.
			AccelerationH = JBJGame.Game.BOARD_ACCELERATION / 2f;
			AccelerationHMultipler = 1f;

			AccelerationVMultipler = 1f;

			MaxHVelocity = JBJGame.Game.BOARD_MAX_H_VELOCITY;
			MaxVVelocity = JBJGame.Game.BOARD_MAX_V_THRUST_VELOCITY;
			AccelerationV = JBJGame.Game.BOARD_THRUST;

			MaximiseHVelocity();

			this.Affiliation = Affiliation.Bad;

			DamageInflicted = 5;

			channel = 499;
		}
			

		protected const byte EVENT_DROP = 0;

		/// <summary>
		/// Start time and length of a vertical-thrust lockout. ThrustVertical compares elapsed
		/// wall-clock time against the duration to end the lockout by itself.
		/// </summary>
		protected System.DateTime time_vthrust_disabled = System.DateTime.MinValue;
		protected System.TimeSpan duration_vthrust_disabled = System.TimeSpan.MinValue;

		/// <summary>
		/// Blocks vertical thrust for the given wall-clock duration, counted from now.
		/// </summary>
		public void DisableVThrust(System.TimeSpan duration){
			VerticalThrustActive = false;
			time_vthrust_disabled = System.DateTime.Now;
			duration_vthrust_disabled = duration;
			vthrust_disabled = true;
		}

		/// <summary>
		/// Ends a lockout at once, without waiting for the duration to run out.
		/// </summary>
		public void EnableVThrust(){
			if(vthrust_disabled){
				MEAT.Platform.Debug("WTF?");
			}
			vthrust_disabled = false;
		}

		public override bool drawToScreen(float h, float v, Graphics g) {
			// Thrust particles are emitted only on frames where the game's UPDATE flag is set.
			if(JBJGame.Game.getFlag(UPDATE)){
				if(VerticalThrustActive){
					AddVThrustParticles();
					if(vthrust_disabled){
						MEAT.Platform.Debug("WTF?");
					}
				}
				if(HorizontalThrustActive){
					AddHThrustParticles();
				}
			}
			
			return base.drawToScreen(h, v, g);
		}

		/// <summary>
		/// Emits vertical-thrust exhaust in two bursts using the board's current velocities: one
		/// light, narrow particle, then two wider mid-tone particles that fade out. The spawn point
		/// is one scale unit behind the board's facing, moved ahead by the horizontal velocity so
		/// it tracks where the board is heading.
		/// </summary>
		public void AddVThrustParticles() {

			ParticleEmitterState state = Explosions.pgen_board_vthrust;

			state.InitialVelocityY = VMotion.Velocity;

			float x, y = loc[1] + JBJGame.SRC_GRAPHICS_SCALE * 2;

			if (FlipHorizontal) {
				x = loc[0] + JBJGame.SRC_GRAPHICS_SCALE;
			}else{
				x = loc[0] - JBJGame.SRC_GRAPHICS_SCALE;
			}

			x += HMotion.Velocity;

			state.InitialVelocityX = HMotion.Velocity;

			state.SpawnDeviationX = JBJGame.SRC_GRAPHICS_SCALE*1;
			state.ScaleX = 2f;
			state.ScaleXTweenAmount = -1f;
			state.ScaleY = 1f;
			state.ScaleYTweenAmount = -1f;
			state.Opacity = 0.8f;
			state.OpacityTweenAmount = -0.8f;
			state.Tint = JBJGame.color_light;

			Explosions.particles_optimised.AddParticles(state, x, y, 1);

			state.InitialVelocityX = HMotion.Velocity;

			state.SpawnDeviationX = JBJGame.SRC_GRAPHICS_SCALE*4;
			state.ScaleX = 5f;
			state.ScaleXDeviation = 2f;
			state.ScaleXTweenAmount = -5f;
			state.ScaleY = 1f;
			state.ScaleYTweenAmount = 0f;
			state.Opacity = 0.5f;
			state.OpacityTweenAmount = -0.5f;
			state.Tint = JBJGame.color_mid_light;

			Explosions.particles_optimised.AddParticles(state, x, y, 2);
				
		}

		/// <summary>
		/// Emits horizontal-thrust exhaust 11 scale units behind the facing direction. A board
		/// facing right (FlipHorizontal) emits in a 260–280 degree cone, and one facing left in
		/// 80–100 degrees. It sends 4 light particles, then 8 mid-tone ones.
		/// </summary>
		public void AddHThrustParticles() {

			float x = (FlipHorizontal?loc[0]+JBJGame.SRC_GRAPHICS_SCALE:loc[0]-JBJGame.SRC_GRAPHICS_SCALE);
			x += HMotion.Velocity;

			float	y;

			ParticleEmitterState state = Explosions.pgen_board_hthrust;
			state.InitialVelocityX = HMotion.Velocity;
			state.InitialVelocityY = VMotion.Velocity;

			if (FlipHorizontal) {
				x -= JBJGame.SRC_GRAPHICS_SCALE*11;
				state.StartAngle = 260f;
				state.StopAngle = 280f;
			} else {
				x += JBJGame.SRC_GRAPHICS_SCALE*11;
				state.StartAngle = 80f;
				state.StopAngle = 100f;
			}

			y = loc[1] + VMotion.Velocity;

			state.Tint = JBJGame.color_light;
			Explosions.particles_optimised.AddParticles(state, x, y, 4);

			state.Tint = JBJGame.color_mid_light;
			Explosions.particles_optimised.AddParticles(state, x, y, 8);
		}

		public void AddRider(Rider rider){
			this.rider = rider;
			PositionRider();
		}

		/// <summary>
		/// Applies upward thrust, where negative vertical velocity means rising. While falling, the
		/// full thrust is subtracted. While rising, the thrust is scaled by 1 - v/MaxVVelocity
		/// times 0.75. Example: with max 10, thrust 2 and multiplier 1, v = -5 gives a factor of
		/// 1.5, so the subtraction is 2.25 and v becomes -7.25. Without a rider, or during a
		/// lockout that has not expired, thrust is switched off instead.
		/// </summary>
		public virtual void ThrustVertical() {

			float threading_bug_old_value = motion_v.Velocity;

			if (!CarryingRider) {
				VerticalThrustActive = false;
				return;
			}

			if(vthrust_disabled){
				if(System.DateTime.Now - time_vthrust_disabled > duration_vthrust_disabled){
					vthrust_disabled = false;
				}else{
					VerticalThrustActive = false;
					return;
				}
			}

			VerticalThrustActive = true;

			if (motion_v.Velocity > 0) {
				motion_v.Velocity -= AccelerationV * AccelerationVMultipler;
			} else {
				float gradient = motion_v.Velocity / MaxVVelocity;
				gradient = 1f - gradient;
				motion_v.Velocity -= AccelerationV * AccelerationVMultipler * gradient * 0.75f	;
			}

			// The speed is capped at -MaxVVelocity*AccelerationVMultipler when thrust sped the
			// board up from below that cap. Otherwise the plain -MaxVVelocity cap applies.
			// Example: with max 10 and multiplier 1.5, a start of -12 is clamped at -15, but a
			// start of -16 is clamped to -10.
			if ((motion_v.Velocity < threading_bug_old_value) && (threading_bug_old_value > -MaxVVelocity * AccelerationVMultipler)) {
				if (motion_v.Velocity < -MaxVVelocity * AccelerationVMultipler) {
					motion_v.Velocity = -MaxVVelocity * AccelerationVMultipler;
				}
			} else if (motion_v.Velocity < -MaxVVelocity) {
				motion_v.Velocity = -MaxVVelocity;
			}

			Rider.ThrustAction();

		}

		/// <summary>
		/// Linear interpolation: amount 0 gives value1 and amount 1 gives value2. For example,
		/// Lerp(2, 6, 0.25) = 3.
		/// </summary>
		public static float Lerp(float value1, float value2, float amount) {
			float tmp = (value2 - value1) * amount;

			return (value1 + (tmp));
		}

		/// <summary>
		/// Sets facing (Left clears FlipHorizontal, Right sets it) and accelerates only until the
		/// speed reaches TargetHVelocity in that direction. After that, acceleration is zero so the
		/// speed holds. The board animation is thawed here and frozen again in update once thrust
		/// stops.
		/// </summary>
		public void ThrustHorizontal(Directions d) {

			if (!CarryingRider) {
				return;
			}

			if (d == Directions.Left) {

				FlipHorizontal = false;

				if (motion_h.Velocity > -TargetHVelocity) {
					motion_h.Acceleration = -AccelerationH * AccelerationHMultipler;
				} else {
					motion_h.Acceleration = 0;
				}

			}
			else if (d == Directions.Right) {
				FlipHorizontal = true;

				if (motion_h.Velocity < TargetHVelocity) {
					motion_h.Acceleration = AccelerationH * AccelerationHMultipler;
				} else {
					motion_h.Acceleration = 0;
				}
			}

			HorizontalThrustActive = true;

			BoardActor.thaw();
			BoardSprite.FlipHorizontal = FlipHorizontal;
		}

		public void HorizontalThrustReleased() {
			
			// Acceleration is cleared only while carrying the rider or when the rider's state is 2
			// or 3. In other states, any acceleration already set stays in effect.
			if(CarryingRider || this.Rider.State==2 || this.Rider.State==3){
				motion_h.Acceleration = 0;
			}
			HorizontalThrustActive = false;
		}

		public int WeaponRange {
			get {
				if (this.Weapon == null)return 0;
				return this.Weapon.Range;
			}
		}

		/// <summary>
		/// Called every tick, and weapon.Update runs first, so a weapon must already be set.
		/// </summary>
		public override bool update() {

			weapon.Update();

			// Coasting (zero acceleration): if the board is moving toward its facing or is still,
			// air friction scales the speed and snaps it to 0 below one scale unit. If it is
			// moving against its facing, the speed steps toward 0 by AccelerationH without passing
			// it. Example: facing right, v = -3 and AccelerationH = 1 gives v = -2.
			if (motion_h.Acceleration == 0) {
				if (
					(
						FlipHorizontal && motion_h.Velocity >= 0
					)||(
						!FlipHorizontal && motion_h.Velocity <= 0
					)
					) {
					motion_h.Velocity *= JBJGame.Game.BOARD_AIR_FRICTION_H;

					if (System.Math.Abs(motion_h.Velocity) < JBJGame.SRC_GRAPHICS_SCALE) {
						motion_h.Velocity = 0;
					}
				}else if (FlipHorizontal) {
					motion_h.Velocity += AccelerationH;
					if (motion_h.Velocity > 0) {
						motion_h.Velocity = 0;
					}
				}else {
					motion_h.Velocity -= AccelerationH;
					if (motion_h.Velocity < 0) {
						motion_h.Velocity = 0;
					}
				}
			}

			// Wraps x into 0..World.Width and resets the tracked previous position, so the
			// collision bounds kept by TrackPreviousCollisionBounds match the wrapped spot. A
			// carried rider is moved and reset the same way.
			if (loc[0] < 0) {
				loc[0] += JBJGame.World.Width;
				ResetPreviousPositionH();
				if(CarryingRider){
					PositionRider();
					Rider.ResetPreviousPositionH();
				}
			}else if (loc[0] > JBJGame.World.Width) {
				loc[0] -= JBJGame.World.Width;
				ResetPreviousPositionH();
				if(CarryingRider){
					PositionRider();
					Rider.ResetPreviousPositionH();
				}
			}

			if (CarryingRider && !HorizontalThrustActive ) {
				BoardActor.Frame = 0;
				BoardActor.freeze();
			}

			return true;
		}

		public void AddDustParticles(int amount) {
			AddDustParticles(CBottom, amount);

		}

		/// <summary>
		/// Dust speed comes from the vertical velocity: |v*1.75 + 0.75*scale|. Example: v = 4 and
		/// scale 2 give 8.5.
		/// </summary>
		public void AddDustParticles(float y, int amount) {
			
			float velocity = VMotion.Velocity * 1.75f + JBJGame.SRC_GRAPHICS_SCALE * 0.75f;

			float x = loc[0];

			ParticleEmitterState state = Explosions.pgen_board_dust;
			state.Velocity = System.Math.Abs(velocity);

			Explosions.particles_optimised.AddParticles(state, x, y, amount);
		}

		public void Brake(float amount) {

			HMotion.Velocity *= amount;
		}

		public float HVelocity {get{
			if(HMotion == null){
				return 0f;
			}
			return HMotion.Velocity;
			}}

		public float Gravity {
			get {
				return motion_v.Acceleration;
			}
			set {
				motion_v.Acceleration = value;
			}
		}

		/// <summary>
		/// Maps p onto the range between minimum and maximum speed. Example: min 4, max 10 and p
		/// 0.5 give 7. A p outside 0..1 extrapolates beyond that range.
		/// </summary>
		public void LimitHVelocity(float p) {

			TargetHVelocity = (JBJGame.Game.BOARD_MAX_H_VELOCITY - JBJGame.Game.BOARD_MIN_H_VELOCITY)*p + JBJGame.Game.BOARD_MIN_H_VELOCITY;

		}

		public void MaximiseHVelocity() {
			TargetHVelocity = JBJGame.Game.BOARD_MAX_H_VELOCITY;
		}

		public float TargetHVelocity { get; set; }

		/// <summary>
		/// The setter also writes the cap into motion_h. MaxVVelocity is only stored and is
		/// enforced by ThrustVertical.
		/// </summary>
		public float MaxHVelocity {
			get {
				return max_hvelocity;
			}
			set {
				max_hvelocity = value;
				motion_h.MaxVelocity = max_hvelocity;
			}
		}

		public float MaxVVelocity {
			get {
				return max_vvelocity;
			}
			set {
				max_vvelocity = value;
			}
		}

		public float AccelerationH { get; set; }

		public float AccelerationV { get; set; }

		public float AccelerationHMultipler { get; set; }

		public float AccelerationVMultipler { get; set; }

		public virtual bool IsWeaponised{
			get{
				return false;
			}
		}

		public override bool doCollisionDetection() {

			// These flags are cleared before collision checks, because PushbackUp/Left/Right set
			// them while Block.CheckCollisions runs.
			on_ground = false;
			path_obstructed_h = false;
			path_obstructed_v = false;

			Block.CheckCollisions(this);

			// Projectile hits are checked only for an unweaponised board whose rider is aboard and
			// not teleporting.
			if (!IsWeaponised && CarryingRider && !Rider.IsTeleporting) {
				JBJGame.doProjectileCollisionDetection(this);
			}

			// A riderless enemy board that touches a living player is handed to that player.
			if( !CarryingRider && this.Affiliation == Affiliation.Bad && !JBJGame.Game.player.IsDead && CollidesWithRect(JBJGame.Game.player)){
				JBJGame.Game.player.GotEnemyBoard(this);
			}

			// block_landing survives only while grounded, so PushbackLeft/Right ignore same-height
			// blocks only while the board stands on one.
			if (!on_ground) {
				block_landing = null;
			}

			if (CarryingRider) {
				PositionRider();

				if (FlipHorizontal) {
					Rider.FlipHorizontal = true;
				} else {
					Rider.FlipHorizontal = false;
				}
			}

			PositionAttachment();

			return true;
		}

		private float attachment_recoil_speed;
		private float attachment_recoil_amount;

		/// <summary>
		/// Starts a recoil by setting a positive recoil speed, which PositionAttachment consumes
		/// over the following frames.
		/// </summary>
		public void RecoilAttachment() {
			attachment_recoil_speed = JBJGame.SRC_GRAPHICS_SCALE/2f;
		}

		/// <summary>
		/// Moves the recoil offset out to 2*scale, then back to 0 at -scale/3 per call. Example
		/// with scale 3: the offset goes 1.5, 3, 4.5, 6 (clamped), then 5, 4, 3, 2, 1, 0, where it
		/// stops. The attachment sits 4 scale units ahead of the facing side, pulled back by this
		/// offset.
		/// </summary>
		public void PositionAttachment() {

			if (attachment_recoil_speed != 0) {
				attachment_recoil_amount += attachment_recoil_speed;
				if (attachment_recoil_amount <= 0) {
					attachment_recoil_amount = 0;
					attachment_recoil_speed = 0;
				}else if (attachment_recoil_amount >= (JBJGame.SRC_GRAPHICS_SCALE*2)) {
					attachment_recoil_amount = (JBJGame.SRC_GRAPHICS_SCALE*2);
					attachment_recoil_speed = -JBJGame.SRC_GRAPHICS_SCALE/3f;
				}
			}

			if (FlipHorizontal) {
				sprite_attachment.Left = JBJGame.SRC_GRAPHICS_SCALE*4 - attachment_recoil_amount;
				sprite_attachment.FlipHorizontal = true;
				sprite_board.FlipHorizontal = true;
			}else {
				sprite_attachment.Right = 0 - JBJGame.SRC_GRAPHICS_SCALE*4 + attachment_recoil_amount;
				sprite_attachment.FlipHorizontal = false;
				sprite_board.FlipHorizontal = false;
			}
		}

		private bool vthrustactive;
		public virtual bool VerticalThrustActive {
			get {
				return vthrustactive;
			}
			set {
				vthrustactive = value;
				if(vthrust_disabled && value){
					MEAT.Platform.Debug("WTF?");
				}
			}
		}

		/// <summary>
		/// Aligns the rider's x with the board's. The rider's bottom is set to the board's top only
		/// while the rider is carried. Rider must be non-null.
		/// </summary>
		public void PositionRider() {
			if (!FlipHorizontal) {
				Rider.loc[0] = loc[0];
			}else {
				Rider.loc[0] = loc[0];
			}
			if (CarryingRider) {
				Rider.CBottom = CTop;
			}
			Rider.PositionHealthBar();
		}

		/// <summary>
		/// Direction follows the sign of the acceleration. At zero acceleration it falls back to
		/// facing.
		/// </summary>
		public Directions Direction {
			get {
				if (motion_h.Acceleration < 0) {
					return Directions.Left;
				}else if (motion_h.Acceleration > 0) {
					return Directions.Right;
				}else if (FlipHorizontal) {
					return Directions.Right;
				}
				return Directions.Left;
			}
		}

		public bool OnGround {
			get {
				return on_ground;
			}
		}

		public bool PathObstructedH {
			get {
				return path_obstructed_h;
			}
		}

		public bool PathObstructedV {
			get {
				return path_obstructed_v;
			}
		}

		/// <summary>
		/// The board counts as carrying the rider only when Rider.State is 0. Calling this before
		/// AddRider has set a rider is not valid.
		/// </summary>
		public bool CarryingRider {
			get {
				return Rider.State == 0;
			}
		}

		public virtual bool LockedToPlayer {
			get {
				return CarryingRider;
			}
		}

		public bool HorizontalThrustActive { get; set; }

		public Sprite Sprite {
			get {
				return this;
			}
		}

		public void Explode() {
			kill();
			Explosions.BoardExplosion(loc[0], loc[1]);
		}
		/// <summary>
		/// Spawns the next mini pickup resting on the given ground height, with a small upward
		/// speed and half the board's horizontal speed. Its previous position is reset so the first
		/// collision check does not see a jump from its old spot.
		/// </summary>
		private void AddBooty(float ground) {

			Pickup booty = JBJGame.Game.MiniPickupGenerator.NextPickup();

			booty.CBottom = ground;
			booty.loc[0] = loc[0];
			booty.channel = 0;
			booty.VMotion.Velocity = -JBJGame.SRC_GRAPHICS_SCALE / 2f;
			booty.HMotion.Velocity = HMotion.Velocity / 2f;
			booty.ResetPreviousPosition();
			JBJGame.World.Pickups.addSprite(booty);

			JBJGame.PopIn(booty);

		}

		/// <summary>
		/// Turns the board into a booty drop. Motion updates stop and vertical velocity is reset,
		/// then a booty sprite is stacked on top of the board sprite and the bounds are recomputed
		/// to include it. EVENT_DROP fires after the 30-unit timer and restarts motion in
		/// timerEvent.
		/// </summary>
		public void Drop() {
			show();

			setFlag(UPDATE_HMOTION, false);
			setFlag(UPDATE_VMOTION, false);

			motion_v.Acceleration = JBJGame.Game.BOARD_GRAVITY;
			motion_v.Velocity = 0;

			Sprite newsprite = (Sprite)Sprite.FromPool(JBJGame.Game.actor_board_booty);
			newsprite.loc[0] = BoardSprite.loc[0];
			newsprite.Bottom = BoardSprite.CTop;

			addSprite(newsprite);

			calculateDefaultBoundsWithCollisionRects();
			setTimedEvent(30, EVENT_DROP);

		}

		public override void timerEvent(byte event_id) {
			if (event_id == EVENT_DROP) {
				setFlag(UPDATE_HMOTION, true);
				setFlag(UPDATE_VMOTION, true);
			}
		}

		public Sprite BoardSprite { get { return sprite_board; } }

		public Sprite Attachment { get { return sprite_attachment; } }

		public Actor BoardActor{
			get{
				return sprite_board.Actor;
			}
		}

		public Weapon Weapon {
			get {
				return weapon;
			}
			set {
				weapon = value;
				weapon.Board = this;
				sprite_attachment.Actor = weapon.Attachment;
				PositionAttachment();
			}
		}

		public Rider Rider {
			get {
				return rider;
			}
		}

		public Block LastObstruction {get{return last_obstruction;}}

		/// <summary>
		/// Returns false without stopping when the block's top equals the top of the block the
		/// board stands on, so a neighbouring tile at floor height does not halt horizontal motion.
		/// </summary>
		public virtual bool PushbackLeft(Block block) {
			if (block_landing != null && block_landing.CTop == block.CTop) {
				return false;
			}
			motion_h.Velocity = 0;
			path_obstructed_h = true;
			last_obstruction = block;
			return true;
		}

		public virtual bool PushbackRight(Block block) {
			if (block_landing != null && block_landing.CTop == block.CTop) {
				return false;
			}
			motion_h.Velocity = 0;
			path_obstructed_h = true;
			last_obstruction = block;
			return true;
		}

		/// <summary>
		/// Landing handler; the ceiling block is ignored. A riderless enemy board explodes and
		/// leaves booty. Any riderless board explodes once the player is dead.
		/// </summary>
		public virtual bool PushbackUp(Block block) {

			if(block == JBJGame.World.Ceiling){
				return false;
			}

			if (!CarryingRider) {
				if (this.Affiliation == Affiliation.Bad) {
					Explode();
					AddBooty(block.CTop);
					return true;
				}else if(JBJGame.Game.player.IsDead){
					Explode();
					return true;
				}
			}

			// A downward velocity is reversed and damped by ground friction. Example with friction
			// 0.5: v = 6 becomes -3, a bounce with 8 dust particles. v = 1.5 becomes -0.75, which
			// is at least -1, so the board settles to 0. On settling, a riderless board whose
			// rider state is 2 or 3 explodes.
			if (motion_v.Velocity > 0) {

				motion_v.Velocity = -motion_v.Velocity;
				motion_v.Velocity *= JBJGame.Game.BOARD_GROUND_FRICTION_V;

				if (motion_v.Velocity >= -1) {

					if(!CarryingRider){
						int state = Rider.State;
						if(state == 2 || state == 3){
							Explode();
							return true;
						}
					}else if(LastCBottom < block.CTop){
						AddDustParticles(block.CTop, 5);
					}else if((System.Math.Abs(HMotion.Velocity) != 0) && Movie.movie.on(2)) {
						AddDustParticles(block.CTop, 1);
					}

					motion_v.Velocity = 0;
				} else {
					AddDustParticles(block.CTop, 8);
					if(CarryingRider){
						Rider.OnLanding();
					}
				}
			}

			// The board counts as grounded only once vertical velocity is exactly 0, and only then
			// is the block remembered for the side checks.
			if (motion_v.Velocity == 0) {
				on_ground = true;
				block_landing = block;
			}

			OnLanding();

			last_obstruction = block;
			path_obstructed_v = true;

			return true;
		}

		/// <summary>
		/// Hit from below: the speed is damped and forced non-negative, so the board is sent
		/// downward.
		/// </summary>
		public virtual bool PushbackDown(Block block) {
			motion_v.Velocity *= JBJGame.Game.BOARD_GROUND_FRICTION_V;
			if (motion_v.Velocity < 0) {
				motion_v.Velocity = -motion_v.Velocity;
			}
			last_obstruction = block;
			return true;
		}

		/// <summary>
		/// Without horizontal thrust, ground friction is applied and the speed snaps to 0 within
		/// ±one scale unit.
		/// </summary>
		public virtual void OnLanding() {
			if (!HorizontalThrustActive) {
				motion_h.Acceleration = 0;
				motion_h.Velocity *= JBJGame.Game.BOARD_GROUND_FRICTION_H;
				if (motion_h.Velocity <= JBJGame.SRC_GRAPHICS_SCALE && motion_h.Velocity >= -JBJGame.SRC_GRAPHICS_SCALE) {
					motion_h.Velocity = 0;
				}
			}
		}

		public virtual float Mass{ get { return 0; } }

		public virtual int DamageInflicted{get;set;}

		public virtual void OnCollidedWithEnemy(Sprite enemy) {
		}

		public virtual void OnCollidedWithPlayer(){
		}

		public bool PlayerCollisionsDisabled { get; set; }
	}
}
