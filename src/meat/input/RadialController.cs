using System;
using com.alremex.meat;
using com.alremex.meat.input;

/*******************************************************************************************
 * 
 * Class provides a full screen virtual button set whereby 1/4 of the screen is devoted
 * to handling the Thumstick left x position with the value of -1 indicating the far left and 1
 * indicating the far right. A further button can be defined for the middle of the thumstick and the radius
 * of the centre button defined.  The thumstick touchable part of the screen goes from one edge of the display to
 * the length of the side of the oposite angle of ButtonRadiusPixels... which is nice le-square! (pythagorus theorum)
 * 
 **********************************************************************************************/

namespace com.alremex.meat.input
{
    /// <summary>
    /// Radial Controller
    /// </summary>
    public class RadialController : VirtualButtonController
    {
        /// <summary>
        /// Radius and its square are always set together through ButtonRadiusPixels, so
        /// EventTrappedByButton can compare squared distances without a square root.
        /// </summary>
        private int b_radius;               // the radius of the centre button
        private int b_radius_squared;       // b_radius squared, to reduce pythag calculations
        /// <summary>
        /// Half the diagonal of a square whose side is the radius; a radius of 200 gives
        /// sqrt(20000), which truncates to 141.
        /// </summary>
        private int stick_offset;           // x and y offset from the centre of the stick for the virtual button

        /// <summary>
        /// Constructor, calls super
        /// </summary>
        public RadialController()
        {
            // defines bottom left radius of .4 inches
            ButtonRadiusPixels = (int) (.4f * (MEAT.Platform.PixelsPerInch));
        }

        /// <summary>
        /// Updates the logic for the next Update frame if the up/down/left/right buttons are pressed
        /// and are configured to be used.
        /// </summary>
        public override void UpdateState()
        {
            // call the parent class updateState method
            base.UpdateState();
        }

        /// <summary>
        /// this class has the ability to support a left thumbstick.
        /// </summary>
        public override bool SupportsThumbstickPolling
        {
            get { return true; }
        }

        /// <summary>
        /// calculates the left thumbsticks x position out of 1
        /// </summary>
        public void SetThumbstickValues(PointerEvent pe)
        {
            // The angle is measured from the bottom left corner of the movie to the touch point;
            // the code below treats it as a value from 0 to 90 degrees.
            float theta = MEATVector.FindAngle( 0, Movie.height, pe.X, pe.Y);
            MEAT.Platform.Debug("Angle Is "+theta);
            // Angles up to 45 map linearly to -1..0 and angles above 45 map to 0..1; for example 0
            // gives -1, 22.5 gives -0.5 and 90 gives 1.
            if (theta <= 45f)
            {
                theta = 45f - theta;
                theta /= 45f;

                ThumbstickLeftX = -theta;       // pointing left
                return;
            }
            theta -= 45f;
            theta /= 45f;

            ThumbstickLeftX = theta;       // pointing right
        }

        /// <summary>
        /// Converts virtual button presses to Actual thumbstick values
        /// </summary>
        /// <param name="pe">A touch event to be processed</param>
        /// <returns></returns>
        public override bool TouchEvent(PointerEvent pe)
        {
            // The base controller gets first refusal, and a touch it consumes is never treated as
            // a thumbstick touch.
            if (base.TouchEvent(pe)) return true;

            switch (pe.EventType)
            {
                // Only touches in the left half of the screen are handled here; touches on the
                // right half fall through and return false so other handlers can see them.
                case 4:
                    // make sure we are in the landscape left virtual button area
                    if (pe.X < Movie.width / 2)
                    {
                        // is the centre trigger being pressed?
                        if (EventTrappedByButton(pe))
                        {
                            ClearThumbstickLeftValues();         // zero the thumbstick value
                            ButtonPressed(CentreButton);      // press the centre virtual button
                        }
                        else  // not pressing in the centre virtual button,  its in the thumstick area
                        {
                            SetThumbstickValues(pe);
                        }
                        return true;
                    }
                    break;
                // A touch that went down in the left half keeps the stick wherever it moves, and a
                // move that leaves the centre circle also releases the centre button so it does
                // not stay held.
                case 2:
                    if (pe.PointerDownX < Movie.width / 2)
                    {
                        if (EventTrappedByButton(pe))
                        {
                            ClearThumbstickLeftValues();
                            ButtonPressed(CentreButton);
                        }
                        else
                        {
                            SetThumbstickValues(pe);
                            ButtonReleased(CentreButton);
                        }
                        return true;
                    }
                    break;
                // Lifting a finger whose touch went down in the left half zeroes the stick and
                // releases the centre button whatever position it was in.
                case 1:
                    if (pe.PointerDownX < Movie.width / 2)
                    {
                        ClearThumbstickLeftValues();
                        ButtonReleased(CentreButton);
                        return true;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Returns true if the virtual button is active and the pointer event has been trapped
        /// </summary>
        /// <param name="pe">The pointer event</param>
        protected bool EventTrappedByButton(PointerEvent pe)
        {
            // check for left or bottom button conditions...

            // check to see if its within this radius
            float radius = b_radius_squared;

            // check bottom left button
            float xs = (pe.X * pe.X);
            // Distance is measured from the bottom left corner, at (0, Movie.height), so the
            // button is a quarter circle in that corner.
            float ys = ((pe.Y - Movie.height) * (pe.Y - Movie.height));
            // The comparison is inclusive, so a touch exactly on the radius counts as the centre
            // button.
            if ((xs + ys) <= radius)
            {
                return true;        // yes, in the left bottom corner
            }
            return false;
        }

        /// <summary>
        /// This accessor allows the virtual button to be adjusted in bottom left landscape mode. The button is a 
        /// radius of pixel width as measured from the bottom left corner... a number 200 pixels will define a 
        /// circle of 200 pixels whereby the edge of the circle touches the top of the vertical bottom edge and at that
        /// point is 200-thickness of vertical edge above the bottom left corner.
        /// </summary>
        public virtual int ButtonRadiusPixels
        {
            get { return b_radius;  }
            set 
            { 
                b_radius = value; 
                // compute the correct positioning for the buttons...
                b_radius_squared = b_radius * b_radius;
                stick_offset = (int)(Math.Sqrt( b_radius_squared/2f));
                MEAT.Platform.Debug("******** ===== ********");
                MEAT.Platform.Debug("Stick offset is "+stick_offset);
                MEAT.Platform.Debug("******** ===== ********");
            }
        }

        /// <summary>
        /// this is the virtual button used in the middle of the Thumbstick!
        /// </summary>
        public virtual VirtualButtons CentreButton
        { 
            // The centre of the stick reports as the Down virtual button; override this to map it
            // to another button.
            get { return VirtualButtons.Down; } 
        }
    }
}
