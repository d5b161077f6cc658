using System;
using com.alremex.meat.util;
using com.alremex.meat.input;

namespace com.alremex.meat.motion
{
    /// <summary>
    /// This class is a reset convenience routines to move a single sprite
    /// around a single axis.
    /// </summary>
    public
    class MoveBy : Motion
    {
        /// <summary>
        /// Member variables:
        /// 
        /// acceleration is amount of acceleration at the current point.  If negative and in motor mode
        /// then will slow the currentmotion until it stops.  In Thruster mode will reverse applied thrust
        /// until sprite starts accelerating in the opposite direction.  In gravity mode (needs a value
        /// passed in through ApplyGravity) the velocity of the object will increase according to the 
        /// acceleration changes. (velocity*=acceleration)
        /// 
        /// min_velocity is for being in motor mode and is the slowest speed you can travel at, it will
        /// keep velocity at whatever is assigned unless acceleration goes to 0 and then the current sprite
        /// will stop momentarily.
        /// 
        /// max_velocity is the maximum velocity an object will move at while accelerating. In Motor mode
        /// this is really only useful if the acceleration value is a positive number.
        /// 
        /// max_onscreen_velocity is the maximum velocity that Put's the sprite on screen per update cycle.
        /// its purpose is so you can move the velocity of an sprite very quickly by it wont appear onscreen
        /// as warping... i.e. a velocity of 2000 will move the sprite across a screen in 1/10th a second
        /// so each update cycle the sprite will wrap back to the other side after appearing and jump into
        /// warp factor and then back to normal. Using max_onscreen_velocity will let us smooth that out 
        /// without effecting game logic.
        /// 
        /// friction will slow the velocity of an object down at the specified rate.  If you want to
        /// friction to slow down an object then you can handle the acceleration directly and leave friction
        /// alone, However if acceleration slows to 0 the object will keep going until friction gets it.
        /// Friction should be used as a standard resistance.
        /// 
        /// bounce_count current number of bounces.
        /// 
        /// Resistance uses a real life standard such as a number between 0 and 1 where the resisting object
        /// resides. It is used to carry out time based prepresentation of a resistor (.75f = another .75f for
        /// every update frame, .5f=1/2, 1.5f = expanding by 50% each frame.)
        /// </summary>
        private float resistance=1f;
        private float acceleration;                             // current accelerator value
        private float min_velocity;
		/// <summary>
		/// Int32.MaxValue acts as "no limit" for the onscreen step, the velocity cap and the bounce
		/// count.
		/// </summary>
		private float max_onscreen_velocity = Int32.MaxValue;	// maximum velocity that is onscreen
        private float max_velocity = Int32.MaxValue;            // the maximum velocity that this sprite can accelerate
        private float friction;                                 // friction affect of every update cycle
        private int bounce_count;                               // number of bounces this has had
        private int max_bounces = Int32.MaxValue;               // number of bounces allowed until the object changes motion.
        private bool use_sprite_bounds = false;                 // set to true to use sprite boundaries
        private bool use_sprite_collision_bounds = false;       // set to true to use sprite collision boundaries
        private static ObjectPool<MoveBy> pool;                 // pool of move tos...
        /// <summary>
        /// Holds one of the ACCELERATION_MODE constants; any other value makes Accelerate do
        /// nothing.
        /// </summary>
        private int acceleration_mode;                          // method of acceleration

        // Various access to movement values for pixels (ACCELERATION MODE affects output)
        public const int ACCELERATION_MODE_GRAVITY = 0;         // gravity!!!
        public const int ACCELERATION_MODE_MOTOR = 1;        // motor (eg. up to max_velocity or down to 0)
        public const int ACCELERATION_MODE_THRUST = 2;       // jet thrust (eg. up to max_velocity will invert thrust)

        // states support stopping of moving along a motion event...
        public const int STATE_STOPPED = 1;     // conveyors etc want this when it reaches a stop...
        public const int STATE_MOVING = 2;      // moving...

        /// <summary>
        /// Constructor
        /// </summary>
        public
        MoveBy()
        {
            acceleration_mode = ACCELERATION_MODE_MOTOR;
            state = STATE_MOVING;
        }

