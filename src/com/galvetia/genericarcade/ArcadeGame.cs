/*
 * Supplies the shared layout, HUD, message and explosion-effect machinery for grid-based arcade
 * games that run inside a MenuMovie, leaving the game rules to subclasses through abstract
 * methods. The static constructor fixes sprite-sheet rectangles for the effect animations from the
 * grid size, and each instance sizes its layout in initConstants, builds the HUD lazily when the
 * first item is added, and creates the effect actors when initExpActors is called. update and
 * keyDown form a small state machine: while state is STATE_HOLD, a framed message or an invisible
 * timed sprite expands, holds and contracts, and only in other states do frames reach loop and
 * keys reach keyPressed. Quit, new-game and saved-game choices arrive through dialog callbacks or
 * through sprite pointer events matched by ID, and are routed to the movie and to the abstract
 * lifecycle methods.
 */
using System;
using System.Collections.Generic;
using com.alremex.generic;
using com.alremex.meat;
using com.alremex.meat.gameutil;
using com.alremex.meat.motion;
namespace com.galvetia.genericarcade	
{
	/// <summary>
	/// Implements SpriteObserver so that the message containers, hold sprites and softkey scenes it
	/// creates report back here; most observer callbacks below are empty defaults for subclasses to
	/// override.
	/// </summary>
	public abstract class ArcadeGame:GenericGame, SpriteObserver
	{
        #region standard constants
            /// <summary>
            /// Assigned from MenuMovie.GridSize twice: in the static constructor, where it fixes
            /// every SRC_* rectangle, and again per instance in initConstants, where it drives
            /// layout sizes.
            /// </summary>
            public static int GRID_SIZE;
            /// <summary>
            /// Left offset that centres the game area horizontally on a screen wider than the game,
            /// computed in initConstants.
            /// </summary>
            public static int LAYOUT_H_OFFSET;
            public static int LAYOUT_BASE_WIDTH;
            public static int LAYOUT_BASE_HEIGHT;
            /// <summary>
            /// Height in pixels of the HUD strip above the game area; with zero, no hud.png is
            /// loaded and the game's Top stays at 0.
            /// </summary>
            public static int HUD_SIZE = 0;
            /// <summary>
            /// Extra vertical shift added to the centre line of every HUD item and of the HUD
            /// message sprite.
            /// </summary>
            public static int layout_hud_v_offset = 0;
            
            public static int LAYOUT_TEXT_PADDING_TOP;
            public static int LAYOUT_TEXT_PADDING_BOTTOM;
            public static int LAYOUT_TEXT_PADDING_LEFT;
            public static int LAYOUT_TEXT_PADDING_RIGHT;
            
            /// <summary>
            /// These values share one integer space with the subclass's own states in state, and
            /// state_message reuses them as sub-states. Only STATE_HOLD makes update and keyDown
            /// bypass loop and keyPressed.
            /// </summary>
            public const int STATE_HOLD = 23010800;
            public const int STATE_MESSAGE_EXPAND = 23010801;
            public const int STATE_MESSAGE_HOLD = 23010802;
            public const int STATE_MESSAGE_CONTRACT = 23010803;
            public const int STATE_UNDEFINED = 23010804;
            public const int STATE_QUIT_GAME_CONFIRMATION = 23010805;
            public  const int STATE_ERASE_GAME_CONFIRMATION = 23010806;         
            public const int STATE_MESSAGE = 23010807;
            
            /// <summary>
            /// Matched against a sprite's ID in pointerEvent(Sprite, ...) to dispatch to the dialog
            /// handlers.
            /// </summary>
            public const short ID_QUIT = 10240;
            public const short ID_CANCEL_QUIT = 10241;
            public const short ID_START_NEW = 10242;
            public const short ID_USE_SAVED = 10243;
              
            /// <summary>
            /// Built in initConstants in left, top, right, bottom order and handed to
            /// GenericDrawableText for message padding.
            /// </summary>
            public static int[] LAYOUT_TEXT_PADDING;
            public static int LAYOUT_TEXT_PADDING_RADIUS;
            public static int LAYOUT_TEXT_BORDER_WIDTH;
            /// <summary>
            /// Pixels the message clip rectangle moves per frame on each side, so its width changes
            /// by twice this value every frame.
            /// </summary>
            public static int LAYOUT_MESSAGE_EXPANSION_SPEED;
            
            /// <summary>
            /// Chosen through message_type before createTextMessage runs: MESSAGE_DYNAMIC animates
            /// the frame open and shut, while MESSAGE_STATIC shows it at once and relies on the
            /// sprite's decay.
            /// </summary>
            public const int MESSAGE_STATIC = 0;
            public const int MESSAGE_DYNAMIC = 1;
            
            public const bool LAYOUT_TEXT_CUTOUT = false;

            /// <summary>
            /// previous_state keeps the state that was active before the quit dialog, so that
            /// DialogQuitNo can return to it.
            /// </summary>
            protected internal int state;
            protected internal int previous_state;
            /// <summary>
            /// Sub-state of the message or hold cycle; update and keyDown read it only while state
            /// is STATE_HOLD.
            /// </summary>
            protected internal int state_message;
            protected internal int message_type;
            
            /// <summary>
            /// Static, so the border scene and this flag are shared by every ArcadeGame instance
            /// rather than owned per game.
            /// </summary>
            protected internal static bool borders;
            /// <summary>
            /// The current message container or hold sprite. createTextMessage detaches and kills
            /// the previous one before replacing it, and endStateHold clears it.
            /// </summary>
            protected internal Sprite sprite_message;
            protected internal static Scene scene_border;
            
            private Scene scene_hud;
            
            /// <summary>
            /// Layout cursors for HUD placement: addHUDItem moves layout_hud_right leftward and
            /// layout_hud_left rightward after each item it places, and initHUD resets both from
            /// the margins.
            /// </summary>
            protected internal int layout_hud_left;
            protected internal int layout_hud_right;
            /// <summary>
            /// Field initializers run before the constructor body, so this reads the GRID_SIZE set
            /// by the static constructor; for example, 24 gives a spacing of 12.
            /// </summary>
            public int layout_hud_item_spacing = GRID_SIZE / 2;
            public int layout_hud_bottom_margin;
            public int layout_hud_right_margin;
            public int layout_hud_left_margin;
            public int layout_hud_alignment = HUD_ALIGNMENT_RIGHT;
            
            /// <summary>
            /// Maps each HUD item name to its HUDItem; initHUD replaces it with an empty map
            /// whenever the HUD scene is rebuilt.
            /// </summary>
            private IDictionary<object,object> hud_items = new Dictionary<object, object>();

            /// <summary>
            /// message_counter counts frames spent in STATE_MESSAGE_HOLD, and message_delay is the
            /// count at which contraction starts. Both are set by createTextMessage.
            /// </summary>
            private int message_counter;
            private int message_delay;
            protected internal bool paused = false;
            
            /// <summary>
            /// Palette shared by the HUD background, message frames and softkey buttons; the fields
            /// are static and mutable, so a change affects every game.
            /// </summary>
            public static MEATColor COLOR_HUD_LIGHT = new MEATColor((byte) 8, (byte) 39, (byte) 3);
            public static MEATColor COLOR_HUD_DARK = new MEATColor((byte) 1, (byte) 13, (byte) 1);
            public static MEATColor COLOR_HUD_OUTLINE = new MEATColor((byte) 1, (byte) 13, (byte) 1);
            public static MEATColor COLOR_HUD_INLINE = new MEATColor((byte) 1, (byte) 13, (byte) 1);
            public static MEATColor COLOR_HUD_TEXT_DARK = new MEATColor((byte) 105, (byte) 255, (byte) 92);
            public static MEATColor COLOR_HUD_TEXT_LIGHT = new MEATColor((byte) 200, (byte) 255, (byte) 92);
            
            /// <summary>
            /// Optional HUD background image; when it is null, renderHUDBackground draws stripes
            /// and outlines instead.
            /// </summary>
            protected internal Actor actor_hud;
            private Sprite sprite_hud_message;
            private ParagraphFormat format_hud_message;
            private DrawableGraphicalText dtext_hud_message;
            
            public ParagraphFormat format_message;
            
            /// <summary>
            /// Mutated in place every frame and installed as the message container's clip shape, so
            /// changing its fields changes what part of the message is visible.
            /// </summary>
            private MEATRectangle rect_clip_message = new MEATRectangle();
            private MEATRectangle rect_bounds_message = new MEATRectangle();
            
            public MenuMovie movie;
            
            public abstract override void freeMemory();
            
            public abstract override void startGame();
            
            public abstract void startNewGame();
            
            public abstract void validateSavedGame(System.IO.BinaryReader @in);
            
            public abstract void saveGame();
            
            public abstract override void resumeGame();
            
            public abstract bool loop();
            
            public abstract void keyPressed(int k);
            
            public abstract void keyReleased(int k);
            
            public abstract override void loadSounds();
            
            public abstract override int Score{get;set;}
            
            public abstract override void soundOn();
            
            public abstract override bool quitToMainMenu();
            
            public abstract Drawable Border{get;}
            
            public Actor actor_exp_explosion1;
            public Actor actor_exp_explosion2;
            public Actor actor_exp_smoke;
            public Actor actor_exp_fire;
            public Actor actor_exp_fire_loop;
            public Actor actor_exp_shards1;
            public Actor actor_exp_shards2;
            public Actor actor_exp_largesparkle1;
            public Actor actor_exp_largesparkle2;
            public Actor actor_exp_smallsparkle1;
            public Actor actor_exp_smallsparkle2;
            public Actor actor_exp_smallsparkle3;
            public Actor actor_exp_starburst;
            public Actor actor_exp_bits1;
            public Actor actor_exp_bits2;
            public Actor actor_exp_bits3;
            public Actor actor_exp_bits4;
            
            public static readonly int SRC_EXPLOSION1_X;
            public static readonly int SRC_EXPLOSION1_Y;
            public static readonly int SRC_EXPLOSION1_WIDTH;
            public static readonly int SRC_EXPLOSION1_HEIGHT;
            
            public static readonly int SRC_EXPLOSION2_X;
            public static readonly int SRC_EXPLOSION2_Y;
            public static readonly int SRC_EXPLOSION2_WIDTH;
            public static readonly int SRC_EXPLOSION2_HEIGHT;
            
            public static readonly int SRC_SMOKE_X;
            public static readonly int SRC_SMOKE_Y;
            public static readonly int SRC_SMOKE_WIDTH;
            public static readonly int SRC_SMOKE_HEIGHT;
            
            public static readonly int SRC_FIRE_X;
            public static readonly int SRC_FIRE_Y;
            public static readonly int SRC_FIRE_WIDTH;
            public static readonly int SRC_FIRE_HEIGHT;
            
            public static readonly int SRC_SHARDS1_X;
            public static readonly int SRC_SHARDS1_Y;
            public static readonly int SRC_SHARDS1_WIDTH;
            public static readonly int SRC_SHARDS1_HEIGHT;
            
            public static readonly int SRC_SHARDS2_X;
            public static readonly int SRC_SHARDS2_Y;
            public static readonly int SRC_SHARDS2_WIDTH;
            public static readonly int SRC_SHARDS2_HEIGHT;
            
            public static readonly int SRC_LARGESPARKLE1_X;
            public static readonly int SRC_LARGESPARKLE1_Y;
            public static readonly int SRC_LARGESPARKLE1_WIDTH;
            public static readonly int SRC_LARGESPARKLE1_HEIGHT;
            
            public static readonly int SRC_LARGESPARKLE2_X;
            public static readonly int SRC_LARGESPARKLE2_Y;
            public static readonly int SRC_LARGESPARKLE2_WIDTH;
            public static readonly int SRC_LARGESPARKLE2_HEIGHT;
            
