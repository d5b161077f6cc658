using System;

namespace com.alremex.meat.input {
	/// <summary>
	/// Represents a touchscreen style controller which has just one to two large buttons.
	/// 
	/// </summary>
	public class VirtualTrackPad : VirtualButtonController {
		#region Properties
		/// <summary>
		/// Gets the left X border for the left-to-right vpad pressing, where at this X co-ordinate,
		/// the analog stick is at 0.
		/// </summary>
		public override int TrackPadMinHThresholdPixels { get { return (int)(0.15f*MEAT.Platform.PixelsPerInch); } }
		/// <summary>
		/// Gets the right X border for the left-to-right pad pressing, where at this X co-ordinate,
		/// the analog stick is at 1 (full right).
		/// </summary>
		public override int TrackPadMaxHThresholdPixels { get { return (int)(0.4f*MEAT.Platform.PixelsPerInch); } }
		/// <summary>
		/// Gets the top Y border for the up-to-down pad pressing, where at this Y co-ordinate,
		/// the analog stick is at 0.
		/// </summary>
		public override int TrackPadMinVThresholdPixels { get { return (int)(0.15f*MEAT.Platform.PixelsPerInch); } }
		/// <summary>
		/// Gets the bottom Y border for the up-to-down pad pressing, where at this Y co-ordinate,
		/// the analog stick is at 1 (fully down).
		/// </summary>
		public override int TrackPadMaxVThresholdPixels { get { return (int)(0.4f*MEAT.Platform.PixelsPerInch); } }
		/// <summary>
		/// Allows the user to control the axis auto-repeat on or off for both X & Y.
		/// </summary>
		public bool AutoRepeat {
			set { AutoRepeatX = value; AutoRepeatY = value; }
		}
		/// <summary>
		/// Allows the user to control the horizontal axis auto-repeat.
		/// </summary>
		public bool AutoRepeatX { get; set; }
		/// <summary>
		/// Allows the user to control the vertical axis auto-repeat.
		/// </summary>
		public bool AutoRepeatY { get; set; }
		#endregion

		#region Members
		private TimeSpan timespan_poll = TimeSpan.FromMilliseconds(120);
		private bool horizontal_controls = false;
		private bool vertical_controls = false;
		private Directions directions;
		private bool initialised = false;
		int trackpad_last_x, trackpad_last_y, 
			trackpad_current_x, trackpad_current_y;
		DateTime time_last_trackpad_poll;
		PointerEvent pe_trackpad;
		#endregion

		public VirtualTrackPad(Directions directions) {
			this.directions = directions;
			if((directions & Directions.Up) > 0 || (directions & Directions.Down) > 0) {
				vertical_controls = true;
			}
			if((directions & Directions.Left) > 0 || (directions & Directions.Right) > 0) {
				horizontal_controls = true;
			}
			trackpad_last_x = -1; trackpad_last_y = -1;
			trackpad_current_x = -1; trackpad_current_y = -1;
		}

		/// <summary>
		/// Initializes the VPad state to defaults.
		/// </summary>
		public override void Initialize() {
			base.Initialize();
			trackpad_last_x = -1; trackpad_last_y = -1;
			trackpad_current_x = -1; trackpad_current_y = -1;
		}

		/// <summary>
		/// Updates the button state, then the trackpad state.
		/// </summary>
		public override void UpdateState() {
			base.UpdateState();
			UpdateTrackPadState();

		}

