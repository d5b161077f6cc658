/*
 * Defines a surfing enemy that swaps in its own short animations when it starts and stops vertical
 * thrust. ThrustAction switches from a surf pose to the thrust-on animation. That animation chains
 * into the hold animation, and UpdateActor plays the thrust-off animation once thrust is released,
 * which chains back to the first surf actor. The Board setter scales movement limits from board
 * constants and sets a floor on the weapon's reload time. Landing on a block also speeds up its
 * next vertical reaction.
 */
using System;
using com.alremex.meat;
using com.alremex.always;

namespace com.alremex.jbj
{
    public class EnemyMutant : EnemySurfer
    {
        /// <summary>
        /// The three fields form a chain: thrust-on leads into thrust-hold, and thrust-off leads
        /// back to the first surf actor.
        /// </summary>
        private Actor actor_vthrust_on;
        private Actor actor_vthrust_hold;
        private Actor actor_vthrust_off;
        
        public EnemyMutant(int level) : base(JBJGame.Game.actor_enemy_mutant_surf[0])
        {

            SurfActor = JBJGame.Game.actor_enemy_mutant_surf;
            actor_land_short = JBJGame.Game.actor_enemy_mutant_land_short;
            actor_land_shorter = JBJGame.Game.actor_enemy_mutant_land_shorter;
            
            Level = level;
            AggroRangeH = JBJGame.World.Width;
            AggroRangeV = JBJGame.World.Height;
            ChasesBabies = false;
            ReactionTimeH = TimeSpan.FromSeconds(0.1);
            ReactionTimeV = TimeSpan.FromSeconds(0.1);
            ReactionTimeFire = TimeSpan.FromSeconds(0.175);
            HoldTimeFire = TimeSpan.FromSeconds(1);
            ReactionTimePincerMovement = TimeSpan.FromSeconds(3);
            PincerMovementFrequency = 2;
            BrakeAmount = 0.25f;
            Mass = 1.0f;

            // UpdateActor compares the current actor to this field by reference, so this field
            // must be the actor installed by the on animation's NextActor.
            actor_vthrust_hold = JBJGame.Game.actor_enemy_mutant_vthrust_hold.duplicate();

            // Plays the land_short frames 0 then 1, once, at 4 frames per second, then moves on to
            // the hold actor.
            actor_vthrust_on = new Actor(actor_land_short.getFrame(0));
            actor_vthrust_on.addDrawable(actor_land_short.getFrame(1));
            actor_vthrust_on.Scale = JBJGame.SRC_GRAPHICS_SCALE;
            actor_vthrust_on.FrameRate = 4;
            actor_vthrust_on.MaxSequences = 1;
            actor_vthrust_on.NextActor = actor_vthrust_hold;
            // Borrowing the first surf frame's collision bounds keeps the hit box the same while
            // the thrust animations play.
            actor_vthrust_on.CollisionBounds = actor_surf[0].CollisionBounds;

            // This is the reverse of the on animation, frames 1 then 0, and it ends back on
            // SurfActor[0].
            actor_vthrust_off = new Actor(actor_land_short.getFrame(1));
            actor_vthrust_off.addDrawable(actor_land_short.getFrame(0));
            actor_vthrust_off.Scale = JBJGame.SRC_GRAPHICS_SCALE;
            actor_vthrust_off.FrameRate = 4;
            actor_vthrust_off.MaxSequences = 1;
            actor_vthrust_off.NextActor = SurfActor[0];
            actor_vthrust_off.CollisionBounds = actor_surf[0].CollisionBounds;

            ScannerIcon = Scanner.actor_enemy_mutant;
        }

        public override Board Board
        {
            set
            {
                base.Board = value;
                AccelerationH = JBJGame.Game.BOARD_ACCELERATION*0.5f;
                MaxHVelocity = JBJGame.Game.BOARD_MAX_H_VELOCITY * 0.9f;
                MaxVVelocity = JBJGame.Game.BOARD_MAX_V_THRUST_VELOCITY * 0.9f;
                AccelerationV = JBJGame.Game.BOARD_THRUST * 0.9f;
                // Safe vertical speed is the full board thrust maximum, above this enemy's own cap
                // of 0.9 times that value.
                SafeVVelocity = JBJGame.Game.BOARD_MAX_V_THRUST_VELOCITY;

                // Reload time is floored at 0.5 s, twice the assassin's floor.
                if (Board.Weapon.ReloadRate < TimeSpan.FromSeconds(0.5))
                {
                    Board.Weapon.ReloadRate = TimeSpan.FromSeconds(0.5);
                }
            }
        }

        public override bool update()
        {
            return base.update();

        }

        /// <summary>
        /// Only the hold-to-off transition is handled here; while thrust stays on, the hold actor
        /// is kept.
        /// </summary>
        public override void UpdateActor()
        {
            if (actor == actor_vthrust_hold)
            {
                if (!VerticalThrust)
                {
                    // replay is called before assigning the actor so the one-sequence animation
                    // starts again from its first frame.
                    actor_vthrust_off.replay();
                    Actor = actor_vthrust_off;
                }
            }
        }

        public override void ThrustAction()
        {
            // The loop checks surf actors 0 to 2, so SurfActor must have at least three entries.
            // Thrust that starts from any other actor does not trigger the animation.
            for (int i = 0; i < 3; i++)
            {
                if (Actor == SurfActor[i])
                {
                    actor_vthrust_on.replay();
                    Actor = actor_vthrust_on;
                }
            }
        }

        public override bool PushbackDown(Block block)
        {
            // The base result is ignored and true is always returned.
            base.PushbackDown(block);
            // Moving the last vertical reaction time 0.2 s into the past (twice ReactionTimeV)
            // makes the next vertical reaction come due sooner after landing.
            time_last_reaction_v -= TimeSpan.FromSeconds(0.2);
            return true;
        }

        protected override void InitUpgrades()
        {
            AddStat("health", 15, 150);
            AddStat("difficulty", 5, 50);
        }
    }
}
