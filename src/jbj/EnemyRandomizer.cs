/*
 * Builds the list of possible spawns and creates random enemy batches from it. The static
 * constructor makes one EnemyType for each level of every enemy class and one WeaponType for each
 * upgrade step of every weapon. It then pairs them into EnemyDefinitions: non-riders get the first
 * weapon entry, and riders get every weapon type other than None. CreateBatch filters those
 * definitions by the difficulty budget, the current level row and the baby-chasing flag. It picks
 * one definition at random, creates a batch of that enemy, and charges its cost to the caller's
 * difficulty.
 */
using System;
using System.Collections.Generic;
using com.alremex.meat;
using System.IO;

namespace com.alremex.jbj
{
    /// <summary>
    /// A snapshot of an enemy's spawn-relevant values at one level, taken so that an instance can
    /// be rebuilt later at that level.
    /// </summary>
    public class EnemyType
    {
        public int Difficulty { get; set; }
        public int Level { get; set; }
        public int LevelUpRate { get; set; }
        public int MinBatchSize { get; set; }
        public int MaxBatchSize { get; set; }
        public bool IsRider { get; set; }
        public bool ChasesBabies { get; set; }
        public int IntroLevel { get; set; }


        public EnemyTypes Type { get; set; }

        public EnemyType(IEnemy enemy)
        {
            Difficulty = enemy.Difficulty;
            Level = enemy.Level;
            MinBatchSize = enemy.MinBatchSize;
            MaxBatchSize = enemy.MinBatchSize;
            Type = enemy.Type;
            IntroLevel = enemy.IntroLevel;
            LevelUpRate = enemy.LevelUpRate;
            EnemySurfer enemy_surfer = enemy as EnemySurfer;
            IsRider = enemy_surfer != null;
            // Only riders carry a ChasesBabies value; every non-rider counts as not chasing
            // babies.
            ChasesBabies = IsRider ? enemy_surfer.ChasesBabies : false;
        }

        public static IEnemy CreateInstance(EnemyType type)
        {
            IEnemy e;
            switch (type.Type)
            {
                case EnemyTypes.Minion:
                    e = new EnemyMinion();
                    break;
                case EnemyTypes.Bomber:
                    e = new EnemyBomber();
                    break;
                case EnemyTypes.Bastard:
                    e = new EnemyBastard();
                    break;
                case EnemyTypes.Mother:
                    e = new EnemyMother();
                    break;
                // The default branch creates an EnemyAssassin for Assassin and for any type not
                // listed here.
                default:
                    e = new EnemyAssassin();
                    break;
                case EnemyTypes.Bodyguard:
                    e = new EnemyBodyguard();
                    break;
            }
            // Setting the level from the snapshot gives the new instance the level that was
            // recorded.
            e.Level = type.Level;
            return e;
        }
    }

    public class WeaponType
    {
        public int IntroLevel { get; set; }
        public int Difficulty { get; set; }
        public int Level { get; set; }
        public int LevelUpRate { get; set; }
        public WeaponTypes Type { get; set; }
        public WeaponType(Weapon weapon)
        {
            Difficulty = weapon.Difficulty;
            Type = weapon.Type;
            Level = weapon.Level;
            IntroLevel = weapon.IntroLevel;
            LevelUpRate = weapon.LevelUpRate;
        }

        public static Weapon CreateInstance(WeaponType type)
        {
            Weapon w = null;
            switch (type.Type)
            {
                case WeaponTypes.None:
                    // Returns before the Level assignment, so the None type yields no weapon at
                    // all.
                    return null;
                case WeaponTypes.Shotgun:
                    w = new Shotgun();
                    break;
                // Any weapon type not listed, Pistol included, becomes a Pistol.
                default:
                    w = new Pistol();
                    break;
                case WeaponTypes.AutomaticPistol:
                    w = new AutomaticPistol();
                    break;
            }
            w.Level = type.Level;
            return w;
        }
    }

    public class EnemyDefinition : IComparable
    {
        public WeaponType WeaponType { get; set; }
        public EnemyType EnemyType { get; set; }

        /// <summary>
        /// Cost of one enemy from this definition: the enemy's difficulty plus the weapon's, when a
        /// weapon is present.
        /// </summary>
        public int Difficulty
        {
            get
            {
                if (WeaponType != null)
                {
                    return WeaponType.Difficulty + EnemyType.Difficulty;
                }
                return EnemyType.Difficulty;
            }
        }

        /// <summary>
        /// The level row at which this definition unlocks is the larger of the weapon's and the
        /// enemy's IntroLevel + Level * LevelUpRate. For example, an assassin (IntroLevel 4,
        /// LevelUpRate 3) at level 2 gives 4 + 2*3 = 10; with a weapon giving 7, the result is 10.
        /// </summary>
        public int IntroLevel
        {
            get
            {
                int ret_val;
                if (WeaponType != null)
                {
                    ret_val = WeaponType.IntroLevel + WeaponType.Level * WeaponType.LevelUpRate;
                    if (EnemyType.IntroLevel + EnemyType.Level * EnemyType.LevelUpRate > ret_val)
                    {
                        ret_val = EnemyType.IntroLevel + EnemyType.Level * EnemyType.LevelUpRate;
                    }
                }
                else
                {
                    ret_val = EnemyType.IntroLevel + EnemyType.Level * EnemyType.LevelUpRate;
                }
                return ret_val;
            }            
        }

