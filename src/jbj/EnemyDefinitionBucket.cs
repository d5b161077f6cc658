/*
 * Groups enemy definitions by enemy type, then by weapon type, and picks one at random for
 * spawning. Add files each definition under both keys, keeps each inner list sorted, and queues
 * any enemy or weapon type whose intro level equals the game's current level row. GetRandom draws
 * in three stages: enemy type, then weapon type, then definition. It serves queued intro types
 * first and otherwise turns a random frame of the weighting tween into an index. The intro queues
 * are static, so every bucket shares them until ClearIntroWeighting empties them.
 */
using System;
using System.Collections.Generic;
using com.alremex.meat;


namespace com.alremex.jbj
{
	public class EnemyDefinitionBucket : IComparer<EnemyTypes>, IComparer<WeaponTypes>
	{
		private SortedDictionary<EnemyTypes, SortedDictionary<WeaponTypes, List<EnemyDefinition>>> dictionary;
		Tween weighting;
		const int WEIGHTING_GRANULARITY = 1024;
		/// <summary>
		/// Intro queues are shared by all buckets. The _all lists remember every type ever queued,
		/// so a type is queued only once until ClearIntroWeighting runs, while the plain lists are
		/// consumed by GetRandom.
		/// </summary>
		static List<EnemyTypes> intro_enemies;
		static List<WeaponTypes> intro_weapons;
		static List<EnemyTypes> intro_enemies_all;
		static List<WeaponTypes> intro_weapons_all;


		public static void ClearIntroWeighting()
		{
			intro_enemies.Clear();
			intro_weapons.Clear();
			intro_enemies_all.Clear();
			intro_weapons_all.Clear();
		}
		static EnemyDefinitionBucket()
		{
			intro_enemies = new List<EnemyTypes>();
			intro_weapons = new List<WeaponTypes>();
			intro_enemies_all = new List<EnemyTypes>();
			intro_weapons_all = new List<WeaponTypes>();
		}


		public int Compare(EnemyTypes x, EnemyTypes y)
		{
			if (x < y) return -1;
			else if (x > y) return 1;
			else return 0;
		}
		public int Compare(WeaponTypes x, WeaponTypes y)
		{
			if (x < y) return -1;
			else if (x > y) return 1;
			else return 0;
		}
		public EnemyDefinitionBucket()
		{
			dictionary = new SortedDictionary<EnemyTypes, SortedDictionary<WeaponTypes, List<EnemyDefinition>>>();
			// Frames run from 0 to WEIGHTING_GRANULARITY and values from 0 to 1 on a sine ease-out
			// curve; GetRandom resets Start and Stop before each draw.
			weighting = new Tween(0, 1, WEIGHTING_GRANULARITY, Tween.SineEaseOut);
		}
		public void Add(EnemyDefinition def)
		{
			SortedDictionary<WeaponTypes, List<EnemyDefinition>> w;
			if (!dictionary.TryGetValue(def.EnemyType.Type, out w))
			{
				w = new SortedDictionary<WeaponTypes, List<EnemyDefinition>>();
				dictionary.Add(def.EnemyType.Type, w);
			}
			List<EnemyDefinition> list;
			if (!w.TryGetValue(def.WeaponType.Type, out list))
			{
				list = new List<EnemyDefinition>();				
				w.Add(def.WeaponType.Type, list);
			}
			list.Add(def);
			list.Sort();

			// A type is introduced on the level whose row matches its IntroLevel. The _all check
			// stops a second definition with the same type from queueing it again.
			if (def.WeaponType.IntroLevel == JBJGame.Game.LevelRow && !intro_weapons_all.Contains(def.WeaponType.Type))
			{
				intro_weapons.Add(def.WeaponType.Type);
				intro_weapons_all.Add(def.WeaponType.Type);
			}
			if (def.EnemyType.IntroLevel == JBJGame.Game.LevelRow && !intro_enemies_all.Contains(def.EnemyType.Type))
			{
				intro_enemies.Add(def.EnemyType.Type);
				intro_enemies_all.Add(def.EnemyType.Type);
			}
		}
		public EnemyDefinition GetRandom(World world)
		{
			EnemyTypes et = EnemyTypes.None;
			// Queued intro enemy types are served first, oldest first, one per call.
			if(intro_enemies.Count > 0)
			{
				et = intro_enemies[0];
				intro_enemies.RemoveAt(0);
			}
			else
			{
				weighting.Start = 0;
				weighting.Stop = dictionary.Count;
				// Example: with 3 enemy types the tween value lies between 0 and 3. Truncation
				// gives 0 to 3, and the clamp below folds 3 into 2, so the index always lands on
				// an existing key.
				weighting.CurrentFrame = world.Random.Next(WEIGHTING_GRANULARITY);
				int use_index = (int)weighting.CurrentValue;
				if (use_index == dictionary.Count) --use_index;
				int index = 0;
				foreach (var ket in dictionary.Keys)
				{
					if (index == use_index)
					{
						et = ket;
						break;
					}
					++index;
				}
			}
			SortedDictionary<WeaponTypes, List<EnemyDefinition>> defs;
			if (!dictionary.TryGetValue(et, out defs))
			{
				MEAT.Platform.Debug("WTF?");
			}


			WeaponTypes wt = WeaponTypes.None;
			if (intro_weapons.Count > 0)
			{
				// Takes the first queued intro weapon that the chosen enemy type actually has. The
				// list is changed inside the loop, but break follows at once, so the enumeration
				// never continues over it.
				foreach (var w in intro_weapons)
				{
					if (defs.ContainsKey(w))
					{
						wt = w;
						intro_weapons.Remove(w);
						break;
					}
				}
			}
			// No queued intro weapon fits, so a weapon type is drawn the same weighted way as the
			// enemy type.
			if(wt == WeaponTypes.None)
			{
				int index = 0;

				weighting.Start = 0;
				weighting.Stop = defs.Count;
				weighting.CurrentFrame = world.Random.Next(WEIGHTING_GRANULARITY);
				int use_index = (int)weighting.CurrentValue;
				if (use_index == defs.Count) --use_index;

				foreach (var w in defs.Keys)
				{
					if (index == use_index)
					{
						wt = w;
						break;
					}
					++index;
				}



				
			}
			List<EnemyDefinition> edfs;
			if(!defs.TryGetValue(wt, out edfs))
			{
				MEAT.Platform.Debug("WTF?");
			}

			if (edfs.Count == 1) return edfs[0]; //kind of a cheat but I have, after all, actually selected the enemytype AND weapontype randomly just now... that's 2 of 3. pretty accurate, yeah?

			// The same draw a third time over the definitions, which Add keeps sorted, so the
			// index picks a position in that order.
			weighting.Start = 0;
			weighting.Stop = edfs.Count;
			weighting.CurrentFrame = world.Random.Next(WEIGHTING_GRANULARITY);
			int edfidx = (int)weighting.CurrentValue;
			if (edfidx == edfs.Count) --edfidx;


			return edfs[edfidx];
		}




		public int EnemyTypeCount
		{
			get { return dictionary.Count; }
		}

	}
}
