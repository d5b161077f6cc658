/*
 * Configures a surfing enemy whose aggro range covers the whole world, so it reacts to the player
 * from anywhere. The constructor sets the timing and braking, and the Board setter scales movement
 * limits from the game's board constants. The Board setter also sets a floor on the board weapon's
 * reload rate. EnemyRandomizer reads Type, IntroLevel, LevelUpRate and the batch sizes from an
 * instance to build its spawn definitions.
 */
using System;
using com.alremex.meat;
using com.alremex.always;

namespace com.alremex.jbj
{
    public class EnemyAssassin : EnemySurfer
    {
        public EnemyAssassin() : base(JBJGame.Game.actor_enemy_skullhead_surf[0])
        {
            SurfActor = JBJGame.Game.actor_enemy_skullhead_surf;

            ChasesBabies = false;
            // Using the world's full width and height as aggro ranges means distance never keeps
            // this enemy idle.
            AggroRangeH = JBJGame.World.Width;
            AggroRangeV = JBJGame.World.Height;
            ChasesBabies = false;
            ReactionTimeH = TimeSpan.FromSeconds(0.2);
            ReactionTimeV = TimeSpan.FromSeconds(0.2);
            ReactionTimeFire = TimeSpan.FromSeconds(0.175);
            HoldTimeFire = TimeSpan.FromSeconds(1);
            ReactionTimePincerMovement = TimeSpan.FromSeconds(3);
            PincerMovementFrequency = int.MaxValue;
            BrakeAmount = 0.5f;
            IntroLevel = 4;
            LevelUpRate = 3;
        }

        public override Board Board
        {
            set
            {
                // The base setter must run first, because the clamp below reads Board.Weapon from
                // the board just assigned.
                base.Board = value;
                AccelerationH = JBJGame.Game.BOARD_ACCELERATION*0.5f;
                MaxHVelocity = JBJGame.Game.BOARD_MAX_H_VELOCITY * 0.6f;
                MaxVVelocity = JBJGame.Game.BOARD_MAX_V_THRUST_VELOCITY * 0.825f;
                AccelerationV = JBJGame.Game.BOARD_THRUST * 0.9f;
                // Safe vertical speed equals its own thrust cap, so nothing it reaches by thrust
                // counts as unsafe.
                SafeVVelocity = MaxVVelocity;

                // Floors the reload time at 0.25 s: a weapon reloading every 0.1 s is slowed to
                // 0.25 s, while 0.5 s stays unchanged.
                if (Board.Weapon.ReloadRate < TimeSpan.FromSeconds(0.25))
                {
                    Board.Weapon.ReloadRate = TimeSpan.FromSeconds(0.25);
                }
            }
        }

        public override bool update()
        {
            return base.update();
        }

        protected override void InitUpgrades()
        {
            AddStat("health", 15, 150);
            AddStat("difficulty", 4, 40);
        }

        public override EnemyTypes Type
        {
            // EnemyType.CreateInstance reaches this type only through its default branch.
            get { return EnemyTypes.Assassin; }
        }

        public override int MinBatchSize
        {
            get
            {
                return 1;
            }
        }
        public override int MaxBatchSize
        {
            get
            {
                // EnemyRandomizer reads batch sizes through EnemyType, which copies both of its
                // fields from MinBatchSize.
                return 8;
            }
        }
    }
}