            public static readonly int SRC_SMALLSPARKLE1_X;
            public static readonly int SRC_SMALLSPARKLE1_Y;
            public static readonly int SRC_SMALLSPARKLE1_WIDTH;
            public static readonly int SRC_SMALLSPARKLE1_HEIGHT;
            
            public static readonly int SRC_SMALLSPARKLE2_X;
            public static readonly int SRC_SMALLSPARKLE2_Y;
            public static readonly int SRC_SMALLSPARKLE2_WIDTH;
            public static readonly int SRC_SMALLSPARKLE2_HEIGHT;
            
            public static readonly int SRC_SMALLSPARKLE3_X;
            public static readonly int SRC_SMALLSPARKLE3_Y;
            public static readonly int SRC_SMALLSPARKLE3_WIDTH;
            public static readonly int SRC_SMALLSPARKLE3_HEIGHT;
            
            public static readonly int SRC_STARBURST_X;
            public static readonly int SRC_STARBURST_Y;
            public static readonly int SRC_STARBURST_WIDTH;
            public static readonly int SRC_STARBURST_HEIGHT;
            
            public static readonly int SRC_BITS_X;
            public static readonly int SRC_BITS_Y;
            public static readonly int SRC_BITS_WIDTH;
            public static readonly int SRC_BITS_HEIGHT;
            /// <summary>
            /// pauseAllowed refuses pausing for 2500 ms after this time, in milliseconds as given
            /// by DateTimeHelperClass.CurrentUnixTimeMillis.
            /// </summary>
            protected internal static long last_ad_time = 0;
            // 2 minute ad interval
            public static long ad_interval_minimum = 120000;
            protected internal bool ad_displayed = false;
            /// <summary>
            /// addHUDItem places only HUD_ALIGNMENT_RIGHT on the right; HUD_ALIGNMENT_LEFT,
            /// HUD_ALIGNMENT_CENTERED and any other value are all laid out from the left cursor.
            /// </summary>
            public const int HUD_ALIGNMENT_RIGHT = 1;
            public const int HUD_ALIGNMENT_LEFT = 2;
            public const int HUD_ALIGNMENT_CENTERED = 3;
        #endregion
        /// <summary>
        /// Runs once, before the type is first used, and lays out every effect rectangle in exp.png
        /// for the grid size read at that moment. Later changes to MenuMovie.GridSize do not move
        /// these readonly values.
        /// </summary>
        static ArcadeGame()
		{
			// Assigns GRID_SIZE and switches on it in one expression, so each branch's
			// GRID_SIZE-based widths use the value just read.
			switch(GRID_SIZE = com.alremex.generic.MenuMovie.GridSize)
			{
				
				// In every branch, the first column stacks downward: explosion1, explosion2,
				// smoke, shards1, shards2, fire, each starting at the previous one's Y plus
				// height. Sparkles, starburst and bits sit in columns to the right of these
				// strips.
				case 12: 
					
					SRC_EXPLOSION1_X = 0;
					SRC_EXPLOSION1_Y = 0;
					SRC_EXPLOSION1_WIDTH = 16;
					SRC_EXPLOSION1_HEIGHT = SRC_EXPLOSION1_WIDTH;
					
					SRC_EXPLOSION2_X = 0;
					SRC_EXPLOSION2_Y = SRC_EXPLOSION1_HEIGHT;
					SRC_EXPLOSION2_WIDTH = SRC_EXPLOSION1_WIDTH;
					SRC_EXPLOSION2_HEIGHT = SRC_EXPLOSION1_HEIGHT;
					
					SRC_SMOKE_X = 0;
					SRC_SMOKE_Y = SRC_EXPLOSION2_Y + SRC_EXPLOSION2_HEIGHT;
					SRC_SMOKE_WIDTH = GRID_SIZE;
					SRC_SMOKE_HEIGHT = GRID_SIZE;
					
					SRC_SHARDS1_X = 0;
					SRC_SHARDS1_Y = SRC_SMOKE_Y + SRC_SMOKE_HEIGHT;
					SRC_SHARDS1_WIDTH = GRID_SIZE / 2;
					SRC_SHARDS1_HEIGHT = GRID_SIZE / 2;
					
					SRC_SHARDS2_X = 0;
					SRC_SHARDS2_Y = SRC_SHARDS1_Y + SRC_SHARDS1_HEIGHT;
					SRC_SHARDS2_WIDTH = GRID_SIZE / 2;
					SRC_SHARDS2_HEIGHT = GRID_SIZE / 2;
					
					SRC_FIRE_X = 0;
					SRC_FIRE_Y = SRC_SHARDS2_Y + SRC_SHARDS2_HEIGHT;
					SRC_FIRE_WIDTH = 8;
					SRC_FIRE_HEIGHT = 11;
					
					// Both large sparkles begin five explosion-widths to the right, at the rows of
					// the two explosion strips, with half the explosion size.
					SRC_LARGESPARKLE1_X = SRC_EXPLOSION1_WIDTH * 5;
					SRC_LARGESPARKLE1_Y = 0;
					SRC_LARGESPARKLE1_WIDTH = SRC_EXPLOSION1_WIDTH / 2;
					SRC_LARGESPARKLE1_HEIGHT = SRC_EXPLOSION1_HEIGHT / 2;
					
					SRC_LARGESPARKLE2_X = SRC_EXPLOSION1_WIDTH * 5;
					SRC_LARGESPARKLE2_Y = SRC_EXPLOSION2_Y;
					SRC_LARGESPARKLE2_WIDTH = SRC_EXPLOSION1_WIDTH / 2;
					SRC_LARGESPARKLE2_HEIGHT = SRC_EXPLOSION1_WIDTH / 2;
					
					// Small sparkles begin nine shard-widths to the right, on the two shard rows;
					// the third sparkle sits four sparkle-widths further right, and the starburst
					// two more widths right and one row down.
					SRC_SMALLSPARKLE1_X = SRC_SHARDS2_WIDTH * 9;
					SRC_SMALLSPARKLE1_Y = SRC_SHARDS1_Y;
					SRC_SMALLSPARKLE1_WIDTH = GRID_SIZE / 2;
					SRC_SMALLSPARKLE1_HEIGHT = GRID_SIZE / 2;
					
					SRC_SMALLSPARKLE2_X = SRC_SHARDS2_WIDTH * 9;
					SRC_SMALLSPARKLE2_Y = SRC_SHARDS2_Y;
					SRC_SMALLSPARKLE2_WIDTH = GRID_SIZE / 2;
					SRC_SMALLSPARKLE2_HEIGHT = GRID_SIZE / 2;
					
					SRC_SMALLSPARKLE3_X = SRC_SMALLSPARKLE1_X + SRC_SMALLSPARKLE1_WIDTH * 4;
					SRC_SMALLSPARKLE3_Y = SRC_SMALLSPARKLE1_Y;
					SRC_SMALLSPARKLE3_WIDTH = GRID_SIZE / 2;
					SRC_SMALLSPARKLE3_HEIGHT = GRID_SIZE / 2;
					
					SRC_STARBURST_X = SRC_SMALLSPARKLE3_X + SRC_SMALLSPARKLE3_WIDTH * 2;
					SRC_STARBURST_Y = SRC_SMALLSPARKLE3_Y + SRC_SMALLSPARKLE3_HEIGHT;
					SRC_STARBURST_WIDTH = GRID_SIZE / 2;
					SRC_STARBURST_HEIGHT = GRID_SIZE / 2;
					
					// Bits begin nine fire-widths to the right, on the fire row; for grid 12 they
					// are 2×2 pixels.
					SRC_BITS_X = SRC_FIRE_WIDTH * 9;
					SRC_BITS_Y = SRC_FIRE_Y;
					SRC_BITS_WIDTH = 2;
					SRC_BITS_HEIGHT = 2;
					break;
				
				
				// Grid 18 and any size without its own case, including 8, use these 18-pixel
				// rectangles.
				case 18: 
				default: 
					
					SRC_EXPLOSION1_X = 0;
					SRC_EXPLOSION1_Y = 0;
					SRC_EXPLOSION1_WIDTH = 24;
					SRC_EXPLOSION1_HEIGHT = SRC_EXPLOSION1_WIDTH;
					
					SRC_EXPLOSION2_X = 0;
					SRC_EXPLOSION2_Y = SRC_EXPLOSION1_HEIGHT;
					SRC_EXPLOSION2_WIDTH = SRC_EXPLOSION1_WIDTH;
					SRC_EXPLOSION2_HEIGHT = SRC_EXPLOSION1_HEIGHT;
					
					SRC_SMOKE_X = 0;
					SRC_SMOKE_Y = SRC_EXPLOSION2_Y + SRC_EXPLOSION2_HEIGHT;
					SRC_SMOKE_WIDTH = GRID_SIZE;
					SRC_SMOKE_HEIGHT = GRID_SIZE;
					
					SRC_SHARDS1_X = 0;
					SRC_SHARDS1_Y = SRC_SMOKE_Y + SRC_SMOKE_HEIGHT;
					SRC_SHARDS1_WIDTH = GRID_SIZE / 2;
					SRC_SHARDS1_HEIGHT = GRID_SIZE / 2;
					
					SRC_SHARDS2_X = 0;
					SRC_SHARDS2_Y = SRC_SHARDS1_Y + SRC_SHARDS1_HEIGHT;
					SRC_SHARDS2_WIDTH = GRID_SIZE / 2;
					SRC_SHARDS2_HEIGHT = GRID_SIZE / 2;
					
					SRC_FIRE_X = 0;
					SRC_FIRE_Y = SRC_SHARDS2_Y + SRC_SHARDS2_HEIGHT;
					SRC_FIRE_WIDTH = 12;
					SRC_FIRE_HEIGHT = 16;
					
					SRC_LARGESPARKLE1_X = SRC_EXPLOSION1_WIDTH * 5;
					SRC_LARGESPARKLE1_Y = 0;
					SRC_LARGESPARKLE1_WIDTH = SRC_EXPLOSION1_WIDTH / 2;
					SRC_LARGESPARKLE1_HEIGHT = SRC_EXPLOSION1_HEIGHT / 2;
					
					SRC_LARGESPARKLE2_X = SRC_EXPLOSION1_WIDTH * 5;
					SRC_LARGESPARKLE2_Y = SRC_EXPLOSION2_Y;
					SRC_LARGESPARKLE2_WIDTH = SRC_EXPLOSION1_WIDTH / 2;
					SRC_LARGESPARKLE2_HEIGHT = SRC_EXPLOSION1_WIDTH / 2;
					
					SRC_SMALLSPARKLE1_X = SRC_SHARDS2_WIDTH * 9;
					SRC_SMALLSPARKLE1_Y = SRC_SHARDS1_Y;
					SRC_SMALLSPARKLE1_WIDTH = GRID_SIZE / 2;
					SRC_SMALLSPARKLE1_HEIGHT = GRID_SIZE / 2;
					
					SRC_SMALLSPARKLE2_X = SRC_SHARDS2_WIDTH * 9;
					SRC_SMALLSPARKLE2_Y = SRC_SHARDS2_Y;
					SRC_SMALLSPARKLE2_WIDTH = GRID_SIZE / 2;
					SRC_SMALLSPARKLE2_HEIGHT = GRID_SIZE / 2;
					
					SRC_SMALLSPARKLE3_X = SRC_SMALLSPARKLE1_X + SRC_SMALLSPARKLE1_WIDTH * 4;
					SRC_SMALLSPARKLE3_Y = SRC_SMALLSPARKLE1_Y;
					SRC_SMALLSPARKLE3_WIDTH = GRID_SIZE / 2;
					SRC_SMALLSPARKLE3_HEIGHT = GRID_SIZE / 2;
					
					SRC_STARBURST_X = SRC_SMALLSPARKLE3_X + SRC_SMALLSPARKLE3_WIDTH * 2;
					SRC_STARBURST_Y = SRC_SMALLSPARKLE3_Y + SRC_SMALLSPARKLE3_HEIGHT;
					SRC_STARBURST_WIDTH = GRID_SIZE / 2;
					SRC_STARBURST_HEIGHT = GRID_SIZE / 2;
					
					SRC_BITS_X = SRC_FIRE_WIDTH * 9;
					SRC_BITS_Y = SRC_FIRE_Y;
					SRC_BITS_WIDTH = 4;
					SRC_BITS_HEIGHT = 4;
					break;
				
				
				// Worked example for grid 24: explosions are 32×32 at y 0 and 32, smoke 24×24 at y
				// 64, shards 12×12 at y 88 and 100, fire 16×22 at y 112, large sparkles at x 160,
				// small sparkles at x 108, sparkle 3 at x 156, starburst at (180, 100), and bits
				// 4×4 at (144, 112).
				case 24: 
					
					SRC_EXPLOSION1_X = 0;
					SRC_EXPLOSION1_Y = 0;
					SRC_EXPLOSION1_WIDTH = 32;
					SRC_EXPLOSION1_HEIGHT = SRC_EXPLOSION1_WIDTH;
					
					SRC_EXPLOSION2_X = 0;
					SRC_EXPLOSION2_Y = SRC_EXPLOSION1_HEIGHT;
					SRC_EXPLOSION2_WIDTH = SRC_EXPLOSION1_WIDTH;
					SRC_EXPLOSION2_HEIGHT = SRC_EXPLOSION1_HEIGHT;
					
					SRC_SMOKE_X = 0;
					SRC_SMOKE_Y = SRC_EXPLOSION2_Y + SRC_EXPLOSION2_HEIGHT;
					SRC_SMOKE_WIDTH = GRID_SIZE;
					SRC_SMOKE_HEIGHT = GRID_SIZE;
					
					SRC_SHARDS1_X = 0;
					SRC_SHARDS1_Y = SRC_SMOKE_Y + SRC_SMOKE_HEIGHT;
					SRC_SHARDS1_WIDTH = GRID_SIZE / 2;
					SRC_SHARDS1_HEIGHT = GRID_SIZE / 2;
					
					SRC_SHARDS2_X = 0;
					SRC_SHARDS2_Y = SRC_SHARDS1_Y + SRC_SHARDS1_HEIGHT;
					SRC_SHARDS2_WIDTH = GRID_SIZE / 2;
					SRC_SHARDS2_HEIGHT = GRID_SIZE / 2;
					
					SRC_FIRE_X = 0;
					SRC_FIRE_Y = SRC_SHARDS2_Y + SRC_SHARDS2_HEIGHT;
					SRC_FIRE_WIDTH = 16;
					SRC_FIRE_HEIGHT = 22;
					
					SRC_LARGESPARKLE1_X = SRC_EXPLOSION1_WIDTH * 5;
					SRC_LARGESPARKLE1_Y = 0;
					SRC_LARGESPARKLE1_WIDTH = SRC_EXPLOSION1_WIDTH / 2;
					SRC_LARGESPARKLE1_HEIGHT = SRC_EXPLOSION1_HEIGHT / 2;
					
					SRC_LARGESPARKLE2_X = SRC_EXPLOSION1_WIDTH * 5;
					SRC_LARGESPARKLE2_Y = SRC_EXPLOSION2_Y;
					SRC_LARGESPARKLE2_WIDTH = SRC_EXPLOSION1_WIDTH / 2;
					SRC_LARGESPARKLE2_HEIGHT = SRC_EXPLOSION1_WIDTH / 2;
					
					SRC_SMALLSPARKLE1_X = SRC_SHARDS2_WIDTH * 9;
					SRC_SMALLSPARKLE1_Y = SRC_SHARDS1_Y;
					SRC_SMALLSPARKLE1_WIDTH = GRID_SIZE / 2;
					SRC_SMALLSPARKLE1_HEIGHT = GRID_SIZE / 2;
					
					SRC_SMALLSPARKLE2_X = SRC_SHARDS2_WIDTH * 9;
					SRC_SMALLSPARKLE2_Y = SRC_SHARDS2_Y;
					SRC_SMALLSPARKLE2_WIDTH = GRID_SIZE / 2;
					SRC_SMALLSPARKLE2_HEIGHT = GRID_SIZE / 2;
					
					SRC_SMALLSPARKLE3_X = SRC_SMALLSPARKLE1_X + SRC_SMALLSPARKLE1_WIDTH * 4;
					SRC_SMALLSPARKLE3_Y = SRC_SMALLSPARKLE1_Y;
					SRC_SMALLSPARKLE3_WIDTH = GRID_SIZE / 2;
					SRC_SMALLSPARKLE3_HEIGHT = GRID_SIZE / 2;
					
					SRC_STARBURST_X = SRC_SMALLSPARKLE3_X + SRC_SMALLSPARKLE3_WIDTH * 2;
					SRC_STARBURST_Y = SRC_SMALLSPARKLE3_Y + SRC_SMALLSPARKLE3_HEIGHT;
					SRC_STARBURST_WIDTH = GRID_SIZE / 2;
					SRC_STARBURST_HEIGHT = GRID_SIZE / 2;
					
					SRC_BITS_X = SRC_FIRE_WIDTH * 9;
					SRC_BITS_Y = SRC_FIRE_Y;
					SRC_BITS_WIDTH = 4;
					SRC_BITS_HEIGHT = 4;
					break;
				
				
				case 36: 
					
					SRC_EXPLOSION1_X = 0;
					SRC_EXPLOSION1_Y = 0;
					SRC_EXPLOSION1_WIDTH = 48;
					SRC_EXPLOSION1_HEIGHT = SRC_EXPLOSION1_WIDTH;
					
					SRC_EXPLOSION2_X = 0;
					SRC_EXPLOSION2_Y = SRC_EXPLOSION1_HEIGHT;
					SRC_EXPLOSION2_WIDTH = SRC_EXPLOSION1_WIDTH;
					SRC_EXPLOSION2_HEIGHT = SRC_EXPLOSION1_HEIGHT;
					
					SRC_SMOKE_X = 0;
					SRC_SMOKE_Y = SRC_EXPLOSION2_Y + SRC_EXPLOSION2_HEIGHT;
					SRC_SMOKE_WIDTH = GRID_SIZE;
					SRC_SMOKE_HEIGHT = GRID_SIZE;
					
					SRC_SHARDS1_X = 0;
					SRC_SHARDS1_Y = SRC_SMOKE_Y + SRC_SMOKE_HEIGHT;
					SRC_SHARDS1_WIDTH = GRID_SIZE / 2;
					SRC_SHARDS1_HEIGHT = GRID_SIZE / 2;
					
					SRC_SHARDS2_X = 0;
					SRC_SHARDS2_Y = SRC_SHARDS1_Y + SRC_SHARDS1_HEIGHT;
					SRC_SHARDS2_WIDTH = GRID_SIZE / 2;
					SRC_SHARDS2_HEIGHT = GRID_SIZE / 2;
					
					SRC_FIRE_X = 0;
					SRC_FIRE_Y = SRC_SHARDS2_Y + SRC_SHARDS2_HEIGHT;
					SRC_FIRE_WIDTH = 24;
					SRC_FIRE_HEIGHT = 32;
					
					SRC_LARGESPARKLE1_X = SRC_EXPLOSION1_WIDTH * 5;
					SRC_LARGESPARKLE1_Y = 0;
					SRC_LARGESPARKLE1_WIDTH = SRC_EXPLOSION1_WIDTH / 2;
					SRC_LARGESPARKLE1_HEIGHT = SRC_EXPLOSION1_HEIGHT / 2;
					
					SRC_LARGESPARKLE2_X = SRC_EXPLOSION1_WIDTH * 5;
					SRC_LARGESPARKLE2_Y = SRC_EXPLOSION2_Y;
					SRC_LARGESPARKLE2_WIDTH = SRC_EXPLOSION1_WIDTH / 2;
					SRC_LARGESPARKLE2_HEIGHT = SRC_EXPLOSION1_WIDTH / 2;
					
					SRC_SMALLSPARKLE1_X = SRC_SHARDS2_WIDTH * 9;
					SRC_SMALLSPARKLE1_Y = SRC_SHARDS1_Y;
					SRC_SMALLSPARKLE1_WIDTH = GRID_SIZE / 2;
					SRC_SMALLSPARKLE1_HEIGHT = GRID_SIZE / 2;
					
					SRC_SMALLSPARKLE2_X = SRC_SHARDS2_WIDTH * 9;
					SRC_SMALLSPARKLE2_Y = SRC_SHARDS2_Y;
					SRC_SMALLSPARKLE2_WIDTH = GRID_SIZE / 2;
					SRC_SMALLSPARKLE2_HEIGHT = GRID_SIZE / 2;
					
					SRC_SMALLSPARKLE3_X = SRC_SMALLSPARKLE1_X + SRC_SMALLSPARKLE1_WIDTH * 4;
					SRC_SMALLSPARKLE3_Y = SRC_SMALLSPARKLE1_Y;
					SRC_SMALLSPARKLE3_WIDTH = GRID_SIZE / 2;
					SRC_SMALLSPARKLE3_HEIGHT = GRID_SIZE / 2;
					
					SRC_STARBURST_X = SRC_SMALLSPARKLE3_X + SRC_SMALLSPARKLE3_WIDTH * 2;
					SRC_STARBURST_Y = SRC_SMALLSPARKLE3_Y + SRC_SMALLSPARKLE3_HEIGHT;
					SRC_STARBURST_WIDTH = GRID_SIZE / 2;
					SRC_STARBURST_HEIGHT = GRID_SIZE / 2;
					
					SRC_BITS_X = SRC_FIRE_WIDTH * 9;
					SRC_BITS_Y = SRC_FIRE_Y;
					SRC_BITS_WIDTH = 8;
					SRC_BITS_HEIGHT = 8;
					break;
				
				
				case 48: 
					
					SRC_EXPLOSION1_X = 0;
					SRC_EXPLOSION1_Y = 0;
					SRC_EXPLOSION1_WIDTH = 64;
					SRC_EXPLOSION1_HEIGHT = SRC_EXPLOSION1_WIDTH;
					
					SRC_EXPLOSION2_X = 0;
					SRC_EXPLOSION2_Y = SRC_EXPLOSION1_HEIGHT;
					SRC_EXPLOSION2_WIDTH = SRC_EXPLOSION1_WIDTH;
					SRC_EXPLOSION2_HEIGHT = SRC_EXPLOSION1_HEIGHT;
					
					SRC_SMOKE_X = 0;
					SRC_SMOKE_Y = SRC_EXPLOSION2_Y + SRC_EXPLOSION2_HEIGHT;
					SRC_SMOKE_WIDTH = GRID_SIZE;
					SRC_SMOKE_HEIGHT = GRID_SIZE;
					
					SRC_SHARDS1_X = 0;
					SRC_SHARDS1_Y = SRC_SMOKE_Y + SRC_SMOKE_HEIGHT;
					SRC_SHARDS1_WIDTH = GRID_SIZE / 2;
					SRC_SHARDS1_HEIGHT = GRID_SIZE / 2;
					
					SRC_SHARDS2_X = 0;
					SRC_SHARDS2_Y = SRC_SHARDS1_Y + SRC_SHARDS1_HEIGHT;
					SRC_SHARDS2_WIDTH = GRID_SIZE / 2;
					SRC_SHARDS2_HEIGHT = GRID_SIZE / 2;
					
					SRC_FIRE_X = 0;
					SRC_FIRE_Y = SRC_SHARDS2_Y + SRC_SHARDS2_HEIGHT;
					SRC_FIRE_WIDTH = 32;
					SRC_FIRE_HEIGHT = 44;
					
					SRC_LARGESPARKLE1_X = SRC_EXPLOSION1_WIDTH * 5;
					SRC_LARGESPARKLE1_Y = 0;
					SRC_LARGESPARKLE1_WIDTH = SRC_EXPLOSION1_WIDTH / 2;
					SRC_LARGESPARKLE1_HEIGHT = SRC_EXPLOSION1_HEIGHT / 2;
					
					SRC_LARGESPARKLE2_X = SRC_EXPLOSION1_WIDTH * 5;
					SRC_LARGESPARKLE2_Y = SRC_EXPLOSION2_Y;
					SRC_LARGESPARKLE2_WIDTH = SRC_EXPLOSION1_WIDTH / 2;
					SRC_LARGESPARKLE2_HEIGHT = SRC_EXPLOSION1_WIDTH / 2;
					
					SRC_SMALLSPARKLE1_X = SRC_SHARDS2_WIDTH * 9;
					SRC_SMALLSPARKLE1_Y = SRC_SHARDS1_Y;
					SRC_SMALLSPARKLE1_WIDTH = GRID_SIZE / 2;
					SRC_SMALLSPARKLE1_HEIGHT = GRID_SIZE / 2;
					
					SRC_SMALLSPARKLE2_X = SRC_SHARDS2_WIDTH * 9;
					SRC_SMALLSPARKLE2_Y = SRC_SHARDS2_Y;
					SRC_SMALLSPARKLE2_WIDTH = GRID_SIZE / 2;
					SRC_SMALLSPARKLE2_HEIGHT = GRID_SIZE / 2;
					
					SRC_SMALLSPARKLE3_X = SRC_SMALLSPARKLE1_X + SRC_SMALLSPARKLE1_WIDTH * 4;
					SRC_SMALLSPARKLE3_Y = SRC_SMALLSPARKLE1_Y;
					SRC_SMALLSPARKLE3_WIDTH = GRID_SIZE / 2;
					SRC_SMALLSPARKLE3_HEIGHT = GRID_SIZE / 2;
					
					SRC_STARBURST_X = SRC_SMALLSPARKLE3_X + SRC_SMALLSPARKLE3_WIDTH * 2;
					SRC_STARBURST_Y = SRC_SMALLSPARKLE3_Y + SRC_SMALLSPARKLE3_HEIGHT;
					SRC_STARBURST_WIDTH = GRID_SIZE / 2;
					SRC_STARBURST_HEIGHT = GRID_SIZE / 2;
					
					SRC_BITS_X = SRC_FIRE_WIDTH * 9;
					SRC_BITS_Y = SRC_FIRE_Y;
					SRC_BITS_WIDTH = 8;
					SRC_BITS_HEIGHT = 8;
					break;
				
				
				case 72: 
					
					SRC_EXPLOSION1_X = 0;
					SRC_EXPLOSION1_Y = 0;
					SRC_EXPLOSION1_WIDTH = 96;
					SRC_EXPLOSION1_HEIGHT = SRC_EXPLOSION1_WIDTH;
					
					SRC_EXPLOSION2_X = 0;
					SRC_EXPLOSION2_Y = SRC_EXPLOSION1_HEIGHT;
					SRC_EXPLOSION2_WIDTH = SRC_EXPLOSION1_WIDTH;
					SRC_EXPLOSION2_HEIGHT = SRC_EXPLOSION1_HEIGHT;
					
					SRC_SMOKE_X = 0;
					SRC_SMOKE_Y = SRC_EXPLOSION2_Y + SRC_EXPLOSION2_HEIGHT;
					SRC_SMOKE_WIDTH = GRID_SIZE;
					SRC_SMOKE_HEIGHT = GRID_SIZE;
					
					SRC_SHARDS1_X = 0;
					SRC_SHARDS1_Y = SRC_SMOKE_Y + SRC_SMOKE_HEIGHT;
					SRC_SHARDS1_WIDTH = GRID_SIZE / 2;
					SRC_SHARDS1_HEIGHT = GRID_SIZE / 2;
					
					SRC_SHARDS2_X = 0;
					SRC_SHARDS2_Y = SRC_SHARDS1_Y + SRC_SHARDS1_HEIGHT;
					SRC_SHARDS2_WIDTH = GRID_SIZE / 2;
					SRC_SHARDS2_HEIGHT = GRID_SIZE / 2;
					
					SRC_FIRE_X = 0;
					SRC_FIRE_Y = SRC_SHARDS2_Y + SRC_SHARDS2_HEIGHT;
					SRC_FIRE_WIDTH = 48;
					SRC_FIRE_HEIGHT = 64;
					
					SRC_LARGESPARKLE1_X = SRC_EXPLOSION1_WIDTH * 5;
					SRC_LARGESPARKLE1_Y = 0;
					SRC_LARGESPARKLE1_WIDTH = SRC_EXPLOSION1_WIDTH / 2;
					SRC_LARGESPARKLE1_HEIGHT = SRC_EXPLOSION1_HEIGHT / 2;
					
					SRC_LARGESPARKLE2_X = SRC_EXPLOSION1_WIDTH * 5;
					SRC_LARGESPARKLE2_Y = SRC_EXPLOSION2_Y;
					SRC_LARGESPARKLE2_WIDTH = SRC_EXPLOSION1_WIDTH / 2;
					SRC_LARGESPARKLE2_HEIGHT = SRC_EXPLOSION1_WIDTH / 2;
					
					SRC_SMALLSPARKLE1_X = SRC_SHARDS2_WIDTH * 9;
					SRC_SMALLSPARKLE1_Y = SRC_SHARDS1_Y;
					SRC_SMALLSPARKLE1_WIDTH = GRID_SIZE / 2;
					SRC_SMALLSPARKLE1_HEIGHT = GRID_SIZE / 2;
					
					SRC_SMALLSPARKLE2_X = SRC_SHARDS2_WIDTH * 9;
					SRC_SMALLSPARKLE2_Y = SRC_SHARDS2_Y;
					SRC_SMALLSPARKLE2_WIDTH = GRID_SIZE / 2;
					SRC_SMALLSPARKLE2_HEIGHT = GRID_SIZE / 2;
					
					SRC_SMALLSPARKLE3_X = SRC_SMALLSPARKLE1_X + SRC_SMALLSPARKLE1_WIDTH * 4;
					SRC_SMALLSPARKLE3_Y = SRC_SMALLSPARKLE1_Y;
					SRC_SMALLSPARKLE3_WIDTH = GRID_SIZE / 2;
					SRC_SMALLSPARKLE3_HEIGHT = GRID_SIZE / 2;
					
					SRC_STARBURST_X = SRC_SMALLSPARKLE3_X + SRC_SMALLSPARKLE3_WIDTH * 2;
					SRC_STARBURST_Y = SRC_SMALLSPARKLE3_Y + SRC_SMALLSPARKLE3_HEIGHT;
					SRC_STARBURST_WIDTH = GRID_SIZE / 2;
					SRC_STARBURST_HEIGHT = GRID_SIZE / 2;
					
					SRC_BITS_X = SRC_FIRE_WIDTH * 9;
					SRC_BITS_Y = SRC_FIRE_Y;
					SRC_BITS_WIDTH = 16;
					SRC_BITS_HEIGHT = 16;
					break;
				
				
				case 96: 
					
					SRC_EXPLOSION1_X = 0;
					SRC_EXPLOSION1_Y = 0;
					SRC_EXPLOSION1_WIDTH = 128;
					SRC_EXPLOSION1_HEIGHT = SRC_EXPLOSION1_WIDTH;
					
					SRC_EXPLOSION2_X = 0;
					SRC_EXPLOSION2_Y = SRC_EXPLOSION1_HEIGHT;
					SRC_EXPLOSION2_WIDTH = SRC_EXPLOSION1_WIDTH;
					SRC_EXPLOSION2_HEIGHT = SRC_EXPLOSION1_HEIGHT;
					
					SRC_SMOKE_X = 0;
					SRC_SMOKE_Y = SRC_EXPLOSION2_Y + SRC_EXPLOSION2_HEIGHT;
					SRC_SMOKE_WIDTH = GRID_SIZE;
					SRC_SMOKE_HEIGHT = GRID_SIZE;
					
					SRC_SHARDS1_X = 0;
					SRC_SHARDS1_Y = SRC_SMOKE_Y + SRC_SMOKE_HEIGHT;
					SRC_SHARDS1_WIDTH = GRID_SIZE / 2;
					SRC_SHARDS1_HEIGHT = GRID_SIZE / 2;
					
					SRC_SHARDS2_X = 0;
					SRC_SHARDS2_Y = SRC_SHARDS1_Y + SRC_SHARDS1_HEIGHT;
					SRC_SHARDS2_WIDTH = GRID_SIZE / 2;
					SRC_SHARDS2_HEIGHT = GRID_SIZE / 2;
					
					SRC_FIRE_X = 0;
					SRC_FIRE_Y = SRC_SHARDS2_Y + SRC_SHARDS2_HEIGHT;
					SRC_FIRE_WIDTH = 64;
					SRC_FIRE_HEIGHT = 88;
					
					SRC_LARGESPARKLE1_X = SRC_EXPLOSION1_WIDTH * 5;
					SRC_LARGESPARKLE1_Y = 0;
					SRC_LARGESPARKLE1_WIDTH = SRC_EXPLOSION1_WIDTH / 2;
					SRC_LARGESPARKLE1_HEIGHT = SRC_EXPLOSION1_HEIGHT / 2;
					
					SRC_LARGESPARKLE2_X = SRC_EXPLOSION1_WIDTH * 5;
					SRC_LARGESPARKLE2_Y = SRC_EXPLOSION2_Y;
					SRC_LARGESPARKLE2_WIDTH = SRC_EXPLOSION1_WIDTH / 2;
					SRC_LARGESPARKLE2_HEIGHT = SRC_EXPLOSION1_WIDTH / 2;
					
					SRC_SMALLSPARKLE1_X = SRC_SHARDS2_WIDTH * 9;
					SRC_SMALLSPARKLE1_Y = SRC_SHARDS1_Y;
					SRC_SMALLSPARKLE1_WIDTH = GRID_SIZE / 2;
					SRC_SMALLSPARKLE1_HEIGHT = GRID_SIZE / 2;
					
					SRC_SMALLSPARKLE2_X = SRC_SHARDS2_WIDTH * 9;
					SRC_SMALLSPARKLE2_Y = SRC_SHARDS2_Y;
					SRC_SMALLSPARKLE2_WIDTH = GRID_SIZE / 2;
					SRC_SMALLSPARKLE2_HEIGHT = GRID_SIZE / 2;
					
					SRC_SMALLSPARKLE3_X = SRC_SMALLSPARKLE1_X + SRC_SMALLSPARKLE1_WIDTH * 4;
					SRC_SMALLSPARKLE3_Y = SRC_SMALLSPARKLE1_Y;
					SRC_SMALLSPARKLE3_WIDTH = GRID_SIZE / 2;
					SRC_SMALLSPARKLE3_HEIGHT = GRID_SIZE / 2;
					
					SRC_STARBURST_X = SRC_SMALLSPARKLE3_X + SRC_SMALLSPARKLE3_WIDTH * 2;
					SRC_STARBURST_Y = SRC_SMALLSPARKLE3_Y + SRC_SMALLSPARKLE3_HEIGHT;
					SRC_STARBURST_WIDTH = GRID_SIZE / 2;
					SRC_STARBURST_HEIGHT = GRID_SIZE / 2;
					
					SRC_BITS_X = SRC_FIRE_WIDTH * 9;
					SRC_BITS_Y = SRC_FIRE_Y;
					SRC_BITS_WIDTH = 16;
					SRC_BITS_HEIGHT = 16;
					break;
			}
		}
        
