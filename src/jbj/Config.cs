using Newtonsoft.Json;

namespace com.alremex.jbj {
    /// <summary>
    /// Various options and hacks that can be switched on or off.
    /// </summary>
    public class Config {
        /// <summary>
        /// Indicates a previous version of a saved state that is incompatible.
        /// </summary>
        public const int STATE_VERSION = 1;

        /// <summary>
        /// Causes the player to hover when colliding with pickups. Useful to see the hover animation, no matter how short.
        /// </summary>
        public const bool HOVER_PICKUPS = false;

        /// <summary>
        /// Draws the onscreen controller in play mode.
        /// </summary>
        public const bool SHOW_CONTROLLERS = true;

        /// <summary>
        /// The score at which the player receives the first extra life
        /// </summary>
        public const int FIRST_EXTRA_LIFE = 10000;

        /// <summary>
        /// The score the player has to achieve to receive an extra life
        /// </summary>
        public const int EXTRA_LIFE_INCREMENT = 15000;
        /// <summary>
        /// Extra added to the gap between extra lives each time one is awarded.
        /// </summary>
        public const int EXTRA_LIFE_INCREMENT_INCREASE = 5000;

        /// <summary>
        /// For the Versus Mode:
        /// If Config.WEAPON_RELOAD_ON_OUT_OF_AMMO is true, the weapons will reload after some seconds if
        /// the player is out of ammo for the selected weapon.
        /// If false, the player will select the next available weapon he has ammo for.
        /// </summary>
        public const bool WEAPON_RELOAD_ON_OUT_OF_AMMO = false;

        /// <summary>
        /// For the Versus Mode:
        /// If Config.WEAPON_RESET_ON_NEW_LEVEL is true, any extra weapons you have picked up will
        /// disappear when a new level begins.
        /// If false, the extra weapons will remain if the player doesn't lose a life and pass to the next level.
        /// </summary>
        public const bool WEAPON_RESET_ON_NEW_LEVEL = true;

        /// <summary>
        /// Configuration for level up rate:
        /// When the player has defeated INTROLEVEL_SOMEENEMY many enemies of a type, the game will start
        /// to introduce them. For example, if the game has INTROLEVEL_ASSASSIN set to 5, the level up rate for
        /// the assassin is set to 4, and the player has destroyed 8 bombers, it will introduce the first assassin after
        /// the 9th bomber has been destroyed. (5 + 4)
        /// </summary>
        public const int INTROLEVEL_MINION = 0;
        /// <summary>
        /// Introduction thresholds for each enemy type; the worked sum in the summary above is this
        /// threshold plus that type's level-up rate.
        /// </summary>
        public const int INTROLEVEL_BOMBER = 2;
        public const int INTROLEVEL_BODYGUARD = 6;
        public const int INTROLEVEL_MOTHER = 5;
        public const int INTROLEVEL_ASSASSIN = 4;

        /// <summary>
        /// For the Versus Mode:
        /// If after defeating INTROLEVEL_SOMEWEAPON many enemies the player is still using the pistol, it will
        /// be automatically upgraded to the next weapon or even the highest weapon the player has not introduced.
        /// </summary>
        public const int INTROLEVEL_PISTOL = 0;
        /// <summary>
        /// Enemy-count thresholds for the automatic weapon upgrade in Versus Mode.
        /// </summary>
        public const int INTROLEVEL_SHOTGUN = 1;
        public const int INTROLEVEL_AUTOMATIC_PISTOL = 3;
    }

    /// <summary>
    /// JSON output template of the update server.
    /// </summary>
    public class ConfigBuild {
        /// <summary>
        /// Latest build number corresponding to the latest release of the game.
        /// </summary>
        public int VersionLatest => VersionLatestWindows;

        /// <summary>
        /// The JSON names below must match the server output exactly, since Newtonsoft.Json maps
        /// fields by these names.
        /// </summary>
        [JsonProperty("version_latest_macos")]
        public int VersionLatestMacOs { get; set; }

        /// <summary>
        /// The server's "pc" field holds the Windows build number; VersionLatest reads only this
        /// one.
        /// </summary>
        [JsonProperty("version_latest_pc")]
        public int VersionLatestWindows { get; set; }

        [JsonProperty("version_latest_android")]
        public int VersionLatestAndroid { get; set; }

        [JsonProperty("version_latest_ios")]
        public int VersionLatestIos { get; set; }

        /// <summary>
        /// Oldest build number still considered valid.
        /// </summary>
        public int VersionMinimum => VersionMinimumWindows;

        [JsonProperty("version_minimum_macos")]
        public int VersionMinimumMacOs { get; set; }

        /// <summary>
        /// VersionMinimum reads only this Windows field; the other platform minimums are
        /// deserialized but not used here.
        /// </summary>
        [JsonProperty("version_minimum_pc")]
        public int VersionMinimumWindows { get; set; }

        [JsonProperty("version_minimum_android")]
        public int VersionMinimumAndroid { get; set; }

        [JsonProperty("version_minimum_ios")]
        public int VersionMinimumIos { get; set; }

        /// <summary>
        /// Null when the server response leaves these fields out.
        /// </summary>
        [JsonProperty("url_ad_image")]
        public string UrlAdImage { get; set; }

        [JsonProperty("url_ad_link")]
        public string UrlAdLink { get; set; }
    }
}