		#region UpdateMethods
		private void UpdateTrackPadState() {
			// A value of -1 marks that no trackpad touch is active.
			if (trackpad_last_x < 0) return;
			bool repoll = false;
			// The reference point only moves every timespan_poll, so movement is measured over
			// about 120 ms windows.
			if (DateTime.Now - time_last_trackpad_poll >= timespan_poll) {
				repoll = true;
				time_last_trackpad_poll = DateTime.Now;
			}
			int diff_x = trackpad_current_x - trackpad_last_x;
			MEAT.Platform.Debug("===");
			MEAT.Platform.Debug("Min Threshold Is " + TrackPadMinHThresholdPixels + " Pixels.");
			MEAT.Platform.Debug("Max Threshold Is " + TrackPadMaxHThresholdPixels + " Pixels.");
			MEAT.Platform.Debug("Movement Is " + diff_x + " Pixels.");
			float cx = ThumbstickLeftX, cy = ThumbstickLeftY;
			float tmpx, tmpy;
			if (Math.Abs(diff_x) >= TrackPadMinHThresholdPixels) {
				// X is scaled by the whole distance over the band width, e.g. thresholds 24 and 64
				// px with a 40 px move give 1.0. Y below subtracts the minimum first, so the same
				// move gives 0.4.
				tmpx = (float)Math.Abs(diff_x) / (TrackPadMaxHThresholdPixels-TrackPadMinHThresholdPixels);
				if (tmpx > 1.0f) tmpx = 1.0f;
				// The X value only grows within the same direction, but any movement the other way
				// replaces it at once.
				if (tmpx > Math.Abs(cx) || (diff_x > 0 && ThumbstickLeftX <= 0.0f) || 
					(diff_x < 0 && ThumbstickLeftX >= 0.0f)) {
					ThumbstickLeftX = tmpx;
					if (diff_x < 0) ThumbstickLeftX = -ThumbstickLeftX;
				}
			} else {
				MEAT.Platform.Debug("Held Trackpad");
				if (!AutoRepeatX) 
					ClearThumbstickLeftX();
			} 
			int diff_y = trackpad_current_y - trackpad_last_y;
			if (Math.Abs(diff_y) >= TrackPadMinVThresholdPixels) {
				tmpy = (float)(Math.Abs(diff_y) - TrackPadMinVThresholdPixels) / (TrackPadMaxVThresholdPixels-TrackPadMinVThresholdPixels);
				if (tmpy > 1.0f) tmpy = 1.0f;
				// Y only replaces the current value when larger, so a reversal smaller than the
				// current deflection is ignored.
				if (tmpy > Math.Abs(cy)) {
					ThumbstickLeftY = tmpy;
					// Screen Y grows downward, so a downward drag gives a negative value, matching
					// CalculateThumbstickValues.
					if (diff_y > 0) ThumbstickLeftY = -ThumbstickLeftY;
				}
			} else if (!AutoRepeatY) 
					ClearThumbstickLeftY();
			if (repoll) {
				trackpad_last_x = trackpad_current_x;
				trackpad_last_y = trackpad_current_y;
			}
			MEAT.Platform.Debug ("Thumbstick Values Are: " + ThumbstickLeftX + "," +
				ThumbstickLeftY);
		}
		#endregion
		
		public override bool SupportsThumbstickPolling { get { return true; } }


		#region Events

		private void PointerPressedOnTrackPad(PointerEvent pe) {
			// Only one trackpad touch is followed. Further left-side presses are consumed but
			// ignored.
			if (pe_trackpad != null) return;
			pe_trackpad = pe;
			trackpad_last_x = pe.X; trackpad_last_y = pe.Y;
			trackpad_current_x = pe.X; trackpad_current_y = pe.Y;
			ClearThumbstickLeftValues();
		}

		/// <summary>
		/// Processes a touch event first for buttons, then the analog pad.
		/// </summary>
		/// <param name="pe">The touch event that occurred.</param>
		/// <returns>True if the event was processed, false otherwise.</returns>
		public override bool TouchEvent(PointerEvent pe) {
			if (base.TouchEvent(pe)) return true;
			switch(pe.EventType) {
			case PointerEvent.POINTER_PRESSED:
				if (pe.X < Movie.width/2) {
					PointerPressedOnTrackPad(pe);
					return true;
				}
				break;
			case PointerEvent.POINTER_DRAGGED:
				if (pe == pe_trackpad) {
					trackpad_current_x = pe.X; trackpad_current_y = pe.Y;
					return true;
				}
				break;
			case PointerEvent.POINTER_RELEASED:
				if (pe == pe_trackpad) {
					ClearThumbstickLeftValues();
					pe_trackpad = null;
					// Resetting to -1 stops UpdateTrackPadState until the next press.
					trackpad_last_x = -1; trackpad_last_y= -1;
					trackpad_current_x = -1; trackpad_current_y= -1;
					return true;
				}
				break;
			}
			return false;
		}
		#endregion
	}
}
