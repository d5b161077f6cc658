/*
 * Drives one coordinate of a sprite along a sine wave, so a horizontal and a vertical instance
 * together trace an ellipse. pos[0] holds an angle in degrees, not a coordinate. Each Update
 * advances the angle by the velocity, or takes it from the position tween, and refreshes radius
 * and centre from their tweens. It then maps the angle to centre + radius * sin(angle), shifting
 * the angle by -90 in the vertical case. With an observer attached, crossing 90, 180, 270 or the
 * 0/360 wrap raises a motion event that can cancel that frame's move.
 */
using System;
using System.Linq;

namespace com.alremex.meat.motion
{
    public class ElipticalMotion : Motion {

        /// <summary>
        /// Degrees-to-radians factor, pi / 180; for example 90 * d2r is about 1.5708.
        /// </summary>
        const float d2r = (float)System.Math.PI / 180.0f;

        private float radius;
        /// <summary>
        /// float.MinValue marks the centre as unset, so Initialize takes it from the sprite's
        /// current coordinate; a centre assigned before Initialize is kept.
        /// </summary>
        private float centre = float.MinValue;

        /// <summary>
        /// When set, each tween replaces its value once per Update with NextValue; a null tween
        /// leaves the assigned value in place.
        /// </summary>
        private com.alremex.meat.Tween tween_radius;
        private com.alremex.meat.Tween tween_centre;
        private com.alremex.meat.Tween tween_velocity;
        private com.alremex.meat.Tween tween_position;
        
        private static com.alremex.meat.util.ObjectPool<ElipticalMotion> pool;

        public ElipticalMotion() {
            // Int32.MinValue in pos[0] marks the angle as unset; Initialize then starts it at 0
            // degrees, while an angle set earlier through Degrees is kept.
            pos[0] = Int32.MinValue;
        }

        /// <summary>
        /// Binds the sprite, fills in an unset angle and centre, then places the sprite through
        /// ResetLocation so it sits on the curve before the first Update. Example: horizontal,
        /// radius 20, sprite x 100, angle unset: centre becomes 100, angle 0, sin 0, so x stays
        /// 100.
        /// </summary>
        override public void Initialize(com.alremex.meat.Sprite sprite, com.alremex.meat.Directions direction) {
            base.Initialize(sprite, direction);
            
            //position angle starts at origin / zero
            if (pos[0] == int.MinValue)
                Degrees = 0;
    	    
        	//x = a+(sin t) * r
        	if (direction == Directions.Horizontal) {
	            if (centre == float.MinValue)
    	           centre = sprite.loc[0];
            }
            else {
	            if (centre == float.MinValue)
    	           centre = sprite.loc[1];                
	        }

            ResetLocation();
        }


        public com.alremex.meat.Tween TweenCentre {
            set {
                tween_centre = value;
            }
            get {
                return tween_centre;
            }
        }

        public com.alremex.meat.Tween TweenRadius {
            set {
                tween_radius = value;
            }
            get {
                return tween_radius;
            }
        }

        public com.alremex.meat.Tween TweenVelocity {
            set {
                tween_velocity = value;
            }
            get {
                return tween_velocity;
            }
        }

        public com.alremex.meat.Tween TweenPosition {
            set {
                tween_position = value;
            }
            get {
                return tween_position;
            }
        }

        /*
        * degrees to radians
        */
        private float DegreesToRadians(float d) {
            return d * d2r;
        }
        
