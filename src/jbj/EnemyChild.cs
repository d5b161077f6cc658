/*
 * Defines the small enemy that an EnemyMother spawns. It inherits the mother's level, never fires,
 * and flies with low resistance. When idle it shuttles back and forth horizontally. When killed it
 * leaves an explosion and a death-frame sprite behind. It is worth little damage and cash compared
 * to its constructor-set speed of 0.9 of the board's horizontal maximum.
 */
using System;
using com.alremex.meat;
using com.alremex.always;
using com.alremex.meat.motion;
using com.alremex.meat.particles;

namespace com.alremex.jbj
{
    public class EnemyChild : EnemyMother
    {
        public EnemyChild(EnemyMother mummy)
        {
            ScannerIcon = Scanner.actor_enemy_child;
            Actor = Actor.FromPool(JBJGame.Game.actor_enemy_child);

            MaxVelocity = JBJGame.Game.BOARD_MAX_H_VELOCITY* 0.9f;

            // Taking the mother's level keeps the child scaled to the spawner rather than to its
            // own stat defaults.
            Level = mummy.Level;
            // A zero fire frequency keeps the child from shooting.
            FireFrequency = 0;
            // A resistance of 0.985 while idle lets velocity decay slowly; Seek lowers it to 0.97
            // for quicker damping while chasing.
            moveby_hm.Resistance = 0.985f;
            moveby_vm.Resistance = 0.985f;
            projectile_immunity_counter = 0;
            max_immunity = 15;
        }

        protected override void InitUpgrades()
        {
            AddStat("health", 3, 12);
            AddStat("difficulty", 2, 8);
        }


        /// <summary>
        /// Each idle call clears vertical movement and reverses horizontal direction, so X goes -1
        /// to 1 to -1. A stationary child (X of 0) is started moving with 1.
        /// </summary>
        protected override void Idle()
        {
            vector[(int)MEATDirection.Y] = 0;
            if (vector[(int)MEATDirection.X] != 0)
            {
                vector[(int)MEATDirection.X] = 0 - vector[(int)MEATDirection.X];
            }
            else
            {
                vector[(int)MEATDirection.X] = 1;
            }
        }

        /// <summary>
        /// Emits one particle straight at 90 degrees and one at 270 degrees, with spawn positions
        /// spread only vertically by twice the source graphics scale.
        /// </summary>
        protected override void AddHorizontalParticles()
        {
            emitter_state.StartAngle = 90;
            emitter_state.StopAngle = 90;
            emitter_state.SpawnDeviationX = 0;
            emitter_state.SpawnDeviationY = JBJGame.SRC_GRAPHICS_SCALE*2;
            emitter.AddParticles(emitter_state, 1);
            emitter_state.StartAngle = 270;
            emitter_state.StopAngle = 270;
            emitter.AddParticles(emitter_state, 1);
        }

        public override int DamageInflicted
        {
            get { return 5; }
        }

        protected override void Seek()
        {
            // The resistance is set before base.Seek so that the seeking movement uses the lower
            // damping.
            moveby_hm.Resistance = 0.97f;
            moveby_vm.Resistance = 0.97f;
            base.Seek();
        }

        public override void Explode()
        {
            // The child is killed before the effects are added. The explosion goes at the centre
            // of its collision box: with CLeft 10 and CRight 30, x is 10 + 20/2 = 20.
            kill();
            Explosions.BasicExplosion(CLeft + (CRight - CLeft)/2,
                                      CTop + (CBottom - CTop)/2);
            Sprite death_frame = new DeathFrame(this);
            // The death frame shares the child's channel and is added to the enemies layer in its
            // place.
            death_frame.channel = channel;
            JBJGame.World.Enemies.addSprite(death_frame);
        }

        protected override TimeSpan ParticleDuration
        {
            get { return TimeSpan.FromSeconds(0.15); }
        }

        public override int CashValue
        {
            get { return 1; }
        }
    }
}
