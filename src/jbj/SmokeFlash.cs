/*
 * A short flash that comes before a smoke puff, drawn through Smoke's shared shader with
 * pixelation off. Over 10 ticks it shrinks its centre radius and ring thickness. Its timer then
 * kills it, releases both pooled tweens and places a pooled Smoke at the same spot in the world's
 * smoke layer.
 */
using System;
using com.alremex.meat;
using com.alremex.generic;
using Microsoft.Xna.Framework.Graphics;
using com.alremex.meat.platform.xna;

namespace com.alremex.jbj
{
    public class SmokeFlash : Sprite
    {
        private Tween tween_thickness, tween_centre;

        public SmokeFlash(float x, float y)
            : base(x, y, Smoke.PixelBrush)
        {
            // These tweens come from a pool and go back with PoolRelease, which timerEvent calls
            // after the 10 ticks.
            tween_thickness = Tween.FromPool(.075f, 0, 10, Tween.SmoothEaseOut);
            tween_centre = Tween.FromPool(.30f, .10f, 10, Tween.SmoothEaseOut);

            setTimedEvent(10, 0);
            ScaleY = JBJGame.SRC_GRAPHICS_SCALE * 32;
            ScaleX = JBJGame.SRC_GRAPHICS_SCALE * 32;
        }

        override public void timerEvent(System.Byte id)
        {
            base.timerEvent(id);

            kill();
            tween_thickness.PoolRelease();
            tween_centre.PoolRelease();

            Smoke smoke = Smoke.GetSmoke();

            // The new smoke copies this flash's location, so the puff appears where the flash was.
            smoke.loc[0] = loc[0];
            smoke.loc[1] = loc[1];

            JBJGame.World.Smoke.addSprite(smoke);
        }

        override public Boolean drawToScreen(float h, float v, Graphics g)	// basic render, call this once a frame
	    {
            XnaGraphics xnag = g as XnaGraphics;

            g.EndRendering();

            // The shader is shared with Smoke, so pixelation and randomising are switched off
            // explicitly here; "pixels" keeps whatever value was set last.
            Smoke.Shader.Parameters["pixelate"].SetValue(false);
            Smoke.Shader.Parameters["randomize"].SetValue(false);
            Smoke.Shader.Parameters["seed"].SetValue(Movie.randRangeFloat(1));
            Smoke.Shader.Parameters["alpha"].SetValue(1f);
            Smoke.Shader.Parameters["centre_radius"].SetValue((float)tween_centre.NextValue);
            Smoke.Shader.Parameters["outer_ring_radius"].SetValue(.5f);
            Smoke.Shader.Parameters["outer_ring_thickness"].SetValue((float)tween_thickness.NextValue);

            // Deferred sorting queues the draw until the batch ends, after the effect pass below
            // has been applied.
            xnag.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, xnag.RasterizerState, null);
            Smoke.Shader.CurrentTechnique.Passes[0].Apply();

			base.drawToScreen(h, v, g);

            xnag.EndRendering();
            xnag.BeginRendering();

            return true;
	    }
    }
}