        /// <summary>
        /// Friction moves velocity toward zero by a fixed amount; if that crosses zero the motion
        /// stops instead of reversing, and acceleration is cleared too.
        /// </summary>
        private void ApplyFriction()
        {
            if (friction == 0) return;
            if (velocity >= 0)
            {
                velocity-=friction;
                // Also clamps to the maximum, so this method doubles as the velocity limiter after
                // a bounce.
                if (velocity > max_velocity)
                {
                    velocity = max_velocity;
                    return;
                }
                if (velocity < 0)
                {
                    velocity = 0;
                    acceleration = 0;
                    state = STATE_STOPPED;
                    return;
                }
            }
            else
            {
                velocity+=friction;
                if (velocity < -max_velocity)
                {
                    velocity = -max_velocity;
                    return;
                }
                if (velocity > 0)
                {
                    velocity = 0;
                    acceleration = 0;
                    state = STATE_STOPPED;
                    return;
                }
            }
        }

        /// <summary>
        /// handles acceleration values on the next cycle - parent accelerate will validate
        /// and then call this child method called when acceleration_mode = ACCELERATION_MODE_MOTOR
        /// </summary>
        private void AccelerateMotor()
        {
            // now we need to handle changes in acceleration - negative vs. positive etc
            if (velocity >= 0)
            {
                // Acceleration is added in the direction of travel, so a negative value slows the
                // sprite whichever way it moves.
                velocity += acceleration;
                if (velocity > max_velocity)
                {
                    velocity = max_velocity;
                }
                else if (velocity < min_velocity)
                {
                    // Velocity is held at or above min_velocity, so with a nonzero MinVelocity
                    // motor mode never reaches zero here.
                    velocity = min_velocity;
                }
            }
            else
            {
                velocity -= acceleration;
                if (velocity < -max_velocity)
                {
                    velocity = -max_velocity;
                }
                else if (velocity > -min_velocity)
                {
                    velocity = -min_velocity;
                }
            }

            // if sprite has stopped, and not using auto min_velocity mode, motion object turns off
            // its update. When in motor mode, motion handlers usually keep the min_velocity 
            if (velocity == 0)
            {
                state = STATE_STOPPED;
            }
        }

        /// <summary>
        /// Optional acceleration trhust method will not limit minimum thrust to avoid having objects stop dead
        /// when in space for example. For Thrust... the acceleration is applied if acceleration is positive
        /// but reverse thrust is applied (using same logic as motor mode for values) if the acceleration
        /// is negative.
        /// </summary>
        private void AccelerateThrust()
        {
            // now we need to handle changes in acceleration - negative vs. positive etc
            velocity += acceleration;
            // Unlike motor mode, there is no minimum speed and velocity may pass through zero and
            // change sign; only the side the thrust pushes toward is capped.
            if (acceleration > 0)
            {
                if (velocity > max_velocity)
                {
                    velocity = max_velocity;
                }
            }
            else
            {
                if (velocity < -max_velocity)
                {
                    velocity = -max_velocity;
                }
            }
        }

        /// <summary>
        /// handles acceleration values on the next cycle, parent accelerate will validate
        /// and then caust this child method called when acceleration_mode = ACCELERATION_MODE_GRAV
        /// </summary>
        private void AccelerateGravity()
        {
			// handle motion event for going from going up to coming down...
			float old_v = velocity;

            // now we need to handle changes in acceleration - negative vs. positive etc
            velocity += acceleration;

			// if changing from negative to zero or positive its hit its apex, 
			// send a motion event if any
            if (old_v<0 && velocity >= 0)
            {
                MotionEvent(Actions.MinRange);
            }
			

            // Same clamping as motor mode, so min_velocity also keeps the gravity speed away from
            // zero in both directions.
            if (velocity >= 0)
            {
                if (velocity > max_velocity)
                {
                    velocity = max_velocity;
                }
                else if (velocity < min_velocity)
                {
                    velocity = min_velocity;
                }
            }
            else
            {
                if (velocity < -max_velocity)
                {
                    velocity = -max_velocity;
                }
                else if (velocity > -min_velocity)
                {
                    velocity = -min_velocity;
                }
            }
        }

        public override void Update()
        {
			// update position
			base.Update();
			// add velocity and bounce, etc
			UpdateWithoutResettingPosition();
        }

        private void Accelerate()
        {
            // validate acceleration value
            if (acceleration != 0)
            {
                // Nothing is done when acceleration is zero, so MinVelocity is not enforced until
                // some acceleration is set.
                switch (acceleration_mode)
                {
                    default:
                        // do nothing
                        return;
                    case ACCELERATION_MODE_MOTOR:
                        AccelerateMotor();
                        // Only motor mode reports Stop and hands over to the next motion from
                        // here; gravity and thrust keep running.
                        if (state == STATE_STOPPED)
                        {
                            MotionEvent(Actions.Stop);
                            ActivateNextMotion();
                        }
                        break;
                    case ACCELERATION_MODE_GRAVITY:
                        AccelerateGravity();
                        break;
                    case ACCELERATION_MODE_THRUST:
                        AccelerateThrust();
                        break;
                }
            }
        }

