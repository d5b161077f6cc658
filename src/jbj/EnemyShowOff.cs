/*
 * Defines a surfing enemy for the menu screen with 10 health and zero aggro range. Its board is
 * given a horizontal speed limit of 0, and only AggroOn and AggroOff set that limit to a quarter
 * or half of the board maximum. When idle vertically, it thrusts if its path is blocked or it has
 * reached half the menu game height, and otherwise falls back to the base idle behaviour.
 */
using com.alremex.meat;
using com.alremex.always;
using com.alremex.generic;

namespace com.alremex.jbj
{
    public class EnemyShowOff : EnemySurfer
    {
        private float aggro_min;
        private float aggro_max;
        private float cruising_height;

        private Actor actor_vthrust_on;
        private Actor actor_vthrust_hold;
        private Actor actor_vthrust_off;

        public EnemyShowOff(Actor[] a) : base(a[0])
        {
            SurfActor = a;

            MaxHealth = 10;

            Health = 10;

            AggroRangeH = 0;
            AggroRangeV = 0;
            ChasesBabies = false;
            Mass = 1.0f;
            // cruising_height is half the menu game height, and IdleVertical compares the Y
            // location against it.
            cruising_height = MenuMovie.GameHeight/2;
        }


        public override Board Board
        {
            set
            {
                base.Board = value;
                // Zeroing the horizontal limit after the base setter holds the board still
                // horizontally until an aggro hook sets a speed.
                MaxHVelocity = 0;
            }
        }

        public override bool update()
        {
            return base.update();

        }

        /// <summary>
        /// Drops to the minimum range and a quarter of the board's top horizontal speed.
        /// </summary>
        protected override void AggroOff()
        {
            AggroRangeH = aggro_min;
            MaxHVelocity = JBJGame.Game.BOARD_MAX_H_VELOCITY/4;
        }

        /// <summary>
        /// Switches to the maximum range and half the board's top horizontal speed.
        /// </summary>
        protected override void AggroOn()
        {
            AggroRangeH = aggro_max;
            MaxHVelocity = JBJGame.Game.BOARD_MAX_H_VELOCITY/2;
        }

        protected override void IdleVertical()
        {
            // Thrust starts when the horizontal path is blocked or Y is at or past
            // cruising_height. Otherwise the base idle rule decides.
            if (Board.PathObstructedH || loc[(int) MEATDirection.Y] >= cruising_height)
                VerticalThrust = true;
            else
                base.IdleVertical();
        }
    }
}
