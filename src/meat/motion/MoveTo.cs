using System;
using com.alremex.meat.util;

namespace com.alremex.meat.motion
{
    /// <summary>
    /// This class is a useful class to move a single sprite around a single axis.
    /// </summary>
    public
    class MoveTo : Motion
    {
        /// <summary>
        /// In 2D (All) mode this motion drives x and a partner MoveTo drives y; the partner raises
        /// no events so each event is reported once.
        /// </summary>
        private MoveTo partner;         // a link to the 1D class if this one is operating in 2D mode
        private Tween tween;
        private Tween.TweenAlgorithm algorithm;
        private int n_frames;
        private double av_speed;
        private double abs_av_speed;
        private double stop;
        private float stop_y;
        private bool reset_tween;
        private bool events;
        private int max_iterations = Int32.MaxValue;

        // states support stopping of moving along a motion event...
        public const int STATE_STOPPED = 1;     // conveyors etc want this when it reaches a stop...
        public const int STATE_MOVING = 2;      // moving...

        private static ObjectPool<MoveTo> pool;          // pool of move tos...

        /// <summary>
        /// Constructor
        /// </summary>
        public
        MoveTo()
        {
            action = Actions.Stop;
            state = STATE_STOPPED;
            events = true; 
        }

        /// <summary>
        /// Initialize is a Factory method that sets up
        /// this motion to operate on some prescribed sprite and
        /// axis (e.g. sprite.loc[0] or loc[1]).
        /// </summary>
        /// <param name="sprite">the object this motion operates upon.</param>
        /// <param name="direction">the axis upon which to operate: Z or Y, for example.</param>
        public
        override
        void Initialize(Sprite sprite, Directions direction)
        {

            base.Initialize(sprite, direction);

            // A Move called before Initialize has its target saved already, so the motion starts
            // moving once it has a sprite.
            if (state == STATE_STOPPED && tween != null)
            {
                state = STATE_MOVING;
            }

            // special case of using both when we need 2 Motions...
            if (direction ==Directions.All)
            {
                partner = new MoveTo();
                partner.events = false; // events managed by parent object
                partner.Initialize(sprite, Directions.Vertical);
                if (state == STATE_MOVING)
                {
                    // The partner gets the stored y target; x is ignored since it works on the
                    // vertical axis.
                    partner.Move(0, stop_y, n_frames, algorithm);
                }
                partner.Action = action;
            }

            // Building the tween is left to the next Update, once the sprite position is known.
            reset_tween = true;
        }

        public
        void ResetTween()
        {
            // Each rebuilt tween starts from where the sprite is now, so moves made elsewhere are
            // kept.
            pos[0] = GetStartingPosition();

            if (tween == null)
            {
                if (direction == Directions.Horizontal ||
                    direction == Directions.All)
                {
                    tween = new Tween(pos[0], stop, n_frames, algorithm);
                }
                else 
                {
                    tween = new Tween(pos[0], stop_y, n_frames, algorithm);
                }
            }
            else
            {
                tween.Algorithm = algorithm;
                tween.Start = pos[0];
                if (direction == Directions.Horizontal ||
                    direction == Directions.All)
                {
                    tween.Stop = stop;
                }
                else
                {
                    tween.Stop = stop_y;
                }
            }

            SetTweenAction();
            tween.MaxIterations = max_iterations;
            tween.Duration = n_frames;
            tween.ActionsDelegate = new Tween.TweenActionsDelegate(TweenAction);
            tween.Reset();

            if (partner != null)
            {
                // In 2D mode the average speed is split between the axes, so both reach the target
                // along a straight line.
                Calculate2dAverageSpeed();
            }
            else
            {
                tween.AverageSpeed = av_speed;
            }

            reset_tween = false;
        }

        private
        void SetTweenAction()
        {
            if (tween == null) return;

            Actions t = action;

            switch (t)
            {
                // Die ends the tween the same way Stop does; the kill is handled in TweenAction.
                case Actions.Die:
                case Actions.Stop:
                    t = Actions.Stop;
                    break;
            }
            tween.Action = t;
        }