        /// <summary>
        /// Updates the position of the motion by the velocity and checks it against minrange and maxrange
        /// The code auto corrects the frame position in MoveBy by the size of the sprite boundaries if UseSpriteBounds
        /// is true (offsets the positions that edges touch min/max of when they are touching the edges but not technical
        /// BOTH true for full off screen wrap)
        /// </summary>
        protected internal void UpdateWithoutResettingPosition()
        {
            // A stopped motion moves no further until Velocity, Acceleration, Resistance or Reset
            // puts it back into the moving state.
            if (state == STATE_STOPPED ) return;

            Accelerate();

            // calculate resistive forces
            if (resistance != 1f)
            {
                // Resistance multiplies velocity each frame; with 0.5 a velocity of 8 goes 4, 2,
                // 1, 0.5, 0.25, 0.125, and then 0.0625 drops below 0.1 and stops.
                velocity *= resistance;
                if (Math.Abs(velocity) < .1f)
                {
                    state = STATE_STOPPED;
                    MotionEvent(Actions.Stop);
                    velocity = 0f;
                    return;
                }
            }

            // update according to velocity, not off-screen wrap
            if (velocity > 0)
            {
                // Only the onscreen step is capped; velocity keeps its full value for game logic.
                pos[CoordinateSpace.X] += velocity > max_onscreen_velocity?max_onscreen_velocity:velocity;
            }
            else if (velocity < 0)
            {
				pos[CoordinateSpace.X] += velocity < -max_onscreen_velocity ? -max_onscreen_velocity : velocity;
            }

            // max range handling -  use standard min and max predefined
            float min = this.MinRange;
            float max = this.MaxRange;
            // The ranges apply to the sprite position, so they are moved by the sprite edges to
            // make the edges touch the limits. In a Wrap with no bounces left the range is widened
            // instead, so the sprite leaves the screen fully before wrapping.
            if ( this.use_sprite_bounds)
            {
                // modify the minrange and maxrange because its calculated from the sprite position
                // not its edges, so used the height and width to adjust the positional artifacts
                switch (direction)
                {
                    case Directions.Horizontal:
                        if (this.Action == Actions.Wrap && this.bounce_count >= this.max_bounces)
                        {
                            min += (sprite.Bounds[0] - sprite.loc[0]);
                            max += (sprite.Bounds[2] + sprite.Bounds[0] - sprite.loc[0]);
                        }
                        else
                        {
                            min -= (sprite.Bounds[0] - sprite.loc[0]);
                            max -= (sprite.Bounds[2] + sprite.Bounds[0] - sprite.loc[0]);
                        }
                        break;
                    case Directions.Vertical:
                        if (this.Action == Actions.Wrap && this.bounce_count >= this.max_bounces)
                        {
                            min += (sprite.Bounds[1] - sprite.loc[1]);
                            max += (sprite.Bounds[3] + sprite.Bounds[1] - sprite.loc[1]);
                        }
                        else
                        {
                            min -= (sprite.Bounds[1] - sprite.loc[1]);
                            max -= (sprite.Bounds[3] + sprite.Bounds[1] - sprite.loc[1]);
                        }
                        break;
                }
            }
            else if (use_sprite_collision_bounds)
            {
                // modify the minrange and maxrange because its calculated from the sprite position
                // not its edges, so used the height and width to adjust the positional artifacts
                switch (direction)
                {
                    case Directions.Horizontal:
                        if (this.Action == Actions.Wrap && this.bounce_count >= this.max_bounces)
                        {
                            min += (sprite.CollisionBoundary.BoundingBox[0] - sprite.loc[0]);
                            max += (sprite.CollisionBoundary.BoundingBox[2] + sprite.CollisionBoundary.BoundingBox[0] - sprite.loc[0]);
                        }
                        else
                        {
                            min -= (sprite.CollisionBoundary.BoundingBox[0] - sprite.loc[0]);
                            max -= (sprite.CollisionBoundary.BoundingBox[2] + sprite.CollisionBoundary.BoundingBox[0] - sprite.loc[0]);
                        }
                        break;
                    case Directions.Vertical:
                        if (this.Action == Actions.Wrap && this.bounce_count >= this.max_bounces)
                        {
                            min += (sprite.CollisionBoundary.BoundingBox[1] - sprite.loc[1]);
                            max += (sprite.CollisionBoundary.BoundingBox[3] + sprite.CollisionBoundary.BoundingBox[1] - sprite.loc[1]);
                        }
                        else
                        {
                            min -= (sprite.CollisionBoundary.BoundingBox[1] - sprite.loc[1]);
                            max -= (sprite.CollisionBoundary.BoundingBox[3] + sprite.CollisionBoundary.BoundingBox[1] - sprite.loc[1]);
                        }
                        break;
                }
            }

            // Only a sprite heading toward the limit counts as a hit, so a sprite just bounced off
            // and still past the limit is not counted twice.
            if (pos[CoordinateSpace.X] <= min && velocity < 0)            // min range...
            {
                // process any bounces affected by the actions...
                ++this.bounce_count;
                // Int32.MaxValue means unlimited bounces, so that case skips the count check.
                if (this.bounce_count <= this.max_bounces || this.max_bounces == Int32.MaxValue)
                {
                    // bouncing is supported...
                    pos[CoordinateSpace.X] = (min + (min - pos[CoordinateSpace.X]));   // reverse the z dir for the next bounce
                    ApplyFriction();
                    // are we stopping?
                    if (this.state == STATE_STOPPED)
                    {
                        pos[CoordinateSpace.X] = min;
                        MotionEvent(Actions.Stop);
                        ActivateNextMotion();
                    }
                    // The velocity is forced positive to leave the lower limit; in gravity mode it
                    // may already have changed sign this frame.
                    velocity = Math.Abs(velocity);      // make it POSITIVE!!! (in case we are in Gravity mode it could have already flipped!

                    // process motion event
                    if (!MotionEvent(Actions.MinRange))
                    {
                        return;                // event handler will manage transition states...
                    }
                }
                else
                {
                    // we have no more bounces... force actions...
                    switch (this.Action)
                    {
                        case Actions.Stop:
                            pos[CoordinateSpace.X] = min;
                            if (MotionEvent(Actions.Stop))
                            {
                                velocity = 0;
                                acceleration = 0;
                                state = STATE_STOPPED;
                                ActivateNextMotion();
                            }
                            else
                            {
                                return;
                            }
                            break;
                        case Actions.Wrap:
                            float old_min = min;
                            if (MotionEvent(Actions.Wrap))
                            {
                                // The wrap is only applied while still heading toward the minimum;
                                // the position past the limit is carried over to the far side from
                                // max.
                                if (velocity < 0)
                                {
                                    pos[CoordinateSpace.X] = max + (pos[CoordinateSpace.X] - old_min);
                                }
                            }
                            else
                            {
                                return;             // event handler will manage transition states...
                            }
                            break;
                        default:
                            // With no bounces left and no Stop or Wrap, the lower limit is removed
                            // so the sprite can carry on.
                            MinRange = Int32.MinValue;      // unrestricted motion again...
                            if (!MotionEvent(Actions.Continue))
                            {
                                return;                // event handler will manage transition states...
                            };
                            break;
                    }
                }
            }
            else if (pos[CoordinateSpace.X] >= max && velocity >= 0)           // max range...
            {
                // process any bounces affected by the actions...
                this.bounce_count++;
                if (this.bounce_count <= this.max_bounces || this.max_bounces == Int32.MaxValue)
                {
                    ApplyFriction();
                    // bouncing is supported...
                    if (this.state != STATE_STOPPED && acceleration_mode == ACCELERATION_MODE_GRAVITY)
                    {
                        if (!MotionEvent(Actions.MaxRange))
                        {
                            return;                // event handler will manage transition states...
                        }

                        // swap velocity to opposite direction (will be in the other direction next frame!!!)
                        velocity = -velocity;

                        // recalculate the new expected position based on where it should have gone
                        float calc_vel = pos[CoordinateSpace.X] - max;
                        pos[CoordinateSpace.X] = max - calc_vel;

                        // if reversing directions due to gravity and the velocity is so tiny 
                        // and the acceleration is also going to the same direction, then
                        // reduce the velocity by the same amount as the acceleration because
                        // if it was :
                        //  position = 1462.6646, velocity = -0.01766967, acceleration = 0.0001
                        // position is position + velocity, so it reverse direction, but the
                        // acceleration is taking effect in that direction again, and is infinitely
                        // trapped between the max value, and the max value - (velocity + acceleration + acceleration + ...)
                        // so if this has happened on the reverse calculation, the adjust it so
                        // it wont happen (reset velocity by current acceleration)
                        if (Math.Abs(calc_vel/velocity) == 0 )
                        {
                            velocity -= acceleration;
                        }
                        UpdatePosition();   // because we are not going to go further in the loop...
                        return;
                    }

                    // Mirrors the overshoot inside the range: with max 100 and a position of 104
                    // the sprite moves to 96.
                    pos[CoordinateSpace.X] = max - (pos[CoordinateSpace.X] - max);      // reverse the z dir for the next bounce!
                    velocity = -velocity;

                    // are we stopping?
                    if (this.state == STATE_STOPPED)
                    {
                        pos[CoordinateSpace.X] = max;
                        UpdatePosition();
                        MotionEvent(Actions.Stop);
                        ActivateNextMotion();
                        return;
                    }

                    // process motion event

                    if (!MotionEvent(Actions.MaxRange))
                    {
                        return;                // event handler will manage transition states...
                    }
                }
                else
                {
                    // we have no more bounces... force actions...
                    switch (this.Action)
                    {
                        case Actions.Stop:
                            pos[CoordinateSpace.X] = max;
                            if (MotionEvent(Actions.Stop))
                            {
                                velocity = 0;
                                state = STATE_STOPPED;
                                ActivateNextMotion();
                            }
                            else
                            {
                                return;
                            }
                            break;
                        case Actions.Wrap:
                            float old_max = max;
                            if (MotionEvent(Actions.Wrap))
                            {
                                // The overshoot past max is carried over to min, so the sprite
                                // keeps its speed through the wrap.
                                if (velocity > 0)
                                {
                                    pos[CoordinateSpace.X] = min + (pos[CoordinateSpace.X] - old_max);
                                }
                            }
                            else
                            {
                                return;               // event handler will manage transition states...
                            }
                            break;
                        default:
                            MaxRange = Int32.MaxValue;      // unrestricted motion again...
                            if (!MotionEvent(Actions.Continue))
                            {
                                return;                // event handler will manage transition states...
                            };
                            break;
                    }
                }
            }

            // assign new position
            UpdatePosition();
        }

