/*
 * Turns touches on the left half of the screen into left thumbstick values measured from a pad
 * centre, once the inherited button handling has passed on any touch that went down on the right
 * half. A press starts tracking one pointer, drags recompute the stick from that pointer's offset
 * to the centre, and a release clears the stick. Type chooses whether the centre stays fixed,
 * jumps to each new press, or also drifts with the finger. The elastic types keep a lagging
 * reference point that UpdateState uses to re-centre the pad after a period with no input. Pad
 * outline sprites are created on the first update, and only for the Default type.
 */
using System;

namespace com.alremex.meat.input {
	/// <summary>
	/// Represents a device with a simple analog pad over the left hand side of the screen.
	/// </summary>
	public class VirtualAnalogStick : VirtualButtonController {

		/// <summary>
		/// The default centre sits one radius in from the bottom and left margins on an axis with
		/// enabled directions, or half a radius in on an axis without; the Floating and elastic
		/// types overwrite it on every press.
		/// </summary>
		public VirtualAnalogStick(Directions directions) {
			this.directions = directions;
			if((directions & Directions.Up) > 0 || (directions & Directions.Down) > 0) {
				vertical_controls = true;
				vpad_vcentre = Movie.height - VMarginPixels - VPadRadiusPixels;
			} else vpad_vcentre = Movie.height - VMarginPixels - VPadRadiusPixels / 2;
			if((directions & Directions.Left) > 0 || (directions & Directions.Right) > 0) {
				horizontal_controls = true;
				vpad_hcentre = HMarginPixels + VPadRadiusPixels;
			} else vpad_hcentre = HMarginPixels + VPadRadiusPixels / 2;
			// With 160 pixels per inch the radius is 80 pixels, so 0.1 gives an 8-pixel movement
			// threshold in SetThumbstickValues and a 0.1 dead band for direction flips.
			ElasticTurnThreshold = 0.1f;
		}

		public override void Initialize() {
			base.Initialize();
			pe_tracked = null;
			thumbstick_moved = false;
		}

		/// <summary>
		/// Type is read on the first update rather than in the constructor, so it must be set
		/// before then for the Default pad outlines to appear.
		/// </summary>
		public override bool update() {
			if (!initialised) {
				if (Type == VirtualAnalogStickType.Default) 
					InitPadSprites();
				initialised = true;
			}
			return base.update();
		}

		/// <summary>
		/// Initialises the virtual pads keypad.
		/// </summary>
		public virtual void InitPadSprites() {
			// One outline, offset by half its size so it is centred on its origin, is shared by
			// the sprites added below, one per enabled direction.
			DrawableRect pad_circle = new DrawableRect(0 - VPadRadiusPixels/2, 0 - VPadRadiusPixels/2, VPadRadiusPixels, VPadRadiusPixels);
			pad_circle.Fill = false;
			pad_circle.Color = MEATColor.Yellow;
			if((directions & Directions.Left) > 0) {
				Sprite a = new Sprite(new Actor(pad_circle));
				a.loc[1] = vpad_vcentre;
				a.Left = HMarginPixels;
				addSprite(a);
			}
			if((directions & Directions.Right) > 0) {
				Sprite b = new Sprite(new Actor(pad_circle));
				b.loc[1] = vpad_vcentre;
				b.Left = vpad_hcentre;
				addSprite(b);
			}
			if((directions & Directions.Up) > 0) {
				Sprite c = new Sprite(new Actor(pad_circle));
				c.loc[0] = vpad_hcentre;
				c.Top = vpad_vcentre;
				addSprite(c);
			}
			if((directions & Directions.Down) > 0) {
				Sprite d = new Sprite(new Actor(pad_circle));
				d.loc[0] = vpad_hcentre;
				d.Bottom = vpad_vcentre;
				addSprite(d);
			}
		}

