/*
 * Implements the engine's drawing interface on an XNA GraphicsDevice by queueing every image and
 * primitive into one SpriteBatch that is opened by BeginRendering and closed by EndRendering,
 * either on the back buffer or on a given render target. Color, tint, opacity, rotation in
 * degrees, scale and the flip effect are kept as shared state and applied to each later draw call.
 * Clipping uses the device scissor rectangle, and because the rasterizer state is fixed when the
 * batch begins, turning clipping on or off in the middle of a frame ends and restarts the batch.
 * Outlines, fills and lines stretch a static 1x1 white texture.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace com.alremex.meat.platform.xna
{
	/// <summary>
	/// <B>XNAGraphics</B> is an XNA implementation of the <B>Graphics</B> class.
	/// </summary>
	public class XnaGraphics : Graphics
	{
		private GraphicsDevice peer;
		private SpriteBatch spriteBatch;

		/// <summary>
		/// A null render target means drawing goes to the back buffer; otherwise the one-element
		/// binding array is built once and reused by Clear and BeginRendering.
		/// </summary>
		private RenderTarget2D render_target;
		private RenderTargetBinding[] render_target_binding;
		/// <summary>
		/// Static, so all instances share it. Because it is white, multiplying by a color in a draw
		/// call gives exactly that color.
		/// </summary>
		public static Texture2D pixelbrush;

		private Rectangle rect_src;
		private Rectangle rect_dest;
		private Rectangle rect_clip;

		private Vector2 loc_dest;
		private Vector2 loc_origin;

		private Vector2 scale;

		/// <summary>
		/// Points at one of the two states below and is only read when BeginRendering starts the
		/// batch.
		/// </summary>
		private RasterizerState rasterizer_state;
		private RasterizerState rasterizer_state_clipped;
		private RasterizerState rasterizer_state_noclip;

		/// <summary>
		/// True between BeginRendering and EndRendering; SetClip uses it to decide whether the
		/// batch must be restarted.
		/// </summary>
		private bool rendering;
		private bool clipped;

		private SpriteEffects spriteeffect;
		private float rotation;

		private MEATColor tint;
		private Color tint_color;

		private GraphicTransformations transformation;

		/// <summary>
		/// Pi divided by 180. Rotation is stored in degrees and converted at draw time, so 90
		/// degrees becomes about 1.5708 radians.
		/// </summary>
		public const float DEGREES_TO_RADIANS = 0.017453292f;

		/// <summary>
		/// Sets up the mini 1x1 texture that is commonly used for doing color-fill primitive drawing.
		/// </summary>
		public void InitPixelBrush()
		{
			pixelbrush = new Texture2D(peer, 1, 1, false, SurfaceFormat.Color);
			pixelbrush.SetData(new Color[] { Microsoft.Xna.Framework.Color.White });
		}

		/// <summary>
		/// Color is used for primitives, tint_color is used for images, and opacity scales both.
		/// </summary>
		private Color color = Microsoft.Xna.Framework.Color.White;
		private MEATColor meatcolor = MEATColor.White;
		private float opacity = 1f;

		/// <summary>
		/// A flag that toggles texture filtering.
		/// If turned off (false) then texture filters will use PointClamp.
		/// </summary>
		private bool texture_filtering = true;
		
		public XnaGraphics(GraphicsDevice g)
		{
			peer = g;
			render_target = null;
			render_target_binding = null;

			init();
			InitPixelBrush();
		}

		/// <summary>
		/// Does not create the pixel brush, so primitive drawing here relies on the static brush
		/// from an on-screen instance.
		/// </summary>
		public XnaGraphics(GraphicsDevice g, RenderTarget2D r)
		{
			peer = g;
			render_target = r;
			render_target_binding = new RenderTargetBinding[1];
			render_target_binding[0] = render_target;

			init();
		}

		public void init()
		{
			rect_src = new Rectangle();
			rect_dest = new Rectangle();
			// The clip starts as the whole display, which SetClip treats as unclipped.
			rect_clip = new Rectangle(0, 0, MEAT.Platform.DisplayWidth, MEAT.Platform.DisplayHeight);

			loc_dest = new Vector2();
			loc_origin = new Vector2();

			scale = new Vector2(1.0f, 1.0f);

			rasterizer_state_noclip = new RasterizerState()
			{
				ScissorTestEnable = false,
				MultiSampleAntiAlias = false,
				CullMode = CullMode.None
			};

			rasterizer_state_clipped = new RasterizerState()
			{
				ScissorTestEnable = true,
				MultiSampleAntiAlias = false,
				CullMode = CullMode.None
			};

			rasterizer_state = rasterizer_state_noclip;

			spriteBatch = new SpriteBatch(peer);

			tint_color = new Color();
			tint_color.A = 255;
			Tint = MEATColor.White;
		}

		public override void Clear()
		{
			if (render_target != null)
			{
				// Clears the render target when there is one, then unbinds it so that later
				// drawing goes back to the back buffer.
				peer.SetRenderTargets(render_target_binding);
			}

			peer.Clear(color);

			peer.SetRenderTarget(null);
		}

		public override void BeginRendering()
		{
			if (render_target != null)
			{
				peer.SetRenderTargets(render_target_binding);
			}

			// Texture filtering toggle
			if (texture_filtering)
			{
				// With a null sampler, SpriteBatch uses its default linear clamp filtering; the
				// branch below forces point sampling instead.
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, rasterizer_state, null);
			}
			else
			{
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, rasterizer_state, null);
			}

			// Set after Begin, and it only has an effect when rasterizer_state has the scissor
			// test enabled.
			peer.ScissorRectangle = rect_clip;

			rendering = true;
		}

		public override void EndRendering()
		{
			spriteBatch.End();

			peer.SetRenderTarget(null);

			rendering = false;
		}

		public override void SetClip(int x, int y, int width, int height)
		{
			rect_clip.X = x;
			rect_clip.Y = y;
			rect_clip.Width = width;
			rect_clip.Height = height;
			
			// A clip that covers the whole display counts as no clip. For example, (0, 0,
			// DisplayWidth, DisplayHeight) or (-5, -5, DisplayWidth + 10, DisplayHeight + 10) both
			// switch to the no-clip state.
			if (x <= 0 && y <= 0 && width + x >= MEAT.Platform.DisplayWidth && height + y >= MEAT.Platform.DisplayHeight)
			{
				// The batch is only restarted when leaving a clipped batch, because the new
				// rasterizer state only applies at Begin.
				if (clipped && rendering)
				{
					EndRendering();
					rasterizer_state = rasterizer_state_noclip;
					clipped = false;
					BeginRendering();
				}
				else
				{
					rasterizer_state = rasterizer_state_noclip;
					clipped = false;
				}
				return;
			}

			// Entering clipping mid-frame flushes the sprites already queued without a scissor,
			// then begins again with the scissor test enabled and the new rect_clip.
			if (!clipped && rendering)
			{
				EndRendering();
				clipped = true;
				rasterizer_state = rasterizer_state_clipped;
				BeginRendering();
			}
			else
			{
				clipped = true;
				rasterizer_state = rasterizer_state_clipped;
				if (rendering)
				{
					// rect_clip already holds the new values, but the device still has the old
					// scissor. Restarting makes queued sprites flush under the old rectangle
					// before BeginRendering applies the new one. When not rendering, the new clip
					// simply waits for the next BeginRendering.
					if (x != peer.ScissorRectangle.X
						|| y != peer.ScissorRectangle.Y
						|| width != peer.ScissorRectangle.Width
						|| height != peer.ScissorRectangle.Height
					) {
						EndRendering();
						BeginRendering();
					}
				}
			}
		}

		public override void ClipRect(int x, int y, int width, int height)
		{
			rect_dest.X = x;
			rect_dest.Y = y;
			rect_dest.Width = width;
			rect_dest.Height = height;

			// Narrows the current clip instead of replacing it. For example, (0,0,800,480)
			// intersected with (100,50,200,200) gives (100,50,200,200). With no overlap, XNA
			// returns an empty rectangle, which SetClip then treats as a zero-size clip.
			rect_clip = Rectangle.Intersect(rect_clip, rect_dest);

			SetClip(rect_clip.X, rect_clip.Y, rect_clip.Width, rect_clip.Height);
		}

		public override int ClipX
		{
			get{ return rect_clip.X; }
		}

		public override int ClipY
		{
			get{ return rect_clip.Y; }
		}

		public override int ClipWidth
		{
			get{ return rect_clip.Width; }
		}

		public override int ClipHeight
		{
			get { return rect_clip.Height; }
		}

		public override MEATColor Color{
			get{ return meatcolor; }
			set{
				meatcolor = value;
				// Converts to XNA's premultiplied-alpha color, so a half-transparent red is stored
				// with its red channel already halved.
				color = Microsoft.Xna.Framework.Color.FromNonPremultiplied(meatcolor.RedValue, meatcolor.GreenValue, meatcolor.BlueValue, meatcolor.AlphaValue);
			}
		}

		public override void DrawCircle(int x, int y, int radius)
		{
			// The value passed grows with the radius: 40 for a radius of 10.
			XnaDrawPrimitives.DrawCircle(spriteBatch, x, y, radius, (radius * 4), color, 1f);
		}

		public override void DrawRect(int x, int y, int width, int height)
		{
			// Zero sizes are raised to 1 so that something is still drawn; negative sizes are
			// passed through unchanged.
			if(width == 0)
			{
				width = 1;
			}
			if(height == 0)
			{
				height = 1;
			}
			rect_dest.X = x;
			rect_dest.Y = y;
			rect_dest.Width = width;
			rect_dest.Height = height;
			DrawRect(rect_dest, 1, color);
		}

		public override void FillRect(int x, int y, int width, int height)
		{
			if(width == 0)
			{
				width = 1;
			}
			if(height == 0)
			{
				height = 1;
			}

			rect_dest.X = x;
			rect_dest.Y = y;
			rect_dest.Width = width;
			rect_dest.Height = height;
			FillRect(rect_dest, color);
		}

		public override void DrawLine(int x1, int y1, int x2, int y2)
		{
			DrawLine(x1, y1, x2, y2, 1f);
		}

		public override void DrawImage(Image img, float x, float y, int anchor)
		{
			loc_origin.X = 0;
			loc_origin.Y = 0;

			// Bit 4 keeps the origin at the left edge, bit 8 moves it to the right edge, and
			// otherwise it is centered. With anchor 0, a 64x32 image gets origin (32,16) and is
			// centered on (x,y). Odd widths round down, so 65/2 = 32.
			if((anchor & 4) <= 0)
			{
				if((anchor & 8) > 0)
				{
					loc_origin.X += img.Width;
				}
				else
				{
					loc_origin.X += img.Width / 2;
				}
			}
			if((anchor & 16) <= 0)
			{
				if((anchor & 32) > 0)
				{
					loc_origin.Y += img.Height;
				}
				else
				{
					loc_origin.Y += img.Height / 2;
				}
			}

			loc_dest.X = x;
			loc_dest.Y = y;

			// The origin is also the pivot for rotation and scaling. Multiplying by opacity scales
			// every channel, which fades correctly with premultiplied alpha.
			spriteBatch.Draw((Texture2D)img.Peer, loc_dest, null, tint_color * opacity, rotation * DEGREES_TO_RADIANS, loc_origin, scale, spriteeffect, 0f);
		}

		// SPECIALLY ADDED FOR THE XNA PLATFORM
		public void DrawRegion(Texture2D img, Vector2 loc_dest, Vector2 loc_origin, Rectangle rect_src, float rotation_in_radians)
		{
			// Takes radians directly, unlike the other draw calls, but still uses the shared tint,
			// opacity, scale and flip.
			spriteBatch.Draw(img, loc_dest, rect_src, tint_color * opacity, rotation_in_radians, loc_origin, scale, spriteeffect, 0f);
		}

		public override void DrawRegion(Image img, MEATRectangle src, int transform, float x_dest, float y_dest, int anchor)
		{
			loc_origin.X = 0;
			loc_origin.Y = 0;

			if((anchor & 4) <= 0)
			{
				if((anchor & 8) > 0)
				{
					loc_origin.X += src.IntWidth;
				}
				else
				{
					loc_origin.X += src.HalfWidth;
				}
			}
			if((anchor & 16) <= 0)
			{
				if((anchor & 32) > 0)
				{
					loc_origin.Y += src.IntHeight;
				}
				else
				{
					loc_origin.Y += src.HalfHeight;
				}
			}

			// The destination is truncated toward zero, so 10.7 becomes 10. The float DrawImage
			// overload keeps fractional positions.
			loc_dest.X = (int)x_dest;
			loc_dest.Y = (int)y_dest;
			
			rect_src.X = src.IntX;
			rect_src.Y = src.IntY;
			rect_src.Width = src.IntWidth;
			rect_src.Height = src.IntHeight;
			spriteBatch.Draw((Texture2D)img.Peer, loc_dest, rect_src, tint_color * opacity, rotation * DEGREES_TO_RADIANS, loc_origin, scale, spriteeffect, 0f);
		}

		public override void DrawImage(Image img, int rect_src_x, int rect_src_y, int rect_src_width, int rect_src_height, int rect_dest_x,
			int rect_dest_y, int rect_dest_width, int rect_dest_height)
		{
			rect_dest.X = rect_dest_x;
			rect_dest.Y = rect_dest_y;
			rect_dest.Width = rect_dest_width;
			rect_dest.Height = rect_dest_height;
			rect_src.X = rect_src_x;
			rect_src.Y = rect_src_y;
			rect_src.Width = rect_src_width;
			rect_src.Height = rect_src_height;
			// The destination rectangle sets the size here, so scale is not used. loc_origin is
			// not reset and keeps whatever the previous anchored draw computed.
			spriteBatch.Draw((Texture2D)img.Peer, rect_dest, rect_src, tint_color * opacity, rotation * DEGREES_TO_RADIANS, loc_origin, spriteeffect, 0f);
		}

		/// <summary>
		/// Fills in the path of a rectangle.
		/// </summary>
		/// <param name="rect_dest"></param>
		/// <param name="stroke_width"></param>
		/// <param name="color"></param>
		private void DrawRect (Rectangle rect_dest, int stroke_width, Color color)
		{
			//Draw the top left to top right
			spriteBatch.Draw (pixelbrush, new Rectangle (rect_dest.X, rect_dest.Y, rect_dest.Width, stroke_width), color * opacity);
			//Draw the top left to bottom left
			spriteBatch.Draw (pixelbrush, new Rectangle (rect_dest.X, rect_dest.Y, stroke_width, rect_dest.Height), color * opacity);
			//Draw the top right to bottom right
			spriteBatch.Draw (pixelbrush, new Rectangle (rect_dest.X + rect_dest.Width - stroke_width, rect_dest.Y, stroke_width, rect_dest.Height), color * opacity);
			//Draw the bottom left to bottom right
			spriteBatch.Draw (pixelbrush, new Rectangle (rect_dest.X, rect_dest.Y + rect_dest.Height - stroke_width, rect_dest.Width, stroke_width), color * opacity);
		}

		/// <summary>
		/// Fills a rectangle using a 1x1 white pixel texture
		/// </summary>
		/// <param name="rect_dest"></param>
		/// <param name="color"></param>
		private void FillRect (Rectangle rect_dest, Color color)
		{
			// Stretches the 1x1 brush over the whole rectangle.
			spriteBatch.Draw (pixelbrush, rect_dest, color * opacity);
		}

	////////////////////////////
	// INPUT: Floats
	public void DrawLine( float x1, float y1, float x2, float y2, float thickness )
	{
		DrawLine(new Vector2(x1,y1), new Vector2(x2,y2), thickness );
	}

	// INPUT: Vector2		
	public void DrawLine( Vector2 point1, Vector2 point2)
	{
		DrawLine(point1, point2, 1f);
	}
	
	// INPUTS: Vector2	Vector2
	public void DrawLine (Vector2 point1, Vector2 point2, float thickness)
	{
		// Example: (0,0) to (0,10) gives a distance of 10 and an angle of pi/2, so the line points
		// down the screen.
		float distance = Vector2.Distance(point1, point2);
		float angle = (float)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
		DrawLine(point1, distance, angle, thickness); 
	}

	// INPUTS: Vector2, Angle
	public void DrawLine(Vector2 point, float length, float angle)
	{
		DrawLine(point, length, angle, 1f);
	}

	// INPUTS: Vector2, Angle, Thickness
	public void DrawLine (Vector2 point, float length, float angle, float thickness)
	{
		// Scales the 1x1 brush to length by thickness and rotates it about its top-left corner, so
		// thickness extends to one side of the line instead of being centered on it.
		spriteBatch.Draw(pixelbrush, point, null, color, angle, Vector2.Zero, new Vector2(length, thickness), SpriteEffects.None, 0);
	}
		
		// PEER
		public override object Peer
		{
			get { return peer; }
		}

		/// <summary>
		/// Opacity for 2D calls
		/// </summary>
		public override float Opacity
		{
			get{ return opacity; }
			set{ opacity = value; }
		}

		/// <summary>
		/// Rotation value in degrees for 2D calls.
		/// </summary>
		public override float Rotation
		{
			get { return rotation; }
			set { rotation = value; }
		}

		/// <summary>
		/// ScaleX for 2D calls
		/// </summary>
		public override float ScaleX
		{
			get { return scale.X; }
			set { scale.X = value; }
		}

		/// <summary>
		/// ScaleY for 2D calls
		/// </summary>
		public override float ScaleY
		{
			get { return scale.Y; }
			set { scale.Y = value; }
		}

		/// <summary>
		/// Tint color of 2D calls
		/// </summary>
		public override MEATColor Tint
		{
			get{ return tint; }
			set
			{
				// A null tint falls back to white, which leaves images unchanged.
				if(value == null)
				{
					value = MEATColor.White;
				}
				tint = value;
				tint_color.R = value.RedValue;
				tint_color.G = value.GreenValue;
				tint_color.B = value.BlueValue;
				tint_color.A = value.AlphaValue;
			}
		}

		/// <summary>
		/// Transformation for 2D calls
		/// </summary>
		public override GraphicTransformations Transformation
		{
			get{ return transformation; }
			set
			{
				transformation = value;
				// Reset before the flags are applied, so clearing a flag removes its flip. Setting
				// both flags flips on both axes.
				spriteeffect = SpriteEffects.None;
				if((transformation & GraphicTransformations.FlipHorizontal) > 0)
				{
					spriteeffect |= SpriteEffects.FlipHorizontally;
				}
				if((transformation & GraphicTransformations.FlipVertical) > 0)
				{
					spriteeffect |= SpriteEffects.FlipVertically;
				}
			}
		}

		/// <summary>
		/// A flag that toggles texture filtering.
		/// If turned off (false) then texture filters will use PointClamp.
		/// </summary>
		public override bool TextureFiltering
		{
			get{ return texture_filtering; }
			// Only read by BeginRendering, so a change takes effect from the next batch.
			set{ texture_filtering = value; }
		}

		/*****************************************************************
		 * 
		 * XNA RELATED METHODS
		 * Used to access XNA related things.
		 * 
		 *****************************************************************/
		public SpriteBatch SpriteBatch { get { return spriteBatch; } }

		public RasterizerState RasterizerState { get { return rasterizer_state; } }
		public RasterizerState RasterizerStateClipped { get { return rasterizer_state_clipped; } }

		public void ClipGraphicsDevice(int x, int y, int width, int height)
		{
			rect_clip.X = x;
			rect_clip.Y = y;
			rect_clip.Width = width;
			rect_clip.Height = height;

			// Updates the scissor right away without restarting the batch or changing the
			// rasterizer state, so it only clips when the current batch began with the clipped
			// state.
			peer.ScissorRectangle = rect_clip;
		}
	}
}