        public bool IsValidForCurrentLevel
        {
            get
            {
                return IntroLevel <= JBJGame.Game.LevelRow;
            }
        }

        

        public IEnemy Create()
        {
            // Riders need a board carrying a weapon, so they take a separate construction path.
            if (EnemyType.IsRider)
            {
                return CreateRider();
            }
            else
            {
                IEnemy ret_val = EnemyType.CreateInstance(EnemyType);
                ret_val.Definition = this;
                return ret_val;
            }
        }

        private IEnemy CreateRider()
        {
            // The static constructor pairs riders only with weapon types other than None, which
            // keeps CreateInstance from returning a null weapon here.
            Board board = new Board();
            Weapon weapon = WeaponType.CreateInstance(WeaponType);
            board.Weapon = weapon;

            IEnemy rider = EnemyType.CreateInstance(EnemyType);
            (rider as Rider).Board = board;
            rider.Definition = this;
            return rider;
        }

        /// <summary>
        /// Orders definitions by total Difficulty ascending, with equal costs comparing as 0.
        /// </summary>
        public int CompareTo(object o)
        {
            EnemyDefinition other = o as EnemyDefinition;
            if (Difficulty < other.Difficulty)
            {
                return -1;
            }
            if (Difficulty > other.Difficulty)
            {
                return 1;
            }
            return 0;
        }

        public int MaxBatchSize
        {
            get { return EnemyType.MaxBatchSize; }
        }

        public int MinBatchSize
        {
            get { return EnemyType.MinBatchSize; }
        }
    }

    public static class EnemyRandomizer
    {
        /// <summary>
        /// Built once in the static constructor and read by CreateBatch.
        /// </summary>
        private static List<EnemyDefinition> enemy_definitions;
        private static List<EnemyType> all_enemy_types;
        private static List<WeaponType> all_weapon_types;
        /// <summary>
        /// Both minimums start at int.MaxValue and are lowered by the static constructor to the
        /// cheapest Difficulty * MinBatchSize among non-rider and rider definitions respectively.
        /// </summary>
        public static int MIN_BATCH_DIFFICULTY_BABYCHASERS = int.MaxValue;
        public static int MIN_BATCH_DIFFICULTY_KILLERS = int.MaxValue;

