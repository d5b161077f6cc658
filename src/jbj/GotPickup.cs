/*
 * A short-lived effect that spawns three fading radial sprites at a point. The first comes from
 * the constructor, and update adds the others on its third and sixth ticks before the effect ends
 * itself. Each radial is a pooled copy of the given actor, tinted from light to mid, that fades
 * its opacity from 1 to 0 once.
 */
using System;

using com.alremex.meat;

namespace com.alremex.jbj
{
    public class GotPickup : Sprite
    {
        private Int32 count;
        private Actor actor_radial;

        public GotPickup(float x, float y, Actor actor) : base()
        {
            loc[0] = x;
            loc[1] = y;

            actor_radial = actor;

            AddRadial(JBJGame.color_light);
        }
        
        public override bool update()
        {
            count++;

            // The seventh update is the first to get here. Returning false ends the sprite once
            // every radial has been spawned.
            if(count > 6)
            {
                return false;
            }

            switch(count)
            {
                case 3: AddRadial(JBJGame.color_mid_light); break;
                case 6: AddRadial(JBJGame.color_mid); break;
            }

            return true;
        }

        private void AddRadial(MEATColor tint)
        {
            // Plays once, fading from 1 to 0 over a duration scaled for the frame rate.
            Tween tween_radial = Tween.FromPool(1, 0, JBJGame.Game.ScaleDurationForFrameRate(16), Tween.Delayed75SmoothEaseOut);
            tween_radial.MaxIterations = 1;

            Sprite p = Sprite.FromPool(Actor.FromPool(actor_radial));
            p.loc[0] = loc[0];
            p.loc[1] = loc[1];
            p.Tint = tint;
            p.TweenOpacity(tween_radial);

            JBJGame.World.addSprite(p, 289);
        }
    }
}
