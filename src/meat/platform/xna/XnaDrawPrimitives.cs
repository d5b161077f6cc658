using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace com.alremex.meat.platform.xna
{
    /// <summary>
    /// Outline shapes drawn with the 1x1 white brush of <c>XnaGraphics</c>, inside an open
    /// <c>SpriteBatch</c>.
    /// </summary>
    public static class XnaDrawPrimitives
    {
        /// <summary>
        /// Draws a circle outline around (x, y) as <paramref name="sides"/> straight segments.
        /// </summary>
        public static void DrawCircle(SpriteBatch spriteBatch, int x, int y, int radius, int sides, Color color, float thickness)
        {
            double step = Math.PI * 2 / sides;
            Vector2 from = new Vector2(x + radius, y);
            for (int i = 1; i <= sides; i++)
            {
                Vector2 to = new Vector2(x + radius * (float)Math.Cos(step * i), y + radius * (float)Math.Sin(step * i));
                Vector2 edge = to - from;
                // The brush is stretched to the segment's length along X and to the thickness
                // along Y, then turned to the segment's angle.
                spriteBatch.Draw(XnaGraphics.pixelbrush, from, null, color, (float)Math.Atan2(edge.Y, edge.X), Vector2.Zero, new Vector2(edge.Length(), thickness), SpriteEffects.None, 0);
                from = to;
            }
        }
    }
}
