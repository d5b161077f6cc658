/*
 * Sprite drawn through the "shader" effect in its own SpriteBatch with fixed alpha, brightness and
 * invert values, after which the engine's normal rendering restarts. It also builds two stencil
 * states. The first writes 1 wherever it draws. The second passes only where the stencil is 1 and
 * clears it there.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using com.alremex.meat;
using com.alremex.meat.platform.xna;

namespace com.alremex.jbj
{
    public class StencilSprite : Sprite
    {
        private DepthStencilState mask, overlay;
        
        public StencilSprite()
        {
            Initialize();
        }

        public StencilSprite(Actor a)
            : base(a)
        {
            Initialize();
        }

        /// <summary>
        /// Both states turn off the depth buffer and use 1 as the reference value.
        /// </summary>
        private void Initialize()
        {
            mask = new DepthStencilState()
            {
                StencilEnable = true,
                StencilFunction = CompareFunction.Always,
                StencilPass = StencilOperation.Replace,
                ReferenceStencil = 1,
                DepthBufferEnable = false,
            };

            overlay = new DepthStencilState()
            {
                StencilEnable = true,
                StencilFunction = CompareFunction.Equal,
                StencilPass = StencilOperation.Zero,
                ReferenceStencil = 1,
                DepthBufferEnable = false,
            };
        }

        override public Boolean drawToScreen(float h, float v, Graphics g)
        {
            Boolean tr = true;
            XnaGraphics xnag = g as XnaGraphics;
            Effect shader = ((XnaPlatform)MEAT.Platform).Game.Content.Load<Effect>("shader");

            // These values are set on the effect on every draw, before the batch begins.
            shader.Parameters["alpha"].SetValue(1f);
            shader.Parameters["brightness"].SetValue(.99f);
            shader.Parameters["invert"].SetValue(1.0f);

            g.EndRendering();

            // With texture filtering on, the batch uses the default blend and sampler states.
            // Otherwise point clamping keeps texels sharp, and the effect pass is applied before
            // the base draw.
            if (xnag.TextureFiltering)
                xnag.SpriteBatch.Begin(SpriteSortMode.Immediate, null, null, null, xnag.RasterizerState, null);
            else
            {
                xnag.SpriteBatch.Begin(SpriteSortMode.Immediate, null, SamplerState.PointClamp, null, xnag.RasterizerState, null);
                
                shader.CurrentTechnique.Passes[0].Apply();
                tr = base.drawToScreen(h, v, g);

                xnag.EndRendering();
            }

            xnag.EndRendering();
            xnag.BeginRendering();

            // Returns the base draw's result if it ran, otherwise true.
            return tr;
        }
    }
}
