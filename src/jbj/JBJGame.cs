/*
 * Keeps the game's shared constants, physics tuning values and per-game state, plus a list of the
 * player's upgradeable items that can be looked up by type. InitCharacterState and LoadPlayerState
 * each build that list in one fixed order: player state, board state, pistol, shotgun, automatic
 * pistol. SavePlayerState writes the same items back in that order, taking the three weapons by
 * list position 2, 3 and 4, so the build order and the save layout must change together.
 * LoadPlayerState falls back to InitCharacterState when reading fails, and then copies the player
 * state's cash into Cash.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input.Touch;
using System.Diagnostics;

using com.alremex.meat;
using com.galvetia.genericarcade;

using com.alremex.meat.input;

using Microsoft.Xna.Framework.Media;


using System.IO;


using Microsoft.Xna.Framework.Graphics;
using com.alremex.meat.platform.xna;



using Newtonsoft.Json;
using System.Net.Http;

namespace com.alremex.jbj {
	public partial class JBJGame : ArcadeGame {
		public const int FLAG_ONSCREEN = 512;
		public const bool DEBUG_ADD_ENEMIES = true;

		/// <summary>
		/// Property index 0. PROP_BLOODSTAIN_CASH further down is the same value under a second
		/// name.
		/// </summary>
		public const int PROPERTY_CASH_LOST = 0;

		public const bool USE_SHADERS = true;
		
		/// <summary>
		/// The two control modes are 0 and 1. CONTROL_MODE below holds one of them.
		/// </summary>
		public const int CONTROL_2BUTTON = 0;
		public const int CONTROL_3BUTTON = 1;
		/// <summary>
		/// This is static and mutable, so a change applies to every game instance. It starts in
		/// three-button mode, the only one in which held keys and the stick fly the board.
		/// </summary>
		public static int CONTROL_MODE = CONTROL_3BUTTON;

		/// <summary>
		/// Button codes. ACTION_MOVE_UP, JBJ_ACTION_MOVE_ACROSS, JBJ_ACTION_FIRE and
		/// JBJ_ACTION_JETBOARD_JUMP reuse them, so changing a value here changes the matching
		/// action too.
		/// </summary>
		public const int BUTTON_FIRE = 9;
		public const int BUTTON_THRUST = 1;
		/// <summary>
		/// A second thrust code, 12, separate from BUTTON_THRUST (1). JBJ_ACTION_MOVE_ACROSS maps
		/// to this one.
		/// </summary>
		public const int BUTTON_THRUST_ALT = 12;
		public const int BUTTON_JUMP = 10;

		/// <summary>
		/// Twenty seconds. The field is static and not readonly, so any assignment changes it for
		/// every instance.
		/// </summary>
		public static TimeSpan ENEMY_AGGRESSION_TIMEOUT = new TimeSpan( 0, 0, 20 );

		/// <summary>
		/// The palette and the five shades below are static, so every instance shares them.
		/// </summary>
		public static com.alremex.meat.ColorRamp palette;

		public static MEATColor color_dark;
		public static MEATColor color_mid_dark;
		public static MEATColor color_mid;
		public static MEATColor color_mid_light;
		public static MEATColor color_light;


		/// <summary>
		/// Source tile size in pixels. ACTUAL_BG_TILE_SIZE is an instance field and stays 0 until
		/// something assigns it.
		/// </summary>
		public const int SRC_BG_TILE_SIZE = 72;
		public int ACTUAL_BG_TILE_SIZE;

		private int score;
		private int cash = 0;

		/// <summary>
		/// Its order is fixed: player state at 0, board state at 1, then the pistol, shotgun and
		/// automatic pistol at 2 to 4. SavePlayerState casts positions 2 to 4 to Weapon, so
		/// inserting an item earlier in the list shifts what gets saved.
		/// </summary>
		private List<IUpgradeable> upgradeables;

		/// <summary>
		/// Walks the list in order and returns the first item for which `is T` holds. That test
		/// also matches subclasses and implemented interfaces, so a base type returns the earliest
		/// matching entry. When nothing matches, the result is default(T), which is null for
		/// reference types.
		/// </summary>
		public T GetWeaponFromPlayerState<T>() {
			for( int i = 0; i < upgradeables.Count; i++ ) {
				if( upgradeables[i] is T ) {
					return (T)upgradeables[i];
				}
			}

			return default( T );
		}

		/// <summary>
		/// Unlike the generic overload, this matches the exact runtime type through
		/// GetType().Equals, so a subclass of the given type is not found. The `as` cast returns
		/// null when the matched item is not a Weapon, and null is also returned when no item
		/// matches.
		/// </summary>
		public Weapon GetWeaponFromPlayerState( Type type ) {
			for( int i = 0; i < upgradeables.Count; i++ ) {
				if( upgradeables[i].GetType().Equals( type ) ) {
					return upgradeables[i] as Weapon;
				}
			}

			return null;
		}

		/// <summary>
		/// Clears and refills the shared scratch_weapons list, then returns that same list
		/// instance. A caller that keeps the result will see it emptied and rebuilt by the next
		/// call. Entries follow list order, so a fresh state from InitCharacterState yields just
		/// the pistol.
		/// </summary>
		public List<Weapon> GetUnlockedWeaponsFromPlayerState() {
			scratch_weapons.Clear();
			for( int i = 0; i < upgradeables.Count; i++ ) {
				if( upgradeables[i] is Weapon && !((Weapon)upgradeables[i]).Locked ) {
					scratch_weapons.Add( (Weapon)upgradeables[i] );
				}
			}

			return scratch_weapons;
		}

		
      /// <summary>
      /// Set only inside this class, by InitCharacterState and LoadPlayerState. Each call replaces
      /// the object, so a reference taken earlier goes stale.
      /// </summary>
      public PlayerState PlayerState {
			get;
			private set;
		}
		public JetBoardState JetBoardState {
			get;
			private set;
		}

		/// <summary>
		/// Builds a new list in the fixed order that SavePlayerState and LoadPlayerState expect.
		/// Only the pistol starts unlocked; the shotgun and the automatic pistol start locked.
		/// </summary>
		private void InitCharacterState() {
			upgradeables = new List<IUpgradeable>();

			PlayerState = new PlayerState();
			upgradeables.Add( PlayerState );
			
			JetBoardState = new JetBoardState();
			upgradeables.Add( JetBoardState );

			Pistol pistol = new Pistol();
			pistol.Locked = false;
			upgradeables.Add( pistol );

			Shotgun shotgun = new Shotgun();
			shotgun.Locked = true;
			upgradeables.Add( shotgun );
			
			AutomaticPistol automatic_pistol = new AutomaticPistol();
			automatic_pistol.Locked = true;
			upgradeables.Add( automatic_pistol );
		}

		/// <summary>
		/// Reads the "playerstate" storage entry in the same order that SavePlayerState writes it.
		/// On any exception, it rebuilds default state through InitCharacterState.
		/// </summary>
		private void LoadPlayerState() {
			BinaryReader reader = null;
			try {
				reader = new BinaryReader( MEAT.Platform.ReadFromStorage( "playerstate" ) );
				// The list is replaced before reading. If a later read throws, InitCharacterState
				// replaces the list, PlayerState and JetBoardState again, so no half-loaded list
				// is left behind.
				upgradeables = new List<IUpgradeable>();

				// Reads and discards the leading int that SavePlayerState writes as 1. The stream
				// still has to advance past it before PlayerState is read.
				reader.ReadInt32();

				PlayerState = PlayerState.FromStream( reader );
				upgradeables.Add( PlayerState );

				JetBoardState = JetBoardState.FromStream( reader );
				upgradeables.Add( JetBoardState );

				Pistol pistol = Pistol.FromStream( reader );
				upgradeables.Add( pistol );

				Shotgun shotgun = Shotgun.FromStream( reader );
				upgradeables.Add( shotgun );

				AutomaticPistol automatic_pistol = AutomaticPistol.FromStream( reader );
				upgradeables.Add( automatic_pistol );

				// Closed only on success here; the catch block closes it on failure.
				reader.Close();
			} catch( Exception e ) {
				// A short file fails part-way; its stream is closed here too, or the save that
				// follows cannot open the file.
				if( reader != null ) reader.Close();
				// Any exception, including a missing entry or a short file, takes this path and
				// ends in default state.
				MEAT.Platform.Debug( e.ToString() );

				MEAT.Platform.Debug( "*******************************************************************" );
				MEAT.Platform.Debug( "**          Couldn't Load Character State - Initialising         **" );
				MEAT.Platform.Debug( "*******************************************************************" );

				// Replaces every loaded item, including any read before the failure.
				InitCharacterState();
			}

			// Runs on both paths. After a failed load, Cash comes from the fresh PlayerState.
			this.Cash = this.PlayerState.Cash;
		}

		/// <summary>
		/// Writes the leading int 1, then player state, board state and the three weapons. This
		/// order and count must match what LoadPlayerState reads back.
		/// </summary>
		public void SavePlayerState() {
			try {
				BinaryWriter writer = new BinaryWriter( MEAT.Platform.WriteToStorage( "playerstate" ) );
				// The leading value that LoadPlayerState reads and skips.
				writer.Write( 1 );

				this.PlayerState.Write( writer );
				// After the two state objects, the three weapons are taken by list positions 2, 3
				// and 4 and cast to Weapon. This relies on the list order set up in
				// InitCharacterState and LoadPlayerState.
				this.JetBoardState.Write( writer );

				((Weapon)upgradeables[2]).Write( writer );
				((Weapon)upgradeables[3]).Write( writer );
				((Weapon)upgradeables[4]).Write( writer );

				writer.Close();
			} catch( Exception e ) {
				// Every failure is logged, but only the first one per instance sets the on-screen
				// warning below.
				MEAT.Platform.Debug( e.ToString() );

				MEAT.Platform.Debug( "*******************************************************************" );
				MEAT.Platform.Debug( "**                 Couldn't Save Character State                 **" );
				MEAT.Platform.Debug( "*******************************************************************" );

				// player_state_ex_reported stays true for the rest of this instance's life, so
				// debug_warning and debug_message keep the first failure's details.
				if( !player_state_ex_reported ) {
					debug_warning = "ERROR: Couldn't save player state in isolated storage. Please report this to support@studio.example";
					debug_message = e.ToString() + ":" + e.Message;

					player_state_ex_reported = true;
				}
			}
		}


		private TouchController touch_controller;

		/// <summary>
		/// Static, so a single world and game reference is shared across all instances.
		/// </summary>
		private static World world;
		private static JBJGame game;

		/// <summary>
		/// The back buffer image and its graphics context are static and shared.
		/// </summary>
		public static com.alremex.meat.Image image_backbuffer;
		public static com.alremex.meat.Graphics graphics_backbuffer;

		public static int SRC_GRAPHICS_SCALE = 4;
		/// <summary>
		/// The 30f literal makes this a float division, so there is no integer truncation. For
		/// example, a SIM_RATE of 60 would give 0.5.
		/// </summary>
		public static float SRC_FRAMERATE_SCALE = 30f / MEATGame.SIM_RATE;

		/// <summary>
		/// These field initialisers read the static scales once, when an instance is built; later
		/// changes to those statics do not alter them. With a frame scale of 0.5 the steps run 64 *
		/// 0.5 = 32, then / 4 = 8, then * 4 = 32.
		/// </summary>
		public float BOARD_GRAVITY = 64f * SRC_FRAMERATE_SCALE / 4 * SRC_GRAPHICS_SCALE;
		/// <summary>
		/// Unlike its neighbours, thrust is not multiplied by the graphics scale.
		/// </summary>
		public float BOARD_THRUST = 100f;
		/// <summary>
		/// At a graphics scale of 4 these come to 600 and 700, so the vertical cap under thrust is
		/// higher than the plain vertical cap.
		/// </summary>
		public float BOARD_MAX_V_VELOCITY = 150f * SRC_GRAPHICS_SCALE;
		public float BOARD_MAX_V_THRUST_VELOCITY = 175f * SRC_GRAPHICS_SCALE;

		/// <summary>
		/// At scale 4 the horizontal range is -720 to 720. The boost velocity of 760 is above that
		/// maximum.
		/// </summary>
		public float BOARD_MAX_H_VELOCITY = 180f * SRC_GRAPHICS_SCALE;
		public float BOARD_MIN_H_VELOCITY = -180f * SRC_GRAPHICS_SCALE;
		public float BOARD_H_BOOST_VELOCITY = 190f * SRC_GRAPHICS_SCALE;
		/// <summary>
		/// Ground horizontal friction is the smaller factor, 0.965 against 0.99 in the air.
		/// </summary>
		public float BOARD_GROUND_FRICTION_H = 0.965f;
		public float BOARD_AIR_FRICTION_H = 0.99f;
		public float BOARD_GROUND_FRICTION_V = 0.995f;
		public float PLAYER_GROUND_FRICTION_V = 0.99f;

		/// <summary>
		/// Neither value is set here; both are 0 until assigned.
		/// </summary>
		public float GROUND_DEPTH;
		public float GROUND;

		public float BOARD_ACCELERATION = 2f;

		public float CAMERA_ACCELERATION = 10f;
		public float CAMERA_MAX_VELOCITY = 10f;
		/// <summary>
		/// Starts at 1. The acceleration and maximum above are both 10.
		/// </summary>
		public float camera_velocity = 1;

		/// <summary>
		/// These four arrays are static and shared by all instances, unlike the two boulder arrays
		/// below.
		/// </summary>
		public static Actor[] actors_floor;
		public static Actor[] actors_roof;
		public static Actor[] actors_plants;
		public static Actor[] actors_mountains;
		public Actor[] actors_boulders_2_2;
		public Actor[] actors_boulders_2_1;

		public Actor[] actor_player_surf;
		public Actor actor_player_jump_up;
		public Actor actor_player_jump_hold;
		public Actor actor_player_jump_down;
		public Actor actor_player_land;
		public Actor actor_player_land_short;
		public Actor actor_player_land_shorter;

		public Actor actor_player_prefall;
		public Actor actor_player_fall;
		public Actor actor_player_fall_2;

		public Actor actor_player_stun;
		public Actor actor_player_stun_hold;
		public Actor actor_player_tweetybirds;

		public Actor actor_board;
		public Actor actor_pipe;
		public Actor actor_board_blast_front;
		public Actor actor_board_blast_back;
		public Actor actor_board_rocket;
		public Actor actor_board_booty;

		public Actor actor_pickup_indicator_arrow;
		public Actor actor_pickup_indicator_ammo;
		public Actor actor_pickup_indicator_rockets;
		public Actor actor_pickup_indicator_health;
		public Actor actor_pickup_indicator_jetsuit;
		public Actor actor_pickup_indicator_extralife;

		public Actor actor_pickup_detector_arrow_left;
		public Actor actor_pickup_detector_arrow_right;
		public Actor actor_pickup_detector_ammo;
		public Actor actor_pickup_detector_rockets;
		public Actor actor_pickup_detector_health;
		public Actor actor_pickup_detector_jetsuit;
		public Actor actor_pickup_detector_extralife;

		public Actor[] actor_enemy_skullhead_surf;
		public Actor actor_enemy_skullhead_land_short;
		public Actor actor_enemy_skullhead_land_shorter;
		public Actor[] actor_enemy_minion_surf;
		public Actor actor_enemy_minion_land_short;
		public Actor actor_enemy_minion_land_shorter;
		public Actor[] actor_enemy_bodyguard_surf;
		public Actor actor_enemy_bodyguard_land_short;
		public Actor actor_enemy_bodyguard_land_shorter;
		public Actor[] actor_enemy_mutant_surf;
		public Actor actor_enemy_mutant_land_short;
		public Actor actor_enemy_mutant_land_shorter;
		public Actor actor_enemy_mutant_vthrust_hold;
		public Actor actor_enemy_mutation;

		public Actor actor_enemy_bomber_left;
		public Actor actor_enemy_bomber_right;
		public Actor actor_enemy_bomb_held;
		public Actor actor_enemy_bomb;

		public Actor actor_enemy_mother;
		public Actor actor_enemy_child;

		public Actor actor_enemy_bastard_pilot;
		public Actor actor_enemy_bastard_ship;
		public Actor actor_enemy_bastard_ship_base;
		public Actor actor_enemy_bastard_teleporting;

		public Actor actor_particles_circular_18;
		public Actor actor_particles_circular_12;
		public Actor actor_particles_circular_8;
		public Actor actor_particles_circular_6;
		public Actor actor_particles_circular_5;
		public Actor actor_particles_circular_4;

		public Actor actor_particles_square_6;
		public Actor actor_particles_square_4;
		public Actor actor_particles_square_2;
		public Actor actor_particles_square_1;

		public Actor actor_particles_static_circular_18;
		public Actor actor_particles_static_circular_12;
		public Actor actor_particles_static_circular_8;
		public Actor actor_particles_static_circular_6;
		public Actor actor_particles_static_circular_5;
		public Actor actor_particles_static_circular_4;
		public Actor actor_particles_static_circular_all;

		public Actor actor_particles_outline_circular_24;
		public Actor actor_particles_outline_circular_36;
		
		public Actor actor_particles_static_square_6;
		public Actor actor_particles_static_square_4;
		public Actor actor_particles_static_square_3;
		public Actor actor_particles_static_square_2;
		public Actor actor_particles_static_square_1;
		public Actor actor_particles_static_square_all;

		public Actor actor_particles_static_hollowbox_3;
		public Actor actor_particles_static_hollowbox_4;
		public Actor actor_particles_static_hollowbox_5;
		public Actor actor_particles_static_hollowbox_6;
		public Actor actor_particles_static_hollowbox_8;
		public Actor actor_particles_static_hollowbox_14;
		public Actor actor_particles_static_hollowbox_all;

		public Actor actor_particles_static_ring_3;
		public Actor actor_particles_static_ring_4;
		public Actor actor_particles_static_ring_5;
		public Actor actor_particles_static_ring_6;
		public Actor actor_particles_static_ring_7;
		public Actor actor_particles_static_ring_8;
		public Actor actor_particles_static_ring_9;
		public Actor actor_particles_static_ring_10;
		public Actor actor_particles_static_ring_12;
		public Actor actor_particles_static_ring_16;
		public Actor actor_particles_static_ring_18;
		public Actor actor_particles_static_ring_all;

		public Actor actor_particles_palette_2;

		public Actor actor_particles_bubble_7;
		public Actor actor_particles_bubble_4;
		public Actor actor_particles_bubble_3;
		public Actor actor_particles_bubble_all;

		public Actor actor_dust_cloud;
		public Actor actor_dust_particle_2;

		public Actor actor_weapon_crate_spin_left;
		public Actor actor_weapon_crate_spin_right;
		public Actor actor_weapon_crate_flash;
		public Actor actor_weapon_crate;
		public Actor[] actors_weapon_icons;

		public Actor actor_ammo_pickup;
		public Actor actor_got_ammo_pickup;
		public Actor actor_got_rocket_pickup;
		public Actor actor_rocket_pickup;
		public Actor actor_miniammo_pickup;
		public Actor actor_got_miniammo_pickup;
		public Actor actor_minihealth_pickup;
		public Actor actor_got_minihealth_pickup;
		public Actor actor_health_pickup;
		public Actor actor_got_health_pickup;
		public Actor actor_extra_life_pickup;
		public Actor actor_got_extra_life_pickup;
		public Actor actor_got_pickup;
		public Actor actor_got_weaponcrate;

		public Actor actor_healthbar;
		public Actor actor_healthbar_digits;

		public Actor actor_warpgate;

		public Actor[] actor_pistol_bullet;
		public Actor actor_homing_bullet;

		public Actor actor_pistol_muzzleflash;
		public Actor actor_shotgun_muzzleflash;

		public Actor actor_alienbaby;
		public Actor actor_alienbaby_panic;
		public Actor actor_alienbaby_absorb;

		public Actor[] actor_enemy_bones;

		public Actor[] actor_enemy_skulls;

		public Actor actor_coin_pickup_1;
		public Actor actor_coin_pickup_5;
		public Actor actor_coin_pickup_10;
		public Actor actor_coin_pickup_50;
		public Actor actor_coin_pickup_100;

		public Actor actor_got_coin_1;
		public Actor actor_got_coin_5;
		public Actor actor_got_coin_10;
		public Actor actor_got_coin_50;
		public Actor actor_got_coin_100;

		public Actor actor_combo_digits;
		public Actor actor_combo_x;

		public Actor actor_enemy_mine;

		public ParallaxLayer plax_floor;
		public ParallaxLayer plax_plants;
		public ParallaxLayer plax_mountains;

		public Player player;
		public JetBoard board;

		public Sprite sprite_bloodstain;

		/// <summary>
		/// One indicator and one detector for each of the five pickup kinds: ammo, health, rocket,
		/// jetsuit and extra life.
		/// </summary>
		private PickupIndicator indicator_closest_ammo;
		private PickupIndicator indicator_closest_health;		
		private PickupIndicator indicator_closest_rocket;		
		private PickupIndicator indicator_closest_jetsuit;
		private PickupIndicator indicator_closest_extralife;
		private PickupDetector detector_closest_ammo;
		private PickupDetector detector_closest_health;
		private PickupDetector detector_closest_rocket;
		private PickupDetector detector_closest_jetsuit;
		private PickupDetector detector_closest_extralife;

		private int n_lives;
		private int n_rockets;

		/// <summary>
		/// Channel numbers are listed out of numeric order. Ground is lowest at 100, enemies at 450
		/// fall between warp gates (300) and the bones front channel (510), and level complete is
		/// highest at 1100.
		/// </summary>
		public const int CHANNEL_PIPES = 250;
		public const int CHANNEL_TERRAIN = 275;
		public const int CHANNEL_PARTICLES = 290;

		public const int CHANNEL_WARPGATES = 300;

		public const int CHANNEL_BONES_BACK = 400;
		public const int CHANNEL_BONES_FRONT = 510;

		public const int CHANNEL_PICKUPS = 520;
		public const int CHANNEL_COINS = 525;
		public const int CHANNEL_MINIPICKUPS = 530;
		public const int CHANNEL_ENEMIES = 450;
		public const int CHANNEL_SMOKE = 451;
		public const int CHANNEL_FLOATERS = 452;
		public const int CHANNEL_PARTICLES_FRONT = 460;
		public const int CHANNEL_BABIES = 535;

		public const int CHANNEL_BOARD = 499;
		public const int CHANNEL_PLAYER = 500;

		public const int CHANNEL_PROJECTILES = 600;

		public const int CHANNEL_WORLD = 1000;

		public const int CHANNEL_LEVEL_COMPLETE = 1100;

		public const int CHANNEL_GROUND = 100;

		/// <summary>
		/// Twenty-four, a count separate from the id values below.
		/// </summary>
		public const int N_PICKUPS = 24;

		/// <summary>
		/// Sprite ids. Values 21 to 24 are not used by any constant here, and ID_COIN_100 is 16,
		/// out of step with the other coin ids at 4 to 7.
		/// </summary>
		public const short ID_BUBBLE_AMMO = 1;
		public const short ID_BUBBLE_HEALTH = 2;
		public const short ID_WEAPONCRATE = 3;
		public const short ID_COIN_50 = 4;
		public const short ID_COIN_10 = 5;
		public const short ID_COIN_5 = 6;
		public const short ID_COIN_1 = 7;
		public const short ID_MINIAMMO = 8;
		public const short ID_MINIROCKET = 9;
		public const short ID_MINIHEALTH = 10;
		public const short ID_ALIENBABY = 11;
		public const short ID_HUD_LEVEL_COMPLETE = 12;

		public const short ID_UPGRADE_EQUIPMENT = 13;

		public const short ID_FLOATING_DIGITS = 14;

		public const short ID_INACTIVE_PICKUP = 15;

		public const short ID_COIN_100 = 16;

		public const short ID_BLOODSTAIN = 17;

		public const short ID_BUBBLE_EXTRA_LIFE = 18;
		public const short ID_BUBBLE_ROCKETS = 19;
		public const short ID_CONTROLLERS = 20;

		public const short ID_PIPE = 25;
		public const short ID_PLAYER = 26;
		public const short ID_BOARD = 27;
	
		public const short ID_ENEMY_BONES = 28;

		/// <summary>
		/// PRIORITY_MIN is int.MaxValue and PRIORITY_MAX is 0, so by these names a lower number
		/// means a higher priority. Bloodstain and baiter share 20, and abduct and mutate share 50.
		/// </summary>
		public const int PRIORITY_MIN = int.MaxValue;
		public const int PRIORITY_MAX = 0;
		public const int PRIORITY_UNLOCK = 10;
		public const int PRIORITY_BLOODSTAIN = 20;
		public const int PRIORITY_BAITER = 20;
		public const int PRIORITY_OUT_OF_AMMO = 30;
		public const int PRIORITY_COMBO = 40;
		public const int PRIORITY_ABDUCT = 50;
		public const int PRIORITY_MUTATE = 50;
		public const int PRIORITY_SAVIOR = 60;

		/// <summary>
		/// States run from 1 to 15, with the debug dialog at 16. STATE_NONE (0) is declared further
		/// down.
		/// </summary>
		public const int STATE_PLAYING = 1;
		public const int STATE_PIPE_SHOOT = 2;
		public const int STATE_NEXTLIFE_SCROLL = 3;
		public const int STATE_LOST_LIFE = 4;
		public const int STATE_PREPARE_PIPE_SHOOT = 5;
		public const int STATE_NEW_LIFE = 6;
		public const int STATE_EXIT_LEVEL = 7;
		public const int STATE_ENTER_LEVEL = 8;
		public const int STATE_WAIT_FOR_PLAYER_TELEPORT = 9;
		public const int STATE_LEVEL_COMPLETE_HUD = 10;
		public const int STATE_UPGRADE_EQUPMENT = 11;
		public const int STATE_UI_PAUSE = 12;
		public const int STATE_GAME_OVER = 13;
		public const int STATE_CONTROLLERS = 14;
		public const int STATE_TRANSITION = 15;
		
		public const int STATE_DEBUG_DIALOG = 16;

		/// <summary>
		/// Event codes are bytes from 1 to 6. EVENT_TIMER further down is another name for
		/// EVENT_FADE_OUT.
		/// </summary>
		public const byte EVENT_TELEPORT_IN = 1;
		public const byte EVENT_INIT_NEXT_LIFE_SCROLL = 2;
		public const byte EVENT_ENTER_LEVEL = 3;
		public const byte EVENT_NEW_LEVEL = 4;
		public const byte EVENT_LEVEL_COMPLETE_HUD = 5;
		public const byte EVENT_FADE_OUT = 6;

		/// <summary>
		/// Further names for the states above. STATE_NONE is the state in which no game runs,
		/// the one the base class sets before it starts one. STATE_GAME_START1 waits after a lost
		/// life for the key that starts the next-life scroll. STATE_LOST_LIFE_SCROLL is the pause
		/// between the closing of the level-complete or upgrades screen and the next level; it
		/// is drawn through the level transform effect, as those screens are.
		/// </summary>
		public const int STATE_NONE = 0;
		/// <summary>
		/// These aliases share values, so a switch cannot tell them apart. STATE_PLAY_GAMEPLAY and
		/// STATE_IN_GAME are both 1, and STATE_UPGRADES and STATE_CHOOSE_ALIENQUEST_DIFFICULTY are
		/// both 11.
		/// </summary>
		public const int STATE_PLAY_GAMEPLAY = STATE_PLAYING;
		public const int STATE_IN_GAME = STATE_PLAYING;
		public const int STATE_GAME_START1 = STATE_LOST_LIFE;
		public const int STATE_CHOOSE_ARCADE_MODE = STATE_LEVEL_COMPLETE_HUD;
		public const int STATE_UPGRADES = STATE_UPGRADE_EQUPMENT;
		public const int STATE_CHOOSE_ALIENQUEST_DIFFICULTY = STATE_UPGRADE_EQUPMENT;
		public const int STATE_LOST_LIFE_SCROLL = STATE_UI_PAUSE;

		/// <summary>
		/// Game actions in play, as Movie.getGameAction returns them. Left and right both set
		/// full horizontal speed; the direction comes from the held key in UpdateInput.
		/// </summary>
		public const int JBJ_ACTION_MOVE_RIGHT = Movie.LEFT;
		public const int ACTION_MOVE_RIGHT = Movie.RIGHT;
		/// <summary>
		/// These actions reuse the button codes: move up is thrust (1), move across is the
		/// alternate thrust (12), fire is 9 and jump is 10.
		/// </summary>
		public const int ACTION_MOVE_UP = BUTTON_THRUST;
		public const int JBJ_ACTION_MOVE_ACROSS = BUTTON_THRUST_ALT;
		public const int JBJ_ACTION_FIRE = BUTTON_FIRE;
		public const int JBJ_ACTION_JETBOARD_JUMP = BUTTON_JUMP;

		/// <summary>
		/// Pickup ids by what they give. PICKUP_JETSUIT_1 is the weapon crate.
		/// </summary>
		public const short PICKUP_ROCKET_1 = ID_MINIROCKET;
		/// <summary>
		/// Small and large variants map to the mini pickups and the bubbles. For example,
		/// PICKUP_ROCKET_1 is id 9 and PICKUP_ROCKET_5 is id 19.
		/// </summary>
		public const short PICKUP_ROCKET_5 = ID_BUBBLE_ROCKETS;
		public const short PICKUP_AMMO_SMALL = ID_MINIAMMO;
		public const short PICKUP_AMMO_LARGE = ID_BUBBLE_AMMO;
		public const short PICKUP_HEALTH_SMALL = ID_MINIHEALTH;
		public const short PICKUP_HEALTH_LARGE = ID_BUBBLE_HEALTH;
		public const short PICKUP_JETSUIT_1 = ID_WEAPONCRATE;
		public const short PICKUP_EXTRALIFE = ID_BUBBLE_EXTRA_LIFE;
		public const short PICKUP_BLOODSTAIN = ID_BLOODSTAIN;

		/// <summary>
		/// Ids of the sprites whose death spriteDied acts on: the controls card, the
		/// level-complete dialog and the upgrades screen.
		/// </summary>
		public const short ITEMSELECT = ID_CONTROLLERS;
		public const short ENEMY_SCAV_DEAD = ID_HUD_LEVEL_COMPLETE;
		public const short ENEMY_ROCKET_DEAD = ID_UPGRADE_EQUIPMENT;

		public const int PROP_BLOODSTAIN_CASH = PROPERTY_CASH_LOST;

		/// <summary>
		/// The sprite timer that fades a floating sprite out and removes it (timerEvent).
		/// </summary>
		public const byte EVENT_TIMER = EVENT_FADE_OUT;

		private Upgrades upgrades;

		private Hud hud;
		private HudLevelComplete hud_lc;

		private Weapon stored_weapon;

		/// <summary>
		/// Null until assigned.
		/// </summary>
		private int[] pickup_counter;

		/// <summary>
		/// The shake offsets are floats, while the shake amounts beside them are ints that start at
		/// 0. The two shake tweens further down belong with these.
		/// </summary>
		private float camera_x_shake_offset;
		private float camera_y_shake_offset;
		private int camera_shake_x = 0;
		private int camera_shake_y = 0;

		/// <summary>
		/// These three ints all start at 0.
		/// </summary>
		private int next_extra_life;
		private int extra_life_increment;
		private int extra_life_increment_increase;

		private bool warp_gates_added;

		private DateTime time_level_complete;
		private DateTime time_started_playing;

		private bool ambience_started;
		private bool lostlife_ambience_started;

		/// <summary>
		/// Set by SavePlayerState on the first save failure only.
		/// </summary>
		private string debug_warning;
		private string debug_message;

		/// <summary>
		/// Static, so one effect is shared by every instance.
		/// </summary>
		private static Effect shader_teleport;

		/// <summary>
		/// Guards the one-time warning in SavePlayerState.
		/// </summary>
		private bool player_state_ex_reported = false;

		private int last_rotation;

		private Sprite sprite_controllers;
		/// <summary>
		/// Input type codes 0 and 1, declared private.
		/// </summary>
		private const int INPUTTYPE_POINTER = 0;
		private const int INPUTTYPE_BUTTON = 1;

		private DateTime time_thrust_pressed;

		bool reversed;

		/// <summary>
		/// Starts at 0 for each instance.
		/// </summary>
		private int combo = 0;

		#region optimisation stats
		/// <summary>
		/// The frame count and the average frame time start at 0.
		/// </summary>
		private int n_frames = 0;
		private long average_framerate_millis = 0;
		#endregion

		/// <summary>
		/// These three tweens and the counter are instance fields that start null and 0.
		/// </summary>
		com.alremex.meat.Tween tween_sampler;
		com.alremex.meat.Tween tween_target;
		com.alremex.meat.Tween tween_alpha;
		int level_transform_counter;

		com.alremex.meat.Tween camera_shake_x_tween;
		com.alremex.meat.Tween camera_shake_y_tween;

		/// <summary>
		/// Sound and song handles are static ints, 0 until assigned, and shared by every instance.
		/// </summary>
		public static int SFX_PISTOL;
		public static int SFX_THRUST;
		public static int SFX_ATTACK_WAVE;
		public static int SFX_EXPLOSION_BASIC;
		public static int SFX_ABDUCTION;
		public static int SFX_MUTATION;
		public static int SFX_JUMP_ATTACK;
		public static int SFX_ADD_WARP_GATE;
		public static int SFX_TAKE_DAMAGE_1;
		public static int SFX_TAKE_DAMAGE_2;
		public static int SFX_TAKE_DAMAGE_3;
		public static int SFX_TAKE_DAMAGE_4;
		public static int SFX_TAKE_DAMAGE_5;
		public static int SFX_TAKE_DAMAGE_6;
		public static int SFX_TAKE_DAMAGE_7;
		public static int SFX_ENEMY_TAKE_DAMAGE_1;
		public static int SFX_ENEMY_TAKE_DAMAGE_2;
		public static int SFX_ENEMY_TAKE_DAMAGE_3;
		public static int SFX_ENEMY_TAKE_DAMAGE_4;
		public static int SFX_ENEMY_TAKE_DAMAGE_5;
		public static int SFX_ENEMY_TAKE_DAMAGE_6;
		public static int SFX_TERRAIN_COLLISION_1;
		public static int SFX_TERRAIN_COLLISION_2;
		public static int SFX_TERRAIN_COLLISION_3;
		public static int SFX_TERRAIN_COLLISION_4;
		public static int SFX_TERRAIN_COLLISION_5;
		public static int SFX_TERRAIN_COLLISION_6;
		public static int SFX_PICKUP_BLOODSTAIN;
		public static int SFX_PICKUP_LIFE;
		public static int SFX_PICKUP_MINIAMMO;
		public static int SFX_PICKUP_AMMO;
		public static int SFX_PICKUP_MINIHEALTH;
		public static int SFX_PICKUP_HEALTH;
		public static int SFX_PICKUP_COIN_1;
		public static int SFX_PICKUP_COIN_5;
		public static int SFX_PICKUP_COIN_10;
		public static int SFX_PICKUP_COIN_50;
		public static int SFX_PICKUP_COIN_100;
		public static int SFX_PICKUP_ROCKET;
		public static int SFX_UNLOCK_WEAPON;
		public static int SFX_PICKUP_BOARD;
		public static int SFX_EXPLOSION_BOARD;
		public static int SFX_FREE_BABY;
		public static int SFX_BUBBLE;
		public static int SFX_CHANGE_WEAPON;
		public static int SFX_BABY_BONUS;
		public static int SFX_BAITER;
		public static int SFX_BIRTH;
		public static int SFX_GENERIC_SWOOSH1;
		public static int SFX_BOUNCE_METAL_BRIGHT;
		public static int SFX_BOUNCE_METAL_DARK;
		public static int SFX_BOUNCE_SOFT_BRIGHT;
		public static int SFX_BOUNCE_SOFT_DARK;
		public static int SFX_BOUNCE_SOFT_RESONANT;
		public static int SFX_BOUNCE_ROCKET;
		public static int SFX_LOST_LIFE;
		public static int SFX_SHOTGUN;
		public static int SFX_GATLING;
		public static int SFX_OUT_OF_AMMO;
		public static int SFX_MEGAMUTATION;
		public static int SFX_MUTATION_START;
		public static int SONG_ENTER_LEVEL;
		public static int SONG_PLAYER_TELEPORT_IN;
		public static int SONG_PLAYER_TELEPORT_OUT;
		public static int SONG_EXIT_LEVEL;
		public static int SONG_MAIN_THEME;
		public static int SONG_BAITER_THEME;
		public static int SONG_LOST_LIFE;
		public static int SONG_LEVEL_COMPLETE;
		public static int SONG_AMBIENCE;
		public static int SONG_UPGRADE_THEME;

		public static int SFX_UI_BUZZ;
		public static int SFX_UI_FAIL;
		public static int SFX_UI_FINGERCLICK;
		public static int SFX_UI_LONGSWOOSH_OUT;
		public static int SFX_UI_LONGZAP_OUT;
		public static int SFX_UI_SWOOSH_SHORT;
		public static int SFX_UI_TSHK;
		public static int SFX_UI_UPGRADE;
		public static int SFX_UI_WOBBLEBOARD;
		public static int SFX_UI_ACTIVATE;

		public static int SFX_MENU_CLANG;
		public static int SFX_MENU_C6;
		public static int SFX_MENU_D6;
		public static int SFX_MENU_DS6;
		public static int SFX_MENU_F6;
		public static int SFX_MENU_G6;
		public static int SFX_MENU_GS6;
		public static int SFX_MENU_AS6;
		public static int SFX_MENU_C7;
		public static int SFX_MENU_D7;
		public static int SFX_MENU_DS7;
		public static int SFX_MENU_F7;
		public static int SFX_MENU_G7;

		public static int SFX_COMBO_C1;
		public static int SFX_COMBO_E1;
		public static int SFX_COMBO_G1;
		public static int SFX_COMBO_C2;

		public static int SFX_EXPLOSION_BOOMY_1;
		public static int SFX_EXPLOSION_BOOMY_2;
		public static int SFX_EXPLOSION_BOOMY_3;
		public static int SFX_EXPLOSION_BOOMY_4;
		public static int SFX_EXPLOSION_BOOMY_5;
		public static int SFX_EXPLOSION_BOOMY_6;


		/// <summary>
		/// Volumes are static floats, 0 until assigned.
		/// </summary>
		public static float SFX_VOLUME_GENERIC;
		public static float SFX_VOLUME_THRUST;
		public static float SFX_VOLUME_ATTACKWAVE;
		public static float SFX_VOLUME_EXPLOSION_BOARD;
		public static float SFX_VOLUME_PISTOL;
		public static float SFX_VOLUME_MUTATION;
		public static float SFX_VOLUME_START_MUTATION;
		public static float SFX_VOLUME_TERRAIN_COLLISION;
		public static float SFX_VOLUME_EXPLOSION;
		public static float SFX_VOLUME_PLAYER_DAMAGE;
		public static float SFX_VOLUME_ENEMY_DAMAGE;

		/// <summary>
		/// The random and sequenced players are static and null until assigned.
		/// </summary>
		public static RandomAudioPlayer audio_take_damage;
		public static RandomAudioPlayer audio_enemy_take_damage;
		public static RandomAudioPlayer audio_terrain_collision;
		public static SequencedAudioPlayer audio_combo;
		public static SequencedAudioPlayer audio_explosions_boomy;

		public static SequencedAudioPlayer audio_menu_synthtri;

		/// <summary>
		/// Static, so it holds its value across instances.
		/// </summary>
		static bool sounds_loaded = false;

		/// <summary>
		/// All five bloodstain values are static, so they outlive any one game instance. The flag
		/// starts false.
		/// </summary>
		static bool stashed_bloodstain = false;
		static float stashed_bloodstain_x;
		static int stashed_bloodstain_cash;
		static int stashed_bloodstain_levelrow;
		static int stashed_bloodstain_levelcol;
	}
}
