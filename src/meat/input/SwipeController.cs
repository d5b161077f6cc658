using System;
using com.alremex.meat;

namespace com.alremex.meat.input {
	/// <summary>
	/// Represents a touch controller that turns swipes into thumbstick values and taps into
	/// button presses.
	/// </summary>
	public class SwipeController : TouchController {

		/// <summary>
		/// Thresholds scale with screen density, so a swipe is the same physical length on every
		/// device, e.g. at 160 ppi the minimum is 12 px and the maximum 160 px.
		/// </summary>
		public SwipeController ()  {
			MinSwipeDistancePixels = (int)(0.075f * MEAT.Platform.PixelsPerInch);
			MaxSwipeDistancePixels = (int)(1.0f * MEAT.Platform.PixelsPerInch);
			MaxSwipeTime = TimeSpan.FromMilliseconds (750);
			MaxTapTime = TimeSpan.FromMilliseconds (100);
			AutoRelease = true;
		}

		public override void Initialize() {
			base.Initialize();
			pe_tracked = null; 
		}

		public override bool SupportsThumbstickPolling { get { return false; } }

		/// <summary>
		/// Only the first touch is tracked as a swipe. A second touch while one is down fires B
		/// once and marks the swipe released, so later drags and the release of the first touch are
		/// ignored.
		/// </summary>
		public override bool TouchEvent(PointerEvent pe) {
			switch(pe.EventType) {
			case PointerEvent.POINTER_PRESSED: 
				if (pe_tracked == null) {
					ClearThumbstickLeftValues();
					StartSwipe();
					pe_tracked = pe; 
				} else {
					ButtonPressedAndReleased(VirtualButtons.B);
					if (!released) {
						ClearThumbstickLeftValues();
						EndSwipe();
					}
				}
				break; 
			case PointerEvent.POINTER_DRAGGED: 
				// Drags from any touch but the tracked one are ignored. Once released is set, the
				// tracked touch is ignored too until the next fresh press.
				if (pe != pe_tracked) return false;
				if (released) return false;
				MEATVector v = pe.VectorFromPointerPressed;
				// A drag that reaches full distance within MaxSwipeTime counts as a complete
				// swipe. With AutoRelease it ends at once, before the finger lifts.
				if (Math.Abs(v[0]) >= MaxSwipeDistancePixels || Math.Abs(v[1]) >= MaxSwipeDistancePixels) {
					if (pe.TimeSincePointerPressed < MaxSwipeTime) {
						SetThumbstickValues(v);
						if (AutoRelease) {
							EndSwipe();
						} 
						break; 
					} 
				} 
				// Shorter drags, or full-length drags past MaxSwipeTime, still move the stick once
				// past the minimum distance, without ending the swipe.
				if (Math.Abs(v[0]) >= MinSwipeDistancePixels || Math.Abs(v[1]) >= MinSwipeDistancePixels) {
					SetThumbstickValues(v);
				} 
				break; 
			case PointerEvent.POINTER_RELEASED:
				if (pe != pe_tracked) return false;
				// Tracking is cleared before the released check so that a swipe already ended by
				// AutoRelease or a second touch still frees the slot for the next press.
				pe_tracked = null;
				if (released) return false;
				v = pe.VectorFromPointerPressed;
				// A tap needs both small movement and a short time. A still touch held past
				// MaxTapTime falls through and just clears the stick.
				if (Math.Abs(v[0]) <= MinSwipeDistancePixels && Math.Abs(v[1]) <= MinSwipeDistancePixels 
					&& pe.TimeSincePointerPressed < MaxTapTime) {
					ButtonPressedAndReleased(ButtonTap);
					ClearThumbstickLeftValues();
					EndSwipe();
				} else if (Math.Abs(v[0]) >= MinSwipeDistancePixels || Math.Abs(v[1]) >= MinSwipeDistancePixels) {
					if (pe.TimeSincePointerPressed < MaxSwipeTime) {
						SetThumbstickValues(v);
						EndSwipe();
						break;
					} 
				} 
				ClearThumbstickLeftValues();
				EndSwipe();
				break;
			}
			return false;
		}

		public virtual void StartSwipe() {
			ButtonPressed(VirtualButtons.ThumbstickLeft);
			released = false;
			MEAT.Platform.Debug("START SWIPE");
		}

		public virtual void EndSwipe() {
			ButtonReleased(VirtualButtons.ThumbstickLeft);
			released = true;
			MEAT.Platform.Debug("END SWIPE");
		}

		/// <summary>
		/// Movement is scaled against MaxSwipeDistancePixels, so a swipe of that length or more
		/// gives full deflection.
		/// </summary>
		public virtual void SetThumbstickValues(MEATVector v) {
			float vpadx, vpady;
			CalculateThumbstickValues(out vpadx, out vpady, (int)v[0], (int)v[1], MaxSwipeDistancePixels);
			ThumbstickLeftX = vpadx;
			ThumbstickLeftY = vpady;
		}

		#region Defines
		/// <summary>
		/// The minimum distance, in pixels, a drag must travel to register as a swipe.
		/// </summary>
		public int MinSwipeDistancePixels { get; set; }
		/// <summary>
		/// The distance, in pixels, at which a swipe gives the full thumbstick value.
		/// </summary>
		public int MaxSwipeDistancePixels { get; set; }
		/// <summary>
		/// The maximum time a swipe may take to be registered.
		/// </summary>
		public TimeSpan MaxSwipeTime { get; set; }
		/// <summary>
		/// If a swipe completes in less time than this, it is considered a tap for button purposes.
		/// </summary>
		public TimeSpan MaxTapTime { get; set; }
		/// <summary>
		/// Controls whether the controller will automatically release the thumbstick when a swipe is detected.
		/// </summary>
		public bool AutoRelease { get; set; }
		/// <summary>
		/// Retrieves the button which should be tapped when a tap occurs.
		/// </summary>
		public virtual VirtualButtons ButtonTap {
			get { return VirtualButtons.A; }
		}
		#endregion

		#region Members
		/// <summary>
		/// True if the swipe has been released, false otherwise.
		/// </summary>
		protected bool released = false;
		/// <summary>
		/// The touch event that we are tracking the swipe on.
		/// </summary>
		private PointerEvent pe_tracked;
		#endregion

	}
}
