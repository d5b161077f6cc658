using System;
using com.alremex.meat.util;
using com.alremex.meat.motion;

/*******************************************************************************************
 * 
 * Uses Vectors!
 * 
 **********************************************************************************************/

namespace com.alremex.meat.motion
{
    /// <summary>
    /// Class supports motion by velocity and angle (usually accelerated). The angle of the
    /// vector can be manually adjusted by angle, or may be attached to a target sprite to home in on.
    /// </summary>
    public
    class VectorMotion : Motion
    {
        private float max_velocity = Single.MaxValue;   // maximum velocity of this motion...  (optional as to to whether its a thrust/gravity condition)
        private float[] fp_scratch = new float[2];      // scratch array for handling floating points
        private MEATVector vector;                      // vector of this motion model
        private MEATVector gravity;                     // gravity vector if any
        private float[] target;                         // target point model
        private float acceleration;                     // acceleration Value
        private Sprite target_sprite;                   // sprite target for homing in...
        private float min_velocity;                     // min velocity for this model when accelerating...

        // states support stopping of moving along a motion event...
        public const int STATE_STOPPED = 1;     // conveyors etc want this when it reaches a stop...
        public const int STATE_MOVING = 2;      // moving...

        private static ObjectPool<VectorMotion> pool;          // pool of vector motions...

        public
        VectorMotion()
        {
            // A unit vector along +x, so a length set by Velocity always has a direction to use.
            vector = new MEATVector(1, 0);           // default - any other constructor should not change this!
        }

        public
        override 
        void Initialize(Sprite sprite, Directions direction)
        {
            base.Initialize(sprite, direction);
            // pos holds both axes here, unlike the one-axis motions.
            pos[CoordinateSpace.X] = sprite.loc[CoordinateSpace.X];
            pos[CoordinateSpace.Y] = sprite.loc[CoordinateSpace.Y];
            if (target != null)
            {
                // A target set before the sprite was attached is aimed at again from the sprite
                // position.
                SetTarget(target[CoordinateSpace.X], target[CoordinateSpace.Y]);
            }
        }

        public
        override 
        void Update()
        {
            // If the sprite was moved elsewhere, the motion takes up the new position, aims again
            // at any homing target and resumes.
            if ( sprite.loc[CoordinateSpace.X] != pos[CoordinateSpace.X] || sprite.loc[CoordinateSpace.Y] != pos[CoordinateSpace.Y])
            {
                // motion has been altered elsewhere... so we store the update
                // and restart the count...
                pos[CoordinateSpace.X] = sprite.loc[CoordinateSpace.X];
                pos[CoordinateSpace.Y] = sprite.loc[CoordinateSpace.Y];
                if (target_sprite != null)
                {
                    SetTarget(target_sprite.loc[CoordinateSpace.X], target_sprite.loc[CoordinateSpace.Y]);
                }
                state = STATE_MOVING;
            }
            if (state == STATE_STOPPED ) return;

            // accelarate first...
            if (acceleration != 0)
            {
                velocity += acceleration;
                if (velocity > max_velocity) velocity = max_velocity;
                // Acceleration never reverses the direction; a negative value brings the speed
                // down to the minimum velocity and holds it there.
                if (velocity < min_velocity) velocity = min_velocity;
                vector.Length = velocity;       
            }
            if (gravity != null)
            {
                // Gravity changes the direction as well as the speed, so velocity is read back
                // from the new length.
                vector.Vector = vector.Add(gravity);
                velocity = vector.Length;
            }
            if (target_sprite != null)
            {
                // The vector is aimed again only when the target has moved, and always from the
                // present position.
                if (target[CoordinateSpace.X] != target_sprite.loc[CoordinateSpace.X] || target[CoordinateSpace.Y] != target_sprite.loc[CoordinateSpace.Y])
                {
                    SetTarget(target_sprite.loc[CoordinateSpace.X], target_sprite.loc[CoordinateSpace.Y]);
                }
            }
            float[] temp = vector.Vector;
            pos[CoordinateSpace.X] +=temp[CoordinateSpace.X];
            pos[CoordinateSpace.Y] +=temp[CoordinateSpace.Y];

            UpdatePosition();
        }

        public
        override 
        Directions SupportedDirections
        {
            get { return Directions.All; }
        }

        public
        float MaxVelocity
        {
            get { return max_velocity; }
            set { max_velocity = Math.Abs(value); }
        }

