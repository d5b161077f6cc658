using System;
using System.Linq;

namespace com.alremex.meat.input
{
	/// <summary>
	/// Represents a touchscreen style controller device with large presses for direction pads and
	/// buttons.
	/// </summary>
	public abstract class TouchController : Scene
	{
		#region Defines
		/// <summary>
		/// Button is off (not held or pressed)
		/// </summary>
		public const int BUTTON_OFF = 0;
		/// <summary>
		/// Button is on (held)
		/// </summary>
		public const int BUTTON_ON = 1;
		/// <summary>
		/// Button was just pressed and released this frame.
		/// </summary>
		public const int BUTTON_PRESSED = 2;
		#endregion

		/// <summary>
		/// One slot for each VirtualButtons value. Indexing by (int)b assumes the enum values run
		/// from 0 without gaps.
		/// </summary>
		public TouchController () {
			button_map = new int[System.Enum.GetValues(typeof(VirtualButtons)).Length];
		}

		/// <summary>
		/// Initializes the VPad state to defaults.
		/// </summary>
		public virtual void Initialize() {
			ClearThumbstickLeftValues();
			ClearThumbstickRightValues();
			ClearButtonMap();
		}

		/// <summary>
		/// Allows a controller to update its virtual button state when triggered, as well
		/// as perform initial calculations for vbuttons.
		/// </summary>
		public virtual void UpdateState() {
		}

		/// <summary>
		/// Processes a touch event.
		/// </summary>
		/// <param name="pe">The touch event that occurred.</param>
		/// <returns>True if the event was processed, false otherwise.</returns>
		public abstract bool TouchEvent(PointerEvent pe);

		#region Control state functions
		/// <summary>
		/// Press a virtual button at polling time.
		/// </summary>
		/// <param name="b">The button to press.</param>
		protected void ButtonPressed(VirtualButtons b) {
			// Each button holds one of BUTTON_OFF, BUTTON_ON or BUTTON_PRESSED. The last write
			// wins, so a press and release in the same frame leaves BUTTON_PRESSED or BUTTON_OFF
			// depending on order.
			button_map[(int)b] = BUTTON_ON;
		}
		/// <summary>
		/// Release a virtual button at polling time.
		/// </summary>
		/// <param name="b">The button to release.</param>
		protected void ButtonReleased(VirtualButtons b) {
			button_map[(int)b] = BUTTON_OFF;
		}
		/// <summary>
		/// Press and release a virtual button at polling time.
		/// </summary>
		/// <param name="b">The button to press and release.</param>
		protected void ButtonPressedAndReleased(VirtualButtons b) {
			button_map[(int)b] = BUTTON_PRESSED;
		}
		/// <summary>
		/// Determines if a button is currently being held.
		/// </summary>
		/// <param name="b">The button to check</param>
		/// <returns>True if button is being held, false otherwise.</returns>
		public bool ButtonHeld(VirtualButtons b) {
			// A BUTTON_PRESSED tap does not count as held.
			return button_map[(int)b] == BUTTON_ON;
		}
		/// <summary>
		/// Clears the current thumbstick values to 0.
		/// </summary>
		public void ClearThumbstickLeftX() {
			ThumbstickLeftX = 0.0f;
		}
		/// <summary>
		/// Clears the current thumbstick values to 0.
		/// </summary>
		public void ClearThumbstickLeftY() {
			ThumbstickLeftY = 0.0f;
		}
		/// <summary>
		/// Clears the current thumbstick values to 0.
		/// </summary>
		public void ClearThumbstickLeftValues() {
			ThumbstickLeftX = 0.0f;
			ThumbstickLeftY = 0.0f;
		}
		/// <summary>
		/// Clears the current thumbstick values to 0.
		/// </summary>
		protected void ClearThumbstickRightValues() {
			ThumbstickRightX = 0.0f;
			ThumbstickRightY = 0.0f;
		}
		/// <summary>
		/// Clears the current button map states to BUTTON_OFF.
		/// </summary>
		protected void ClearButtonMap() {
			// Every enum value is written, so this relies on button_map being sized from the same
			// enum in the constructor.
			foreach(VirtualButtons b in System.Enum.GetValues(typeof(VirtualButtons))) {
				ButtonReleased(b);
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// The left analog stick horizontal movement state.
		/// </summary>
		public float ThumbstickLeftX { get; protected set; }
		/// <summary>
		/// The right analog stick horizontal movement state.
		/// </summary>
		public float ThumbstickRightX { get; protected set; }
		/// <summary>
		/// The left analog stick vertical movement state.
		/// </summary>
		public float ThumbstickLeftY { get; protected set; }
		/// <summary>
		/// The right analog stick vertical movement state.
		/// </summary>
		public float ThumbstickRightY { get; protected set; }
		/// <summary>
		/// The virtual button maps
		/// </summary>
		public int[] ButtonMap { get { return button_map; } }
		/// <summary>
		/// Determines if the VPad should respond to polling.
		/// </summary>
		public abstract bool SupportsThumbstickPolling { get; }
		#endregion

		#region Members current vbutton states
		private int[] button_map;
		#endregion

		/// <summary>
		/// Takes a 2D pair of co-ordinates and normalises them as an x,y analogue value.
		/// </summary>
		/// <param name="x">The output x value (from -1 to 1)</param>
		/// <param name="y">The output y value (from -1 to 1)</param>
		/// <param name="inx">The input x value (from -width to width)</param>
		/// <param name="iny">The input y value (from -height to height)</param>
		/// <param name="max">The input distance that gives the full value.</param>
		public static void CalculateThumbstickValues(out float x, out float y, int inx, int iny, int max) {
			// The shared static scratch vector makes this method unsafe to call from more than one
			// thread at once.
			vector_scratch[0] = inx; vector_scratch[1] = iny;
			float[] normalised = vector_scratch.Normalized;
			// Magnitude relative to max, capped at 1, e.g. input (30,40) with max 100 gives length
			// 50 and scale 0.5.
			float scale_value =  vector_scratch.Length/max;
			if (scale_value > 1.0f) scale_value = 1.0f;
			// The field named sqrt2 holds 1/sqrt(2), so this multiplies the unit vector by
			// sqrt(2). A diagonal unit vector (0.707,0.707) becomes (1,1), and pure axis moves are
			// then clipped back to 1.
			normalised[0] /= sqrt2; normalised[1] /= sqrt2;
			if (normalised[0] > 1.0f) normalised[0] = 1.0f;
			if (normalised[0] < -1.0f) normalised[0] = -1.0f;
			if (normalised[1] > 1.0f) normalised[1] = 1.0f;
			if (normalised[1] < -1.0f) normalised[1] = -1.0f;
			// Continuing the example, (0.6,0.8) becomes (0.849,1.0) after scaling and clipping,
			// then (0.42,0.5) after the 0.5 magnitude.
			x = normalised[0] * scale_value;
			y = normalised[1] * scale_value;
			y = -y; // Invert because touches are 0..n, and we want positive up, negative down
		}

		private static MEATVector vector_scratch = new MEATVector();
		private static float sqrt2 = (float)(1.0/Math.Sqrt(2));
	}
}
