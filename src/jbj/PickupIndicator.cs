/*
 * A floating label with a bobbing arrow below it, placed above a target sprite. MoveTo shows it
 * over a new target or re-centres it over the current one. For a different target, it pops out and
 * moves to that target when a timed event fires. Hide pops it out and hides it. popping_out blocks
 * any other change until the timer event clears it.
 */
using com.alremex.meat;
using com.alremex.meat.motion;

namespace com.alremex.jbj
{
    public class PickupIndicator : Scene
    {
        private Sprite sprite_arrow, sprite_text;

        private bool is_shown = false;
        private bool popping_out = false;

        private Sprite target;

        private const byte EVENT_SHOW = 1;
        private const byte EVENT_HIDE = 2;

        public PickupIndicator(Actor text) : base()
        {
            sprite_text = new Sprite(text);
            // The label's bottom edge is at scene y 0 and the arrow sits below it. The arrow bobs
            // over a range of three graphics-scale units downward.
            sprite_text.Bottom = 0;
            addSprite(sprite_text);

            sprite_arrow = new Sprite(JBJGame.Game.actor_pickup_indicator_arrow);
            sprite_arrow.Top = sprite_text.Bottom + JBJGame.SRC_GRAPHICS_SCALE;
            addSprite(sprite_arrow);

            MoveBy mv = new MoveBy();
            mv.Velocity = JBJGame.SRC_GRAPHICS_SCALE/3f;
            mv.MinRange = sprite_arrow.loc[1];
            mv.MaxRange = sprite_arrow.loc[1] + (JBJGame.SRC_GRAPHICS_SCALE*3);
            mv.MaxBounces = int.MaxValue;
            sprite_arrow.VMotion = mv;
        }

        public void Hide()
        {
            // Does nothing if the indicator is already hidden or a pop-out is under way.
            if(!is_shown || popping_out) return;
            
            is_shown = false;
            JBJGame.PopOut(this, false);
            target = null;
            setTimedEvent(12, EVENT_HIDE);
            popping_out = true;
        }

        public void MoveTo(Sprite sprite)
        {
            // While popping out, MoveTo makes no change: the target chosen when the pop-out began
            // is kept.
            if(popping_out)
            {
                // Once we're on our way out, we're taking our first target along for the ride
                sprite = target;
            }
            else if(!is_shown)
            {
                PositionAbove(sprite);
                is_shown = true;
                target = sprite;
                JBJGame.PopIn(this);
            }
            else if(sprite != target)
            {
                JBJGame.PopOut(this, false);
                setTimedEvent(12, EVENT_SHOW);
                target = sprite;
                popping_out = true;
            }
            else
            {
                // New target is the same as the old target; just re-position over it
                PositionAbove(target);
            }
        }

        private void PositionAbove(Sprite sprite)
        {
            // The scene's bottom is placed two graphics-scale units above the target's top, and it
            // is centred on the target's loc[0].
            Bottom = sprite.Top - (JBJGame.SRC_GRAPHICS_SCALE * 2);
            loc[0] = sprite.loc[0];
        }

        public override void timerEvent(byte id)
        {
            switch(id)
            {
                case EVENT_SHOW: PositionAbove(target); JBJGame.PopIn(this); popping_out = false; break;
                case EVENT_HIDE: hide(); popping_out = false; break;
            }
        }
    }
}
