using System;
using com.alremex.generic;

namespace com.alremex.meat.input {
	/// <summary>
	/// Represents a touchscreen style controller which has just one to two large buttons.
	/// 
	/// </summary>
	public abstract class VirtualButtonController : TouchController {
		#region Properties
		/// <summary>
		/// Gets the size of the buttons in the bottom right corner.
		/// </summary>
		public virtual int ButtonSizePixels { get { return (int)(0.8f*MEAT.Platform.PixelsPerInch); } }
		/// <summary>
		/// Gets the left X border for the left-to-right vpad pressing, where at this X co-ordinate,
		/// the analog stick is at 0.
		/// </summary>
		public virtual int TrackPadMinHThresholdPixels { get { return (int)(0.15f*MEAT.Platform.PixelsPerInch); } }
		/// <summary>
		/// Gets the right X border for the left-to-right pad pressing, where at this X co-ordinate,
		/// the analog stick is at 1 (full right).
		/// </summary>
		public virtual int TrackPadMaxHThresholdPixels { get { return (int)(0.4f*MEAT.Platform.PixelsPerInch); } }
		/// <summary>
		/// Gets the top Y border for the up-to-down pad pressing, where at this Y co-ordinate,
		/// the analog stick is at 0.
		/// </summary>
		public virtual int TrackPadMinVThresholdPixels { get { return (int)(0.15f*MEAT.Platform.PixelsPerInch); } }
		/// <summary>
		/// Gets the bottom Y border for the up-to-down pad pressing, where at this Y co-ordinate,
		/// the analog stick is at 1 (fully down).
		/// </summary>
		public virtual int TrackPadMaxVThresholdPixels { get { return (int)(0.4f*MEAT.Platform.PixelsPerInch); } }
		/// <summary>
		/// Allows the dual button controller to easily determine what buttons to map to as the tap1
		/// button.
		/// 
		/// Tap = When the user presses, holds, *then* releases a button in a short multitap timespan
		/// </summary>
		public virtual VirtualButtons ButtonATap { get { return VirtualButtons.A; } }
		/// <summary>
		/// Allows the dual button controller to easily determine what buttons to map to as the HOLD
		/// button.
		/// 
		/// Hold = When the user presses, holds, *while still holding* for a long enough period
		/// to register a hold action
		/// </summary>
		/// <value>The button A hold.</value>
		public virtual VirtualButtons ButtonAHold { get { return ButtonATap; } }
		/// <summary>
		/// Allows the dual button controller to easily determine what buttons to map to as the tap2
		/// button.
		/// </summary>
		public virtual VirtualButtons ButtonBTap { get { return VirtualButtons.B; } }
		/// <summary>
		/// Allows the dual button controller to easily determine what buttons to map to as the second
		/// HOLD button.
		/// </summary>
		public virtual VirtualButtons ButtonBHold { get { return ButtonBTap; } }
		/// <summary>
		/// Retrieves the timespan in which multitaps are checked for.
		/// </summary>
		public virtual TimeSpan TimeSpanTap { get { return timespan_tap; } }
		#endregion

		#region Members
		private TimeSpan timespan_tap = TimeSpan.FromMilliseconds(250);
		private DateTime time_vbutton_a_pressed;
		private DateTime time_vbutton_b_pressed;
		private bool vbutton_a_held;
		private bool vbutton_b_held;

		private Directions directions;
		private bool initialised = false;
		PointerEvent pe_buttons;
		#endregion

		public VirtualButtonController() {
		}

		/// <summary>
		/// Initializes the VPad state to defaults.
		/// </summary>
		public override void Initialize() {
			base.Initialize();
			pe_buttons = null; 
		}

		public override bool update() {
			if (!initialised) {
				InitButtonSprites();
				initialised = true;
			}
			return base.update();
		}

		/// <summary>
		/// Initialises the virtual buttons.
		/// </summary>
		public virtual void InitButtonSprites() {
			DrawableRect buttons_circle = new DrawableRect(0-ButtonSizePixels/2, 0-ButtonSizePixels/2, ButtonSizePixels, ButtonSizePixels);
			buttons_circle.Fill = false;
			buttons_circle.Color = MEATColor.Yellow;
			Sprite a = new Sprite(new Actor(buttons_circle));
			a.Bottom = MenuMovie.GameHeight;
			a.Right = MenuMovie.GameWidth-ButtonSizePixels;
			addSprite(a);
			Sprite b = new Sprite(new Actor(buttons_circle));
			b.Bottom = MenuMovie.GameHeight-ButtonSizePixels;
			b.Right = MenuMovie.GameWidth;
			addSprite(b);
		}


		public override void UpdateState() {
			UpdateButtonState();

		}

