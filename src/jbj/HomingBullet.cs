/*
 * Defines an enemy projectile aimed at the player's position at the moment Fire is called. Fire
 * takes the shortest horizontal route around the wrapping world and sets two pooled MoveBy motions
 * to the aimed velocity. Resistance then slows the bullet, and update blows it up once both
 * velocity components drop below 1. It bounces off blocks other than the ceiling, and exploding on
 * the player removes it with a burst of particles.
 */
using System;
using com.alremex.meat;
using com.alremex.meat.motion;
using com.alremex.meat.particles;
using com.alremex.always;

namespace com.alremex.jbj
{
    public class HomingBullet : Sprite, IProjectile, IEntity
    {
        /// <summary>
        /// A single scratch vector is shared by all bullets and reused by Fire to normalise the
        /// aim.
        /// </summary>
        private static MEATVector vector_scratch = new MEATVector();


        /// <summary>
        /// Speed along the aim direction, split into horizontal and vertical parts by Fire.
        /// </summary>
        public float Velocity { get; set; }
        public float Resistance { get; set; }
        public Affiliation Affiliation { get; set; }
        public int DamageInflicted { get { return 10; } }

        public Sprite Sprite { get { return this; } }
        public float Mass { get { return 0.5f; } }

        public bool PlayerCollisionsDisabled { get; set; }

        /// <summary>
        /// Hitting an enemy does nothing, so enemies do not stop the bullet.
        /// </summary>
        public void OnCollidedWithEnemy(Sprite enemy)
        {
        }


        public void OnCollidedWithPlayer()
        {
            Explode();
        }

        private MoveBy moveby_hm;
        private MoveBy moveby_vm;

        /// <summary>
        /// Fire must be called after construction to install the aimed motions that update reads.
        /// </summary>
        public HomingBullet(float x, float y) : base(x, y, JBJGame.Game.actor_homing_bullet)
        {
            moveby_hm = MoveBy.FromPool();
            moveby_vm = MoveBy.FromPool();
            Resistance = 0.985f;

            // The start speed is half the board's top horizontal speed, and a resistance of 0.985
            // wears it down over time.
            Velocity = JBJGame.Game.BOARD_MAX_H_VELOCITY * 0.5f;
            Affiliation = Affiliation.Bad;
        }

        public void Explode()
        {
            kill();
            ParticleEmitterState es = Explosions.pgen_bullet_explosions;
            // Emits 25 bullet-explosion particles at the bullet's position.
            Explosions.particles_optimised.AddParticles(es, loc[(int) MEATDirection.X], loc[(int) MEATDirection.Y], 25);
        }

        public override bool update()
        {
            // The bullet dies once it has slowed to under 1 on both axes, so it never hangs in
            // place.
            if (Math.Abs(HMotion.Velocity) < 1 && Math.Abs(VMotion.Velocity) < 1)
            {
                Explode();
            }
            return base.update();
        }

        public override bool doCollisionDetection()
        {
            // Block collisions run first so that the pushback handlers can bounce the bullet
            // before the projectile hit checks.
            Block.CheckCollisions(this, 1);
            return JBJGame.doProjectileCollisionDetection(this);
        }

        public void Fire()
        {
            moveby_vm.Resistance = Resistance;
            moveby_hm.Resistance = Resistance;

            // The horizontal offset is wrapped into plus or minus half the world width to take the
            // shorter way around. For example, with width 1000, bullet x 900 and player x 100, h
            // is -800 and becomes 200, so the bullet flies right across the wrap.
            float h = JBJGame.Game.player.loc[(int)MEATDirection.X] - loc[(int)MEATDirection.X];
            if (h < 0 - JBJGame.World.Width/2)
            {
                h = h + JBJGame.World.Width;
            }
            else if (h > JBJGame.World.Width/2)
            {
                h = h - JBJGame.World.Width;
            }
            float v = JBJGame.Game.player.loc[(int)MEATDirection.Y] - loc[(int)MEATDirection.Y];
            
            vector_scratch[(int) MEATDirection.X] = h;
            vector_scratch[(int) MEATDirection.Y] = v;
            // The unit vector is scaled by Velocity, so the total speed stays the same in every
            // direction.
            float[] normalized_vector = vector_scratch.Normalized;

            moveby_hm.Velocity = normalized_vector[0]*Velocity;
            moveby_vm.Velocity = normalized_vector[1]*Velocity;

            HMotion = moveby_hm;
            VMotion = moveby_vm;
        }


        public bool PushbackLeft(Block block)
        {
            // Returning false for the ceiling leaves the motion unchanged; other blocks flip the
            // velocity so it points away from them.
            if (block == JBJGame.World.Ceiling)
                return false;
            // Forcing the sign, rather than negating it, keeps repeated pushbacks from flipping
            // the bullet back into the block.
            HMotion.Velocity = 0 - Math.Abs(HMotion.Velocity);
            return true;
        }

        public bool PushbackRight(Block block)
        {
            if (block == JBJGame.World.Ceiling)
                return false;
            HMotion.Velocity = Math.Abs(HMotion.Velocity);
            return true;
        }

        public bool PushbackUp(Block block)
        {
            if (block == JBJGame.World.Ceiling)
                return false;
            VMotion.Velocity = 0 - Math.Abs(VMotion.Velocity);
            return true;
        }

        public bool PushbackDown(Block block)
        {
            if (block == JBJGame.World.Ceiling)
                return false;
            VMotion.Velocity = Math.Abs(VMotion.Velocity);
            return true;
        }
    }
}