        public
        float MinVelocity
        {
            get { return min_velocity; }
            set { min_velocity = Math.Abs(value); }
        }

        public
        float Acceleration
        {
            get { return acceleration; }
            set { acceleration = value; state = STATE_MOVING;  }
        }

        public
        override 
        float Velocity
        {
            get { return velocity;  }
            // Only the length changes; the direction comes from the vector.
            set { velocity = Math.Abs(value); vector.Length = velocity;  state = STATE_MOVING; }
        }


        public
        float[] Vector
        {
            get { return vector.Vector; }
            set
            {
                vector.Vector = value;
                velocity = vector.Length;
                state = STATE_MOVING; 
            }
        }

        public
        float[] NormalisedVector
        {
            get { return vector.Normalized; }
            set
            {
                vector.Vector = value;
                vector.Normalize();
                // Only the direction is taken from the given value; the length is kept at the
                // present velocity.
                vector.Length = velocity;
                state = STATE_MOVING;
            }
        }

        /// <summary>
        /// Returns a 2 element float representing the target coordinates
        /// </summary>
        public
        float[] Target
        {
            get { return target; }
            set
            {
                this.SetTarget(value[0], value[1]);
            }
        }

        /// <summary>
        /// Sets the x and y coordinate of a target for this motion.
        /// This will cause the Vector to point at this target.
        /// </summary>
        /// <param name="x">The x coordinate of the target</param>
        /// <param name="y">The y coordinate of the target</param>
        public
        void SetTarget(float x, float y)
        {
            if (target == null) target = new float[2];
            target[CoordinateSpace.X] = x;
            target[CoordinateSpace.Y] = y;
            // The vector is aimed from the sprite's present position, so its length is set after
            // aiming.
            vector.Origin = pos;                                // the origin is whereever this sprite is now...
            vector.MoveEndPoint(x, y);                          // the vector endpoint is where the target caould be
            vector.Length = velocity;                           // must be same length as whatever the velocity is!
            state = STATE_MOVING;
        }

        /// <summary>
        /// Reflects this vector on the orthogonal represented by another vector.
        /// I.e. the 2 vectors share a tail and this one's endpoint is flipped
        /// to be the same distance on the other side of the other vector 
        /// endpoint, spanning the angle.
        /// </summary>
        /// <param name="v"></param>
        public
        void Reflect(MEATVector v)
        {
            vector.Reflection(fp_scratch, v);
            vector.SetVector(fp_scratch[CoordinateSpace.X], fp_scratch[CoordinateSpace.Y]);
        }

        /// <summary>
        /// Rotates the vector around its Origin by a find grained angle value passed in (in Degrees)
        /// </summary>
        public
        float Angle
        {
            get { return vector.Angle; }
            set { vector.Angle = value; }
        }

        /// <summary>
        /// Assigns a target sprite to home in on - the motion model will
        /// recalulcate a trajectory of the target sprite can keep up
        /// with the model.
        /// </summary>
        public
        Sprite TargetSprite
        {
            set
            {
                target_sprite = value;
                state = STATE_MOVING;
                // A null value throws here, so homing cannot be turned off through this setter.
                SetTarget(target_sprite.loc[CoordinateSpace.X], target_sprite.loc[CoordinateSpace.Y]);
            }
            get { return target_sprite;  }
        }

        public
        MEATVector Gravity
        {
            set { gravity = value; }
            get { return gravity;  }
        }

        public
        void AddVector(MEATVector v)
        {
            vector.Vector = vector.Add(v);
        }

        /// <summary>
        /// Forces this motion to reset itself with default time values.
        /// </summary>
        public
        override 
        void Initialize()
        {
            base.Initialize();
            gravity = null;
            target = null;
            acceleration = 0;
            target_sprite = null;
            // This resets to Int32.MaxValue, while a new object starts at Single.MaxValue; both
            // act as no limit.
            max_velocity = Int32.MaxValue; 
            min_velocity = 0;
            // The direction is reset to +x, as in the constructor.
            vector[0] = 1;
            vector[1] = 0;

        }

        /// <summary>
        /// Releases allocated memory held by references
        /// </summary>
        public
        override
        void Release()
        {
            base.Release();
            gravity = null;
            target = null;
            target_sprite = null;
        }

        public
        static
        void InitializePool(int capacity)
        {
            pool = new ObjectPool<VectorMotion>("VECTORMOTION", capacity);
        }

        public
        static
        VectorMotion FromPool()
        {
            VectorMotion m = pool.Get();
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
