using com.alremex.meat;
using com.alremex.meat.util;
using com.alremex.meat.platform.xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using System.IO;

namespace com.alremex.jbj
{
	/**
	 * PlayerState stores all this player's profile data. What weapons he's using, what upgrades he has, what
	 * score he's gotten, etc...
	 */
	public class PlayerState : Upgradeable
	{
		/**
		 * Sets up variables for a new player. 0 upgrades, 0 cash, lives and shields at their first level.
		 */
		public PlayerState()
		{
			Cash = 0;
			Level = 0;

			// Cost and stat tables are built here, so FromStream only has to restore Level and
			// Cash.
			SetUpgradeCosts(1000, 20000);

			AddStat("lives", 2, 9);
			AddStat("shields", 50, 250);
		}

		/// <summary>
		/// The player's level of cash saved up for purchasing upgrades.
		/// </summary>
		public int Cash
		{
			get;
			set;
		}

		/// <summary>
		/// Returns the maximum number of lives this profile has.
		/// </summary>
		public int MaxLives
		{
			get
			{
				return StatValue("lives");
			}
		}

		/**
		 * Writes this state to a stream.
		 */
		public void Write(BinaryWriter data_out)
		{
			// The field order must match FromStream exactly.
			data_out.Write(Level);
			data_out.Write(Cash);
		}

		/**
		 * Static class for reading a PlayerState from a serialized file.
		 */
		public static PlayerState FromStream(BinaryReader data_in)
		{
			PlayerState state = new PlayerState();

			// Read in the same order Write stored them; Level is not range checked.
			state.Level = data_in.ReadInt32();
			state.Cash = data_in.ReadInt32();

			return state;
		}

		/// <summary>
		/// Returns the name of this powerup.
		/// </summary>
		public override string Name
		{
			get
			{
				return "jetsuit";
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
				return Upgrades.actor_large_weapon_icons.getFrame(4);
			}
		}
	}
}