		/// <summary>
		/// Must be called before any actor_exp_* field is used; each call loads exp.png again and
		/// builds fresh actors from the SRC_* rectangles fixed by the static constructor.
		/// </summary>
		public void  initExpActors()
		{
			Image src = null;
			try
			{
				// If loading throws, the exception is only logged, and every actor below is still
				// constructed with src left null.
				src = com.alremex.meat.Movie.CreateImage("exp.png");
			}
			catch (System.Exception e)
			{
				MEAT.Platform.Debug(e.ToString());
				System.Console.Write(e.StackTrace);
			}
			
			actor_exp_explosion1 = new Actor(src, SRC_EXPLOSION1_X, SRC_EXPLOSION1_Y, SRC_EXPLOSION1_WIDTH, SRC_EXPLOSION1_HEIGHT, 5);
			actor_exp_explosion1.MaxSequences = 1;
			actor_exp_explosion1.NextActor = null;
			actor_exp_explosion1.FrameRate = 2;

			actor_exp_explosion2 = new Actor(src, SRC_EXPLOSION2_X, SRC_EXPLOSION2_Y, SRC_EXPLOSION2_WIDTH, SRC_EXPLOSION2_HEIGHT, 5);
			actor_exp_explosion2.MaxSequences = 1;
			actor_exp_explosion2.NextActor = null;
			actor_exp_explosion2.FrameRate = 2;
			
			actor_exp_smoke = new Actor(src, SRC_SMOKE_X, SRC_SMOKE_Y, SRC_SMOKE_WIDTH, SRC_SMOKE_HEIGHT, 8);
			actor_exp_smoke.MaxSequences = 1;
			actor_exp_smoke.NextActor = null;
			actor_exp_smoke.FrameRate = 2;
			
			actor_exp_fire = new Actor(src, SRC_FIRE_X, SRC_FIRE_Y, SRC_FIRE_WIDTH, SRC_FIRE_HEIGHT, 9);
			actor_exp_fire.MaxSequences = 1;
			actor_exp_fire.NextActor = null;
			actor_exp_fire.FrameRate = 2;
			
			// The looping fire actor shares the first four drawables of actor_exp_fire rather than
			// cutting its own frames, and it sets no MaxSequences or NextActor.
			actor_exp_fire_loop = new Actor(false);
			for (int i = 0; i < 4; i++)
			{
				actor_exp_fire_loop.addDrawable(actor_exp_fire.getDrawable(i));
			}
			actor_exp_fire_loop.FrameRate = 2;
			
			actor_exp_shards1 = new Actor(src, SRC_SHARDS1_X, SRC_SHARDS1_Y, SRC_SHARDS1_WIDTH, SRC_SHARDS1_HEIGHT, 9);
		    actor_exp_shards2 = new Actor(src, SRC_SHARDS2_X, SRC_SHARDS2_Y, SRC_SHARDS2_WIDTH, SRC_SHARDS2_HEIGHT, 9);

			actor_exp_largesparkle1 = new Actor(src, SRC_LARGESPARKLE1_X, SRC_LARGESPARKLE1_Y, SRC_LARGESPARKLE1_WIDTH, SRC_LARGESPARKLE1_HEIGHT, 4, Directions.Horizontal, 2);
			actor_exp_largesparkle1.FrameRate = 2;
			
			actor_exp_largesparkle2 = new Actor(src, SRC_LARGESPARKLE2_X, SRC_LARGESPARKLE2_Y, SRC_LARGESPARKLE2_WIDTH, SRC_LARGESPARKLE2_HEIGHT, 4, Directions.Horizontal, 2);
			actor_exp_largesparkle2.FrameRate = 2;
			
			actor_exp_smallsparkle1 = new Actor(src, SRC_SMALLSPARKLE1_X, SRC_SMALLSPARKLE1_Y, SRC_SMALLSPARKLE1_WIDTH, SRC_SMALLSPARKLE1_HEIGHT, 4);
			actor_exp_smallsparkle1.FrameRate = 2;
			
			actor_exp_smallsparkle2 = new Actor(src, SRC_SMALLSPARKLE2_X, SRC_SMALLSPARKLE2_Y, SRC_SMALLSPARKLE2_WIDTH, SRC_SMALLSPARKLE2_HEIGHT, 4);
			actor_exp_smallsparkle2.FrameRate = 2;
			
			actor_exp_smallsparkle3 = new Actor(src, SRC_SMALLSPARKLE3_X, SRC_SMALLSPARKLE3_Y, SRC_SMALLSPARKLE3_WIDTH, SRC_SMALLSPARKLE3_HEIGHT, 5, Directions.Horizontal, 3);
			actor_exp_smallsparkle3.FrameRate = 3;
			
			// The starburst is created with a single frame from its own rectangle, then given four
			// more drawables cut at starburst size from two bit-rows below SRC_BITS_Y. For grid 24
			// that source row is 112 + 4×2 = 120.
			actor_exp_starburst = new Actor(src, SRC_STARBURST_X, SRC_STARBURST_Y, SRC_STARBURST_WIDTH, SRC_STARBURST_HEIGHT, 1);
			int src_x = SRC_BITS_X;
			int src_y = SRC_BITS_Y + (SRC_BITS_HEIGHT * 2);
			Actor starburst_src_actor = new com.alremex.meat.Actor(src, src_x, src_y, SRC_STARBURST_WIDTH, SRC_STARBURST_HEIGHT, 4);
			for (int i = 0; i < 4; i++)
			{
				actor_exp_starburst.addDrawable(starburst_src_actor.getDrawable(i));
			}
			actor_exp_starburst.NextActor = null;
			// Unlike the explosion, smoke and fire actors, this one has MaxSequences set to 0.
			actor_exp_starburst.MaxSequences = 0;
			
			// The four bit actors read from the same row, offset by 0, 2, 4 and 6 bit-widths, so
			// each strip starts two cells after the previous one.
			actor_exp_bits1 = new com.alremex.meat.Actor(src, SRC_BITS_X, SRC_BITS_Y, SRC_BITS_WIDTH, SRC_BITS_HEIGHT, 4, Directions.Horizontal, 2);
			actor_exp_bits2 = new com.alremex.meat.Actor(src, SRC_BITS_X + (SRC_BITS_WIDTH * 2), SRC_BITS_Y, SRC_BITS_WIDTH, SRC_BITS_HEIGHT, 4, Directions.Horizontal, 2);
			actor_exp_bits3 = new com.alremex.meat.Actor(src, SRC_BITS_X + (SRC_BITS_WIDTH * 4), SRC_BITS_Y, SRC_BITS_WIDTH, SRC_BITS_HEIGHT, 4, Directions.Horizontal, 2);
			actor_exp_bits4 = new com.alremex.meat.Actor(src, SRC_BITS_X + (SRC_BITS_WIDTH * 6), SRC_BITS_Y, SRC_BITS_WIDTH, SRC_BITS_HEIGHT, 4, Directions.Horizontal, 2);
		}
		
