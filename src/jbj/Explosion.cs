/*
 * Explosion sprite that counts frames on each update and places pooled actor copies at a random
 * angle around a point.
 */
using com.alremex.meat;
using Microsoft.Xna.Framework;

namespace com.alremex.jbj
{
    public class Explosion : Sprite {
        public Explosion(float x, float y):base(x, y)
        { }

        public override bool update() {
            Frame++;
            return base.update();
        }

        public void AddPulse(Actor a, float x, float y, float distance) {
            var newSprite = FromPool(Actor.FromPool(a));
            MEATVector.Unit.Rotate((float)Movie.randRange(360));
            // Scaling the rotated Unit vector by distance places the new sprite that far from (x,
            // y).
            newSprite.loc[0] = x + MEATVector.Unit[0] * distance;
            newSprite.loc[1] = y + MEATVector.Unit[1] * distance;
            JBJGame.World.addSprite(newSprite);
        }

        public int Frame { get; set; } = 0;
    }
}
