/*
 * Draws an integer as a row of frames from one actor, using the frame whose index equals each
 * digit, with an optional ordinal superscript after the last digit. The Display setter reduces the
 * amount into number and clears the cached bounds. Bounds then rebuilds width and position from
 * digit count, display mode and alignment. drawToScreen walks the digits from the highest place.
 * Spacing, Actor and Cols recompute digitWidth or max.
 */
using System;

namespace com.alremex.meat.gameutil
{
	
	public class Digits : Sprite
	{
		
		internal int numDigits;
		internal int max;
		
		internal int number;
		internal float digitWidth;
		internal int spacing;
		
		internal MEATRectangle bounds;
		
		public const int LONG = 0;
		
		public const int SHORT = 1;

		/// <summary>
		/// Shows only the digits the number needs.
		/// </summary>
		public const int ShowDigits = SHORT;
		
		public const int WRAP = 2;

		public const int STOP = 3;

        private int amount;
		
		private int alignment;

		private int displayMode;
		
		private Actor actor_superscript;
		private Sprite sprite_superscript;

		public Digits(int numDigits, Actor a) : this(0, 0, numDigits, a)
		{
		}
		
		public const int ST = 0;
		public const int ND = 1;
		public const int RD = 2;
		public const int TH = 3;
		
		private int countMode = Digits.WRAP;
		
		public Digits(int x, int y, int numDigits, Actor a) : base(x, y)
		{
			this.Actor = a;
			Actor.freeze();
			
			// max is one past the largest value that fits: with numDigits 3 it is 1000, so 0 to
			// 999 can be shown.
			max = (int) System.Math.Pow(10, numDigits);
			this.numDigits = numDigits;
			number = 0;
			Actor.calculateCollisionBounds();
			digitWidth = Actor.Bounds[MEATRectangle.WIDTH_VALUE];
			
			if (bounds == null)
				bounds = new MEATRectangle();
			
			bounds[MEATRectangle.WIDTH_VALUE] = digitWidth * numDigits;
			bounds[MEATRectangle.HEIGHT_VALUE] = Actor.Bounds[MEATRectangle.HEIGHT_VALUE];
			
			setFlag(UPDATE, false);
			
		}
		
		public virtual int Cols
		{
			set
			{
				numDigits = value;
				max = (int) System.Math.Pow(10, numDigits);
				// Reading Bounds only makes sure the cached rectangle exists, because the next
				// line writes into the field directly.
				var bounds_ = Bounds;
				bounds[MEATRectangle.WIDTH_VALUE] = digitWidth * numDigits;
			}
		}

        public override Actor Actor
		{
			set
			{
				base.Actor = value;
				value.calculateCollisionBounds();
				digitWidth = value.Bounds[MEATRectangle.WIDTH_VALUE];
				
				var bounds_ = Bounds;
				
				bounds[MEATRectangle.WIDTH_VALUE] = digitWidth * numDigits;
				bounds[MEATRectangle.HEIGHT_VALUE] = value.Bounds[MEATRectangle.HEIGHT_VALUE];
				
				// Reapplying the current spacing rebuilds digitWidth from the new actor's width.
				Spacing = spacing;
			}
		}
		public virtual Actor Superscript
		{
			set
			{
				if (value == null)
				{
					return;
				}
				actor_superscript = value;
				sprite_superscript = new Sprite(actor_superscript);
				sprite_superscript.Top = Top;
				var bounds_ = Bounds;
				bounds[MEATRectangle.WIDTH_VALUE] = digitWidth * numDigits + value.Bounds[MEATRectangle.WIDTH_VALUE];
			}
		}
		
		public virtual int Display
		{
			get
			{
				return amount;
			}
			
			set
			{
					amount = value;

				
				// Wrap mode keeps the low digits: with max 1000, 1234 shows 234. Otherwise 1234 is
				// clamped to 999. A negative result shows 0.
				if (countMode == Digits.WRAP)
				{
					number = amount % max;
				}
				else
				{
					number = amount;
					if (number >= max)
						number = max - 1;
				}
				
				if (number < 0)
					number = 0;
				
				bounds = null;
			}
		}
		
		public virtual int Spacing
		{
			set
			{
				bounds = null;
				spacing = value;
				// digitWidth is the step between digits, which is the actor width plus spacing, so
				// each placement in drawToScreen includes the gap.
				digitWidth = Actor.Bounds[MEATRectangle.WIDTH_VALUE];

				digitWidth += value;

				// Reapplying the superscript refreshes the bounds width with the new step; the
				// setter returns early when no superscript is set.
				Superscript = actor_superscript;
			}
		}
		