		/// <summary>
		/// Called from the constructor before anything else depends on the layout statics. It
		/// rereads the grid and HUD sizes, then sets static values that every instance shares.
		/// </summary>
		protected internal virtual void  initConstants()
		{
			GRID_SIZE = com.alremex.generic.MenuMovie.GridSize;
			HUD_SIZE = com.alremex.generic.MenuMovie.HudSize;
            MEAT.Platform.Debug("Init ArcadeGame Constants With Grid Size:" + GRID_SIZE + " and HUD Size: " + HUD_SIZE);
			
			switch (GRID_SIZE)
			{
				
				
				// Grid 8 has base dimensions here, but the static constructor handles 8 through
				// its default branch and uses 18-pixel effect rectangles.
				case 8: 
					LAYOUT_BASE_WIDTH = 128;
					LAYOUT_BASE_HEIGHT = 128;
					break;
				
				
				case 12: 
					LAYOUT_BASE_WIDTH = 176;
					LAYOUT_BASE_HEIGHT = 200;
					break;
				
				
				case 18: 
					LAYOUT_BASE_WIDTH = 240;
					LAYOUT_BASE_HEIGHT = 320;
					break;
				
				
				// Sizes without their own case get the grid-24 base dimensions.
				case 24: 
				default: 
					LAYOUT_BASE_WIDTH = 352;
					LAYOUT_BASE_HEIGHT = 416;
					break;
				
				
				case 36: 
					LAYOUT_BASE_WIDTH = 480;
					LAYOUT_BASE_HEIGHT = 640;
					break;
				
				
				case 48: 
					LAYOUT_BASE_WIDTH = 704;
					LAYOUT_BASE_HEIGHT = 416;
					break;
				
				case 72: 
					LAYOUT_BASE_WIDTH = 960;
					LAYOUT_BASE_HEIGHT = 1280;
					break;
				
				case 96: 
					LAYOUT_BASE_WIDTH = 1408;
					LAYOUT_BASE_HEIGHT = 832;
					break;
				}
			
			// Half the spare screen width, so the game area is centred; for example, a 480-wide
			// screen with a 352-wide game gives 64.
			LAYOUT_H_OFFSET = (com.alremex.meat.Movie.width - com.alremex.generic.MenuMovie.GameWidth) / 2;
			
			LAYOUT_TEXT_PADDING_TOP = 14;
			LAYOUT_TEXT_PADDING_BOTTOM = 18;
			LAYOUT_TEXT_PADDING_LEFT = 9;
			LAYOUT_TEXT_PADDING_RIGHT = 9;
			
			LAYOUT_TEXT_PADDING_RADIUS = 26;
			
			// The border is one pixel per 12 grid pixels, with a minimum of 1: grid 8 gives 0 and
			// is raised to 1, and grid 24 gives 2.
			LAYOUT_TEXT_BORDER_WIDTH = GRID_SIZE / 12 == 0?1:GRID_SIZE / 12;
			
			LAYOUT_MESSAGE_EXPANSION_SPEED = 6;
			
			LAYOUT_TEXT_PADDING = new int[]{LAYOUT_TEXT_PADDING_LEFT, LAYOUT_TEXT_PADDING_TOP, LAYOUT_TEXT_PADDING_RIGHT, LAYOUT_TEXT_PADDING_BOTTOM};
		}
		
