/*
 * Draws a frozen image of a sprite at its position, always through the shared Character collision
 * shader at full brightness, inverted and with deathframe on. The constructor takes a pooled actor
 * based on the sprite's actor, freezes it and copies the horizontal flip.
 */
using System.Xml.Schema;
using System.Xml.Serialization;
using com.alremex.meat;
using com.alremex.meat.particles;
using com.alremex.meat.platform.xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace com.alremex.jbj
{
    public class DeathFrame : Sprite
    {
        public DeathFrame(Sprite sprite) : base(sprite.loc[0], sprite.loc[1], Actor.FromPool(sprite.Actor))
        {
            Actor.freeze();
            FlipHorizontal = sprite.FlipHorizontal;
        }

        public override bool drawToScreen(float h, float v, Graphics g)
        {
            return RenderWithCollisionShader(h, v, g);
        }

        /// <summary>
        /// Uses the same batch handling as Character's flash path: it ends the caller's batch,
        /// draws in an immediate batch with the pass applied, then starts normal rendering again.
        /// The base draw result is ignored and false is returned.
        /// </summary>
        private bool RenderWithCollisionShader(float h, float v, Graphics g)
        {
            XnaGraphics xg = g as XnaGraphics;

            g.EndRendering();

            Character.shader_collision.Parameters["alpha"].SetValue(1f);
            Character.shader_collision.Parameters["brightness"].SetValue(1.0f);
            Character.shader_collision.Parameters["invert"].SetValue(1.0f);
            Character.shader_collision.Parameters["deathframe"].SetValue(1.0f);

            xg.SpriteBatch.Begin(SpriteSortMode.Immediate,
                       BlendState.AlphaBlend,
                       SamplerState.PointClamp,
                       null, xg.RasterizerState,
                       null);
            Character.shader_collision.CurrentTechnique.Passes[0].Apply();

            base.drawToScreen(h, v, g);

            xg.EndRendering();
            xg.BeginRendering();

            return false;
        }
    }
}
