/*
 * A test scene that moves one sprite horizontally toward a target x of 240 or -240, easing each
 * update through a Lerper. A timed event flips the sign of the target, first after a wait of 90
 * and then after 60 each time.
 */
using com.alremex.jbj;
using com.alremex.meat;

namespace com.alremex.meat
{
    public class LerpTest : Scene
    {
        private Sprite sprite;

        private Lerper lerper;

        private float target;

        public LerpTest() : base(-253, -253, 506, 506)
        {
            sprite = new Sprite(JBJGame.Game.actor_enemy_child);
            sprite.loc[1] = 0;
            sprite.loc[0] = -240;
            addSprite(sprite);
            target = 240;

            setTimedEvent(90, 0);

            BgColor = JBJGame.palette[0];

            lerper = new Lerper();
            lerper.MinVelocity = 1f;
            lerper.Acceleration = .25f;

            lerper.Amount = .025f;

        }


        public override void timerEvent(byte id)
        {
            target = -target;

            setTimedEvent(60, 0);
        }

        public override bool update()
        {
            sprite.loc[0] = lerper.Lerp(sprite.loc[0], target);
            return base.update();
        }
    }
}
