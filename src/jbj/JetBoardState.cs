using com.alremex.meat;
using com.alremex.meat.util;
using com.alremex.meat.platform.xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using System.IO;

namespace com.alremex.jbj
{
	public class JetBoardState : Upgradeable
	{
		/**
		 * Sets up variables for a new jetboard. 0 upgrades, 3 rockets, etc...
		 */
		public JetBoardState()
		{
			Level = 0;
			// Uses the same cost curve as the player suit.
			SetUpgradeCosts(1000, 20000);

			AddStat("rockets", 3, 6);
			AddStat("damage", 50, 1000);
		}

		/// <summary>
		/// Returns the maximum number of rockets this profile has.
		/// </summary>
		public int MaxRockets
		{
			get
			{
				return StatValue("rockets");
			}
		}

		/// <summary>
		/// Returns the amount of damage each rocket inflicts.
		/// </summary>
		public int DamageInflicted
		{
			get
			{
				return StatValue("damage");
			}
		}

		/**
		 * Writes this state to a stream.
		 */
		public void Write(BinaryWriter data_out)
		{
			// Only Level is saved; every stat is rebuilt from it by the constructor.
			data_out.Write(Level);
		}

		/**
		 * Static class for reading a JetBoardState from a serialized file.
		 */
		public static JetBoardState FromStream(BinaryReader data_in)
		{
			JetBoardState state = new JetBoardState();

			// Level is not range checked, so an out-of-range value only fails on the first stat
			// lookup.
			state.Level = data_in.ReadInt32();

			return state;
		}

		/// <summary>
		/// Returns the name of this powerup.
		/// </summary>
		public override string Name
		{
			get
			{
				return "jetboard";
			}
		}

		/// <summary>
		/// Returns the image to display to represent this item in the upgrades menu when it needs
		/// to be upgraded to the player's current level.
		/// </summary>
		/// <returns></returns>
		public override Drawable UpgradeIcon
		{
			get
			{
				return Upgrades.actor_large_weapon_icons.getFrame(5);
			}
		}
	}
}
