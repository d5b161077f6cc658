using System;

namespace com.alremex.meat.motion
{
    /// <summary>
    /// Moves a sprite around according to changed heading and
    /// a constant speed. Leaving the range will result in a "bounce".
    /// </summary>
    public class BrownianMotion : com.alremex.meat.motion.Motion
    {
        private com.alremex.meat.MEATVector vector;
        /// <summary>
        /// Counts updates since the last start; reaching time_limit stops the motion.
        /// </summary>
        private int timer;
        private static com.alremex.meat.util.ObjectPool<BrownianMotion> pool;

        /// <summary>
        /// float.MinValue marks the origin as unset; Update records the sprite position as origin
        /// the first time it runs.
        /// </summary>
        private float org_x = float.MinValue;
        private float org_y = float.MinValue;
        private int time_limit = int.MaxValue;
        private bool is_stopped = true;

        public BrownianMotion() {
            

        }
        /// <summary>
        /// Used to get if the motion effect is stopped.
        /// </summary>
        /// <return> isStopped
        /// <type>
        /// boolean
        /// </type>
        /// </return>
        public bool IsStopped() {
            return is_stopped;
        }

        /// <summary>
        /// Setting a limit restarts the count; int.MaxValue turns the timer off.
        /// </summary>
        public int TimeLimit {
            set {
                time_limit = value;
                timer = 0;
            }
            get {
                return time_limit;
            }
        }

        /// <summary>
        /// Method for constructor, starts the motion.
        /// </summary>
        /// <param name="sprite">
        /// sprite that is moving
        /// </param>
        /// <param name="direction">
        /// moving range defined in which direction
        /// </param>
        override public void Initialize(com.alremex.meat.Sprite sprite, com.alremex.meat.Directions direction) {
            base.Initialize(sprite, direction);

            // Only all-direction motion needs a heading vector, and an existing one is kept across
            // reinitialisation.
            if (direction == Directions.All && vector == null)
                vector = new MEATVector(0, -1);
            org_x = sprite.loc[0];
    	    org_y = sprite.loc[1];

            // The motion runs only with a positive time limit and either a non-zero velocity or
            // Random type; otherwise it stays stopped until Restart.
            if (TimeLimit > 0) {
            if (this.Velocity != 0 || this.Type == BrownianMotionType.Random) {
                is_stopped = false;
            }
                else {
                    is_stopped = true;
                }
            }
            else {
           		is_stopped = true;
        	}
  
        }

        /*
        restart movie clip bouncing from the point where it stops
        */
        public void Restart() {
            timer = 0;
            is_stopped = false;
        }
        
        /*
        * (non-Javadoc)
        * @see com.alremex.meat.motion.Motion#update()
        */
        override public void Update() {
            base.Update();
    		// stop updating until restart called
    		if (is_stopped)
    			return;
    		
    		// set initial position to zero origin
    		if (org_x == float.MinValue) {
    			org_x = sprite.loc[0];
    			org_y = sprite.loc[1];
    		}
    		
    		//if time mechansim is on
    		if (time_limit < int.MaxValue) {
        		timer += 1;

        		//stops changing locations and resets to original
                if (timer == time_limit) {
                    ResetPosition();
                    is_stopped = true;
                    return;
                }
            }
            
            if (Type == BrownianMotionType.Random) {
                switch (direction) {
                    case Directions.Horizontal:
                    case Directions.Vertical:
                        UpdateOneAxis();
                        break;
                    case Directions.All:
                        UpdateBothAxis();
                        break;
                }
            } else { // jumpy movement
	            // Jumpy mode flips the axis between MinRange and MaxRange each update; All
	            // direction has no case here and does not move.
	            switch (direction) {
	                case Directions.Horizontal:
	            		if (sprite.loc[0] != MinRange)
	                        sprite.loc[0] = MinRange;
	                    else
	                        sprite.loc[0] = MaxRange;
	        	        break;
	                case Directions.Vertical:
	            		if (sprite.loc[1] != MinRange)
	                        sprite.loc[1] = MinRange;
	                    else
	                        sprite.loc[1] = MaxRange;
	                    break;
	            }        	
            }
        }
        
