using Microsoft.Xna.Framework.Graphics;
using com.alremex.meat.platform.xna;

namespace com.alremex.meat.gameutil
{
	/// <summary>
	/// Sprite that can be drawn with its own BlendState; while BlendState is null it draws exactly
	/// like a plain Sprite.
	/// </summary>
	public class CustomBlendSprite : Sprite
	{

		public CustomBlendSprite()
		{
		}

		public CustomBlendSprite(Actor a) : base(a)
		{
		}

		public BlendState BlendState
		{
			get;
			set;
		}

		public override bool drawToScreen(float h, float v, Graphics g)
		{
			if (BlendState == null)
			{
				return base.drawToScreen(h, v, g);
			}
			// The cast assumes the XNA graphics backend; with any other Graphics this is null and
			// the calls below fail.
			XnaGraphics xnaGraphics = g as XnaGraphics;
			// The shared batch is ended first because a SpriteBatch takes its blend state only at
			// Begin.
			g.EndRendering();
			if (xnaGraphics.TextureFiltering)
			{
				// Null sampler leaves SpriteBatch on its default filtered sampler; the else branch
				// forces PointClamp for unfiltered pixels.
				xnaGraphics.SpriteBatch.Begin(SpriteSortMode.Immediate,BlendState, null,null, xnaGraphics.RasterizerState);
			}
			else
			{
				xnaGraphics.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState,SamplerState.PointClamp, null, xnaGraphics.RasterizerState);
			}
			bool result = base.drawToScreen(h, v, g);
			// Flushes this sprite with the custom blend, then restarts the normal batch so later
			// sprites draw as before.
			xnaGraphics.EndRendering();
			xnaGraphics.BeginRendering();
			return result;
			
		}

		/// <summary>
		/// Multiply color source and destination
		/// </summary>
		public void BlendMultiply()
		{
			// Result = src * dst + dst * (1 - srcAlpha), so opaque source gives a plain multiply
			// and transparent source leaves the destination unchanged.
			BlendState temp = new BlendState();
			temp.ColorBlendFunction = BlendFunction.Add;
			temp.ColorSourceBlend = Blend.DestinationColor; // This looks backwards but is correct.
			temp.ColorDestinationBlend = Blend.InverseSourceAlpha;
			BlendState = temp;
		}



		/// <summary>
		/// Multiply source by source alpha, multiply destination by destination color,
		/// then add them.
		/// 
		/// On a black background will brighten (without brightening black)
		/// 
		/// </summary>
		public void BlendAddMulti()
		{
			BlendState temp = new BlendState();
			temp.ColorBlendFunction = BlendFunction.Add;
			temp.ColorSourceBlend = Blend.SourceAlpha;
			temp.ColorDestinationBlend = Blend.DestinationColor;
			BlendState = temp;
		}



		/// <summary>
		/// Multiply source by source alpha, then add to destination.
		/// </summary>
		public void BlendAdd()
		{
			BlendState temp = new BlendState();
			temp.ColorBlendFunction = BlendFunction.Add;
			temp.ColorSourceBlend = Blend.SourceAlpha;
			temp.ColorDestinationBlend = Blend.One;
			BlendState = temp;
		}



		/// <summary>
		/// Multiply source by source alpha,
		/// then subtract destination from it.
		/// </summary>
		public void BlendSubtract()
		{
			BlendState temp = new BlendState();
			temp.ColorBlendFunction = BlendFunction.Subtract;
			temp.ColorSourceBlend = Blend.SourceAlpha;
			temp.ColorDestinationBlend = Blend.One;
			BlendState = temp;
		}



		/// <summary>
		/// Multiply source by source alpha,
		/// then subtract it from destination.
		/// </summary>
		public void BlendReverseSubtract()
		{
			BlendState temp = new BlendState();
			temp.ColorBlendFunction = BlendFunction.ReverseSubtract;
			temp.ColorSourceBlend = Blend.SourceAlpha;
			temp.ColorDestinationBlend = Blend.One;
			BlendState = temp;
		}



		/// <summary>
		/// Source multiplied by destination, twice.
		/// </summary>
		public void BlendMultiply2x()
		{
			// Result = src * dst + dst * src, i.e. twice the product; mid grey 0.5 over 0.5 gives
			// 0.5.
			BlendState temp = new BlendState();
			temp.ColorBlendFunction = BlendFunction.Add;
			temp.ColorSourceBlend = Blend.DestinationColor;
			temp.ColorDestinationBlend = Blend.SourceColor;
			BlendState = temp;
		}


		public void BlendColorOverlay()
		{
			BlendState temp = new BlendState();
			temp.ColorDestinationBlend = Blend.InverseSourceColor;
		}
	}

}