        /// <summary>
        /// Limits the velocity to the max bounds if the end is exceeded
        /// </summary>
        public void Limit()
        {
            // Snaps to the end the velocity points to; zero velocity counts as heading to
            // MinRange.
            if (Velocity > 0)
            {
                pos[CoordinateSpace.X] = MaxRange;
                UpdatePosition();
            }
            else
            {
                pos[CoordinateSpace.X] = MinRange;
                UpdatePosition();
            }
        }

        /// <summary>
        /// Property holds the maximum number of bounces
        /// </summary>
        public
        int MaxBounces
        {
            get { return max_bounces; }
            set { max_bounces = value; }
        }

        /// <summary>
        /// Property determines mthod of acceleration for this motion - use constants provided
        /// to set acceleration.
        /// </summary>
        public 
        int AccelerationMode
        {
            get { return acceleration_mode; }
            set { acceleration_mode = value; }
        }

        public
        int BounceCount
        {
            get { return bounce_count; }
            set { bounce_count = value; }
        }

        /// <summary>
        /// Returns/sets the maximum velocity for this motion - the maximum velocity an object will move at while accelerating. 
        /// In Motor mode this is really only useful if the acceleration value is a positive number.
        /// </summary>
        public
        float MaxVelocity
        {
            get { return max_velocity; }
            set { max_velocity = Math.Abs(value); }
        }

