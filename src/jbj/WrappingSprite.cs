/*
 * A Sprite whose x position is brought back into the world's width before each normal update.
 */
using com.alremex.meat;

namespace com.alremex.jbj
{
    public class WrappingSprite : Sprite
    {
        public WrappingSprite(Actor actor)
            : base(actor)
        {
        }

        public WrappingSprite()
            : base()
        {
        }

        public override bool update()
        {
            // Only one shift per update: with width 2000, x -30 becomes 1970, while 0 and 2000
            // themselves are left unchanged.
            if (loc[0] < 0)
            {
                loc[0] += JBJGame.World.Width;
            }
            else if (loc[0] > JBJGame.World.Width)
            {
                loc[0] -= JBJGame.World.Width;
            }
            return base.update();
        }
    }
}