		public override bool drawToScreen(float h, float v, Graphics g)
		{
			// d is the place value of the leftmost digit, 100 for three digits, and it shrinks
			// tenfold on each pass.
			int d = max / 10;
			int n = number;
			int test = 0;
			int digit = 0;

			Actor actor_draw = Actor;
			
			if (alignment == 2)
			{
				h -= Bounds[MEATRectangle.WIDTH_VALUE] / 2;
				if (actor_superscript == null)
				{
					h += (Actor.Bounds[MEATRectangle.WIDTH_VALUE] / 2) * ScaleX;
				}
			}
			else if (alignment == 1)
			{
				h -= Bounds[MEATRectangle.WIDTH_VALUE];
				if (actor_superscript == null)
				{
					h += (Actor.Bounds[MEATRectangle.WIDTH_VALUE] / 2) * ScaleX;
				}
			}
			
			while (d >= 1)
			{
				digit = n / d;
				test = digit * d;
				n -= test;
				
				
				// Leading zeros are drawn only in LONG mode: for 7 in three digits, LONG draws 007
				// and SHORT draws 7. A middle zero, as in 105, is still drawn because number is at
				// least d*10. The ones place is always drawn.
				if (displayMode == LONG || (d == 1) || number >= d * 10 || digit > 0)
				{
					actor_draw.Frame = digit;

					actor_draw.draw(g, h, v);
					h += digitWidth;
				}

				
				d /= 10;
			}
			if (actor_superscript != null)
			{
				sprite_superscript.Top = Top;

				// After the loop, digit holds the ones digit, and that digit picks the suffix
				// frame.
				switch (digit)
				{
					case 1:
						actor_superscript.Frame = ST;
						break;
					case 2:
						actor_superscript.Frame = ND;
						break;
					case 3:
						actor_superscript.Frame = RD;
						break;
					default:
						actor_superscript.Frame = TH;
						break;
				}
				actor_superscript.draw(g, h, v - (actor_draw.Bounds[MEATRectangle.HEIGHT_VALUE] - actor_superscript.Bounds[MEATRectangle.HEIGHT_VALUE]) / 2);
			}
				

			return true;
		}
		
		public virtual int DisplayMode
		{
			set
			{
				displayMode = value;
				bounds = null;
			}
		}
		
		public virtual int CountMode
		{
			set
			{
				countMode = value;
			}
		}
		
		public override MEATRectangle Bounds
		{
			get
			{
				
				// A null field means a setter changed something, so the rectangle is rebuilt;
				// otherwise the cached one is reused and only its position is refreshed from loc.
				if (bounds == null)
				{
					bounds = new MEATRectangle();
				}
				else
				{
					if (alignment == 2)
					{
						bounds[MEATRectangle.X_VALUE] = loc[0] - (bounds[MEATRectangle.WIDTH_VALUE] / 2);
					}
					else if (alignment == 1)
					{
						bounds[MEATRectangle.X_VALUE] = loc[0] - (bounds[MEATRectangle.WIDTH_VALUE]);
					}
					else
					{
						bounds[MEATRectangle.X_VALUE] = loc[0] + Actor.Bounds[MEATRectangle.X_VALUE];
					}
					bounds[MEATRectangle.Y_VALUE] = loc[1] + Actor.Bounds[MEATRectangle.Y_VALUE];
					
					return bounds;
				}
				
				bounds[MEATRectangle.X_VALUE] = loc[0] + Actor.Bounds[MEATRectangle.X_VALUE];
				bounds[MEATRectangle.Y_VALUE] = loc[1] + Actor.Bounds[MEATRectangle.Y_VALUE];

				int drawDigits = numDigits;
				
				if (displayMode == SHORT)
				{
					int sd = 1, test = number;
                    // Counts the digits that number needs: for 250, sd stops at 3 because 250 <
                    // 1000; for 0 it stays 1.
                    while (test >= (int)Math.Pow(10, sd))
                    {
                        sd++;
                    }
					drawDigits = sd;
				}

				// Spacing is subtracted once, so the gap after the last digit is not counted.
				bounds[MEATRectangle.WIDTH_VALUE] = (drawDigits * digitWidth) - spacing;
				bounds[MEATRectangle.HEIGHT_VALUE] = Actor.Bounds[MEATRectangle.HEIGHT_VALUE];

				// Alignment 2 centers the rectangle on loc[0] and alignment 1 puts its right edge
				// there; any other value keeps the left edge at the actor offset.
				if (alignment == 2)
				{
					bounds[MEATRectangle.X_VALUE] = loc[0] - (bounds[MEATRectangle.WIDTH_VALUE] / 2);
				}
				else if (alignment == 1)
				{
					bounds[MEATRectangle.X_VALUE] = loc[0] - (bounds[MEATRectangle.WIDTH_VALUE]);
				}

				return bounds;
			}
		}
		
		public virtual int Alignment
		{
			set
			{
				alignment = value;
				bounds = null;
			}
		}
	}
}
