/*
 * Holds the state and plumbing shared by sprite motions: the sprite and direction bound by
 * Initialize, range limits, velocity, a chained next motion, and a two-slot position buffer. A
 * subclass may call base.Update to pull the sprite's coordinates into pos, change pos, then write
 * back with UpdatePosition or straight to sprite.loc. MotionEvent lets the sprite's observer
 * approve or cancel an action, and ActivateNextMotion puts the chained motion into this
 * direction's slot on the sprite. The parameterless Initialize and Release prepare the object for
 * pooling.
 */
using System;

namespace com.alremex.meat.motion
{
    /// <summary>
    /// Base class for all motions.  Motion is activated by Sprites and functions may vary depending on the type of Motion.
    /// </summary>
    public abstract class Motion : com.alremex.util.IPoolable {

        #region Data members

        protected com.alremex.meat.Sprite sprite;
        protected float velocity;
        protected float min_range;
        protected float max_range;
        /// <summary>
        /// Reset to 0 by Initialize and exposed read-only through State.
        /// </summary>
        protected int state;
        protected Actions action = com.alremex.meat.Actions.Continue;
        protected Directions direction;
        /// <summary>
        /// storage
        /// </summary>
        protected float[] pos = new float[2];
        /// <summary>
        /// Motion that ActivateNextMotion installs on the sprite; null means there is none.
        /// </summary>
        protected Motion next;

        #endregion

        /// <summary>
        /// The acceleration modes that Board sets by number: ADD is MoveBy's gravity mode and
        /// MULTIPLY its thrust mode.
        /// </summary>
        public static class Mode {
            public const int ADD = MoveBy.ACCELERATION_MODE_GRAVITY;
            public const int MULTIPLY = MoveBy.ACCELERATION_MODE_THRUST;
        }

        public Motion() {
            // int.MinValue and int.MaxValue mean no lower or upper limit; Brownian motion compares
            // against these values before bouncing.
            this.MinRange = int.MinValue;
            this.MaxRange = int.MaxValue;
        }

        //================ Functions ================
        #region Functions

        protected void ActivateNextMotion() {
            // Without a chained motion nothing happens. Otherwise the next motion replaces this
            // one in the sprite slot for this direction, for example HMotion for Horizontal.
            if (next == null) return;
            switch (direction) {
                case com.alremex.meat.Directions.Horizontal:
                    sprite.HMotion = next;
                    break;
                case com.alremex.meat.Directions.Vertical:
                    sprite.VMotion = next;
                    break;
                case com.alremex.meat.Directions.All:
                    sprite.Motion = next;
                    break;
            }
        }

        /// <summary>
        /// Must run before Update, UpdatePosition or MotionEvent, since all of them dereference
        /// sprite.
        /// </summary>
        public virtual void Initialize(com.alremex.meat.Sprite sprite, Directions direction) {
            this.sprite = sprite;
            this.direction = direction;
        }

        public abstract Directions SupportedDirections { get; }

        public virtual Actions Action { get { return action; } set { action = value; } }
        public virtual float MinRange { get { return min_range; } set { min_range = value; } }
        public virtual float MaxRange { get { return max_range; } set { max_range = value; } }
        public virtual float Velocity { get { return velocity; } set { velocity = value; } }
        public virtual Motion NextMotion { get { return next; } set { next = value; } }
        public Directions Direction { get { return direction; } }
        public int State { get { return state; } }

        public virtual void Update() {
            // Horizontal and Vertical both use pos[0]; only All uses pos[1]. Copying here picks up
            // any change other code made to the sprite's location since the last frame.
            switch (direction) {
                case Directions.Horizontal:
                    if (sprite.loc[0] != pos[0])
                        pos[0] = sprite.loc[0];
                    break;
                case Directions.Vertical:
                    if (sprite.loc[1] != pos[0])
                        pos[0] = sprite.loc[1];
                    break;
                case Directions.All:
                    if (sprite.loc[0] != pos[0])
                        pos[0] = sprite.loc[0];
                    if (sprite.loc[1] != pos[1])
                        pos[1] = sprite.loc[1];
                    break;
            }
        }

        /// <summary>
        /// Reverse of the copy in Update: pos[0] goes to x for Horizontal or to y for Vertical.
        /// </summary>
        protected void UpdatePosition() {
            switch (direction) {
                case Directions.Horizontal:
                    sprite.loc[0] = pos[0];
                    break;
                case Directions.Vertical:
                    sprite.loc[1] = pos[0];
                    break;
                case Directions.All:
                    sprite.loc[0] = pos[0];
                    sprite.loc[1] = pos[1];
                    break;
            }
        }

        protected internal bool MotionEvent(Actions action)
        {
            // Without an observer every action is allowed. Otherwise the observer's answer
            // decides, and false means the caller skips the action, as ResetPosition in Brownian
            // motion does.
            return null == sprite.observer || sprite.observer.motionEvent(sprite, this, action);
        }

        #endregion

        #region Interface::PerfObject
        /// <summary>
        /// Pool reset: restores unlimited ranges and clears state, chain and sprite; velocity,
        /// direction and action keep their values.
        /// </summary>
        public virtual void Initialize() {
            this.MinRange = int.MinValue;
            this.MaxRange = int.MaxValue;
            state = 0;
            next = null;
            sprite = null;
        }

        /// <summary>
        /// Drops only the sprite and chain references.
        /// </summary>
        public virtual void Release() {
            next = null;
            sprite = null;
        }

        public abstract void PoolRelease();
        #endregion
        #region Interface.IPoolable
        public bool PoolIsValid { get; set; }
        public bool PoolIsFree { get; set; }
        public bool PoolAutoRelease { get; set; }

        #endregion
    }
}