        /*
        * sprite update 
        */
        public override void Update() {
    		//motion storage
    		float iCurY = pos[0];
    		// Both keep last frame's angle: iBeforeY stays raw to show the direction of travel,
    		// while iCurY is shifted and wrapped below in the same way as the new angle.
    		float iBeforeY = iCurY;

            // base.Update is not called, since it would copy the sprite's coordinate into pos[0],
            // which here is the angle. Velocity is in degrees per frame; a velocity tween
            // overrides it before it is added.
            if (tween_velocity != null)
                velocity = (float) tween_velocity.NextValue;
            pos[0] += velocity;

            // A position tween sets the angle outright, discarding the velocity step just added.
            if (tween_position != null)
                pos[0] = (float)tween_position.NextValue;

    		if (tween_radius != null)
    			radius = (float)tween_radius.NextValue;

    		if (tween_centre != null)
    			centre = (float)tween_centre.NextValue;

    		//update position based on movement
    		float position = 0;
            switch (direction) {
                case Directions.Horizontal:
    		        position = this.CalculatePosition(pos[0]);
    		        break;
                case Directions.Vertical:
                    // The -90 shift means that at angle 0, sin(-90) = -1 puts the sprite at centre
                    // - radius, and at angle 90 it is back at the centre.
                    position = this.CalculatePosition(pos[0] - 90);
    		        break;
            }
    		
            //ANGLE EVENT IMPLEMENTATION ==========================
            if (direction != Directions.All && sprite.observer != null) {

                // Angles are compared in [0, 360). The C# % operator keeps the dividend's sign, so
                // -30 % 360 is -30, which is then raised to 330.
                float current_angle = pos[0];
                if (direction == Directions.Vertical) {
                    current_angle -= 90;
                    iCurY -= 90;
                }

                current_angle = current_angle % 360;
                iCurY = iCurY % 360;
                if (current_angle < 0) {
                    current_angle = 360 + current_angle;
                    iCurY = 360 + iCurY;
                }

                //Center if angle just hit 180
                if ((pos[0] > iBeforeY && current_angle < iCurY)
                    || (pos[0] < iBeforeY && (current_angle > iCurY || current_angle==0))
                    || (iCurY < 180 && current_angle>= 180)
                    || (iCurY > 180 && current_angle <= 180)) {
                    // Center fires on crossing 180 or on wrapping past 0/360 either way. Example:
                    // 355 to 365 wraps to 5, which is below 355 while moving up, so Center fires.
                    // If the observer returns false the frame ends before the sprite moves, though
                    // the angle has already advanced.
                    if (!sprite.observer.motionEvent(sprite, this, Actions.Center))
                        return;
                }
                //MaxRange if angle just hit 90
                else if ((iCurY < 90 && current_angle >=90)
                    || (iCurY > 90 && current_angle <=90)) {
                    // MaxRange fires on crossing 90, such as 85 to 95, but only when no Center
                    // condition matched; the else chain raises at most one event per frame.
                    if (!sprite.observer.motionEvent(sprite, this, Actions.MaxRange))
                        return;                    
                }
                else if ((iCurY < 270 && current_angle >= 270)
                    || (iCurY > 270 && current_angle <= 270)) {
                    // MinRange fires on crossing 270; in the vertical case these angles are
                    // measured after the -90 shift.
                    if (!sprite.observer.motionEvent(sprite, this, Actions.MinRange))
                        return;                    
                }
            }

            //ANGLE EVENT IMPLEMENTATION END======================   
            switch (direction) {
                case Directions.Horizontal:
                    sprite.loc[0] = position;
                    break;
                case Directions.Vertical:
                    sprite.loc[1] = position;
                    break;
            }
    		
        }
            
        
        /*
        * calulate position formula
        */
        private float CalculatePosition(float degrees) {
            // Example: radius 50, centre 100, degrees 90 gives 100 + 50 * sin(pi/2) = 150; degrees
            // 270 gives 50.
            var radians = DegreesToRadians(degrees % 360);
            radians = (float)System.Math.Sin(radians);
            radians = this.radius * radians;
            radians = this.centre + radians;
       		return radians;
        }

        /*
        * reset location - call when angle switches from 0 to 360 or 360 to 0 
        */
        private void ResetLocation() {
            // Same angle-to-coordinate mapping as Update, but it raises no events; Initialize uses
            // it to snap the sprite onto the curve.
            float radians = 0;
            switch (direction) {
                case Directions.Horizontal:
			        radians = this.CalculatePosition(pos[0]);
                    sprite.loc[0] = radians;
                    break;
                case Directions.Vertical:
                    radians = this.CalculatePosition(pos[0] - 90);
                    sprite.loc[1] = radians;
                    break;
            }
        }

		/*
		* getting degrees mehthod
		*/
		public float Degrees {
            // The raw angle is not wrapped, so it can grow past 360 as velocity accumulates.
            get { return pos[0]; }
            set { pos[0] = value; }
        }

		/*
		* getting radius method
		*/
		public float Radius
		{
            get { return radius; }
            set { radius = value; }
		}

		/*
		* getting center/origin method
		*/
		public float Center {
            get { return centre; }
            set { centre = value; }
        }

        /// <summary>
        /// All is left out, and Update and ResetLocation write a coordinate only for Horizontal and
        /// Vertical.
        /// </summary>
        override public Directions SupportedDirections {
            get { return Directions.Horizontal | Directions.Vertical; }
        }

        /// <summary>
        /// Pool reset: clears radius, tweens and the centre and angle markers so the next
        /// Initialize(sprite, direction) starts again at angle 0. Velocity is not reset here.
        /// </summary>
        override public void Initialize() {
            base.Initialize();
            radius = 0;
    	    centre = float.MinValue;
            tween_radius = null;
            tween_centre = null;
            tween_velocity = null;
            tween_position = null;
            pos[0] = System.Int32.MinValue;
        }

        public static void InitializePool(int capacity) {
            pool = new com.alremex.meat.util.ObjectPool<ElipticalMotion>("ELIPTICALMOTION", capacity);
        }

        /// <summary>
        /// InitializePool must have run first. Instances taken from the pool are marked with
        /// PoolAutoRelease, which directly constructed ones do not get.
        /// </summary>
        public static ElipticalMotion FromPool() {
            var t = ElipticalMotion.pool.Get();
            t.PoolAutoRelease = true;
            return t;
        }

        override public void PoolRelease() {
            pool.Release(this);
        }


    }

}