		/// <summary>
		/// The base constructor sizes the game to MenuMovie.GameWidth by GameHeight at the origin
		/// before this body runs, which is before any subclass constructor body.
		/// </summary>
		public ArcadeGame(MenuMovie movie): base(0, 0, com.alremex.generic.MenuMovie.GameWidth, com.alremex.generic.MenuMovie.GameHeight)
		{
			layout_hud_right_margin = layout_hud_item_spacing;
		    layout_hud_left_margin = layout_hud_item_spacing;
			// initConstants must run first because HUD_SIZE, GRID_SIZE and the padding it sets are
			// used below.
			initConstants();
			this.movie = movie;
			// movie is assigned first so that a loadSounds override can use it. The override still
			// runs before the subclass constructor body, so it cannot rely on fields that the
			// subclass sets there.
			loadSounds();
			// Shifts the game area down by the HUD height; initHUD later aligns the HUD scene's
			// bottom with this Top.
			Top = HUD_SIZE;
			borders = false;
			
			try
			{
				// The HUD image is loaded only when a HUD strip exists.
				if (HUD_SIZE > 0)
				    actor_hud = new Actor(Movie.CreateImage("hud.png"));
			}
			catch (System.Exception)
			{
				// actor_hud must remain null, HUD background will be drawn programmatically
			}
			
			// Message text wraps at the game width minus one grid cell.
			format_message = new ParagraphFormat(movie.GraphicalFontDefault.DefaultSpacing, 3, 26, com.alremex.generic.MenuMovie.GameWidth - GRID_SIZE);
		}
        