        /// <summary>
        /// Returns/sets the max onscreen velocity for this motion - the maximum velocity that Put's the sprite on screen per update cycle.
        /// its purpose is so you can move the velocity of an sprite very quickly by it wont appear onscreen
        /// as warping... i.e. a velocity of 2000 will move the sprite across a screen in 1/10th a second
        /// so each update cycle the sprite will wrap back to the other side after appearing and jump into
        /// warp factor and then back to normal. Using max_onscreen_velocity will let us smooth that out 
        /// without effecting game logic.
        /// </summary>
		public
		float MaxOnscreenVelocity
		{
			get { return max_onscreen_velocity; }
			set { max_onscreen_velocity = Math.Abs(value); }
		}

		/// <summary>
		/// Returns/sets the minimum velocity for this motion - for being in motor mode and is the slowest speed you can travel at, it will
		/// keep velocity at whatever is assigned unless acceleration goes to 0 and then the current sprite will stop momentarily.
		/// </summary>
		public
        float MinVelocity
        {
            get { return min_velocity; }
            set { min_velocity = Math.Abs(value); }
        }

        /// <summary>
        /// Returns/sets the acceleration of move by. acceleration is amount of acceleration at the current point.  If negative and in motor mode
        /// then will slow the currentmotion until it stops.  In Thruster mode will reverse applied thrust
        /// until sprite starts accelerating in the opposite direction.  In gravity mode (needs a value
        /// passed in through ApplyGravity) the velocity of the object will increase according to the 
        /// acceleration changes. (velocity*=acceleration)
        /// </summary>
        public
        float Acceleration
        {
            get { return acceleration; }
            // Setting acceleration restarts a stopped motion.
            set { acceleration = value; state = STATE_MOVING; }
        }

