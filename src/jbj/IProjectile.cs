/*
 * Contract for shots: a side, damage, mass and sprite, and a switch for player collisions. It also
 * has an Explode action and callbacks for hitting an enemy sprite or the player.
 */
using com.alremex.meat;

namespace com.alremex.jbj
{
    public interface IProjectile
    {
        void Explode();

        Affiliation Affiliation
        {
            get;
            set;
        }

        int DamageInflicted
        {
            get;
        }

        Sprite Sprite
        {
            get;
        }

        float Mass
        {
            get;
        }

        bool PlayerCollisionsDisabled
        {
            get;
            set;
        }

        void OnCollidedWithEnemy(Sprite enemy);
        void OnCollidedWithPlayer();
    }
}