        /// <summary>
        /// Replaces the HUD background image; the next HUD redraw uses it, and null switches back
        /// to the drawn stripes.
        /// </summary>
        public virtual Actor HUDActor
        {
            set
            {
                actor_hud = value;
            }
        }
        
        /// <summary>
        /// Kills the HUD scene and clears the reference so that a later addHUDItem or initHUD
        /// builds a new one.
        /// </summary>
        public virtual void removeHUD()
		{
			if (scene_hud != null)
			{
				scene_hud.kill();
				scene_hud = null;
			}
		}
        
		/// <summary>
		/// Requests a single redraw of the HUD scene, if one exists.
		/// </summary>
		public override void  redrawHUD()
		{
			if (scene_hud != null)
			{
				scene_hud.redraw_mode = Scene.ONCE;
			}
		}
        
		/// <summary>
		/// Requests a single redraw of the shared border scene, if one exists.
		/// </summary>
		public override void  redrawBorder()
		{
			if (scene_border != null)
			{
				scene_border.redraw_mode = Scene.ONCE;
			}
		}
		
		/// <summary>
		/// Empty hooks for subclasses that show an erase-game confirmation.
		/// </summary>
		public virtual void  addEraseGameConfirmationBackground()
		{
		}
		public virtual void  removeEraseGameConfirmationBackground()
		{
		}
		/// <summary>
		/// Subclasses override this to report a saved game; the default reports none.
		/// </summary>
		protected internal virtual bool checkForSavedGame()
		{
			return false;
		}
		/// <summary>
		/// Records the current state in previous_state, switches to the quit-confirmation state,
		/// shows a yes/no dialog whose buttons call DialogQuitNo and DialogQuitYes, and clears the
		/// platform touch controller while the dialog is up.
		/// </summary>
		protected internal virtual void  initStateQuitGameConfirmation()
		{
			previous_state = state;
			state = STATE_QUIT_GAME_CONFIRMATION;
			Dialog dialog = new Dialog();
			dialog.LeftButton = movie.GetProperty("G_NO", "no");
			dialog.RightButton = movie.GetProperty("G_YES", "yes");
			dialog.Message = movie.GetProperty("G_INGAME_QUIT", "Are you sure you want to quit? Unsaved progress will be lost.");
			dialog.ActionLeft = new Dialog.ButtonAction(DialogQuitNo);
			dialog.ActionRight = new Dialog.ButtonAction(DialogQuitYes);
			movie.addSprite(dialog);
			MEAT.Platform.TouchController = null;
		}
		protected internal virtual void  endStateQuitGameConfirmation()
		{
		}
		/// <summary>
		/// Creates a text message in parent and pins it to the parent's bottom-left or bottom-right
		/// corner. Subtracting the parent's loc converts the parent's edges into coordinates
		/// relative to the parent.
		/// </summary>
		public  Sprite createSoftkeyLabel(Scene parent, int position, System.String label, short id)
		{
			switch (position)
			{
				
				// Position 15 and any value other than 17 give a left label, prefixed with "*"
				// when MenuMovie.LabelSoftkeys is set.
				case 15: 
				default: 
					Sprite label_sprite = movie.createTextMessage(parent, MenuMovie.LabelSoftkeys?"*" + label:label, id, 0);
					label_sprite.Bottom = parent.Bottom - parent.loc[1];
					label_sprite.Left = parent.Left - parent.loc[0];
					return label_sprite;
				
				// Position 17 gives a right-anchored label, prefixed with "#" when
				// MenuMovie.LabelSoftkeys is set.
				case 17: 
					label_sprite = movie.createTextMessage(parent, MenuMovie.LabelSoftkeys?"#" + label:label, id, 0);
					label_sprite.Bottom = parent.Bottom - parent.loc[1];
					label_sprite.Right = parent.Right - parent.loc[0];
					return label_sprite;
				}
		}
		/// <summary>
		/// Does nothing while a HUD scene exists. Otherwise it builds the strip, resets the item
		/// map and both layout cursors, and prepares the hidden centred message sprite that
		/// showHUDMessage uses.
		/// </summary>
		public  void  initHUD(Sprite hud_background)
		{
			if (scene_hud == null)
			{
				scene_hud = new Scene(0, 0, com.alremex.generic.MenuMovie.GameWidth, HUD_SIZE);
				hud_items = new Dictionary<object, object>();
				
				// With grid 24 and game width 352, the margins equal the spacing of 12, so right
				// items start at 340 and left items at 12.
				layout_hud_right = com.alremex.generic.MenuMovie.GameWidth - layout_hud_right_margin;
				layout_hud_left = layout_hud_left_margin;
				
				scene_hud.channel = 0;
				movie.addSprite(scene_hud);
				
				scene_hud.BgColor = COLOR_HUD_DARK;
				scene_hud.addSprite(hud_background);
				scene_hud.redraw_mode = Scene.ONCE;
				
				// Places the HUD directly above the game area, since Top was set to HUD_SIZE in
				// the constructor, and offsets it horizontally like the game.
				scene_hud.Bottom = Top;
				scene_hud.Left = LAYOUT_H_OFFSET;
				
				// Message text wraps at the full screen width and uses the HUDItem font.
				format_hud_message = new ParagraphFormat(HUDItem.initFont().DefaultSpacing, 3, 58, Movie.width);
				dtext_hud_message = new DrawableGraphicalText(HUDItem.initFont(), format_hud_message, "hud message", null);
				sprite_hud_message = new Sprite(new Actor(dtext_hud_message));
				sprite_hud_message.loc[0] = com.alremex.generic.MenuMovie.GameWidth / 2;
				sprite_hud_message.loc[1] = HUD_SIZE / 2 + HUDItem.TEXT_OFFSET + layout_hud_v_offset;
				
				scene_hud.addSprite(sprite_hud_message);
				// The message sprite starts hidden; showHUDMessage and hideHUDMessage swap it with
				// the HUD items.
				sprite_hud_message.hide();
			}
		}
		/// <summary>
		/// Requires initHUD to have run, because dtext_hud_message and sprite_hud_message are
		/// created only there. Hides every item, then shows the text in their place.
		/// </summary>
		public virtual void  showHUDMessage(System.String text)
		{
			hideHUD();
			dtext_hud_message.Text = text;
			sprite_hud_message.show();
		}
		/// <summary>
		/// Shows every item again and hides the message; it requires initHUD to have run, as
		/// showHUDMessage does.
		/// </summary>
		public virtual void  hideHUDMessage()
		{
			showHUD();
			sprite_hud_message.hide();
		}
		/// <summary>
		/// Convenience overloads that build a HUDItem and forward to addHUDItem(name, item,
		/// alignment), right-aligned unless an alignment argument is passed.
		/// </summary>
		public virtual void  addHUDItem(System.String name, int n_digits)
		{
			HUDItem item = new HUDItem(name, n_digits);
			addHUDItem(name, item, HUD_ALIGNMENT_RIGHT);
		}
		public virtual void  addHUDItem(System.String name, Actor actor, int n_digits)
		{
			addHUDItem(name, actor, null, n_digits, 0);
		}
		public virtual void  addHUDItem(System.String name, Actor actor, System.String delimiter, int n_digits)
		{
			addHUDItem(name, actor, delimiter, n_digits, 0);
		}
		public virtual void  addHUDItem(System.String name, Actor actor, int n_digits, int spacing)
		{
			addHUDItem(name, actor, n_digits, spacing, HUD_ALIGNMENT_RIGHT);
		}
		public virtual void  addHUDItem(System.String name, Actor actor, int n_digits, int spacing, int alignment)
		{
			HUDItem item = new HUDItem(actor, n_digits, spacing);
			addHUDItem(name, item, alignment);
		}
		public virtual void  addHUDItem(System.String name, Actor actor, System.String delimiter, int n_digits, int spacing)
		{
			HUDItem item = new HUDItem(actor, delimiter, n_digits, spacing);
			addHUDItem(name, item, HUD_ALIGNMENT_RIGHT);
		}
		public void  addHUDItem(System.String name, HUDItem item)
		{
			addHUDItem(name, item, HUD_ALIGNMENT_RIGHT);
		}
		/// <summary>
		/// Creates the HUD with a default drawn background if none exists, then places the item at
		/// the current cursor for its alignment and advances that cursor by the item's width plus
		/// spacing.
		/// </summary>
		public void  addHUDItem(System.String name, HUDItem item, int alignment)
		{
			if (scene_hud == null)
			{
				initHUD(new Sprite(new Actor(new HUDBackground(this))));
			}
            MEAT.Platform.Debug("Name is " + name + " Item is " + item);
			// Adding under an existing name replaces the map entry, but the earlier item stays in
			// the scene and the cursor has already moved past it.
			hud_items[name] = item;
			
			// Example: with layout_hud_right 340, spacing 12 and an item 40 wide, the item's right
			// edge goes to 340 and the cursor moves to 340 − 52 = 288 for the next item.
			if (alignment == HUD_ALIGNMENT_RIGHT)
			{
				item.Right = layout_hud_right;
				layout_hud_right -= Movie.Round(item.Bounds[2] + layout_hud_item_spacing);
			}
			else
			{
				item.Left = layout_hud_left;
				layout_hud_left += Movie.Round(item.Bounds[2] + layout_hud_item_spacing);
			}

            // Centres the item vertically in the strip, then clamps it so that a tall item is not
            // pushed above the HUD's top edge.
            item.loc[1] = HUD_SIZE / 2 + layout_hud_v_offset;
				
			if (item.Top < 0)
				item.Top = 0;
			
			scene_hud.addSprite(item);
		}
		/// <summary>
		/// Throws from the dictionary indexer if name was never added. Either way, the whole HUD is
		/// marked for one redraw.
		/// </summary>
		public virtual void  setHUDValue(System.String name, int value)
		{
			((HUDItem) hud_items[name]).Value = value;
			scene_hud.redraw_mode = Scene.ONCE;
		}
		/// <summary>
		/// Swaps an item's label actor, with the same lookup rule and redraw request as
		/// setHUDValue.
		/// </summary>
		public virtual void  setHUDLabel(System.String name, Actor actor)
		{
			((HUDItem) hud_items[name]).Label = actor;
			scene_hud.redraw_mode = Scene.ONCE;
		}
		/// <summary>
		/// Hides every registered item and requests a redraw; with no items, only the redraw
		/// happens.
		/// </summary>
		public virtual void  hideHUD()
		{
			System.Collections.IEnumerator e = hud_items.Values.GetEnumerator();
			while (e.MoveNext())
			{
				((HUDItem) e.Current).hide();
			}
			redrawHUD();
		}
        public virtual void showHUD()
         {
            System.Collections.IEnumerator e = hud_items.Values.GetEnumerator();
            while (e.MoveNext())
            {
                ((HUDItem)e.Current).show();
            }
            
            redrawHUD();
        }
        /// <summary>
        /// Drawable handed to initHUD by addHUDItem; it delegates drawing to the owning game so
        /// that subclasses can override renderHUDBackground.
        /// </summary>
        public class HUDBackground : Drawable
        {
            private readonly ArcadeGame outerInstance;
            
