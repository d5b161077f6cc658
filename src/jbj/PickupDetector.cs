/*
 * An edge-of-screen marker made of an icon and a bouncing arrow, kept at mid-height and shown on
 * the left or right edge. MoveToPosition pops it in on the requested side. If it is already shown
 * on the other side, it pops out and after a timed delay repositions and pops back in. Hide pops
 * it out and hides it after a delay. is_shown holds the intended state, so calls made before a
 * timer fires are judged against that state rather than against what is visible.
 */
using com.alremex.meat;
using com.alremex.meat.motion;
using com.alremex.generic;

namespace com.alremex.jbj
{
    public class PickupDetector : Scene
    {
        private Sprite sprite_arrow, sprite_icon;

        private bool is_shown = false;

        private Directions direction;

        private const byte EVENT_SHOW = 1;
        private const byte EVENT_HIDE = 2;

        private MoveBy motion_arrow;

        public PickupDetector(Actor icon) : base()
        {
            sprite_icon = new Sprite(icon);
            sprite_icon.Left = 0;
            addSprite(sprite_icon);

            sprite_arrow = new Sprite(JBJGame.Game.actor_pickup_detector_arrow_left);
            sprite_arrow.Right = sprite_icon.Left - JBJGame.SRC_GRAPHICS_SCALE;
            addSprite(sprite_arrow);

            // The arrow moves between MinRange and MaxRange with no bounce limit. The Position
            // methods recompute both whenever the side changes.
            motion_arrow = new MoveBy();
            motion_arrow.Velocity = JBJGame.SRC_GRAPHICS_SCALE/3f;
            motion_arrow.MinRange = sprite_arrow.loc[0];
            motion_arrow.MaxRange = sprite_arrow.loc[0] - (JBJGame.SRC_GRAPHICS_SCALE*3);
            motion_arrow.MaxBounces = int.MaxValue;
            sprite_arrow.HMotion = motion_arrow;

            loc[1] = MenuMovie.GameHeight / 2;

            // Setting is_shown first lets Hide's guard pass, so the detector starts popped out and
            // hidden.
            is_shown = true;
            Hide();
        }

        private void Position(Directions d)
        {
            switch(d)
            {
                case Directions.Left: PositionOnLeft(); break;
                case Directions.Right: PositionOnRight(); break;
            }

            direction = d;
        }

        public void PositionOnLeft()
        {
            sprite_icon.Left = 0;
            sprite_arrow.Right = sprite_icon.Left - JBJGame.SRC_GRAPHICS_SCALE;
            sprite_arrow.Actor = JBJGame.Game.actor_pickup_detector_arrow_left;
            motion_arrow.MinRange = sprite_arrow.loc[0] - (JBJGame.SRC_GRAPHICS_SCALE*3);
            motion_arrow.MaxRange = sprite_arrow.loc[0];

            // The icon's left edge is at scene x 0 and the arrow sits to its left. Placing the
            // scene at the arrow width plus a four-unit margin keeps the arrow on screen.
            loc[0] = sprite_arrow.Bounds.Width + (JBJGame.SRC_GRAPHICS_SCALE*4);
        }

        public void PositionOnRight()
        {
            // The mirror of PositionOnLeft: the icon's right edge is at scene x 0 with the arrow
            // to its right. The scene is placed the same distance in from the right edge of the
            // game.
            sprite_icon.Right = 0;
            sprite_arrow.Left = sprite_icon.Right + JBJGame.SRC_GRAPHICS_SCALE;
            sprite_arrow.Actor = JBJGame.Game.actor_pickup_detector_arrow_right;
            motion_arrow.MinRange = sprite_arrow.loc[0];
            motion_arrow.MaxRange = sprite_arrow.loc[0] + (JBJGame.SRC_GRAPHICS_SCALE*3);

            loc[0] = MenuMovie.GameWidth - (sprite_arrow.Bounds.Width + (JBJGame.SRC_GRAPHICS_SCALE*4));
        }

        public void Hide()
        {
            if(!is_shown) return;
            
            is_shown = false;
            JBJGame.PopOut(this, false);
            setTimedEvent(12, EVENT_HIDE);
        }

        public void MoveToPosition(Directions d)
        {
            if(!is_shown)
            {
                Position(d);
                is_shown = true;
                JBJGame.PopIn(this);
            }
            else if(direction != d)
            {
                // The direction is updated now, but repositioning waits for EVENT_SHOW, so the
                // switch happens while the detector is popped out.
                JBJGame.PopOut(this, false);
                setTimedEvent(12, EVENT_SHOW);
                direction = d;
            }
        }

        public override void timerEvent(byte id)
        {
            switch(id)
            {
                case EVENT_SHOW: show(); Position(direction); JBJGame.PopIn(this); break;
                // If MoveToPosition showed the detector again before this delay ran out, the
                // pending hide is skipped.
                case EVENT_HIDE: if(!is_shown) hide(); break;
            }
        }

        public Directions Direction { get { return direction; } }
    }
}
