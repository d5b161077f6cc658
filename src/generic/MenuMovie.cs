/*
 * Runs a game application's shell on top of Movie: it derives a grid size and screen layout from
 * the display, loads preferences, fonts, in-app documents and localised strings, builds the main
 * menu, and moves between the menu, game, pause, highscore and document screens. The constructor
 * computes sizes through initConstants, and setup then loads everything else in a fixed order
 * before showing the main menu. Menu callbacks (ActivateOption, AdjustOption) either change audio
 * settings at once or put a target state in StateNext. loop notices a StateNext above -1 and calls
 * ChangeState, which tears down the current Stage and Menu, runs the matching Init method and
 * resets StateNext to -1. A paused game is kept in PausedGame and hidden rather than killed while
 * menu screens come and go, and key events go to the Menu when one exists, otherwise to the Stage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using com.alremex.meat;
using com.alremex.meat.gameutil;
using com.alremex.meat.motion;
using constants;

namespace com.alremex.generic
{
	/// <summary>
	/// Subclasses supply the game through CreateGame, its storage name through GameName, and
	/// whether it saves or keeps highscores. The observer and document-renderer members near the
	/// end are virtual, and most do nothing until overridden.
	/// </summary>
	public abstract class MenuMovie : Movie, SpriteObserver, IInAppDocRenderer
	{
		/// <summary>
		/// Latched the first time loop sees an active controller, so OnControllerActivated runs at
		/// most once per instance.
		/// </summary>
		private bool controller_activated = false;
		
		/// <summary>
		/// Stage gets CHANNEL_STAGE in InitStateMainMenu and InitStateGame, and the menu gets
		/// CHANNEL_MAIN_MENU in AddMainMenu.
		/// </summary>
		public const int CHANNEL_STAGE = 10;
		public const int CHANNEL_MAIN_MENU = 100;
		
		/// <summary>
		/// Option IDs are passed to Menu.addOption and dispatched in ActivateOption and
		/// AdjustOption. The values are not contiguous, and an ID neither switch lists falls to a
		/// default branch that does nothing.
		/// </summary>
		public const int OPTION_START_GAME =0;
		public const int OPTION_CONTINUE_GAME = 1;
		public const int OPTION_INSTRUCTIONS = 2;
		public const int OPTION_QUIT = 5;
		public const int OPTION_ABOUT = 7;
		public const int OPTION_TOGGLE_MUSIC = 8;
		public const int OPTION_HIGHSCORES = 9;
		public const int OPTION_GET_MORE_GAMES = 10;
		public const int OPTION_TOGGLE_FX = 11;

		/// <summary>
		/// StateNext holds one of these, or -1 for no pending change. ChangeState hands any value
		/// it does not list to InitCustomState. STATE_MAIN_MENU is also used as the flag index in
		/// PausedGame.setFlag.
		/// </summary>
		public const int STATE_MAIN_MENU = 0x0400;
		public const int STATE_PLAY_GAME = 0x0401;
		public const int STATE_ABOUT = 0x0402;
		public const int STATE_INSTRUCTIONS = 0x0403;	
		public const int STATE_DISPLAY_HIGHSCORES = 0x0404;
		public const int STATE_REGISTER_HIGHSCORE = 0x0405;
		public const int STATE_PAUSE_GAME = 0x0406;
		
		/// <summary>
		/// Timed-event ID set by AutoRemoveHighscores. timerEvent in this class ignores it, so
		/// acting on it is left to an override.
		/// </summary>
		public const byte EVENT_REMOVE_HIGHSCORES = 1;
		
		public const short ID_MENU_ICON = 0x4000;
		/// <summary>
		/// Assigned to Menu.ID in CreateMainMenu.
		/// </summary>
		public const short ID_MAIN_MENU = 0x4001;

		/// <summary>
		/// AutoRemoveHighscores multiplies this by 12, giving a timed event of 240.
		/// </summary>
		public static int FlashFreq
		{
			get
			{
				return 20;
			}
		}
		
		/// <summary>
		/// Can be overriden to provide a static set of images.
		/// </summary>
		private static Image image_menu_buttons_background;
		/// <summary>
		/// Computed once on the first read of DeviceSpecificResourcePath and cached from then on,
		/// so a later change to GridSize or GraphicsScale does not alter it.
		/// </summary>
		private static string resource_path;
		
		/// <summary>
		/// Appended to property keys when a lookup is translated. initConstants sets it to "_EN".
		/// </summary>
		string language_suffix;
		
		/// <summary>
		/// Stays null until the first GetProperty call, which creates it and fills it from
		/// Properties.xml.
		/// </summary>
		private Dictionary<string, string> properties;
		
		/// <summary>
		/// Cleared by ToggleMusicOff and InitStateGame.
		/// </summary>
		private bool music_playing;

		/// <summary>
		/// The action menu.
		/// </summary>
		public StaticMenu Menu {get; protected set;}
		
		/// <summary>
		/// The state in which the application is currently progressing.
		/// </summary>
		public int State {get; protected set;}
		
		/// <summary>
		/// The next state.
		/// </summary>
		public int StateNext {get; set;}
		
		/// <summary>
		/// The current modal dialog.
		/// </summary>
		public Dialog Dialog {get; protected set;}
		
		/// <summary>
		/// The main game stage.
		/// </summary>
		public Scene Stage {get; protected set;}
		
		/// <summary>
		/// The game which has been paused in favour of a menu.
		/// </summary>
		public GenericGame PausedGame { get; protected set; }
		
		/// <summary>
		/// The colour of the 'pad' (the colour of the box behind UI messages).
		/// </summary>
		public MEATColor PadColor {get;protected set;}
		
		/// <summary>
		/// The color of the 'border' (the color slightly inside the PadColor of the box behind UI messages.
		/// </summary>
		public MEATColor BorderColor {get;protected set;}
		
		/// <summary>
		/// The color of the 'outline' (the color around the PadColor of the UI message box.
		/// </summary>
		public MEATColor OutlineColor {get;protected set;}
		
		/// <summary>
		/// The color of the font used for UI messages.
		/// </summary>
		public MEATColor TextColor {get;protected set;}
		
		/// <summary>
		/// True if the game should display "Select" & "Cancel" on either side of the screen.
		/// </summary>
		/// <value>
		/// A <see cref="System.Boolean"/>
		/// </value>
		public static bool LabelSoftkeys
		{
			get
            {
            	// Always true here.
            	return true;
            }
		}

		/// <summary>
		/// If this version of the game supports multiple language. 
		/// </summary>
		/// <value>
		/// A <see cref="System.Boolean"/>
		/// </value>
		public static bool Multilingual { get; protected set; } 
		/// <summary>
		/// InitGameSize sets these three from the movie dimensions during construction.
		/// </summary>
		public static int GameWidth { get; protected set; }
		public static int GameHeight { get; protected set; }
		public static int HudSize { get; protected set; }

		/// <summary>
		/// Graphical font file for HUD items. When empty, HUDItem uses GraphicalFontDefault.
		/// </summary>
		public static string HudFontTilesetPath
		{
			// Read straight from Constants on every access.
			get { return Constants.HUD_Font_File; }
		}
		
		/// <summary>
		/// Size of the default game grid size in pixels.
		/// </summary>
		/// <value>
		/// A <see cref="System.Int32"/>
		/// </value>
		public static int GridSize { get; protected set; }
		
		/// <summary>
		/// Scaling of the graphics relative to the base resolution at which the 
		/// game was developed (ie if the game was developed at 176x220 the base
		/// resolution, anything larger than this has a graphics scale greater 
		/// than 1.
		/// </summary>
		/// <value>
		/// A <see cref="System.Int32"/>
		/// </value>
		public static int GraphicsScale{ get; protected set; }
		
		/// <summary>
		/// The orientation of the game.
		/// </summary>
		public static Orientation Orientation {get;set;}

		/// <summary>
		/// Between 0 and 1, artificially limits the volume of the 
		/// music.
		/// </summary>
		public float MusicVolume {
			get
			{
				// Starts at 0 until LoadPreferences sets it.
				return music_volume;
			}
			set
			{
				// Rounding to one decimal keeps the 0.1 steps made in AdjustOption from drifting.
				// For example, 0.25 becomes 0.3 because midpoints round away from zero. The media
				// interface gets the same rounded value.
				music_volume = (float)Math.Round(value, 1, MidpointRounding.AwayFromZero);
				MEAT.Platform.MediaInterface.MusicVolume = music_volume;
			}
		}
		/// <summary>
		/// Between 0 and 1, artifically limits the volume of the
		/// FX.
		/// </summary>
		public float FXVolume {
			get
			{
				return fx_volume;
			}
			set
			{
				// Rounded to one decimal and pushed to the media interface, as with MusicVolume.
				fx_volume = (float)Math.Round(value, 1, MidpointRounding.AwayFromZero);
				MEAT.Platform.MediaInterface.FxVolume = fx_volume;
			}
			
		}

		/// <summary>
		/// The gaming platform.
		/// </summary>
		/// <value>
		/// The gaming platform.
		/// </value>
		public MEATGamingPlatform GamingPlatform {get; protected set;}
		
		/// <summary>
		/// The default sound off.
		/// </summary>
		public bool DefaultSoundOff {get;set;}

		/// <summary>
		/// If the music is enabled.
		/// </summary>
		public bool MusicOn
		{
			// Holds the player's own music setting, separate from the media interface's flag.
			// AddMainMenu copies this value back to the media interface.
			get;
			set;
		}

		/// <summary>
		/// If the FX are enabled.
		/// </summary>
		public bool FXOn
		{
			get;
			set;
		}
		
		/// <summary>
		/// The constructor sets both defaults to 1.0. LoadPreferences uses them only when no
		/// preferences could be read and the current volume is below 0.1.
		/// </summary>
		public float DefaultMusicVolume
		{
			get;
			protected set;
		}
		
		public float DefaultFXVolume
		{
			get;
			protected set;
		}
		
		/// <summary>
		/// Called by InitStateGame each time a game starts. Its result becomes Stage.
		/// </summary>
		public abstract GenericGame CreateGame();
		
		/// <summary>
		/// Used as the storage key for saving, erasing and reading the saved game.
		/// </summary>
		public abstract string GameName();
		
		/// <summary>
		/// Decides between the "new game" and "start game" labels, and whether AddMainMenu looks
		/// for a saved game to continue.
		/// </summary>
		public abstract bool GameCanSave();
		
		/// <summary>
		/// If there should be a highscore option in the main menu.
		/// </summary>
		/// <returns>
		/// A <see cref="System.Boolean"/>
		/// </returns>
		public abstract bool GameHasHighscores();
		
		/// <summary>
		/// The lowest possible highscore in the game (for testing purposes).
		/// </summary>
		/// <returns>
		/// A <see cref="System.Int32"/>
		/// </returns>
		public abstract int DefaultHighscoreLowest();
		
		/// <summary>
		/// The increment between highscores (for testing purposes).
		/// </summary>
		/// <returns>
		/// A <see cref="System.Int32"/>
		/// </returns>
		public abstract int DefaultHighscoreIncrement();
		
		/// <summary>
		/// createTextMessage builds its padding from these when no padding is passed, in the order
		/// left, top, right, bottom.
		/// </summary>
		public static int UIMessagePaddingLeft {get;protected set;}
		public static int UIMessagePaddingRight {get;protected set;}
		public static int UIMessagePaddingTop {get;protected set;}
		public static int UIMessagePaddingBottom {get;protected set;}
		
		/// <summary>
		/// Can be overriden to provide a static tile for background display - used
		/// for UI boxes etc.
		/// </summary>
		/// <value>
		/// A <see cref="Actor"/>
		/// </value>
		public static Actor UIMessageTile {get;protected set;}
		
		/// <summary>
		/// InitMainMenuDefaults sets these, and CreateMainMenu copies them onto each new menu.
		/// </summary>
		public static int MenuBaselineShift {get;protected set;}
		public static int MenuButtonSpacing {get;protected set;}
		public static int MenuArrowSpacing {get;protected set;}
		public static int MenuBackgroundWidth {get;protected set;}
		public static int MenuBackgroundOutlineWidth {get;protected set;}
		public static MEATColor MenuBackgroundColour {get;protected set;}
		public static MEATColor MenuBackgroundOutlineColour {get;protected set;}
		
		/// <summary>
		/// initConstants sets this to 3. AddMainMenu limits the visible options only when it is
		/// above 0.
		/// </summary>
		public static int NVisibleMenuOptions {get;protected set;}

		/// <summary>
		/// InitArrowActors creates these as blank actors. setup creates MenuIcon the same way.
		/// </summary>
		public static Actor ArrowLeft { get; protected set; }
		public static Actor ArrowRight { get; protected set; }
		public static Actor ArrowUp { get; protected set; }
		public static Actor ArrowDown { get; protected set; }
		public static Actor MenuIcon { get; protected set; }
		
		/// <summary>
		/// setup creates it with the arguments (this, 1, 10). The highscore states use it.
		/// </summary>
		public HighscoreAgent HighscoreAgent { get; protected set; }
		
		/// <summary>
		/// Within this class these flags only raise the offscreen image count in
		/// InitMainMenuOffscreenImages.
		/// </summary>
		public bool MenuItemAboutScreen { get; protected set; }
		public bool MenuItemGetMoreGames { get; protected set; }
		
		public GraphicalFont GraphicalFontDefault { get; protected set; }
		public GraphicalFont GraphicalFontAlternative { get; protected set; }
		/// <summary>
		/// setup falls back to GraphicalFontDefault when a subclass leaves this null.
		/// </summary>
		public GraphicalFont GraphicalFontMenu { get; protected set; }
		
		public ParagraphFormat ParagraphFormatDefaultCentered { get; protected set; }

		/// <summary>
		/// Loaded from /InAppDocs.xml in setup. The "instructions" and "about" documents are looked
		/// up by name.
		/// </summary>
		public InAppDocCollection Docs { get; private set; }
		
		/// <summary>
		/// Initializes a new instance of the generic.Movie class
		/// </summary>
		public MenuMovie () : base(-1, -1)
		{
			initConstants();
			DefaultFXVolume = 1.0f;
			DefaultMusicVolume = 1.0f;
			
			MEAT.Platform.Debug("***********************************************************");		
			MEAT.Platform.Debug("***\t\t\t\t\t\tGRID SIZE IS: " + GridSize + "  \t\t\t\t\t\t***");
			MEAT.Platform.Debug("***\t\t\t\tGRAPHICS SCALE IS: " + GraphicsScale + "  \t\t\t\t***");
			MEAT.Platform.Debug("***********************************************************");		
			
		}
		
		protected internal virtual void initConstants()
		{
			// InitGridSize comes first because it may fill in Movie.width and Movie.height, which
			// InitGameSize copies.
			InitGridSize();
			InitGameSize();
			InitGraphicsScale();
			
			// When graphics are scaled up, texture filtering is turned off before anything is
			// drawn.
			if (GraphicsScale > 1)
			{
				MEAT.Platform.Graphics.TextureFiltering = false;	
			}		
			
			// Both frame rates are 60, so fr_scale is 1 and the framerate scaling helpers return
			// their input unchanged.
			NVisibleMenuOptions = 3;
			IdealFrameRate = 60;
			ActualFrameRate = 60;
			Multilingual = true;
			language_suffix = "_EN";
		}
		
		public virtual void InitGraphicsScale()
		{
			// With 0, AdjustForGraphicsScaling returns its input unchanged and
			// DeviceSpecificResourcePath picks the folder named after GridSize.
			GraphicsScale = 0;
		}
		
		public virtual void InitGridSize()
		{
			if (Movie.width == 0 || Movie.height == 0)
			{
				Movie.width = MEAT.Platform.DisplayWidth;
				Movie.height = MEAT.Platform.DisplayHeight;
				MEAT.Platform.Debug("Trying Display Again: width=" + Movie.width + ", height="+ Movie.height);
			}
			
			// GridSize depends on Movie.width and Movie.height, which are filled from the display
			// here if still zero. That is why initConstants calls this before InitGameSize.
			if (Orientation == Orientation.Portrait)
			{
				InitGridSizePortrait();
			}
			else
			{
			 	InitGridSizeLandscape();
			}
		}

		/// <summary>
		/// A band is rejected when either dimension is below its limit. For example, 320x480: width
		/// reaches 176, 240 and 320, and height reaches 200, 270 and 420, but width is below 480,
		/// so GridSize is 24. A 240x320 display stops one band earlier at 18.
		/// </summary>
		public virtual void InitGridSizePortrait()
		{
			if (Movie.width < 176 || Movie.height < 200)
			{
				GridSize = 8;
			}
			else if (Movie.width < 240 || Movie.height < 270)
			{
				GridSize = 12;
			}
			else if (Movie.width < 320 || Movie.height < 420)
			{
				GridSize = 18;
			}
			else if (Movie.width < 480 || Movie.height < 600)
			{
				GridSize = 24;
			}
			else if (Movie.width < 640 || Movie.height < 840)
			{
				GridSize = 36;
			}
			else if (Movie.width < 960 || Movie.height < 1080)
			{
				GridSize = 48;
			}
			else if (Movie.width < 1280 || Movie.height < 1680)
			{
				GridSize = 72;
			}
			else if (Movie.width < 1920 || Movie.height < 2160)
			{
				GridSize = 96;
			}
			else
			{
				GridSize = 144;
			}
		}
		/// <summary>
		/// Uses the same limits as the portrait table with the dimensions swapped, so the short
		/// side is the height. For example, 480x320 passes the first three bands and stops at
		/// height &lt; 480, giving 24, the same as 320x480 in portrait.
		/// </summary>
		public virtual void InitGridSizeLandscape()
		{
			if (Movie.height < 176 || Movie.width < 200)
			{
				GridSize = 8;
			}
			else if (Movie.height < 240 || Movie.width < 270)
			{
				GridSize = 12;
			}
			else if (Movie.height < 320 || Movie.width < 420)
			{
				GridSize = 18;
			}
			else if (Movie.height < 480 || Movie.width < 600)
			{
				GridSize = 24;
			}
			else if (Movie.height < 640 || Movie.width < 840)
			{
				GridSize = 36;
			}
			else if (Movie.height < 960 || Movie.width < 1080)
			{
				GridSize = 48;
			}
			else if (Movie.height < 1280 || Movie.width < 1680)
			{
				GridSize = 72;
			}
			else if (Movie.height < 1920 || Movie.width < 2160)
			{
				GridSize = 96;
			}
			else
			{
				GridSize = 144;
			}
		}
		
		protected internal void InitGameSize()
		{
			MEAT.Platform.Debug("Init Game Size");
			// Hud size is grid size:
			HudSize = 0;
			// Game Width is equal to screen width:
			GameWidth = Movie.width;
			// Game Height is equal to screen height- height of top hud:
			GameHeight = Movie.height - HudSize;
			// These extra boxes and space are allocated for the banner ad:
			int height_beneath_game = 0;
			GameHeight -= height_beneath_game;
			MEAT.Platform.Debug("Init Game Size, Banner Height Is " + MEAT.Platform.Ads.BannerHeight);
			if (GameWidth > Movie.width)
			{
				GameWidth = Movie.width;	
			}
			if (GameHeight + HudSize > Movie.height)
			{
				GameHeight = Movie.height - HudSize;
			}
			MEAT.Platform.Debug("***********************************************");		
			MEAT.Platform.Debug("Movie Width is:" + Movie.width);
			MEAT.Platform.Debug("Movie Height is:" + Movie.height);
			MEAT.Platform.Debug("Game Width is:" + GameWidth);
			MEAT.Platform.Debug("Game Height is:" + GameHeight);
			MEAT.Platform.Debug("HUD Size is:" + HudSize);
			MEAT.Platform.Debug("Grid Size Is " + GridSize);
			MEAT.Platform.Debug("Version Is " + MEAT.Platform.Version + "("+ MEAT.Platform.VersionNumber +")");
			MEAT.Platform.Debug("***********************************************");		
			
		}
		
		protected internal virtual void InitGameWidth()
		{
			// Maps each grid size in the table to a fixed width; for example, 24 gives 360. A grid
			// size that is not listed leaves GameWidth as it was.
			switch (GridSize)
			{
				case 8: 
					GameWidth = 128;
					break;
				case 12: 
					GameWidth = 176;
					break;
				case 18: 
					GameWidth = 240;
					break;
				case 24: 
					GameWidth = 360;
					break;
				case 36: 
					GameWidth = 480;
					break;
				case 48: 
					GameWidth = 720;
					break;
				case 72: 
					GameWidth = 960;
					break;
				case 96: 
					GameWidth = 1440;
					break;
				case 144: 
					GameWidth = 1920;
					break;
					
			}
		}
		
		protected internal virtual void InitGameHeight()
		{
			// Maps the grid size to a fixed height, then subtracts HudSize. HudSize must already
			// be set; for example, grid 24 with a HudSize of 24 gives 416 - 24 = 392. An unlisted
			// grid size leaves the previous height, minus HudSize.
			switch (GridSize)
			{
				case 8: 
					GameHeight = 160;
					break;
				case 12: 
					GameHeight = 220;
					break;
				case 18: 
					GameHeight = 320;
					break;
				case 24: 
					GameHeight = 416;
					break;
				case 36: 
					GameHeight = 640;
					break;
				case 48: 
					GameHeight = 832;
					break;
				case 72: 
					GameHeight = 1280;
					break;
				case 96: 
					GameHeight = 1664;
					break;
				case 144: 
					GameHeight = 2560;
					break;
					
			}
			
			GameHeight -= HudSize;
		}
		
		protected internal virtual void InitHudSize()
		{
			// The default branch covers 24, 144 and any other size, all giving 24. A grid of 8
			// gives 7, and every other listed size maps to itself.
			switch (GridSize)
			{
				default:
					HudSize = 24;
					break;
				case 8: 
					HudSize = 7;
					break;
				case 12: 
					HudSize = 12;
					break;
				case 18: 
					HudSize = 18;
					break;
				case 36: 
					HudSize = 36;
					break;
				case 48: 
					HudSize = 48;
					break;
				case 72: 
					HudSize = 72;
					break;
				case 96: 
					HudSize = 96;
					break;
					
			}
		}
		
		public virtual void InitArrowActors()
		{
			// Blank placeholders that subclasses can replace.
			ArrowLeft = new Actor();
			ArrowRight = new Actor();	
			ArrowUp = new Actor();	
			ArrowDown = new Actor();	
		}
		
		public virtual void InitMainMenuOffscreenImages()
		{
			// Seven images to start with, plus one for each optional menu item. Each image is as
			// wide as the button background and half as tall, because that image holds two button
			// frames stacked vertically. The background image must have loaded, or reading its
			// Width fails.
			int noi = 7;
			if (MenuItemAboutScreen)
			{
				noi++;
			}
			if (MenuItemGetMoreGames)
			{
				noi++;
			}
			StaticMenu.initOffscreenImages(
				noi,
				AdjustForGraphicsScaling(ImageMenuButtonsBackground.Width),
				AdjustForGraphicsScaling(ImageMenuButtonsBackground.Height)/2);
		}
		
		public virtual void InitMainMenuDefaults()
		{
			// Centres text vertically within one button frame. For example, a 60-pixel background
			// gives 30-pixel frames, and a font with ascent plus descent of 20 gives (30 - 20) / 2
			// = 5. setup runs this after the default font exists.
			MenuBaselineShift = ((ImageMenuButtonsBackground.Height/2) - (GraphicalFontDefault.Ascent + GraphicalFontDefault.Descent))/2;
			MenuButtonSpacing = 0;
			MenuBackgroundColour = BorderColor;
			MenuBackgroundOutlineColour = OutlineColor;
			MenuBackgroundOutlineWidth = AdjustForGraphicsScaling(1);
			MenuBackgroundWidth = AdjustForGraphicsScaling(2);
			MenuArrowSpacing = AdjustForGraphicsScaling(3);
		}
		
		protected virtual void InitGamingPlatform()
		{
			// The gaming service is initialised with an empty string, and its object is then kept
			// in GamingPlatform.
			MEAT.Platform.InitGamingPlatform("");
			GamingPlatform = MEAT.Platform.Gaming;
		}
		
		private void SubmitHighestScoreToGamingPlatform()
		{	
			// A score is submitted only when the local best beats what the platform holds and the
			// player is signed in. Every other case is just logged.
			if (GamingPlatform.Highscore < HighscoreAgent.HighestScoreForUser)
			{
				MEAT.Platform.Debug("There is a higher score (" + HighscoreAgent.HighestScoreForUser + ") than has been submitted to the gaming platform (" + GamingPlatform.Highscore +").");

				if (GamingPlatform.IsSignedIn())
				{
					GamingPlatform.SubmitScore(HighscoreAgent.HighestScoreForUser);
				}
				else
				{
					MEAT.Platform.Debug("Can't submit score - player not signed in");
				}
			}
			else
			{
				MEAT.Platform.Debug("Highest User Score Is " + HighscoreAgent.HighestScoreForUser + " which is <= " + GamingPlatform.Highscore);
			}	
		}

		
		public virtual void InitDefaultGraphicalFont()
		{
			string fontName;
			// A grid size with no case, such as 144, shares the default label with 24 and gets
			// that font.
			switch (GridSize)
			{
				case 8: 
					fontName = "/04b038px.gfnt";
					break;
				case 12: 
					fontName = "/TeachersPetBold8px.gfnt";
					break;
				case 18: 
					fontName = "/MaxxiBold20px.gfnt";
					break;
				default:
				case 24: 
					fontName = "/Gothic821_22px.gfnt"; 
					break;
				case 36: 
					fontName = "/Gothic821_32px.gfnt";
					break;
				case 48: 
					fontName = "/Gothic821_42px.gfnt";
					break;
				case 72: 
					fontName = "/Gothic821_64px.gfnt";
					break;
				case 96: 
					fontName = "/Gothic821_84px.gfnt";
					break;
					
			}		
			GraphicalFontDefault = new GraphicalFont(fontName);

		}
		
		public virtual void InitAlternativeGraphicalFont()
		{
			string fontName;
			// From grid 12 upward, each size gets the font that the default table gives the next
			// smaller grid; for example, 36 gets the font the default uses at 24. Grid 8 keeps the
			// same font as the default.
			switch (GridSize)
			{
				case 8: 
					fontName = "/04b038px.gfnt";
					break;
				case 12: 
					fontName = "/04b038px.gfnt";
					break;
				case 18: 
					fontName = "/TeachersPetBold8px.gfnt";
					break;
				default:
				case 24: 
					fontName = "/MaxxiBold20px.gfnt"; 
					break;
				case 36: 
					fontName = "/Gothic821_22px.gfnt";
					break;
				case 48: 
					fontName = "/Gothic821_32px.gfnt";
					break;
				case 72: 
					fontName = "/Gothic821_42px.gfnt";
					break;
				case 96: 
					fontName = "/Gothic821_64px.gfnt";
					break;
					
			}		
			GraphicalFontAlternative = new GraphicalFont(fontName);
		}
		
		private void InitDefaultParagraphFormat()
		{
			// The wrap width is three fifths of the screen width, computed in integer steps and
			// then divided by the scale. For example, width 480 at scale 1 gives 480 / 5 * 3 =
			// 288, and at scale 2 it gives 144. The font's default spacing is read here, so the
			// default font has to be built first.
			ParagraphFormatDefaultCentered = new ParagraphFormat(GraphicalFontDefault.DefaultSpacing, 3, 26, Movie.width / 5 * 3 / AdjustForGraphicsScaling(1));
		}
		
		public virtual Image ImageMenuButtonsBackground
		{
			get
			{
				// The static cache is shared by every instance. A load failure is swallowed and
				// null is returned, and because the cache is still null, the load is tried again
				// on the next read.
				if (image_menu_buttons_background == null)
				{
					try{
						image_menu_buttons_background = LoadImage("options.png");
					}
					catch (Exception)
					{
						
					}
				}
				return image_menu_buttons_background;
			}
		}
		
		public static Image LoadImage(string name)
		{
			return Movie.CreateImage(name);
		}

		
		public static int AdjustForGraphicsScaling(int i)
		{
			// Scales 0 and 1 both mean unscaled. For example, scale 3 turns 2 into 6.
			if (GraphicsScale <= 1)
			{
				return i;
			}
			return i * GraphicsScale;
		}
		
		public override String DeviceSpecificResourcePath
		{
			get
			{
				if (resource_path == null)
				{
					// Unscaled builds use the folder for their grid size, such as "24px/". Scaled
					// builds always use "18px/" art, which is then enlarged by GraphicsScale.
					if (GraphicsScale <= 0)
					{
						resource_path = GridSize + "px/";
					}
					else
					{
						resource_path = "18px/";
					}
				}
				return resource_path;
			}
		}

		/// <summary>
		/// Called only through ChangeState. last_score is reset to 0 afterwards in both branches. A
		/// non-highscore still pushes the user's best score to the gaming platform, then shows the
		/// local table, from which a key returns to the main menu.
		/// </summary>
		public virtual void InitStateRegisterHighscore()
		{
			// The score only qualifies when the agent accepts it. In that case sound is switched
			// back on through SoundOn, and the agent's entry scene becomes Stage.
			if (HighscoreAgent.isHighscore(0, last_score, false))
			{
				SoundOn();
				State = STATE_REGISTER_HIGHSCORE;
				Stage = HighscoreAgent.initStateRegisterScore(0, last_score);
				addSprite(Stage);
			}
			else
			{
				SubmitHighestScoreToGamingPlatform();
				InitStateDisplayHighscores(false);
			}
			
			last_score = 0;
		}
		
		public virtual void InitStateDisplayHighscores(bool show_gaming_platform_highscore)
		{
			// The menu path passes true, which also opens the platform's own score display when
			// the player is signed in. The path after a game passes false.
			if (show_gaming_platform_highscore)
			{
				if (GamingPlatform.IsSignedIn())
				{
					GamingPlatform.DisplayScores();
				}
			}
			State = STATE_DISPLAY_HIGHSCORES;
			Stage = HighscoreAgent.initStateDisplay(0);
			Stage.ID = STATE_DISPLAY_HIGHSCORES;
			addSprite(Stage);
		}
		
		public void AutoRemoveHighscores()
		{
			// Makes the movie observe the stage so the timed event, 20 * 12 = 240, is delivered to
			// timerEvent.
			Stage.observer = this;
			Stage.setTimedEvent(FlashFreq * 12, EVENT_REMOVE_HIGHSCORES);		
		}
		
		public virtual void InitStateInstructions()
		{
			State = STATE_INSTRUCTIONS;
			
			// The movie renders the document through IInAppDocRenderer, so BuildElement overrides
			// decide how its elements look.
			InAppDocViewer docViewer = new InAppDocViewer(Docs.GetDocument("instructions"));
			docViewer.Renderer = this;
			Stage = docViewer;
			addSprite(Stage);
		}
		
		public virtual void InitStateAbout()
		{
			State = STATE_ABOUT;
			
			// Same as the instructions screen, but with the "about" document.
			InAppDocViewer docViewer = new InAppDocViewer(Docs.GetDocument("about"));
			docViewer.Renderer = this;
			Stage = docViewer;
			addSprite(Stage);			
		}
		
		public virtual void EraseGame()
		{
			MEAT.Platform.EraseStorage(this.GameName());
		}
		
		public virtual void SaveGame(byte[] bytes)
		{
			// Storage is keyed by GameName, so SaveGame, EraseGame and OpenRMSInput all use the
			// same record.
			MenuMovie.SaveData(GameName(), bytes);
		}
		
		public static void SaveData(string name, byte[] bytes)
		{
			// Closing the writer also closes the storage stream. An exception from the platform or
			// the write reaches the caller.
			BinaryWriter data = new BinaryWriter(MEAT.Platform.WriteToStorage(name));
			
			data.Write(bytes);
			data.Close();			
		}
		
		public virtual BinaryReader OpenRMSInput()
		{
			// The caller owns the returned reader and is the one to close it.
			return OpenRMSInput(GameName());
		}
		
		public static BinaryReader OpenRMSInput(string name)
		{
			Stream stream = MEAT.Platform.ReadFromStorage(name);
			return new BinaryReader(stream);
		}
		
		public virtual void LoadPreferences()
		{
			BinaryReader prefs = null;
			try
			{
				// The record holds, in order, music on, music volume, effects on and effects
				// volume: the same order SavePreferences writes them. A missing record or a short
				// read lands in the catch.
				prefs = OpenRMSInput("preferences");
				MEAT.Platform.MediaInterface.MusicOn = prefs.ReadBoolean();
				MusicOn = MEAT.Platform.MediaInterface.MusicOn;
				MusicVolume = prefs.ReadSingle();
				MEAT.Platform.MediaInterface.MusicVolume = MusicVolume;
				MEAT.Platform.MediaInterface.FxOn = prefs.ReadBoolean();
				FXOn = MEAT.Platform.MediaInterface.FxOn;
				FXVolume = prefs.ReadSingle();
				MEAT.Platform.MediaInterface.FxVolume = FXVolume;
				prefs.Close();
			}
			catch (Exception)
			{
				// A partial read keeps whatever was already applied before the failure. For
				// example, if both music fields were read, the on/off flags are still reset from
				// DefaultSoundOff, but a music volume of 0.5 survives because it is not below 0.1.
				// On a first run both volumes are 0 and become the defaults.
				if (DefaultSoundOff)
				{
					MEAT.Platform.MediaInterface.MusicOn = false;
					MEAT.Platform.MediaInterface.FxOn = false;
					MusicOn = false;
					FXOn = false;
				}
				else
				{
					MEAT.Platform.MediaInterface.MusicOn = true;
					MEAT.Platform.MediaInterface.FxOn = true;
					MusicOn = true;
					FXOn = true;
				}
				
				if (MusicVolume < 0.1f)
				{
					MusicVolume = DefaultMusicVolume;
				}
				
				if (FXVolume < 0.1f)
				{
					FXVolume = DefaultFXVolume;
				}
				MEAT.Platform.MediaInterface.MusicVolume = MusicVolume;
				MEAT.Platform.MediaInterface.FxVolume = FXVolume;
				
				if (prefs != null)
				{
					prefs.Close();	
				}
			}
		}
		
		public virtual bool SavePreferences()
		{
			// Writes the media interface's on/off flags rather than the MusicOn and FXOn
			// properties. It returns false after any failure, closing the stream if it was opened.
			Stream os = null;
			try
			{
				os = MEAT.Platform.WriteToStorage("preferences");
				BinaryWriter data = new BinaryWriter(os);
				data.Write(MEAT.Platform.MediaInterface.MusicOn);
				data.Write(MusicVolume);
				data.Write(MEAT.Platform.MediaInterface.FxOn);
				data.Write(FXVolume);
				data.Close();
				return true;
			}
			catch (Exception)
			{
				if (os != null)
				{
					os.Close();	
				}
				return false;
			}
		}
		
		public override void setup()
		{
			// The order matters here. Preferences come before the audio loads. The offscreen
			// images need the options image. Both fonts come before the paragraph format and menu
			// defaults, which read font metrics. StateNext is reset before the first menu is
			// shown.
			LoadPreferences();
			InitGamingPlatform();
			LinearFrameRate = 60;
			// When audio is inactive, no music or effects are loaded, and the media interface is
			// switched off after the loaded preferences were applied.
			if (Constants.Audio_Active)
			{
				LoadMusic();
				LoadFX();
			}
			else
			{
				MEAT.Platform.MediaInterface.MusicOn = false;
				MEAT.Platform.MediaInterface.FxOn = false;
			}
			MenuIcon = new Actor();
			InitArrowActors();
			InitMainMenuOffscreenImages();
			LoadInAppDocs();
			InitDefaultGraphicalFont();
			InitAlternativeGraphicalFont();
			InitDefaultParagraphFormat();
			
			if (GraphicalFontMenu == null)
			{
				GraphicalFontMenu = GraphicalFontDefault;	
			}
			
			InitMainMenuDefaults();
			
			HighscoreAgent = new HighscoreAgent(this, 1, 10);
			StateNext = -1;
			InitStateMainMenu();
		}
		
		private void LoadInAppDocs()
		{
			Docs = InAppDocCollection.FromXml("/InAppDocs.xml");
			// Logs the instructions document right after loading.
			MEAT.Platform.Debug(Docs.GetDocument("instructions").ToString());
		}

		public void AdjustOption(int id, int amount)
		{
			// Only the sign of amount matters. An increase applies only below 1.0, and a decrease
			// only from 0.2 up, so adjusting never takes a volume below 0.1. At the floor the
			// method returns without relabelling or saving. At 1.0 an increase changes nothing,
			// but the label is refreshed and preferences are saved. For example, 0.3 decreased
			// becomes 0.2 and shows "music: 2".
			switch (id)
			{
				case OPTION_TOGGLE_MUSIC:
					if (amount > 0 && MusicVolume < 1f)
					{
						MusicVolume += 0.1f;
					}
					else if (amount < 0)
					{
						if (MusicVolume >= 0.2f)
						{
							MusicVolume -= 0.1f;
						}
						else
						{
							return;	
						}
					}
					Menu.changeOptionByID(OPTION_TOGGLE_MUSIC, null, GetProperty("G_MUSIC", "music") + ": " + VolumeAsString(MusicVolume));
					SavePreferences();
					break;
				case OPTION_TOGGLE_FX:
					if (amount > 0 && FXVolume < 1f)
					{
						FXVolume += 0.1f;
					}
					else if (amount < 0)
					{
						if (FXVolume >= 0.2f)
						{
							FXVolume -= 0.1f;
						}
						else
						{
							return;	
						}
					}
					Menu.changeOptionByID(OPTION_TOGGLE_FX, null, GetProperty("G_FX", "effects") + ": " + VolumeAsString(FXVolume));
					SavePreferences();
					break; 
				default:
					break;
			}
		}
		
		/// <summary>
		/// Marks the option as not adjustable and shows the "off" label instead of a volume.
		/// </summary>
		private void ToggleMusicOff()
		{
			music_playing = false;
			MusicOn = false;
			MEAT.Platform.MediaInterface.MusicOn = false;
			string text = GetProperty("G_MUSIC_IS_OFF", "music is off");
			Menu.changeOptionByID(OPTION_TOGGLE_MUSIC, null, text);
			Menu.makeOptionAdjustable(OPTION_TOGGLE_MUSIC, false);
		}
		private void ToggleFXOff()
		{
			MEAT.Platform.MediaInterface.FxOn = false;
			FXOn = false;
			string text = GetProperty("G_FX_ARE_OFF", "effects are off");
			Menu.changeOptionByID(OPTION_TOGGLE_FX, null, text);
			Menu.makeOptionAdjustable(OPTION_TOGGLE_FX, false);
		}
		
		private string VolumeAsString(float vol)
		{
			// Truncates to a whole tenth; for example, 0.5 shows as "5".
			vol *= 10;
			int volComponent = (int)vol;
			return "" + volComponent;
		}
		
		public void ActivateOption(int id)
		{
			switch (id)
			{
				// Without a paused game, Continue behaves exactly like Start. With one, the menu
				// is killed and the game resumes in this call, without going through ChangeState.
				case OPTION_CONTINUE_GAME:
					if (PausedGame == null)
					{
						StateNext = MenuMovie.STATE_PLAY_GAME;
						break;
					}
					EndStatePauseGame();
					InitStateResumeGame();
					break;
				case OPTION_START_GAME:
					StateNext = MenuMovie.STATE_PLAY_GAME;
					break;
				case OPTION_HIGHSCORES:
					StateNext = STATE_DISPLAY_HIGHSCORES;
					break;
				case OPTION_ABOUT:
					StateNext = STATE_ABOUT;
					break;
				case OPTION_INSTRUCTIONS:
					StateNext = STATE_INSTRUCTIONS;
					break;
				case OPTION_QUIT:
					// The quit dialog depends on the context: quitting a paused game warns about
					// unsaved progress, while quitting from the top-level menu exits the app.
					if (PausedGame != null)
					{
						AddQuitGameConfirmationDialog();
					}
					else
					{
						AddQuitAppConfirmationDialog();
					}
					break;
				case OPTION_TOGGLE_MUSIC:
					if (MEAT.Platform.MediaInterface.MusicOn)
					{
						ToggleMusicOff();
					}
					else 
					{
						// Switching music back on raises the volume to at least 0.1, calls the
						// SoundOn hook and makes the option adjustable again. Preferences are
						// saved in both branches.
						MusicOn = true;
						if (MusicVolume < 0.1f)
						{
							MusicVolume = 0.1f;
						}
						MEAT.Platform.MediaInterface.MusicOn = true;
						MEAT.Platform.MediaInterface.MusicVolume = MusicVolume;
						SoundOn();
						string text = GetProperty("G_MUSIC", "music") + ": " + VolumeAsString(MusicVolume);
						Menu.changeOptionByID(OPTION_TOGGLE_MUSIC, null, text);
						Menu.makeOptionAdjustable(OPTION_TOGGLE_MUSIC, true);
					}
					SavePreferences();
					break;
				case OPTION_TOGGLE_FX:
					if (MEAT.Platform.MediaInterface.FxOn)
					{
						ToggleFXOff();
					}
					else
					{
						// Mirrors the music branch, except that SoundOn is not called.
						FXOn = true;
						if (FXVolume < 0.1f)
						{
							FXVolume = 0.1f;
						}
						MEAT.Platform.MediaInterface.FxOn = true;
						MEAT.Platform.MediaInterface.FxVolume = FXVolume;
						string text = GetProperty("G_FX", "effects") + ": "+ VolumeAsString(FXVolume);
						Menu.changeOptionByID(OPTION_TOGGLE_FX, null, text);
						Menu.makeOptionAdjustable(OPTION_TOGGLE_FX, true);
					}
					SavePreferences();
					break;
				default:
					break;
			}
		}
		
		public Sprite AddMenuIcon(Scene scene)
		{
			// Pads the icon bounds by grid cells. For example, with grid 24, a 24x24 icon at (0,0)
			// gives a 60x60 scene at (-12,-24). Setting Left and Bottom then pins that scene to
			// the bottom-left of the screen.
			MEATRectangle menu_icon_bounds = MenuIcon.Bounds;
			Scene label_scene = new Scene(
				menu_icon_bounds.IntX - (GridSize/2),
				menu_icon_bounds.IntY - GridSize,
				menu_icon_bounds.IntWidth + GridSize + (GridSize/2),
				menu_icon_bounds.IntHeight + GridSize + (GridSize/2)
			);
			
			Sprite label = new Sprite(MenuIcon);
			label_scene.addSprite(label);
                
    		label_scene.Left = 0;
            label_scene.Bottom = Movie.height;
            
            scene.addSprite(label_scene);
			return label_scene;
		}
		
		protected virtual void CreateMainMenu()
		{
			Image menu_buttons_background = null;
			try{
				menu_buttons_background = ImageMenuButtonsBackground;
				// The selection actor takes two frames from the background image, each half its
				// height, stacked vertically.
				Actor sel = new Actor(menu_buttons_background, 0, 0, menu_buttons_background.Width, menu_buttons_background.Height/2, 2, Directions.Vertical, int.MaxValue);
				
				Menu = new StaticMenu(new StaticMenu.ActivateOptionDelegate(ActivateOption), new StaticMenu.AdjustOptionDelegate(AdjustOption), sel, GraphicalFontMenu);
				Menu.Scale = AdjustForGraphicsScaling(1);
				Menu.ID = ID_MAIN_MENU;
				Menu.BaselineShift = MenuBaselineShift;
				Menu.ButtonSpacing = MenuButtonSpacing;
				Menu.BackgroundColour = MenuBackgroundColour;
				Menu.BackgroundOutlineColour = MenuBackgroundOutlineColour;
				Menu.BackgroundOutlineWidth = MenuBackgroundOutlineWidth;
				Menu.BackgroundWidth = MenuBackgroundWidth;
				Menu.ArrowSpacing = MenuArrowSpacing;
			}
			catch(Exception ex)
			{
				MEAT.Platform.Debug(ex.ToString());
				Console.Write(ex.StackTrace);
			}
		}
		
		public virtual Actor MenuOptionIcon(int id)
		{
			// Returns a blank icon for every option unless overridden.
			return Actor.Blank;
		}
		
		public virtual void AddMainMenu()
		{
			// A game may have forced the music on at the effects volume; the menu shows, plays and
			// saves the player's own settings.
			MEAT.Platform.MediaInterface.MusicOn = MusicOn;
			MEAT.Platform.MediaInterface.MusicVolume = MusicVolume;
			// Believe we need this to listen to the d-pad:
			MEAT.Platform.GenerateKeyEventsFromThumbstick(Directions.Left, Directions.All, true);
			MEAT.Platform.GenerateKeyEventsFromThumbstick(Directions.Right, Directions.All, false);
			
			MEAT.Platform.ThumbstickThresholdX = 0.35f;
			MEAT.Platform.ThumbstickThresholdY = 0.35f;
			
			// Options are added in this order: start (no paused game), continue, instructions,
			// music, effects, highscores (no paused game), about (only when that document exists),
			// exit, then subclass extras.
			CreateMainMenu();
			if (PausedGame == null)
			{
				Menu.addOption(GameCanSave() ? GetProperty("G_NEW_GAME", "new game") : GetProperty("G_START_GAME", "start game"), MenuOptionIcon(OPTION_START_GAME), OPTION_START_GAME);
			}
			
			if (GameCanSave() && PausedGame == null)
			{
				try
				{
					// The base ValidateSavedGame returns false, so Continue for a saved game
					// appears only when a subclass accepts the stored data. A read error hides the
					// option.
					if (ValidateSavedGame(OpenRMSInput()))
					{
						Menu.addOption(GetProperty("G_CONTINUE_GAME", "continue game"), MenuOptionIcon(OPTION_CONTINUE_GAME), OPTION_CONTINUE_GAME);
					}
				}
				catch (Exception)
				{
					
				}
			}
			else if (PausedGame != null)
			{
				Menu.addOption(GetProperty("G_CONTINUE_GAME", "continue game"), MenuOptionIcon(OPTION_CONTINUE_GAME), OPTION_CONTINUE_GAME);
			}
			
			Menu.addOption(GetProperty("G_INSTRUCTIONS", "instructions"), MenuOptionIcon(OPTION_INSTRUCTIONS), OPTION_INSTRUCTIONS);
			
			if (Constants.Audio_Active)
			{
				if(MEAT.Platform.MediaInterface.MusicOn)
				{
					// The option is adjustable only while music is on, so a switched-off option
					// has no volume to step.
					Menu.addOption(GetProperty("G_MUSIC", "music") + ": " + VolumeAsString(MusicVolume), MenuOptionIcon(OPTION_TOGGLE_MUSIC), OPTION_TOGGLE_MUSIC, true, false);
				}
				else
				{
					Menu.addOption(GetProperty("G_MUSIC_IS_OFF", "music is off"), MenuOptionIcon(OPTION_TOGGLE_MUSIC), OPTION_TOGGLE_MUSIC, false, false);
				}
			}
			if (Constants.Audio_Active)
			{
				if (MEAT.Platform.MediaInterface.FxOn)
				{
					Menu.addOption(GetProperty("G_FX", "effects") + ": " + VolumeAsString(FXVolume), MenuOptionIcon(OPTION_TOGGLE_FX), OPTION_TOGGLE_FX,  true, false);
				}
				else
				{
					Menu.addOption(GetProperty("G_FX_ARE_OFF", "effects are off"), MenuOptionIcon(OPTION_TOGGLE_FX), OPTION_TOGGLE_FX, false, false);
				}
			}

			if (GameHasHighscores() &&  PausedGame == null)
			{
				Menu.addOption(GetProperty("G_HIGHSCORES", "highscores"), MenuOptionIcon(OPTION_HIGHSCORES), OPTION_HIGHSCORES);
			}
			
			if (Docs.GetDocument("about") != null)
			{
				Menu.addOption(GetProperty("G_ABOUT_GAME", "about game"), MenuOptionIcon(OPTION_ABOUT), OPTION_ABOUT);
			}
			
			// Both branches add the same exit option. ActivateOption decides which quit dialog
			// follows.
			if (PausedGame != null)
			{
				Menu.addOption(GetProperty("G_EXIT_GAME", "exit game"), MenuOptionIcon(OPTION_QUIT), OPTION_QUIT);
			}
			else
			{
				Menu.addOption(GetProperty("G_EXIT_GAME", "exit game"), MenuOptionIcon(OPTION_QUIT), OPTION_QUIT);
			}
			// Extras are added before the visible-option limit is applied, so they count towards
			// it.
			AddAdditionalOptions();
			
			if (NVisibleMenuOptions > 0)
			{
				Menu.limitVisibleOptions(NVisibleMenuOptions);
			}

			// The menu is centred horizontally. PopIn gets GameHeight - GridSize, for example 480
			// - 24 = 456.
			Menu.loc[0] = Movie.width/2;
			Menu.PopIn(2, GameHeight - GridSize);
			Menu.PopOutWhenActivated (2);
			Menu.channel = CHANNEL_MAIN_MENU;
			addSprite(Menu);
		}
		
		public virtual void InitStateMainMenu()
		{
			// A fresh empty scene gives ChangeState a Stage to kill when leaving the menu.
			Stage = new Scene(0,0,GameWidth, GameHeight);
			Stage.channel = CHANNEL_STAGE;
			addSprite(Stage);
			
			State = STATE_MAIN_MENU;
			Scene.LEGACY_POINTER_EVENTS = false;
			// Believe we need this to listen to the d-pad:
			MEAT.Platform.GenerateKeyEventsFromThumbstick(Directions.Left, Directions.All, true);
			MEAT.Platform.GenerateKeyEventsFromThumbstick(Directions.Right, Directions.All, false);
			
			MEAT.Platform.ThumbstickThresholdX = 0.35f;
			MEAT.Platform.ThumbstickThresholdY = 0.35f;
			
			AddMainMenu();
		}
		
		private void AddQuitAppConfirmationDialog()
		{   
			// Choosing no rebuilds the main menu through DialogNoGeneric, and choosing yes stops
			// the movie through QuitApp. The dialog is added to the shared movie rather than to
			// Stage.
			Dialog = new Dialog();
			Dialog.LeftButton = GetProperty("G_NO","no");
			Dialog.RightButton = GetProperty("G_YES","yes");
			Dialog.Message = GetProperty("G_QUIT","Are you sure you want to quit?");
			Dialog.ActionLeft = new Dialog.ButtonAction(DialogNoGeneric);
			Dialog.ActionRight = new Dialog.ButtonAction(DialogYesQuitApp);
			Movie.movie.addSprite(Dialog);
		}
		
		public bool DialogYesQuitApp()
		{
		    QuitApp();
		    return true;
		}
		
		public bool DialogNoGeneric()
		{
		   AddMainMenu();
		   return true;
		}
		
		private void AddQuitGameConfirmationDialog()
		{
			Dialog = new Dialog();
			Dialog.LeftButton = GetProperty("G_NO","no");
			Dialog.RightButton = GetProperty("G_YES","yes");
			Dialog.Message = GetProperty("G_INGAME_QUIT","Are you sure you want to quit? Unsaved progress will be lost.");
			Dialog.ActionLeft = new Dialog.ButtonAction(DialogNoGeneric);
			Dialog.ActionRight = new Dialog.ButtonAction(DialogYesQuitGame);
			Movie.movie.addSprite(Dialog);
		}
		
		public bool DialogYesQuitGame()
		{
			// PausedGame is cleared first, so on the next loop ChangeState sees a Stage that is
			// not the paused game and kills it. STATE_MAIN_MENU then builds a fresh menu.
			// EndStateGame stores the score and silences audio.
			PausedGame = null;
		    EndStateGame();
		    StateNext = MenuMovie.STATE_MAIN_MENU;
		    return true;
		}
		
		protected virtual void OnControllerActivated()
		{
		}
		
		protected virtual void LoadMusic()
		{
		}
		
		protected virtual void LoadFX()
		{
		}
		
		public virtual void SoundOn()
		{
		}
		
		public virtual void AddAdditionalOptions()
		{
		}

		public virtual bool ValidateSavedGame(BinaryReader @in)
		{
			// Receives the reader opened on the GameName record. Returning true adds Continue to
			// the menu.
			return false;
		}

		public virtual Sprite createTextMessage(Scene scene, string message, short id, int decay)
		{
			return createTextMessage(scene, message, id, decay, null);
		}
		
        public virtual Sprite createTextMessage(Scene scene, string message, short id, int decay, int[] padding)
        {
			// The wrap width defaults to seven eighths of the scene width, rounded; for example,
			// 480 gives 420.
			return createTextMessage(scene, message, id, decay, padding, Movie.Round(scene.Bounds[2] / 8f * 7));
        }
        
		public virtual Sprite createTextMessage(Scene scene, string message, short id, int decay, int[] padding, int wrap)
		{
			// We create two scenes:
			// One for the text
			// One for the border.
			// This allows us to write the text to one image,
			// then the other image, then we can use graphical effects on the image.
			// (Actually it is a overkill).
			Scene contents = new Scene();
			// A null padding is replaced by the four static paddings in the order left, top,
			// right, bottom.
			GenericDrawableText gsCon = new GenericDrawableText(GraphicalFontDefault, ParagraphFormatDefaultCentered, message, padding == null ? new int[] {UIMessagePaddingLeft, UIMessagePaddingTop, UIMessagePaddingRight, UIMessagePaddingBottom} : padding);
			
			gsCon.Color = PadColor;
			Sprite text = new Sprite(new Actor(gsCon));

			contents.addSprite(text);
			
			// The message is centred in the scene, then pushed down so its top sits at least half
			// a grid cell from the scene's top.
			contents.loc[0] = scene.Bounds.Width / 2f;
			contents.loc[1] = scene.Bounds.Height / 2f;

			if (contents.Top < GridSize / 2)
			{
	           	contents.Top = GridSize / 2;
			}
			
			
			// Unscaled builds thicken the frame with the grid, at GridSize / 12 but at least 1;
			// for example, 24 gives 2 and 8 gives 1. Scaled builds keep 1, since the whole image
			// is enlarged later.
			int borderWidth = 1;
			
			if (AdjustForGraphicsScaling(1) == 1)
			{
				borderWidth = GridSize/12 == 0 ? 1 : GridSize/12;
			}
			
			MEATRectangle textArea = gsCon.Bounds;
				
			DrawableRect border = new DrawableRect(
				textArea[0],
				textArea[1],
				textArea[2],
				textArea[3]);
			border.Fill = false;
			border.Color = BorderColor;
			border.StrokeWidth = borderWidth;
			contents.addSprite(new Sprite(new Actor(border)));
			
			// The outline sits one border width outside the border on each side. For example, a
			// text area at (10,10) sized 100x40 with a border of 2 gives an outline at (8,8) sized
			// 104x44.
			DrawableRect outline = new DrawableRect(
				textArea[0]-borderWidth,
				textArea[1]-borderWidth,
				textArea[2]+(borderWidth*2),
				textArea[3]+(borderWidth*2));
			outline.Fill = false;
			outline.Color = OutlineColor;
			outline.StrokeWidth = borderWidth;
			contents.addSprite(new Sprite(new Actor(outline)));
			Sprite contentsMessage = contents;
			
			// If we need to scale the image, we need to
			// draw the scene to an image and then scale that image up.
			if (AdjustForGraphicsScaling(1) > 1 || UIMessageTile != null)
			{
				// The contents are moved to the image origin so they fit inside the new image.
				Image image = Movie.CreateImage(contents.Bounds.IntWidth, contents.Bounds.IntHeight);
				Graphics g = image.Graphics;
				
				contents.Left = 0;
				contents.Top = 0;
				
				if (UIMessageTile != null)
				{
					// The tile drawing is clipped to the text area, and the text's pad colour is
					// cleared before the contents are drawn over the tiles. The loops run one tile
					// past each edge, so partly covered tiles fill the corners. The clip is reset
					// to the whole image afterwards.
					g.SetClip(text.Bounds.IntX + (int)contents.loc[0], (int)text.Bounds.IntY + (int)contents.loc[1], text.Bounds.IntWidth, text.Bounds.IntHeight);
					g.BeginRendering();
					gsCon.Color = null;
					for (float x = 0; x < image.Width + UIMessageTile.Bounds.Width; x+= UIMessageTile.Bounds.Width)
					{
						for (float y = 0; y < image.Height + UIMessageTile.Bounds.Height; y += UIMessageTile.Bounds.Height)
						{
							UIMessageTile.draw(g, x, y);
						}
					}
	    			g.EndRendering();
	    			
	    			g.SetClip(0, 0, image.Width, image.Height);
				}
			
    			g.BeginRendering();

				contents.drawToScreen(contents.loc[0], contents.loc[1], g);
    			
    			g.EndRendering();
				// The rendered image is enlarged by the graphics scale, then centred and clamped
				// to the scene in the same way as the unscaled contents.
				Sprite scaled = new Sprite(new Actor(image) { Scale = AdjustForGraphicsScaling(1) });
				scaled.loc[0] = scene.Bounds.Width / 2f;
				scaled.loc[1] = scene.Bounds.Height / 2f;
				
				if (scaled.Top < GridSize / 2)
				{
		           	scaled.Top = GridSize / 2;
				}
				contentsMessage = scaled;
			}
			
			// A decay of 0 or less leaves the message on screen until something removes it.
			if (decay > 0)
				contentsMessage.decay((short)decay);
				
			contentsMessage.ID = id;
        	// The scene receives the message's events only when it is itself an observer.
        	if (scene is SpriteObserver)
        	{
        		contentsMessage.observer = (SpriteObserver) scene;
        	}

			scene.addSprite(contentsMessage);
			return contentsMessage;
		}
		
		/// <summary>
		/// Saved by InitStatePauseGame and restored by InitStateResumeGame.
		/// </summary>
		private MEATRectangle cached_clip;
		
		public override void pause()
		{
			
			// A platform pause only opens the pause menu during play. Other states are left as
			// they are.
			if (State == STATE_PLAY_GAME)
			{
				InitStatePauseGame();
			}
		}

		public override void resume()
		{
			// Only logs. The game stays paused until the player picks Continue.
			int state = State;
			MEAT.Platform.Debug("RESUME: State is " + State);
		}
		
		public void InitStatePauseGame()
		{
			State = STATE_PAUSE_GAME;		
			// The clip is widened to the full screen so the menu can draw over the game. Stage
			// must be a GenericGame, or the cast throws.
			cached_clip = Movie.current_clip;
			
			Movie.current_clip = new MEATRectangle(0,0,width,height);
	    	Movie.movie.clip_set = false;
			PausedGame = (GenericGame)Stage;
			PausedGame.setFlag(MenuMovie.STATE_MAIN_MENU, false);
			PausedGame.pause(true);
			AddMainMenu();
		}
		
		public void EndStatePauseGame()
		{
			// Kills and clears the menu so key events go back to Stage.
			if (Menu != null)
			{
				Menu.kill();
			}
			
			Menu = null;
		}
		
		public void InitStateResumeGame()
		{
			// Stage is still the game, so no ChangeState is needed. The saved clip is restored and
			// PausedGame is cleared.
			State = STATE_PLAY_GAME;
			Movie.current_clip = cached_clip;
	    	Movie.movie.clip_set = false;
			PausedGame.setFlag(MenuMovie.STATE_MAIN_MENU, true);
			PausedGame.pause(false);
			PausedGame = null;
		}
		
		public bool IsPausePointerEvent(PointerEvent pe)
		{
			// True only when both the current and the initial press positions lie in the top-left
			// grid cell. For example, with grid 24, a press at (5,5) released at (10,20) matches,
			// but a press at (30,5) does not.
			return (
				pe.Y < GridSize && pe.X < GridSize &&
				pe.PointerDownY < GridSize && pe.PointerDownX < GridSize);
		}
		
		public void InitStateGame()
		{
			// The game is added to the movie before startGame is called.
			BgColor = null;
			music_playing = false;
			State = MenuMovie.STATE_PLAY_GAME;
			GenericGame game = CreateGame();
			Stage = game;
			Stage.channel = CHANNEL_STAGE;
			addSprite(Stage);

			game.startGame();
		}
		
		public void EndStateGame()
		{
			// Stage must be a GenericGame at this point. Its score is kept in last_score for the
			// highscore states.
			GenericGame game = Stage as GenericGame;
			last_score = game.Score;
			MEAT.Platform.MediaInterface.Silence();
		}
		
		public override void loop()
		{
			if (!controller_activated && MEAT.Platform.ControllerActive)
			{
				controller_activated = true;
				OnControllerActivated();
			}
			
			int frame = Frame; 
			
			// At most one state change is processed per frame. State is read after the change, so
			// a switch into the main menu gets LoopMainMenu in the same frame.
			if (StateNext > -1)
			{
				ChangeState();
			}
			
			int state = State;
			
			if (state == MenuMovie.STATE_MAIN_MENU)
			{
				LoopMainMenu();
			}
		}
		
		protected virtual void LoopMainMenu()
		{
		}
		
		private void ChangeState()
		{
			// A paused game is hidden rather than killed, so it survives the menu's subscreens. A
			// later STATE_MAIN_MENU shows it again and reopens the pause menu. Stage must not be
			// null here; setup guarantees one.
			if (Stage != PausedGame)
			{
				Stage.kill();
				removeSprite(Stage);
			}
			else
			{
				PausedGame.hide();
			}
			
			if (Menu != null)
			{
				Menu.kill();
				Menu = null;
			}
			switch (StateNext)
			{
				case MenuMovie.STATE_PLAY_GAME:
					InitStateGame();
					break;
				case MenuMovie.STATE_REGISTER_HIGHSCORE:
					InitStateRegisterHighscore();
					break;
				case MenuMovie.STATE_DISPLAY_HIGHSCORES:
					InitStateDisplayHighscores(true);
					break;
				case MenuMovie.STATE_MAIN_MENU:
					if (PausedGame != null)
					{
						Stage = PausedGame;
						Stage.show();
						InitStatePauseGame();
					}
					else
					{
						InitStateMainMenu();
					}
					break;
				case MenuMovie.STATE_INSTRUCTIONS:
					InitStateInstructions();
					break;
				case MenuMovie.STATE_ABOUT:
					InitStateAbout();
					break;
				default:
					InitCustomState(StateNext);
					break;
			}
			
			// Reset after the Init call, so any StateNext set inside that call is discarded.
			StateNext = -1;
			
		}
		
		protected virtual void InitCustomState(int state)
		{

		}
		
		private void QuitApp()
		{
			stop();
		}
		
		public override void cleanup()
		{
			MEAT.Platform.Debug("*********************************************************");
			MEAT.Platform.Debug("**\t\t\t\t\t\tMovie Stopped\t\t\t\t\t**");
			MEAT.Platform.Debug("*********************************************************");
			// A count of zero releases the menu's offscreen images before the platform quits.
			StaticMenu.initOffscreenImages(0,0,0);
			MEAT.Platform.QuitApp();
		}
		
		public void spriteDied(Sprite sprite)
		{
		}
		
		public virtual void spriteChangedActor(Sprite sprite, Actor actor)
		{
		}
		
		/// <summary>
		/// The observer callbacks accept everything by default, except pointerEvent, which returns
		/// false.
		/// </summary>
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
		
		public virtual void timerEvent(Sprite sprite, int id)
		{
		}
		
		public virtual bool pointerEvent(Sprite sprite, PointerEvent pe, int event_type, int x, int y)
		{
			return false;
		}

		public virtual void LoadProperties(bool translate)
		{
			LoadPropertiesXML(translate);
		}
		
		/// <summary>
		/// Set only by a load that was untranslated in single-language mode, or that was
		/// translated. An untranslated load in multilingual mode leaves it false, so a failed
		/// lookup loads again.
		/// </summary>
		bool loaded_properties = false;
		
		private void LoadPropertiesXML(bool translate)
		{
			Stream stream = MEAT.Platform.ResourceAsStream("/Properties.xml");
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.IgnoreComments = true;
			settings.IgnoreProcessingInstructions = true;
			settings.IgnoreWhitespace = true;
			settings.CloseInput = true;
			XmlReader reader = XmlReader.Create(stream, settings);
			while (reader.Read())
			{
				XmlNodeType nType = reader.NodeType;
				// Only property elements whose type is "text" are read.
				if (nType == XmlNodeType.Element && reader.Name.Equals("property") && reader["type"].Equals("text"))
				{
					string name = reader["name"];
					string value = reader["value"];
					// The test groups as (translate && ends with the suffix) || ends with "_ML".
					// In single-language mode every entry is kept.
					if (!Multilingual  || (translate && name.EndsWith(language_suffix) || name.EndsWith("_ML")))
					{
						if (name.EndsWith("ML"))
						{
							// Entries ending in "_ML" are stored without it, so "G_FOO_ML" becomes
							// "G_FOO". Suffixed entries keep their suffix, such as "G_MUSIC_EN". A
							// later duplicate overwrites an earlier one.
							name = name.Substring(0, name.Length - 3);
						}
						properties[name] = value;
					}
				}
			}
			reader.Close();
			if (!Multilingual | translate)
			{
				loaded_properties = true;
			}
		}
		
		public virtual string GetProperty(string get_key, string default_value)
		{
			string val = GetProperty(get_key);
			
			// An empty value counts as missing. Keys that were cached as "" after a failed load
			// therefore fall back to default_value.
			if (val != null && val.Length > 0)
			{
			    return val;
			}
			return default_value;
		}
		
		public virtual string GetProperty(string get_key)
		{
			string val;
			
			// With no suffix in multilingual mode, lookups are untranslated. A key ending in "_ML"
			// is stripped and looked up untranslated, matching how those entries are stored. Any
			// other key is translated; for example, "G_MUSIC" is looked up as "G_MUSIC_EN".
			if(Multilingual && language_suffix == null)
			{
				val = GetProperty(get_key, false);
			}
			else if (get_key.EndsWith("_ML"))
			{
				get_key = get_key.Substring(0, get_key.Length - 3);
				val = GetProperty(get_key, false);
			}
			else
			{
				val = GetProperty(get_key, true);
			}
			return val;
		}
		

		
		public virtual string GetProperty(string original_key, bool translate)
		{
			string key = original_key;
			if (Multilingual & translate)
			{
				key+= language_suffix;
			}
			
			
			// The first call creates the dictionary, loads it and retries with the original key.
			if (properties == null)
			{
				properties = new Dictionary<string, string>();
				LoadProperties(translate);
				return GetProperty(original_key, translate);
			}
			string val;
			try
			{
				// A missing key makes the indexer throw, and the catch turns that into null.
				val = properties[key];
			}
			catch (Exception)
			{
				val = null;
			}

			if (val != null)
			{
				return val;
			}
			
			if (loaded_properties)
			{
				// Once loading is complete, a missing "G_" key falls back to the "M_" form without
				// adding a suffix. For example, "G_MUSIC_EN" retries as "M_MUSIC_EN". Any other
				// key returns null.
				if (key.StartsWith("G_"))
				{
					key = key.Substring(2);
					key = "M_" + key;
					return GetProperty(key, false);
				}
			}
			else
			{
				// Before loading is complete, the properties are loaded again and the key is
				// retried, including the "M_" fallback. A key still not found is cached as "", so
				// the next lookup finds it at once.
				LoadProperties(translate);

				properties.TryGetValue(key, out val);
				if(val != null)
				{
					return val;
				}
				
				if (key.StartsWith("G_"))
				{
					key = key.Substring(2);
					key = "M_" + key;
					return GetProperty(key, false);
				}
				
				properties[key] = "";
				return "";
			}			
			
			return null;
		}

		public override void keyUp(int k)
		{
			// The base handler runs first. Then only one target gets the key: the menu when one
			// exists, otherwise the stage.
			base.keyUp(k);
			if(Menu != null)
			{
				Menu.keyUp(k);
			}
			else
			{
				if (Stage != null)
				{
					Stage.keyUp(k);
				}
			}
		}
		
		public override void keyDown(int k)
		{
			base.keyDown(k);
			MEAT.Platform.Debug("Movie Keydown " + k + ", " + getGameAction(k));
			// Key code 83 toggles full screen and is not passed to the menu or the stage.
			if (k == 83)
			{
				MEAT.Platform.ToggleFullScreen();
				return;
			}
			if(Menu != null)
			{
				Menu.keyDown(k);
			}
			else
			{
				if (Stage != null)
				{
					Stage.keyDown(k);
				}
			}
		}
		
		/// <summary>
		/// Ideal frame rate divided by actual frame rate, used to scale durations and velocities.
		/// For example, ideal 60 and actual 30 give 2, so a velocity of 1.5 becomes 3.0.
		/// </summary>
		private static float fr_scale;
		private static int framerate_ideal;
		private static int framerate_actual;
		private float music_volume;
		private float fx_volume;
		int last_score = 0;
		
		public static int IdealFrameRate
		{
			get{ return framerate_ideal;}
			set
			{
				framerate_ideal = value;
				// An unset actual rate takes the ideal value, so the first setter to run leaves
				// the scale at 1.
				if (framerate_actual == 0)
				{
					framerate_actual = value;	
				}
				fr_scale = ((float)framerate_ideal / (float)framerate_actual);
			}
		}
		
		public static int ActualFrameRate 
		{
			get{ return framerate_actual;}
			set
			{
				framerate_actual = value;
				// The same defaulting as IdealFrameRate, mirrored.
				if (framerate_ideal == 0)
				{
					framerate_ideal = value;	
				}
				fr_scale = ((float)framerate_ideal / (float)framerate_actual);
			}
		}
		
		public static int ScaleDurationForFramerate(int d)
		{
			// The cast truncates; for example, 7 at a scale of 1.5 gives 10.5, which becomes 10.
			return (int)((float)d * fr_scale);
		}
		
		public static float ScaleVelocityForFramerate(float v)
		{
			return v * fr_scale;
		}
		
		public virtual Sprite BuildElement(InAppDocElement element)
		{
			// Called by the document viewers for each element. Returning null leaves the element
			// to the viewer.
			return null;
		}
	}
}
