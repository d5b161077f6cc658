/*
 * Contract for enemy kinds. It ties each enemy to an EnemyDefinition and an EnemyTypes value, and
 * supplies the numbers that govern when and in what batch sizes it appears, how hard it is and
 * what it is worth. It also receives collisions with the player and with projectiles, and says
 * whether the level can be cleared without destroying it.
 */
using System;
using System.Collections.Generic;

using com.alremex.meat;

namespace com.alremex.jbj
{
    public interface IEnemy
    {
        EnemyDefinition Definition
        {
            get;
            set;
        }

        EnemyTypes Type
        {
            get;
        }

        int IntroLevel
        {
            get;
        }

        int Level
        {
            get;
            set;
        }

        int LevelUpRate
        {
            get;
        }

        int MinBatchSize
        {
            get;
        }

        int MaxBatchSize
        {
            get;
        }

        int Difficulty
        {
            get;
        }

        int CashValue
        {
            get;
        }

        int DamageInflicted
        {
            get;
        }

        bool PlayerCollisionsDisabled
        { 
            get;
            set;
        }

        void CollidedWithPlayer(Player player);

        void CollidedWithProjectile(IProjectile projectile);

        Actor ScannerIcon
        {
            get;
        }

        /// <summary>
        /// Takes the whole batch as a list rather than a single enemy.
        /// </summary>
        void PositionBatch(List<IEnemy> enemies);

        bool MustBeDestroyedToClearLevel
        { 
            get;
        }

        int SkullIndex { get; }
        int NBones { get; }
    }
}