        static EnemyRandomizer()
        {
            InitTypes();
            enemy_definitions = new List<EnemyDefinition>();
            foreach (EnemyType type in all_enemy_types)
            {
                if (!type.IsRider)
                {
                    // Bastard types get no definition and are never spawned by CreateBatch.
                    if (type.Type != EnemyTypes.Bastard)
                    {
                        // Index 0 is the first entry added, the DummyWeapon at its starting
                        // upgrade level, so its difficulty is part of the definition's cost.
                        EnemyDefinition d = new EnemyDefinition { EnemyType = type, WeaponType = all_weapon_types[0]};
                        enemy_definitions.Add(d);
                        if(d.Difficulty * d.MinBatchSize < MIN_BATCH_DIFFICULTY_KILLERS)
                            MIN_BATCH_DIFFICULTY_KILLERS = d.Difficulty * d.MinBatchSize;
                    }  
                }
                else
                {
                    // Each rider level is paired with every weapon upgrade step whose type is not
                    // None.
                    foreach (WeaponType wepon_type in all_weapon_types)
                    {
                        if (wepon_type.Type != WeaponTypes.None)
                        {
                            EnemyDefinition d = new EnemyDefinition {EnemyType = type, WeaponType = wepon_type};
                            enemy_definitions.Add(d);
                            // Rider definitions set the baby-chaser minimum, whatever their own
                            // ChasesBabies value.
                            if (d.Difficulty * d.MinBatchSize < MIN_BATCH_DIFFICULTY_BABYCHASERS)
                                MIN_BATCH_DIFFICULTY_BABYCHASERS = d.Difficulty * d.MinBatchSize;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The order of enemy and weapon types sets the order of the definitions, and the first
        /// weapon added becomes all_weapon_types[0].
        /// </summary>
        private static void InitTypes()
        {
            all_enemy_types = new List<EnemyType>();
            AddEnemyType(new EnemyMinion());
            AddEnemyType(new EnemyAssassin());
            AddEnemyType(new EnemyBomber());
            AddEnemyType(new EnemyBastard());
            AddEnemyType(new EnemyMother());
            AddEnemyType(new EnemyBodyguard());

            all_weapon_types = new List<WeaponType>();
            AddWeaponType(new DummyWeapon());
            AddWeaponType(new Pistol());
            AddWeaponType(new Shotgun());
            AddWeaponType(new AutomaticPistol());
        }

        /// <summary>
        /// Records one entry per upgrade step plus the fully upgraded state, so an already fully
        /// upgraded weapon yields one entry. The weapon object is upgraded in place.
        /// </summary>
        private static void AddWeaponType(Weapon weapon)
        {
            while (!weapon.IsFullyUpgraded)
            {
                all_weapon_types.Add(new WeaponType(weapon));
                weapon.Upgrade();
            }
            all_weapon_types.Add(new WeaponType(weapon));
        }


        /// <summary>
        /// Records one entry per level from the enemy's current level through 8. An enemy that
        /// starts at 9 or above adds nothing.
        /// </summary>
        private static void AddEnemyType(IEnemy enemy)
        {
            while (enemy.Level < 9)
            {
                all_enemy_types.Add(new EnemyType(enemy));
                enemy.Level++;
            }
        }

        /// <summary>
        /// difficulty is a ref budget. Only the cost of the batch actually created is taken from
        /// it, and it is left unchanged when nothing qualifies.
        /// </summary>
        public static List<IEnemy> CreateBatch(World world, ref int difficulty, bool must_chase_babies)
        {
            List<IEnemy> ret_val = new List<IEnemy>();
            int d;
            if (must_chase_babies)
            {
                // Raising the budget to the cheapest batch cost keeps at least one definition
                // affordable when the level row allows. This can overspend: with difficulty 3 and
                // a minimum of 5, a batch costing 5 leaves difficulty at -2.
                d = difficulty < MIN_BATCH_DIFFICULTY_BABYCHASERS ? MIN_BATCH_DIFFICULTY_BABYCHASERS : difficulty;
            }
            else
            {
                d = difficulty < MIN_BATCH_DIFFICULTY_KILLERS ? MIN_BATCH_DIFFICULTY_KILLERS : difficulty;
            }
            int difficulty_used = 0;
            EnemyDefinitionBucket bucket = new EnemyDefinitionBucket();
            foreach (EnemyDefinition enemy_definition in enemy_definitions)
            {
                // A definition qualifies if its smallest batch fits the budget, it is unlocked for
                // the current level row, and its baby-chasing flag matches the request exactly.
                if (enemy_definition.Difficulty * enemy_definition.MinBatchSize <= d &&
                    enemy_definition.IntroLevel <= JBJGame.Game.LevelRow &&
                    must_chase_babies == enemy_definition.EnemyType.ChasesBabies)
                {
                    if (enemy_definition.EnemyType.IsRider)
                    {
                        MEAT.Platform.Debug("ENEMY RANDOMIZER: Added Level " + enemy_definition.EnemyType.Level + " " +
                                            enemy_definition.EnemyType.Type + "s armed with Level " +
                                            enemy_definition.WeaponType.Level + " " +
                                            enemy_definition.WeaponType.Type + " to bucket.");
                    }
                    else
                    {
                        MEAT.Platform.Debug("ENEMY RANDOMIZER: Added Level " + enemy_definition.EnemyType.Level + " " +
                                            enemy_definition.EnemyType.Type + "s to bucket.");
                    }
                    bucket.Add(enemy_definition);
                }
            }
            // No definition qualified, so the caller gets an empty list and an untouched budget.
            if (bucket.EnemyTypeCount == 0)
            {
                return ret_val;
            }
            EnemyDefinition edef = bucket.GetRandom(world);
            // The count starts at MinBatchSize and varies by the random draw over the size range.
            // Baby chasers are always spawned at exactly MinBatchSize.
            int count = world.Random.Next(edef.MaxBatchSize - edef.MinBatchSize) + edef.MinBatchSize;
            if (edef.EnemyType.ChasesBabies)
            {
                count = edef.MinBatchSize;
            }
            while (count > 0)
            {
                IEnemy e = edef.Create();
                ret_val.Add(e);
                // Each enemy costs its definition's full Difficulty, and the sum is what gets
                // taken from the ref budget.
                d -= edef.Difficulty;
                difficulty_used += edef.Difficulty;
                if (edef.EnemyType.ChasesBabies)
                {
                    // The world's baby-chaser tally is raised once per chasing enemy created.
                    world.BabyChasers++;
                }
                count--;
            }
            MEAT.Platform.Debug("^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^");
            if (edef.EnemyType.IsRider)
            {
                MEAT.Platform.Debug("ENEMY RANDOMIZER: Created batch of " + ret_val.Count + 
                                " Level " + edef.EnemyType.Level + " " +
                                edef.EnemyType.Type + "s armed with Level " + 
                                edef.WeaponType.Level + " " +
                                edef.WeaponType.Type);
            }
            else
            {
                MEAT.Platform.Debug("ENEMY RANDOMIZER: Created batch of  " + ret_val.Count +
                                " Level " + edef.EnemyType.Level + " " +
                                edef.EnemyType.Type + "s");
            }
            MEAT.Platform.Debug("^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^");
            // The batch is not trimmed to the budget, so a larger random count can push difficulty
            // below zero.
            difficulty -= difficulty_used;
            MEAT.Platform.Debug(difficulty + " difficulty points left.");
            return ret_val;
        }

    }
}