            internal MEATRectangle bounds;

            public HUDBackground(ArcadeGame outerInstance)
            {
                this.outerInstance = outerInstance;
                // The bounds are fixed at game width by HUD_SIZE when this is constructed and do
                // not follow later size changes.
                bounds = new MEATRectangle(0, 0, com.alremex.generic.MenuMovie.GameWidth, ArcadeGame.HUD_SIZE);
            }

            public virtual bool draw(Graphics g, float loch, float locv)
            {
                outerInstance.renderHUDBackground(g, loch, locv);
                return true;
            }
            
            public virtual MEATRectangle Bounds
            {
                get
                {
                    return bounds;
                }
            }
        }
        
        /// <summary>
        /// Draws at the rounded position. Without a HUD image, it draws light horizontal lines on
        /// odd rows (1, 3, 5, ...) and then an outline and an inner outline one pixel inside it.
        /// </summary>
        public virtual bool renderHUDBackground(Graphics g, float fh, float fv)
		{
			int h = Movie.Round(fh);
			int v = Movie.Round(fv);
			
			// With an image, the horizontal centre comes from the game's own loc[0] plus half the
			// game width, not from h, and the vertical centre is half the HUD height below v.
			if (actor_hud == null)
			{
				g.SetColor(COLOR_HUD_LIGHT);
				for (int y = 1; y < HUD_SIZE; y += 2)
				{
					g.DrawLine(h, v + y, h + com.alremex.generic.MenuMovie.GameWidth, v + y);
				}
				
				g.SetColor(COLOR_HUD_OUTLINE);
				g.DrawRect(h, v, com.alremex.generic.MenuMovie.GameWidth - 1, HUD_SIZE - 1);
				g.SetColor(COLOR_HUD_INLINE);
				g.DrawRect(h + 1, v + 1, com.alremex.generic.MenuMovie.GameWidth - 3, HUD_SIZE - 3);
			}
			else
			    actor_hud.draw(g, loc[0] + com.alremex.generic.MenuMovie.GameWidth / 2, HUD_SIZE / 2 + v);
			return true;
		}
		
		/// <summary>
		/// Pausing is refused during the quit or erase confirmation dialogs, while an ad is
		/// displayed, and for 2500 ms after last_ad_time.
		/// </summary>
		public override bool pauseAllowed()
		{
			return (state == STATE_QUIT_GAME_CONFIRMATION || state == STATE_ERASE_GAME_CONFIRMATION || ad_displayed || DateTimeHelperClass.CurrentUnixTimeMillis() - last_ad_time < 2500)?false:true;
		}
		/// <summary>
		/// Plain access to state; setting it does not touch state_message or any sprites.
		/// </summary>
		public virtual int State
		{
			get
			{
				return state;
			}
			set
			{
				this.state = value;
			}
		}
		/// <summary>
		/// The base class gets the event first. Otherwise, an event of type 4 during a hold is
		/// turned into keyDown(8), so that it goes through the same hold handling as a key press.
		/// </summary>
		public override bool pointerEvent(PointerEvent pe, int event_type, int x, int y)
		{
			if (base.pointerEvent(pe, event_type, x, y))
			{
				MEAT.Platform.Debug("MOVIE TRAPPED EVENT");
				return true;
			}
            else if (state == STATE_HOLD && event_type == 4)
            {
                MEAT.Platform.Debug("HOLD TRAPPED EVENT");
                keyDown(8);
                return true;
            }
			return false;
		}
		