		/// <summary>
		/// If user wasn't controlling the Elastic Vpad, re-center it.
		/// </summary>
		public override void UpdateState() {
			base.UpdateState();
			// For the elastic types, a period with no press and no drag moves the centre to the
			// reference point, so a finger that has stopped gives small values on its next drag.
			if (Type == VirtualAnalogStickType.Elastic || Type == VirtualAnalogStickType.StickyElastic) {
				if (!thumbstick_moved) ResetStickCentre();
			}
			// Cleared on every call, so thumbstick_moved only records input since the previous
			// UpdateState.
			thumbstick_moved = false;
		}

		protected void ResetStickCentre() {
			vpad_hcentre = last_x;
			vpad_vcentre = last_y;
		}
		protected void ResetStickCentreY() {
			vpad_vcentre = last_y;
		}

		protected void ResetStickCentreX() {
			vpad_hcentre = last_x;
		}
		
		public override bool SupportsThumbstickPolling { get { return true; } }

		
		private void PointerPressedOnThumbsticks(PointerEvent pe) {
			pe_tracked = pe;
			SetThumbstickValues(pe);
		}
			
		/// <summary>
		/// Processes a touch event first for buttons, then the analog pad.
		/// </summary>
		/// <param name="pe">The touch event that occurred.</param>
		/// <returns>True if the event was processed, false otherwise.</returns>
		public override bool TouchEvent(PointerEvent pe) {
			// Touches that went down on the right half belong to the buttons and stop here.
			if (base.TouchEvent(pe)) return true;
			switch(pe.EventType) {
			case PointerEvent.POINTER_PRESSED:
				// Any new left-half press replaces the tracked pointer, so only the latest finger
				// drives the stick.
				if (pe.X < Movie.width/2) {
					last_x = pe.X;
					last_y = pe.Y;
					thumbstick_moved = true;
					// Floating and Elastic start from zero at the touch point; StickyElastic also
					// centres on the touch but restores the values saved at its last release;
					// Default keeps its fixed centre.
					if (Type ==  VirtualAnalogStickType.Floating ||
						Type == VirtualAnalogStickType.Elastic) {
						ClearThumbstickLeftValues();
						vpad_hcentre = pe.X;
						vpad_vcentre = pe.Y;
					} else if (Type == VirtualAnalogStickType.StickyElastic) {
						vpad_hcentre = pe.X;
						vpad_vcentre = pe.Y;
						ThumbstickLeftX = last_thumbstick_left_x;
						ThumbstickLeftY = last_thumbstick_left_y;
					}
					PointerPressedOnThumbsticks(pe);
					return true;
				}
				break;
			case PointerEvent.POINTER_DRAGGED:
				if (pe == pe_tracked) {
					SetThumbstickValues(pe);
					thumbstick_moved = true;
					return true;
				}
				break;
			case PointerEvent.POINTER_RELEASED:
				if (pe == pe_tracked) {
					// Saved before the clear below so the next StickyElastic press can restore
					// them.
					if (Type == VirtualAnalogStickType.StickyElastic) {
						last_thumbstick_left_x = ThumbstickLeftX;
						last_thumbstick_left_y = ThumbstickLeftY;
					}
					ClearThumbstickLeftValues();
					pe_tracked = null;
					return true;
				}
				break;
			}
			return false;
		}

