/*
 * A Scene for a world that wraps horizontally. DrawSprite shifts a sprite by one world width when
 * it lies wholly past one side of the screen, and draws it if any part then falls within the game
 * width. Otherwise it clears flag 512 and, unless flag 64 is set, kills the sprite and removes it.
 */
using com.alremex.meat;

using com.alremex.generic;

namespace com.alremex.jbj
{
    public class WrappingScene : Scene
    {
        protected World world;

        public WrappingScene(World world, int x, int y, int w, int h)
            : base(x, y, w, h)
        {
            this.world = world;
        }

        protected override void DrawSprite(Sprite sprite, float h, float v, Graphics g)
        {
            // With world width 2000 and game width 640, h -1500 and a sprite spanning 100 to 130
            // gives -1400 to -1370, which shifts to 600 to 630 and is drawn. Only one shift is
            // tried.
            float right = h + sprite.Right;
            float left = h + sprite.Left;
            if (right < 0)
            {
                h += world.Width;
                right += world.Width;
                left += world.Width;
            }
            else if (left > MenuMovie.GameWidth)
            {
                h -= world.Width;
                right -= world.Width;
                left -= world.Width;
            }

            if (right >= 0 && left <= MenuMovie.GameWidth)
            {
                sprite.setFlag(512, true);
                base.DrawSprite(sprite, h, v, g);
            }
            else
            {
                sprite.setFlag(512, false);
                if (sprite.getFlag(64) == false)
                {
                    sprite.die();
                    removeSprite(sprite);
                }
            }
        }
    }
}
