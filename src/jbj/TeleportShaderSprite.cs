/*
 * A sprite that draws normally until Interference is above zero, then draws through the shared
 * Scanner.shader_impact effect with a sampling size that shrinks as Interference grows. Callers
 * set TargetInterference. Each draw moves Interference toward it and, once they meet, resets the
 * target to zero so the effect eases back off on its own.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using com.alremex.meat;
using com.alremex.meat.platform.xna;

namespace com.alremex.jbj
{

	/// <summary>
	/// A Sprite that can render using a shader/effect.
	/// </summary>
	public class TeleportShaderSprite : Sprite
	{
		public int TargetInterference { get; set; }
		/// <summary>
		/// Only the draw loop changes this value, one step per draw.
		/// </summary>
		public int Interference  { get; private set; }

		public TeleportShaderSprite (Actor actor) : base (actor) {}

		public override bool drawToScreen (float h, float v, Graphics g)
		{
			bool ret = true;
			// Interference is adjusted after rendering, so each draw uses the value from the
			// previous draw's step.
			if (Interference > 0) {
				ret = true;
				ret = RenderWithTeleportShader (h, v, g);
			} else {
				ret = base.drawToScreen (h, v, g);
			}

			// The step is a tenth of the gap, at least 1: a target of 100 from 0 goes 0, 10, 19,
			// 27 and so on, slowing to steps of 1 near the target, with overshoot clamped.
			int inc = Math.Abs (TargetInterference - Interference);
			inc /= 10;
			if (inc == 0) {
				inc = 1;
			}
			if (Interference < TargetInterference) {
				Interference += inc;
				if (Interference > TargetInterference) {
					Interference = TargetInterference;
				}
			} else if (Interference > TargetInterference) {
				Interference -= inc;
				if (Interference < TargetInterference) {
					Interference = TargetInterference;
				}
			} else {
				// Reaching the target sets it back to 0, so every raise is followed by a decay
				// back to plain drawing without further calls.
				TargetInterference = 0;
			}

			return ret;
		}
			
		/// <summary>
		/// Renders the sprite using dynamic shader.
		/// </summary>
		/// <returns><c>true</c>, if visible region of sprite, <c>false</c> otherwise.</returns>
		/// <param name="h">The horizontal offset.</param>
		/// <param name="v">The vertical offset.</param>
		/// <param name="g">The Graphics Interface.</param>
		private bool RenderWithTeleportShader (float h, float v, Graphics g)
		{
			float sample_size_source;
			float sample_size_hlsl_scale;
			float sample_size;

			// The sample size is 180 minus Interference, and the vertical size is twice that:
			// Interference 30 gives 150 across and 300 down.
			sample_size_source = 180 - Interference;
			sample_size_hlsl_scale = 1f;
			sample_size = (int) sample_size_source;

			XnaGraphics g2 = g as XnaGraphics;
			XnaPlatform xp = (XnaPlatform) MEAT.Platform;

			g.EndRendering ();

			Scanner.shader_impact.Parameters ["tint_red"].SetValue (1f);
			Scanner.shader_impact.Parameters ["tint_green"].SetValue (1f);
			Scanner.shader_impact.Parameters ["tint_blue"].SetValue (1f);

			Scanner.shader_impact.Parameters ["sample_size_x"].SetValue ((float) sample_size);
			Scanner.shader_impact.Parameters ["sample_size_y"].SetValue ((float) sample_size * 2);

			Scanner.shader_impact.Parameters ["ux"].SetValue (0f);
			Scanner.shader_impact.Parameters ["uy"].SetValue (0f);
			Scanner.shader_impact.Parameters ["uw"].SetValue (1f);
			Scanner.shader_impact.Parameters ["uh"].SetValue (1f);
			Scanner.shader_impact.Parameters ["tx"].SetValue (0f);
			Scanner.shader_impact.Parameters ["ty"].SetValue (0f);
			Scanner.shader_impact.Parameters ["tw"].SetValue (1f);
			Scanner.shader_impact.Parameters ["th"].SetValue (1f);
			Scanner.shader_impact.Parameters ["seed"].SetValue (Movie.randRangeFloat (512f));
			Scanner.shader_impact.Parameters ["alpha"].SetValue (1f);
			Scanner.shader_impact.Parameters ["randomize"].SetValue (true);
			Scanner.shader_impact.Parameters ["invert"].SetValue (false);
			Scanner.shader_impact.Parameters ["brightness"].SetValue (1f);
			Scanner.shader_impact.Parameters ["noise"].SetValue (0f);
			Scanner.shader_impact.Parameters ["target"].SetValue (sample_size_hlsl_scale);

			// randomize follows the parity of Interference, overriding the true set above.
			if (Interference % 2 == 0) {
				Scanner.shader_impact.Parameters ["randomize"].SetValue (false);
			} else {
				Scanner.shader_impact.Parameters ["randomize"].SetValue (true);
			}

			Scanner.shader_impact.Parameters ["target"].SetValue (sample_size_hlsl_scale);

			g2.SpriteBatch.Begin (SpriteSortMode.Immediate, 
				BlendState.AlphaBlend, 
				SamplerState.PointClamp, 
				null, 
				g2.RasterizerState,
				null,
				null);

			Scanner.shader_impact.CurrentTechnique.Passes[0].Apply ();

			bool ret = base.drawToScreen (h, v, g);

			g2.EndRendering ();
			g2.BeginRendering ();

			return ret;
		}
	}
}