		private void SetThumbstickValues(PointerEvent pe) {
			// diff_x and diff_y are measured from the lagging reference point, not the previous
			// event, so slow movement adds up until it reaches the threshold.
			float threshold = ElasticTurnThreshold*VPadRadiusPixels;
			float diff_x = pe.X - last_x, diff_y = pe.Y-last_y;
			if (Type == VirtualAnalogStickType.Elastic || 
				Type == VirtualAnalogStickType.Floating || 
				Type == VirtualAnalogStickType.StickyElastic) {
				// On an axis direction that is not enabled, the centre is pushed along with the
				// finger so the offset never points that way; without Left, a finger left of the
				// centre moves the centre to it and cx stays at 0 or more.
				if ((directions & Directions.Left) == 0 && pe.X < vpad_hcentre) vpad_hcentre = pe.X;
				if ((directions & Directions.Right) == 0 && pe.X > vpad_hcentre) vpad_hcentre = pe.X;
				if ((directions & Directions.Up) == 0 && pe.Y < vpad_vcentre) vpad_vcentre = pe.Y;
				if ((directions & Directions.Down) == 0 && pe.Y > vpad_vcentre) vpad_vcentre = pe.Y;
			}
			if (Type == VirtualAnalogStickType.Elastic || Type == VirtualAnalogStickType.StickyElastic) {
				// Reset the stick centre if we have stopped moving
				if (Math.Abs(last_x - pe.X) <= 2) {
					vpad_hcentre = pe.X;
					MEAT.Platform.Debug("Reset X - no movement");
					last_x = pe.X;
				}
				if (Math.Abs(last_y - pe.Y) <= 2) {
					vpad_vcentre = pe.Y;
					MEAT.Platform.Debug("Reset Y - no movement");
					last_y = pe.Y;
				}
				// Reset the stick centre if we have changed direction
				if (ThumbstickLeftX < 0.0f && diff_x >= threshold) {
					vpad_hcentre = last_x;
					MEAT.Platform.Debug("Reset X - sudden movement");
				}
				else if (ThumbstickLeftX > 0.0f && diff_x <= -threshold) {
					vpad_hcentre = last_x;
					MEAT.Platform.Debug("Reset X - sudden movement");
				}
				if (ThumbstickLeftY > 0.0f && diff_y >= threshold) {
					vpad_vcentre = last_y;
					MEAT.Platform.Debug("Reset Y - sudden movement");
				}
				else if (ThumbstickLeftY < 0.0f && diff_y <= -threshold) {
					vpad_vcentre = last_y;
					MEAT.Platform.Debug("Reset Y - sudden movement");
				}
			}
			float last_thumbstickx = ThumbstickLeftX, last_thumbsticky = ThumbstickLeftY;
			// For an offset of (40, 0) with an 80-pixel radius, the length scale is 0.5 and the
			// unit x is 1, so X becomes 0.5; a downward offset gives a negative Y.
			int cx = pe.X - vpad_hcentre;
			int cy = pe.Y - vpad_vcentre;
			float tmpx, tmpy;
			TouchController.CalculateThumbstickValues(out tmpx, out tmpy, cx, cy, VPadRadiusPixels);
			ThumbstickLeftX = tmpx; ThumbstickLeftY = tmpy;
			if (Type == VirtualAnalogStickType.Elastic || Type == VirtualAnalogStickType.StickyElastic) {
				// Implement heading wobble factor
				if (last_thumbstickx < 0.0f && ThumbstickLeftX >= 0.0f && ThumbstickLeftX < ElasticTurnThreshold) {
					ThumbstickLeftX = last_thumbstickx;
					MEAT.Platform.Debug("< Turn Threshold");
				}
				else if (last_thumbstickx > 0.0f && ThumbstickLeftX <= 0.0f && ThumbstickLeftX > -ElasticTurnThreshold) {
					ThumbstickLeftX = last_thumbstickx;
					MEAT.Platform.Debug("< Turn Threshold");
				}
				if (last_thumbsticky < 0.0f && ThumbstickLeftY >= 0.0f && ThumbstickLeftY < ElasticTurnThreshold) {
					ThumbstickLeftY = last_thumbsticky;
					MEAT.Platform.Debug("< Turn Threshold");
				}
				else if (last_thumbsticky > 0.0f && ThumbstickLeftY <= 0.0f && ThumbstickLeftY > -ElasticTurnThreshold) {
					ThumbstickLeftY = last_thumbsticky;
					MEAT.Platform.Debug("< Turn Threshold");
				}
			}
			// AUTO-STRAIGHTEN
			if (Type == VirtualAnalogStickType.Elastic || Type == VirtualAnalogStickType.StickyElastic) {
				// When a reading keeps its sign but shrinks, the previous value is added: -0.5
				// then -0.3 gives -0.8, and -0.6 then -0.5 gives -1.1, which the clipping below
				// turns into -1.
				if (last_thumbstickx < 0.0f && ThumbstickLeftX < 0.0f && ThumbstickLeftX > last_thumbstickx)
					ThumbstickLeftX += last_thumbstickx;
				else if (last_thumbstickx > 0.0f && ThumbstickLeftX > 0.0f && ThumbstickLeftX < last_thumbstickx)
					ThumbstickLeftX += last_thumbstickx;
			}
			// Clipping
			if (ThumbstickLeftX < -1.0f) ThumbstickLeftX = -1.0f;
			if (ThumbstickLeftX > 1.0f) ThumbstickLeftX = 1.0f;
			// AUTO-STRAIGHTEN
			if (Type == VirtualAnalogStickType.Elastic || Type == VirtualAnalogStickType.StickyElastic) {
				if (last_thumbsticky < 0.0f && ThumbstickLeftY < 0.0f && ThumbstickLeftY > last_thumbsticky)
					ThumbstickLeftY += last_thumbsticky;
				else if (last_thumbsticky > 0.0f && ThumbstickLeftY > 0.0f && ThumbstickLeftY < last_thumbsticky)
					ThumbstickLeftY += last_thumbsticky;
			}
			if (ThumbstickLeftY < -1.0f) ThumbstickLeftY = -1.0f;
			if (ThumbstickLeftY > 1.0f) ThumbstickLeftY = 1.0f;
			// Reset elastic centre if limited
			if (Math.Abs(last_x - pe.X) >= threshold) last_x = pe.X;
			if (Math.Abs(last_y - pe.Y) >= threshold) last_y = pe.Y;
		}