        /// <summary>
        /// Update() manages and reports on the tweening's progress.
        /// To be called usually once for each update of the movie.
        /// </summary>
        public
        override
        void Update()
        {
            // synch with the sprite that might have been moved by other parts of the logic...

			if (direction == Directions.Horizontal || direction == Directions.All)
			{
				// If other code moved the sprite, the tween is rebuilt from the new position on
				// this update.
				if ( sprite.loc[0] != pos[0])
				{
					pos[CoordinateSpace.X] = sprite.loc[0];
					reset_tween = true;
				}
			}

			// For vertical motion pos[X] holds the y value, since this motion tracks a single axis
			// in pos[0].
			if (direction == Directions.Vertical && sprite.loc[1] != pos[CoordinateSpace.X])
			{
				pos[CoordinateSpace.X] = sprite.loc[1];
				reset_tween = true;
			}

            // The position is synced even when stopped, so a later restart begins from the right
            // place.
            if (state == STATE_STOPPED) return;

            if (reset_tween) this.ResetTween();
            if (partner != null)
            {
                partner.Update();
            }

            pos[0] = (float)(tween.NextValue);          // update actual position
            switch (this.direction)
            {
                case Directions.Horizontal:
                case Directions.All:
                    sprite.loc[0] = pos[0];
                    break;
                case Directions.Vertical:
                    sprite.loc[1] = pos[0];
                    break;
            }
        }

        public
        void TweenAction(Actions a)
        {
            switch (a)
            {
                case Actions.Stop:
                    // Die kills the sprite without moving to the stopped state, reporting the
                    // event or starting the next motion.
                    if (action == Actions.Die)             // manage Die action on a completed tween (die implies stop)
                    {
                        if (events)
                        {
                            sprite.kill();
                        }
                        break;
                    }
                    state = STATE_STOPPED;
                    if (events)
                    {
                        // A false result from the handler means it handles what comes next, so no
                        // next motion is started here.
                        if (!MotionEvent(action)) break;
                    }
                    ActivateNextMotion();
                    break;
                case Actions.Wrap:
                case Actions.Reverse:
                    if (events)
                    {
                        MotionEvent(action);
                    }
                    break;
            }
        }

        private void Calculate2dAverageSpeed()
        {
            // figure newer percentage for each axis
            if (sprite == null || abs_av_speed==0) return;
            MEATVector m = new MEATVector(((float)(stop)) - sprite.loc[0], stop_y-sprite.loc[1]);
            float[] v = m.Normalized;
            // For example, a speed of 10 toward a target at (30, 40) from the origin gives 6 per
            // frame on x and 8 on y.
            av_speed = v[0] * abs_av_speed;
            tween.AverageSpeed = av_speed;          // assign

            partner.AverageSpeed = v[1] * abs_av_speed;     // assign to partner
        }

        public
        override 
        Directions SupportedDirections
        {
            get
            {
                return Directions.Horizontal | Directions.Vertical | Directions.All;
            }
        }

        public float Target 
        {
            get 
            {
                return (float)(tween.Stop); 
            }
        }

        public
        double AverageSpeed
        {
            set 
            { 
                // The unsigned speed is kept in abs_av_speed so that the 2D split can be redone
                // from it when the direction changes.
                abs_av_speed = value;
                av_speed = value;
                reset_tween = true;
            }
            get { return av_speed; }
        }

        /// <summary>
        /// Tells this motion to Move the sprite to another position, starting from where it is, in a 
        /// number of frames from the current frame using the linear algorithm.
        /// </summary>
        /// <param name="target">the target position (on the axis being operated upon).</param>
        /// <param name="n_frames">the number of frames allotted for the Move.</param>
        public
        void Move(float target, int n_frames)
        {
            Move(target, 0, n_frames);
        }