		/// <summary>
		/// Empty SpriteObserver callbacks. update, doCollisionDetection and motionEvent return true
		/// by default, and subclasses override any of them as needed.
		/// </summary>
		public virtual void  spriteDied(Sprite sprite)
		{
		}
		public virtual void  spriteChangedActor(Sprite sprite, Actor actor)
		{
		}
        public virtual void addToWorld(Sprite sprite, System.Object world)
        {
        }
		public virtual bool update(Sprite sprite)
		{
			return true;
		}
		public virtual bool doCollisionDetection(Sprite sprite)
		{
			return true;
		}
		public virtual bool motionEvent(Sprite sprite, Motion motion, Actions action)
		{
			return true;
		}
		public virtual void  timerEvent(Sprite sprite, int id)
		{
		}
		/// <summary>
		/// Handles clicks on dialog or softkey sprites by their ID; sprites with other IDs are
		/// reported as unhandled so other handling can take them.
		/// </summary>
		public virtual bool pointerEvent(Sprite sprite, PointerEvent pe, int event_type, int x, int y)
		{
			switch (sprite.ID)
			{
				case ID_START_NEW: 
					DialogStartNew();
					return true;
				case ID_USE_SAVED: 
					DialogUseSaved();
					return true;
				case ID_QUIT: 
					DialogQuitYes();
					return true;
				case ID_CANCEL_QUIT: 
					DialogQuitNo();
					return true;
				default: 
					return false;
			}
		}
		/// <summary>
		/// Ends the game through the movie and sets the movie's next state to UPDATE; the return
		/// value lets it serve as a dialog button action.
		/// </summary>
		public bool DialogQuitYes()
		{
			endStateQuitGameConfirmation();
			movie.EndStateGame();
			movie.StateNext = UPDATE;
			return true;
		}
		/// <summary>
		/// Restores the state saved by initStateQuitGameConfirmation and goes back to the movie's
		/// pause screen.
		/// </summary>
		public bool DialogQuitNo()
		{
			endStateQuitGameConfirmation();
			state = previous_state;
			movie.InitStatePauseGame();
			return true;
		}
		/// <summary>
		/// Resets state to 0 and requests a border redraw before starting a new game.
		/// </summary>
		public bool DialogStartNew()
		{
			state = 0;
			redrawBorder();
			startNewGame();
			return true;
		}
		/// <summary>
		/// Tries to resume the saved game; if resumeGame throws, the error is logged and a new game
		/// is started instead.
		/// </summary>
		public bool DialogUseSaved()
		{
			state = 0;
			redrawBorder();
			try
			{
				resumeGame();
			}
			catch (System.Exception e)
			{
				MEAT.Platform.Debug(e.ToString());
				System.Console.Write(e.StackTrace);
				startNewGame();
			}
			return true;
		}
		/// <summary>
		/// Builds a framed, striped text panel, puts the game into STATE_HOLD and returns the
		/// background sprite, whose partner is the container. Callers must set message_type first,
		/// because it decides whether the panel animates.
		/// </summary>
		public virtual Sprite createTextMessage(System.String message, short id, int decay)
		{
			// Detaches this game as observer before killing the previous message, so its callbacks
			// no longer reach here.
			if (sprite_message != null)
			{
				sprite_message.observer = null;
				sprite_message.kill();
			}
			
		    Scene container = new Scene();
			// The text is first rendered to an image in the dark HUD colour.
			GenericDrawableText gdtext = new GenericDrawableText(movie.GraphicalFontDefault, format_message, message, LAYOUT_TEXT_PADDING);
		    gdtext.Color = COLOR_HUD_DARK;
			Image msgImage = gdtext.toImage();
			
			Graphics graphics = msgImage.Graphics;
			
			// Light lines are painted on every even row of the image (0, 2, 4, ...). The text is
			// then drawn again on top with its colour cleared, so it stays readable over the
			// stripes.
			graphics.SetColor(COLOR_HUD_LIGHT);
			for (int loc = 0; loc < msgImage.Height; loc += 2)
			{
				graphics.DrawLine(0, loc, com.alremex.generic.MenuMovie.GameWidth, loc);
			}
			gdtext.Color = null;
			Sprite text = new Sprite(new Actor(gdtext));
			text.loc[0] = msgImage.Width / 2;
			text.Top = 0;
			text.draw(0, 0, graphics);
			Sprite background = new Sprite(new Actor(msgImage));
			// Same one-pixel-per-12-grid-pixels rule as LAYOUT_TEXT_BORDER_WIDTH, with a minimum
			// of 1.
			int stroke_width = GRID_SIZE / 12 == 0?1:GRID_SIZE / 12;
			MEATRectangle br = background.Bounds;
			
			// A filled rectangle in the inline colour, then an outline one pixel smaller, both
			// extending LAYOUT_TEXT_BORDER_WIDTH beyond the image on every side.
			DrawableRect shape = new DrawableRect(br[(int) MEATRectangle.Key.X] - LAYOUT_TEXT_BORDER_WIDTH, br[(int) MEATRectangle.Key.Y] - LAYOUT_TEXT_BORDER_WIDTH, br[(int) MEATRectangle.Key.WIDTH] + LAYOUT_TEXT_BORDER_WIDTH * 2, br[(int) MEATRectangle.Key.HEIGHT] + LAYOUT_TEXT_BORDER_WIDTH * 2);
			shape.Fill = true;
			shape.Color = COLOR_HUD_INLINE;
			shape.StrokeWidth = stroke_width;
			container.addSprite(new Sprite(new Actor(shape)), 0);
			shape = new DrawableRect(br[(int) MEATRectangle.Key.X] - LAYOUT_TEXT_BORDER_WIDTH, br[(int) MEATRectangle.Key.Y] - LAYOUT_TEXT_BORDER_WIDTH, br[(int) MEATRectangle.Key.WIDTH] + LAYOUT_TEXT_BORDER_WIDTH * 2 - 1, br[(int) MEATRectangle.Key.HEIGHT] + LAYOUT_TEXT_BORDER_WIDTH * 2 - 1);
			shape.Fill = false;
			shape.Color = COLOR_HUD_OUTLINE;
			shape.StrokeWidth = stroke_width;
			container.addSprite(new Sprite(new Actor(shape)), 0);
			// The image is added with 255 as the second argument, while both frame rectangles use
			// 0.
			container.addSprite(background, 255);
			// From here on, update and keyDown drive the message and stop calling loop and
			// keyPressed.
			state = STATE_HOLD;
			
			switch (message_type)
			{
				
				// The clip starts as a 2×2 square around the background's position and is widened
				// by update each frame until it covers the whole container.
				case MESSAGE_DYNAMIC: 
					rect_bounds_message = container.Bounds;
					rect_clip_message[(int) MEATRectangle.Key.X] = Movie.Round(background.loc[0] - 1);
					rect_clip_message[(int) MEATRectangle.Key.Y] = Movie.Round(background.loc[1] - 1);
					rect_clip_message[(int) MEATRectangle.Key.WIDTH] = 2;
					rect_clip_message[(int) MEATRectangle.Key.HEIGHT] = 2;
					container.ClipShape = rect_clip_message;
					state_message = STATE_MESSAGE_EXPAND;
					break;
				// A static message is shown in full at once, and a positive decay is passed to the
				// container. With decay 0 it stays until a key ends the hold.
				case MESSAGE_STATIC: 
					state_message = STATE_MESSAGE;
					if (decay > 0)
					{
						container.decay((short) decay);
					}
					break;
				}
			// The panel is centred horizontally, one third of the way down the game.
			container.loc[0] = com.alremex.generic.MenuMovie.GameWidth / 2;
			container.loc[1] = com.alremex.generic.MenuMovie.GameHeight / 3;
			container.ID = id;
			// Resets the hold counter. In a dynamic message, decay doubles as the number of frames
			// to hold before contracting.
			message_counter = 0;
			message_delay = decay;
			addSprite(container);
			sprite_message = container;
			sprite_message.observer = this;
			background.partner = container;
			return background;
		}
		/// <summary>
		/// While in STATE_HOLD, this advances the message animation and returns true without
		/// calling loop, so game logic is frozen during messages. In any other state, it returns
		/// loop's result.
		/// </summary>
		public override bool update()
		{
			int st = state;
			int ms;
			switch (st)
			{
				
				case STATE_HOLD: 
					ms = state_message;
					switch (ms)
					{
						case STATE_UNDEFINED: 
							break;
						// Each frame the clip grows by 6 on each side. From width 2 it reaches 2 +
						// 12n, so a 200-wide container switches to holding after 17 frames (width
						// 206 > 202).
						case STATE_MESSAGE_EXPAND: 
							rect_clip_message[(int) MEATRectangle.Key.X] -= LAYOUT_MESSAGE_EXPANSION_SPEED;
							rect_clip_message[(int) MEATRectangle.Key.Y] -= LAYOUT_MESSAGE_EXPANSION_SPEED;
							rect_clip_message[(int) MEATRectangle.Key.WIDTH] += LAYOUT_MESSAGE_EXPANSION_SPEED * 2;
							rect_clip_message[(int) MEATRectangle.Key.HEIGHT] += LAYOUT_MESSAGE_EXPANSION_SPEED * 2;
							if (rect_clip_message[(int) MEATRectangle.Key.WIDTH] > rect_bounds_message[(int) MEATRectangle.Key.WIDTH] + 2)
							{
								state_message = STATE_MESSAGE_HOLD;
							}
							break;
						// The hold ends only when the counter equals message_delay exactly. The
						// counter is 1 on its first check, so a delay of 0 or less never contracts
						// and waits for a key.
						case STATE_MESSAGE_HOLD: 
							message_counter++;
							if (message_counter == message_delay)
							{
								state_message = STATE_MESSAGE_CONTRACT;
							}
							break;
						// The contraction mirrors the expansion, and the message is removed once
						// the clip width reaches zero or below.
						case STATE_MESSAGE_CONTRACT: 
							rect_clip_message[(int) MEATRectangle.Key.X] += LAYOUT_MESSAGE_EXPANSION_SPEED;
							rect_clip_message[(int) MEATRectangle.Key.Y] += LAYOUT_MESSAGE_EXPANSION_SPEED;
							rect_clip_message[(int) MEATRectangle.Key.WIDTH] -= LAYOUT_MESSAGE_EXPANSION_SPEED * 2;
							rect_clip_message[(int) MEATRectangle.Key.HEIGHT] -= LAYOUT_MESSAGE_EXPANSION_SPEED * 2;
							if (rect_clip_message[(int) MEATRectangle.Key.WIDTH] <= 0)
							{
								endStateHold();
							}
							break;
						// Static messages and plain holds wait here for a key or for the sprite's
						// decay.
						case STATE_MESSAGE: 
							break;
						}
					break;
				default: 
					return loop();
				}
			return true;
		}
		/// <summary>
		/// Key releases always go to the subclass, even during holds and dialogs.
		/// </summary>
		public  sealed override void  keyUp(int k)
		{
			keyReleased(k);
		}
		/// <summary>
		/// The pause check runs before any state handling, so a pause key works in every state. The
		/// game-action form is honoured only when pauseAllowed permits it.
		/// </summary>
		public  sealed override void  keyDown(int k)
		{
			int akey = movie.getGameAction(k);
			/// Was the key the "pause" key or the game action mapped to the pause key?
			if (akey == 82 || k == 48 || (akey == 48 && pauseAllowed()))
			{
				movie.InitStatePauseGame();
				return ;
			}
			// During a hold, a key speeds up a dynamic message by sending it straight to
			// contraction. Static messages and plain holds end at once, and a message that is
			// already contracting or undefined ignores the key.
			int s = state;
			int ms;
			switch (s)
			{
				case STATE_HOLD: 
					ms = state_message;
					switch (ms)
					{
						case STATE_MESSAGE_EXPAND: 
						case STATE_MESSAGE_HOLD: 
							state_message = STATE_MESSAGE_CONTRACT;
							break;
						case STATE_HOLD: 
						case STATE_MESSAGE: 
							endStateHold();
							break;
						}
					break;
				// Confirmation states do nothing here, so keyPressed is not called while a dialog
				// is open.
				case STATE_QUIT_GAME_CONFIRMATION: 
				case STATE_ERASE_GAME_CONFIRMATION: 
					/// game quit and erase are dialog menus - defer to the default key processing so the menu can pick up the 
					/// action
					break;
				default: 
					keyPressed(k);
					break;
				}
		}
		/// <summary>
		/// Marks both states undefined, so the next update goes to loop, and kills the message
		/// sprite. The field is cleared before kill so that it no longer points at the dying
		/// sprite.
		/// </summary>
		protected internal void  endStateHold()
		{
			state = STATE_UNDEFINED;
			state_message = STATE_UNDEFINED;
			Sprite message = sprite_message;
			sprite_message = null;
			if (message != null)
			{
				message.kill();
			}
		}
		/// <summary>
		/// Starts a hold with an invisible sprite in place of a message. A positive delay lets the
		/// sprite decay, and since state_message is STATE_HOLD, any key ends the hold at once
		/// through endStateHold.
		/// </summary>
		public virtual void  hold(int id, int delay)
		{
			// Any earlier sprite_message is replaced here without being killed or detached.
			sprite_message = new Sprite();
			sprite_message.ID = (short) id;
			if (delay > 0)
			{
				sprite_message.decay((short) delay);
			}
			sprite_message.observer = this;
			state = STATE_HOLD;
			state_message = STATE_HOLD;
			addSprite(sprite_message);
		}
		/// <summary>
		/// Only stops the current message or hold sprite from notifying this game; state and
		/// state_message are left unchanged.
		/// </summary>
		public  void  cancelHold()
		{
			if (sprite_message != null)
			{
				sprite_message.observer = null;
			}
		}
		/// <summary>
		/// Wraps the subclass's Border drawable in the shared static scene, on channel 0 with a
		/// single redraw, and adds it to the movie rather than to this game.
		/// </summary>
		protected internal virtual void  initBorder()
		{
			Sprite border = new Sprite(new Actor(Border));
			scene_border = new Scene();
			scene_border.channel = 0;
			scene_border.redraw_mode = Scene.ONCE;
			scene_border.addSprite(border);
			movie.addSprite(scene_border);
		}
		/// <summary>
		/// Kills the game itself, then the shared border scene and the HUD scene, both of which
		/// live in the movie.
		/// </summary>
		public override void kill()
		{
			base.kill();
			if (scene_border != null)
			{
				scene_border.kill();
			}
			removeHUD();
		}
		/// <summary>
		/// While paused, media is paused and the border and HUD redraw every frame. On resume, they
		/// return to a single redraw and soundOn is called. Media is not resumed while the quit
		/// dialog is up.
		/// </summary>
		public override void  pause(bool on)
		{
			paused = on;
			if (on)
			{
				MEAT.Platform.MediaInterface.Pause();
				if (scene_border != null)
				{
					scene_border.redraw_mode = ALWAYS;
				}
				if (scene_hud != null)
				{
					this.scene_hud.redraw_mode = ALWAYS;
				}
			}
			else
			{
				if (state != STATE_QUIT_GAME_CONFIRMATION)
				{
					MEAT.Platform.MediaInterface.Resume();
				}
				if (scene_border != null)
				{
					scene_border.redraw_mode = Scene.ONCE;
				}
				if (scene_hud != null)
				{
					scene_hud.redraw_mode = Scene.ONCE;
				}
				soundOn();
			}
		}
		/// <summary>
		/// Empty hook that subclasses may override.
		/// </summary>
		protected internal virtual void  displayAd()
		{
		}
		/// <summary>
		/// Text in the alternative font, centred so that its vertical middle is near y, drifts
		/// upward on the given channel.
		/// </summary>
		public  Sprite addFloatingText(System.String text, int x, int y, int channel)
		{
			DrawableGraphicalText dtext = new DrawableGraphicalText(movie.GraphicalFontAlternative, format_message, text, null);
			Sprite sprite = new Sprite(x, y, new Actor(dtext));
			sprite.channel = channel;
			sprite.Top = y - movie.GraphicalFontAlternative.Ascent / 2;
			floatUp(sprite);
			addSprite(sprite);
			return sprite;
		}
		/// <summary>
		/// Gives the sprite a constant upward velocity of a quarter grid per step (grid 24 gives
		/// −6), with no bounces. Its upper motion limit is one grid cell above the screen top, and
		/// its rounded starting y is set again after the motion is installed.
		/// </summary>
		public virtual void  floatUp(Sprite sprite)
		{
			int y = Movie.Round(sprite.loc[1]);
			MoveBy mby = new MoveBy();
			mby.Velocity = 0 - GRID_SIZE / 4;
			mby.MaxBounces = 0;
			mby.Action = Actions.Continue;
			sprite.VMotion = mby;
			sprite.setMotionLimits(0, 0 - GRID_SIZE, Movie.width, short.MaxValue);
			sprite.loc[1] = y;
		}
		/// <summary>
		/// Renders the label in the default font and forwards to the sprite overload.
		/// </summary>
		public  Sprite addSoftkeyButton(int alignment, System.String label, int max_width, short id)
		{
			DrawableGraphicalText text = new DrawableGraphicalText(movie.GraphicalFontDefault, format_message, label, null);
			return addSoftkeyButton(alignment, new Sprite(new Actor(text)), max_width, id);
		}
		/// <summary>
		/// Builds a padded button scene around the label, draws two outline frames and anchors the
		/// button to a bottom screen corner. The scene is added to the movie, and this game is its
		/// observer for pointer events.
		/// </summary>
		public  Sprite addSoftkeyButton(int alignment, Sprite label, int max_width, short id)
		{
            Scene scene = new Scene();
			scene.BgColor = movie.PadColor;
			scene.addSprite(label);
			
			// "max_width" is actually a minimum width.  It makes overlaying soft keys easier.
			int width = Movie.Round(max_width >= 0?max_width:label.Bounds[2] + GRID_SIZE / 3 * 2);
			// GRID_SIZE / 3 * 2 is integer arithmetic: grid 24 gives 16, so the label gets 8
			// pixels of padding per side, and grid 8 gives 4. A negative max_width means the size
			// is taken from the label.
			int height = Movie.Round(label.Bounds[3] + GRID_SIZE / 3 * 2);
			
			// The box is horizontally centred on the scene origin and starts a third of a grid
			// above the label's top.
			int left = 0 - width / 2;
			int top = Movie.Round(label.Top - GRID_SIZE / 3);
			
            // The outer frame in the light HUD colour sits 2 pixels outside the box, and the inner
            // frame in the movie's border colour sits 1 pixel outside.
            DrawableRect rect = new DrawableRect((float)(left - 2), (float)(top - 2), (float)(width + 4), (float)(height + 4));
			rect.Fill = false;
			rect.Color = COLOR_HUD_LIGHT;
			scene.addSprite(new Sprite(new Actor(rect)));
			
			rect = new DrawableRect((float)(left - 1), (float)(top - 1), (float)(width + 2), (float)(height + 2));
			rect.Fill = false;
			rect.Color = movie.BorderColor;
			scene.addSprite(new Sprite(new Actor(rect)));
			
			scene.ID = id;
			scene.observer = this;
			
			// Alignment 17 anchors the button to the bottom-right screen corner; any other value
			// anchors it to the bottom-left.
			if (alignment == 17)
			{
                // right aligned, anchored at lower screen corner 
                scene.Right = Movie.width - 1;
				scene.Bottom = Movie.height - 1;
			}
			else
			{
				// left aligned, anchored at lower screen corner 
				scene.Left = 0;
				scene.Bottom = Movie.height - 1;
			}
			movie.addSprite(scene);
			return scene;
		}
	}
}
