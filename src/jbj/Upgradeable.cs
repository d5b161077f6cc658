using com.alremex.meat;
using System;
using System.Collections.Generic;

namespace com.alremex.jbj
{
	/// <summary>
	/// Stores variables for an upgradeable game component. Child classes can provide an index into the
	/// stat_names and stat_values arrays, in order to easily access the current and next values
	/// of a given stat.
	/// </summary>
	public class Upgradeable : IUpgradeable
	{
		/// <summary>
		/// Sets up variables for a new upgradeable object.
		/// </summary>
		public Upgradeable()
		{
			Name = "upgradeable";
		}

		//List of costs to upgrade each level.
		protected int[] upgrade_costs;

		/// <summary>
		/// Sets the min & max cost for an initial level of this upgradeable. There are 10 levels total,
		/// so the difference between the two costs is divided by 8 to find the cost for each level in between.
		/// </summary>
		/// <param name="min_cost"></param>
		/// <param name="max_cost"></param>
		public void SetUpgradeCosts(int min_cost, int max_cost)
		{
			//Create list of costs
			if (upgrade_costs == null)
			{
				// Nine costs, one per upgrade from level 0 through 8; level 9 is the top and has
				// no further upgrade, so UpgradeCost never indexes past 8 while Upgrade keeps
				// Level at or below 9.
				upgrade_costs = new int[9];
			}

			//Calculate cost for each upgrade level
			float cost = min_cost;
			// Eight equal steps spread over slots 0 to 7, with slot 8 forced to max_cost so float
			// rounding cannot undershoot. Example: 1000 to 20000 gives a step of 2375, so costs
			// run 1000, 3375, 5750 up to 17625, then 20000.
			float upgrade_incr = (max_cost - min_cost) / 8f;
			for (int i = 0; i < 8; i++)
			{
				// Truncation toward zero, not rounding, so fractional steps always round costs
				// down.
				upgrade_costs[i] = (int)cost;
				cost += upgrade_incr;
			}

			//Last upgrade cost is the true max.
			upgrade_costs[8] = max_cost;
		}

		//Lists of possible stats to upgrade, for shields, weapon damage, etc...
		protected List<string> stat_names;
		/// <summary>
		/// The three lists are parallel and share one index per stat; they must always be added to
		/// together.
		/// </summary>
		protected List<int[]> stat_values;
		protected List<bool> stat_visibilities;

		/// <summary>
		/// Adds an attribute that can get upgraded. Each attribute has a starting value at its
		/// earliest level, and a maximum value when fully upgraded. Each level of the attribute
		/// will have an incremental value between the two.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="min_value"></param>
		/// <param name="max_value"></param>
		public void AddStat(string name, int min_value, int max_value)
		{
			AddStat(name, min_value, max_value, true);
		}

		/**
		 * Adds an attribute that can get upgraded. Each attribute has a starting value at its
		 * earliest level, and a maximum value when fully upgraded. Each level of the attribute
		 * will have an incremental value between the two.
		 * 
		 * visibility - determines if this attribute appears on the PlayerStateMovie. Some
		 * attributes will be updated but are not allowed to be upgraded manually by user.
		 * 
		 */
		public void AddStat(String name, int min_value, int max_value, bool visibility)
		{
			if (stat_names == null)
			{
				stat_names = new List<String>();
				stat_values = new List<int[]>();
				stat_visibilities = new List<bool>();
				// Reset here only, since the lists are created together on the first AddStat call.
				VisibleStatCount = 0;
			}

			//Acquire values for each level of this attribute
			int[] stat_vals = new int[10];

			float value = min_value;
			// Ten levels means nine steps. Example: lives 2 to 9 gives a step of about 0.78, so
			// values run 2, 2, 3, 4, 5, 5, 6, 7, 8, 9 after truncation.
			float val_incr = (max_value - min_value) / 9f;
			for (int i = 0; i < 9; i++)
			{
				stat_vals[i] = (int)value;
				value += val_incr;
			}
			
			//Last stat value is the true max.
			stat_vals[9] = max_value;

			//If an attribute with this name has already been added, then update the list with 
			//the new values
			if (stat_names.Contains(name))
			{
				// Re-adding a name replaces its values but keeps its original visibility and
				// leaves VisibleStatCount unchanged.
				int index = stat_names.IndexOf(name);
				stat_values[index] = stat_vals;
			}

			//Otherwise, create a new attribute in all lists
			else
			{
				stat_names.Add(name);
				stat_values.Add(stat_vals);
				stat_visibilities.Add(visibility);

				if (visibility)
				{
					VisibleStatCount++;
				}
			}
		}

		/// <summary>
		/// Returns the number of stats this state has.
		/// </summary>
		public int StatCount
		{
			get
			{
				// Throws if no stat has been added yet, since stat_names is only created by
				// AddStat.
				return stat_names.Count;
			}
		}

		public int VisibleStatCount
		{
			get;
			private set;
		}

		public virtual int Level
		{
			get;
			set;
		}

		/// <summary>
		/// Returns true if this weapon is fully upgraded.
		/// </summary>
		public bool IsFullyUpgraded
		{
			get
			{
				// Levels run 0 to 9, matching the ten entries per stat.
				return Level >= 9;
			}
		}

		/// <summary>
		/// Returns the name of the indexed stat in this state.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public String StatName(int index)
		{
			return stat_names[index];
		}

		/// <summary>
		/// Returns true if the given attribute is visible. Some attributes are not allowed to 
		/// be upgraded manually, and are not visible. However, they can still be updated
		/// when acquired through pickups.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public bool StatVisibility(int index)
		{
			return stat_visibilities[index];
		}

		/// <summary>
		/// Returns the current value for the indexed stat.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public int StatValue(int index)
		{
			// Level must be 0 to 9; a loaded save with any other value throws here.
			return stat_values[index][Level];
		}

		/// <summary>
		/// Returns the current value for the stat with the specified name.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public int StatValue(String name)
		{
			// An unknown name gives index -1, which makes the list lookup throw.
			int index = stat_names.IndexOf(name);
			return StatValue(index);
		}

		/// <summary>
		/// Returns the value for the indexed stat in the next level.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public int StatNextValue(int index)
		{
			if (IsFullyUpgraded)
			{
				return StatValue(index);
			}
			else
			{
				return stat_values[index][Level + 1];
			}
		}

		/// <summary>
		/// Returns the cost to upgrade this ability from its current level to its next level.
		/// </summary>
		/// <returns></returns>
		public int UpgradeCost
		{
			// Only valid below level 9; at level 9 this reads past the nine-entry cost table and
			// throws, so callers should check IsFullyUpgraded first.
			get { return upgrade_costs[Level]; }
		}

		/// <summary>
		/// Returns the image to display to represent this item in the upgrades menu when it needs
		/// to be upgraded to the player's current level.
		/// </summary>
		/// <returns></returns>
		public virtual Drawable UpgradeIcon
		{
			get
			{
				return Upgrades.actor_large_weapon_icons.getFrame(0);
			}
		}

		/// <summary>
		/// Upgrades the stats of this weapon.
		/// </summary>
		public virtual void Upgrade()
		{
			if (!IsFullyUpgraded)
			{
				Level++;
			}
		}

		/// <summary>
		/// Returns true if this item has been purchased or acquired by the player in any way.
		/// It will not appear in the Upgrades menu until it has been unlocked.
		/// </summary>
		public bool Locked
		{
			get;
			set;
		}

		public virtual string Name
		{
			get;
			set;
		}
	}//end Upgradeable
}