        /// <summary>
        /// If motion has stopped and is still active, you can reset
        /// the state to continue if you assign more velocity
        /// </summary>
        public
        float Resistance
        {
            get { return resistance; }
            set { resistance = Math.Abs(value); state = STATE_MOVING; }
        }

        /// <summary>
        /// Returns/sets the friction for this motion - friction will slow the velocity of an object down at the specified rate.  If you want to
        /// friction to slow down an object then you can handle the acceleration directly and leave friction
        /// alone, However if acceleration slows to 0 the object will keep going until friction gets it.
        /// Friction should be used as a standard resistance.
        /// </summary>
        public
        float Friction
        {
            get { return friction; }
            set { friction = value; }
        }

        public
        bool UseSpriteBounds
        {
            get { return use_sprite_bounds; }
            // The two bound modes rule each other out; turning one on turns the other off.
            set { use_sprite_bounds = value; if (use_sprite_bounds) use_sprite_collision_bounds = false; }
        }

        public
        bool UseSpriteCollisionBounds
        {
            get { return use_sprite_collision_bounds; }
            set { use_sprite_collision_bounds = value; if (use_sprite_collision_bounds) use_sprite_bounds = false; }
        }


        public override Directions SupportedDirections
        {
            get { return Directions.Horizontal | Directions.Vertical; }
        }

        public
        override float Velocity
        {
            get { return velocity; }
            set 
            { 
                velocity = value;
                state = STATE_MOVING; 
                // The new velocity is clamped to max_velocity in either direction.
                if (velocity < 0 && velocity < -max_velocity)
                {
                    velocity = -max_velocity;
                }
                else if (velocity > 0 && velocity > max_velocity)
                {
                    velocity = max_velocity;
                }
            }
        }

        public override Motion NextMotion
        {
            get
            {
                return this.next;
            }
            set
            {
                this.next = value;
                // Having a next motion forces the Stop action, since a hand over happens only when
                // the motion stops.
                if (value!=null)
                {
                    this.Action = Actions.Stop;
                }
            }
        }

        /// <summary>
        /// Use to start the motion again once it comes to rest... set motion to something other than zero...
        /// this is for the specialised use of reseting after a motion has reached its max/min value and then wants
        /// to move off in the opposite direction for example where it can keep the bounce info. Use Initializse to 
        /// fully reset the motion values properly - this does not zero out acceleration.
        /// </summary>
        public void Reset()
        {
            state = STATE_MOVING;
        }

        /// <summary>
        /// Resets the properties of Move By. Use this to fully clean Move By if you use pools.
        /// </summary>
        public
        override void Initialize()
        {
            base.Initialize();
            acceleration = 0;
            resistance = 1;
            max_onscreen_velocity = Int32.MaxValue;
            max_velocity = Int32.MaxValue;
            min_velocity = 0;
            friction = 0;
            bounce_count = 0;
            velocity = 0;
            max_bounces = Int32.MaxValue;
            // use_sprite_collision_bounds is not cleared here, so a pooled MoveBy can keep it from
            // its last use.
            use_sprite_bounds = false;
            acceleration_mode = MoveBy.ACCELERATION_MODE_MOTOR;
            state = STATE_MOVING;
        }

        public
        static
        void InitializePool(int capacity)
        {
            pool = new ObjectPool<MoveBy>("MOVEBY", capacity);
        }

        public
        static
        MoveBy FromPool()
        {
            // Objects from the pool are marked to go back to it by themselves; InitializePool must
            // have been called first.
            MoveBy m = pool.Get();
            m.PoolAutoRelease = true;
            return m;
        }

        public
        override
        void PoolRelease()
        {
            pool.Release(this);
        }
    }
}