		#region UpdateMethods
		private void UpdateButtonState() {
			// A separate hold button is pressed only after the finger has stayed down longer than
			// TimeSpanTap. When tap and hold map to the same button, the press happens at once in
			// VPadButtonPressed.
			if (ButtonATap != ButtonAHold && 
			    !ButtonHeld(ButtonAHold) &&
			    vbutton_a_held &&
			    DateTime.Now - time_vbutton_a_pressed > TimeSpanTap) {
				ButtonPressed(ButtonAHold);
			}
			if (ButtonBTap != ButtonBHold &&
				!ButtonHeld(ButtonBHold) &&
			    vbutton_b_held &&
			    DateTime.Now - time_vbutton_b_pressed > TimeSpanTap) {
				ButtonPressed(ButtonBHold);
			}
		}

		private void PointerPressedOnButtons(PointerEvent pe) {
			VPadButtonPressed(ButtonAtPointerLocation(pe.X, pe.Y), pe);
		}
		
		private void PointerMovedOnButtons(PointerEvent pe) {
			VirtualButtons now_on = ButtonAtPointerLocation(pe.X, pe.Y);
			// Sliding off a held button releases it. Sliding onto the other button does not press
			// it.
			if (vbutton_a_held && now_on != VirtualButtons.A) VPadButtonReleased(VirtualButtons.A, pe);
			if (vbutton_b_held && now_on != VirtualButtons.B) VPadButtonReleased(VirtualButtons.B, pe);
		}

		private void PointerReleasedOnButtons(PointerEvent pe) {
			VPadButtonReleased(VirtualButtons.A, pe);
			VPadButtonReleased(VirtualButtons.B, pe);
		}

		private void VPadButtonPressed(VirtualButtons button, PointerEvent pe) {
			switch(button) {
			case VirtualButtons.A:
				// The press time comes from the event, while UpdateButtonState compares it against
				// DateTime.Now, so both clocks must be in the same time base.
				time_vbutton_a_pressed = pe.Time;
				vbutton_a_held = true;
				if (ButtonATap == ButtonAHold) {
					ButtonPressed(ButtonATap);
				} // On a hold button, we wait until button is confirmed to be held
				break;
			case VirtualButtons.B:
				time_vbutton_b_pressed = pe.Time;
				vbutton_b_held = true;
				if (ButtonBTap == ButtonBHold) {
					ButtonPressed(ButtonBTap);
				}
				break;
			}
		}
		private void VPadButtonReleased(VirtualButtons button, PointerEvent pe) {
			switch(button) {
			case VirtualButtons.A:
				if (!vbutton_a_held) break;
				vbutton_a_held = false;
				if (ButtonATap == ButtonAHold) {
					ButtonReleased(ButtonATap);
				} else if (pe.TimeSincePointerPressed < TimeSpanTap) {
					ButtonPressedAndReleased(ButtonATap);
				} else ButtonReleased(ButtonAHold);
				break;
			case VirtualButtons.B:
				if (!vbutton_b_held) break;
				vbutton_b_held = false;
				if (ButtonBTap == ButtonBHold) {
					ButtonReleased(ButtonBTap);
				} else if (pe.TimeSincePointerPressed < TimeSpanTap) {
					ButtonPressedAndReleased(ButtonBTap);
				} else ButtonReleased(ButtonBHold);
				break;
			}
		}
		
		private VirtualButtons ButtonAtPointerLocation(int x, int y) {
			// The bottom-right square of ButtonSizePixels is always A. Elsewhere the right half is
			// split on the diagonal from the bottom-right corner: points nearer the right edge
			// than the bottom are B, the rest A.
			if (y > Movie.height-ButtonSizePixels && x > Movie.width-ButtonSizePixels) return VirtualButtons.A;
			x = Movie.width-x; y = Movie.height - y;
			if (y > x) return VirtualButtons.B;
			return VirtualButtons.A;
		}
		#endregion


		/// <summary>
		/// Processes a touch event first for buttons, then the analog pad.
		/// </summary>
		/// <param name="pe">The touch event that occurred.</param>
		/// <returns>True if the event was processed, false otherwise.</returns>
		public override bool TouchEvent(PointerEvent pe) {
			switch(pe.EventType) {
			case PointerEvent.POINTER_PRESSED:
				if (WillTrapEvent(pe)) {
					PointerPressedOnButtons(pe);
					return true;
				}
				break;
			case PointerEvent.POINTER_DRAGGED:
				if (WillTrapEvent(pe)) {
					PointerMovedOnButtons(pe);
					return true;
				}
				break;
			case PointerEvent.POINTER_RELEASED:
				if (WillTrapEvent(pe)) {
					PointerReleasedOnButtons(pe);
					return true;
				}
				break;
			}
			return false;
		}

		/// <summary>
		/// Every event of a touch that went down on the right half of the screen goes to the
		/// buttons, wherever the finger has moved since.
		/// </summary>
		protected bool WillTrapEvent(PointerEvent pe) {
			return pe.PointerDownX > Movie.width/2;
		}
	}
}