        /*
        * private function used to help reset position
        */
        private void ResetPosition() {
            switch (direction) {
            	case Directions.Horizontal:
            		// The observer can veto the reset by returning false; the motion still stops.
            		if (MotionEvent(Actions.Stop))
                		sprite.loc[0] = org_x;
                	break;
            	case Directions.Vertical:
            		if (MotionEvent(Actions.Stop))
                		sprite.loc[1] = org_y;
        			break;
            	case Directions.All:
            		if (MotionEvent(Actions.Stop)) {
                		sprite.loc[0] = org_x;
                		sprite.loc[1] = org_y;
                	}
            		break;
            }
        }
        
        /* 
        * private method to update both of x and y axls
        */ 
        private void UpdateBothAxis() {
    		// Each step turns the heading by a random angle, then moves Velocity along it.
    		vector.Rotate(Movie.randRange(360));
    		pos[0] += vector[0] * Velocity;
    		pos[1] += vector[1] * Velocity;
    		
    		//update when particle is out of lower range
    		if (MinRange > int.MinValue ) {
            	float tmin = org_x + MinRange;
            	if (pos[0] < tmin)
                   	pos[0] = tmin + (tmin - pos[0]);
            	tmin = org_y + MinRange;
            	if (pos[1] < tmin)
                   	pos[1] = tmin + (tmin - pos[1]);
            }
            
            //is out of upper range
            if (MaxRange < int.MaxValue) {
            	if (pos[0] >org_x + MaxRange)
                   	pos[0] = org_x + MaxRange - (pos[0] - (org_x+MaxRange));
            	if (pos[1] > org_y +MaxRange)
                   	pos[1] = org_y + MaxRange - (pos[1] - (org_y+MaxRange));
            }
            
        	sprite.loc[0] = pos[0];
        	sprite.loc[1] = pos[1];
        }
        
        
        /* 
        * private method to update one of x and y axls
        */ 
        private void UpdateOneAxis() {
            if (Movie.randRange(2) == 0)
                pos[0] += Velocity;
            else
                pos[0] -= Velocity;
            // Here the ranges are absolute coordinates, reflected the same way: MaxRange 200, pos
            // 205 becomes 195.
            if (pos[0] < MinRange)
                pos[0] = MinRange + (MinRange - pos[0]);
            if (pos[0] > MaxRange)
                pos[0] = MaxRange - (pos[0] - MaxRange);

            // pos[0] holds the single axis value for both horizontal and vertical motion.
            if (direction == Directions.Vertical)
                sprite.loc[1] = pos[0];
            else
                sprite.loc[0] = pos[0];

        }

        override public Directions SupportedDirections {
            get { return Directions.Horizontal | Directions.Vertical | Directions.All; }
        }

        /// <summary>
        /// Which type of bm to do.
        /// </summary>
        public BrownianMotionType Type { get; set; }

        /// <summary>
        /// Resets pooled state, including Type back to Random and the origin back to unset.
        /// </summary>
        override public void Initialize() {
            base.Initialize();
            org_x = float.MinValue;
            org_y = float.MinValue;
            this.timer = 0;
            this.time_limit = Int32.MaxValue;
            this.Type = BrownianMotionType.Random;
        }

        public static void InitializePool(int capacity) {
            pool  = new com.alremex.meat.util.ObjectPool<BrownianMotion>("BROWNIANMOTION", capacity);
        }
    
        public static BrownianMotion FromPool() {
            var t = BrownianMotion.pool.Get();
            // Objects from the pool are marked for automatic release.
            t.PoolAutoRelease = true;
            return t;
        }

        override public void PoolRelease() {
            pool.Release(this);
        }


    }
}