		#region Properties
		/// <summary>
		/// Gets the radius of the thumbstick.
		/// </summary>
		public virtual int VPadRadiusPixels { get { return (int)(0.5f*MEAT.Platform.PixelsPerInch); } }
		/// <summary>
		/// Gets the X co-ordinates of the 0 point for thumbstick movement calculation.
		/// </summary>
		public virtual int HMarginPixels { get { return (int)(0.25f*MEAT.Platform.PixelsPerInch); } }
		/// <summary>
		/// Gets the Y co-ordinates of the 0 point for thumbstick movement calculation.
		/// </summary>
		public virtual int VMarginPixels { get { return (int)(0.25f*MEAT.Platform.PixelsPerInch); } }
		/// <summary>
		/// Gets or sets the threshold, as a fraction of the stick radius, under which a change of
		/// direction is ignored on an elastic stick.
		/// </summary>
		public virtual float ElasticTurnThreshold { get; set; }
		/// <summary>
		/// Gets or sets the behaviour of the analog stick.
		/// </summary>
		public VirtualAnalogStickType Type { get; set; }
		#endregion

		#region Scratch
		/// <summary>
		/// Screen position of the stick's zero point, set by the constructor and moved by the
		/// press, floating and elastic rules.
		/// </summary>
		protected int vpad_vcentre;
		protected int vpad_hcentre;
		#endregion

		#region Members
		private bool horizontal_controls = false;
		private bool vertical_controls = false;
		private Directions directions;
		private bool initialised = false;
		/// <summary>
		/// Set by presses and drags and cleared by UpdateState, which re-centres the elastic types
		/// when it is still false.
		/// </summary>
		private bool thumbstick_moved = false;

		/// <summary>
		/// Lagging reference point of the tracked finger, set on press and advanced in
		/// SetThumbstickValues.
		/// </summary>
		private int last_x;
		private int last_y;
		/// <summary>
		/// Stick values saved at a StickyElastic release and restored on the next press.
		/// </summary>
		private float last_thumbstick_left_x;
		private float last_thumbstick_left_y;

		private PointerEvent pe_tracked;   // Tracked pointer event for drags
		private PointerEvent pe_buttons;   // Tracked pointer event for buttons
		private int frames_still;
		#endregion
	}
}