        /// <summary>
        /// Tells this motion to Move the sprite to some target, starting from where it is, in a number of frames 
        /// from the current frame, using the linear algorithm. Applies to dual motion.
        /// </summary>
        /// <param name="target_x"></param>
        /// <param name="target_y"></param>
        /// <param name="n_frames"></param>
        public
        void Move(float target_x, float target_y, int n_frames)
        {
            if (algorithm == null)
            {
                algorithm = new Tween.TweenAlgorithm(Tween.Linear);
            }
            Move(target_x, target_y, n_frames, algorithm);
        }

        /// <summary>
        /// Tells this motion to Move the sprite to another position, starting from where it is, in a 
        /// number of frames from the current frame using the algorithm provided.
        /// </summary>
        /// <param name="target">the target position (on the axis being operated upon).</param>
        /// <param name="n_frames">the number of frames allotted for the Move.</param>
        /// <param name="algorithm">the tweening algorithm to use for the Move.</param>
        public
        void Move(float target_x, float target_y, int n_frames, Tween.TweenAlgorithm algorithm)
        {
            this.algorithm = algorithm;
            this.stop = target_x;
            this.stop_y = target_y;
            this.n_frames = n_frames;
            state = STATE_MOVING;
            reset_tween = true;  
            if (partner != null)
            {
                 // The x target of 0 is not used by the partner, which tracks only the vertical
                 // axis.
                 partner.Move(0, target_y, n_frames, algorithm);
            }
        }

        public
        override 
        Actions Action
        {
            get
            {
                return this.action;
            }
            set
            {
                action = value;
                SetTweenAction();
                if (this.partner != null)
                {
                    this.partner.Action = value;
                }
            }
        }

        public int Duration
        {
            get { return tween.Duration; }
        }
        
        public
        int CurrentFrame
        {
            get { return tween.CurrentFrame; }
            set 
            {
                // The tween is built now so a frame can be set before the first Update.
                if (tween == null) this.ResetTween();
                tween.CurrentFrame = value; 
                if (partner != null)
                {
                    partner.CurrentFrame = value;
                }
            }
        }

        public
        float DestinationX
        {
            get
            {
                if (
                    direction == Directions.Horizontal ||
                    direction == Directions.All )
                {
                    return (float)stop;
                }
                throw new Exception("Can't call DestinationX when motion is vertical.");
            }
        }

        public
        float DestinationY
        {
            get
            {
                if (
                    direction == Directions.Vertical ||
                    direction == Directions.All)
                {
                    return stop_y;
                }
                throw new Exception("Can't call DestinationY when motion is horizontal.");
            }
        }

        public
        int MaxIterations
        {
            get
            {
                return max_iterations;
            }
            set
            {
                max_iterations = value;
                if (tween != null)
                {
                    tween.MaxIterations = value; 
                }
                if (partner != null)
                {
                    partner.MaxIterations = value;
                }
            }
        }

        private
        float GetStartingPosition()
        {
            switch (direction)
            {
                case Directions.Horizontal:
                case Directions.All:
                    return sprite.loc[0];
                case Directions.Vertical:
                    return sprite.loc[1];
            }
            // -1 is given for a direction that has no single axis.
            return -1;
        }

        public
        override 
        void Initialize()
        {
            base.Initialize();
            partner = null;
            tween = null;
            algorithm = null;
            n_frames = 0;
            max_iterations = Int32.MaxValue;
            av_speed = 0;
            abs_av_speed = 0;
            stop = 0;
            stop_y = 0;
            reset_tween = false;
            // Cleared and then set again, so a pooled object ends up with events on, as a new one
            // does.
            events = false;
            action = Actions.Stop;
            state = STATE_STOPPED;
            events = true;
        }

        public
        override
        void Release()
        {
            base.Release();
            partner = null;
            tween = null;
            algorithm = null;
        }

        public 
        static 
        void InitializePool(int capacity)
        {
            pool = new ObjectPool<MoveTo>("MOVETO", capacity);
        }

        public
        static
        MoveTo FromPool()
        {
            MoveTo m = pool.Get();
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
