/*
 * Runs the game's front end on top of MenuMovie. It sets the UI colours, padding and fonts, builds
 * the animated title logo and parallax scenery for the main menu and the closing studio screen,
 * and supplies the sprites that illustrate instructions entries. The logo moves through observer
 * callbacks: the two halves bounce in on MoveTo tweens, the jetboard's Stop action sets a timed
 * event, and the timer handler switches both halves to elliptical oscillation. Meanwhile the
 * overlay's collision callback pins it to the joust half and scrolls the scenery. At setup a build
 * config is fetched over HTTP, and a later main menu pass compares it with build 3 to pick an
 * expired or update-available dialog state, which InitCustomState then builds.
 */
using System;
using System.Net.Http;

using Newtonsoft.Json;

using com.alremex.generic;
using com.alremex.meat;
using com.alremex.meat.gameutil;
using com.alremex.meat.motion;

namespace com.alremex.jbj
{
	/// <summary>
	/// movie that manages the menu, instructions and studio screens of the game
	/// </summary>
	public class JBJMovie : MenuMovie
	{
		/// <summary>
		/// Sprite IDs that doCollisionDetection, motionEvent and timerEvent switch on to tell the
		/// three logo sprites apart.
		/// </summary>
		private const int ID_JETBOARD = 1;
		private const int ID_JOUST = 2;
		private const int ID_JOUST_OVERLAY = 3;
		
		/// <summary>
		/// Timed event ID set on the jetboard sprite when its entry tween stops; timerEvent reacts
		/// to it by starting the oscillation.
		/// </summary>
		private const byte EVENT_OSCILLATE = 1;
		
		/// <summary>
		/// Custom states set through StateNext and built by InitCustomState.
		/// </summary>
		public const int STATE_EXPIRED = 1;
		public const int STATE_UPDATE_AVAILABLE = 2;
		public const int STATE_ALREMEX_INTRO = 3;
		public const int STATE_ALREMEX_OUTRO = 4;

		private Sprite sprite_jetboard;
		private Sprite sprite_joust;
		private Sprite sprite_joust_overlay;
		/// <summary>
		/// Logo centre, set in the constructor to half the game width and a third of its height;
		/// both entry tweens end here.
		/// </summary>
		private float logo_cx;
		private float logo_cy;
		
		private ParallaxLayer plax_mountains;
		private ParallaxLayer plax_plants;
		private ParallaxLayer plax_floor;
		
		/// <summary>
		/// Delay between entering the menu state and the clang sound, checked on each LoopMainMenu
		/// pass against time_main_menu.
		/// </summary>
		private TimeSpan timespan_clang_delay = TimeSpan.FromSeconds(0.1);
		private DateTime time_main_menu;
		private bool clang_played;
		
		/// <summary>
		/// Filled by the HTTP request in RequestLatestBuildStatus and cleared by LoopMainMenu after
		/// one check, so each fetched result is acted on at most once.
		/// </summary>
		private ConfigBuild latest_build;
		
		/// <summary>
		/// Running x position while sprites are laid out in scene_isprites; after layout it holds
		/// the right edge of the last sprite plus spacing.
		/// </summary>
		internal float right;
		/// <summary>
		/// Gap between instructions sprites before graphics scaling. InitInstructionsSpriteScene
		/// resets it to 0, and the pickups entry sets it to -8 so those sprites overlap.
		/// </summary>
		private int isprite_spacing;
		internal Scene scene_isprites;
		private object font_cache_hack;
		
		public JBJMovie()
		{
			OutlineColor = JBJGame.palette[2];
			BorderColor = JBJGame.palette[1];
			PadColor = JBJGame.color_mid;
			TextColor = JBJGame.color_light;
			UIMessagePaddingLeft = 5;
			UIMessagePaddingRight = 5;
			UIMessagePaddingTop = 8;
			UIMessagePaddingBottom = 12;
			
			logo_cx = GameWidth / 2;
			logo_cy = GameHeight / 3;
			
			DefaultFXVolume = 1.0F;
			DefaultMusicVolume = 0.4F;
		}

		/* @Override */
		protected override void LoadMusic ()
		{
			JBJGame.LoadSounds ();
		}

		/* @Override */
		public override Sprite BuildElement (InAppDocElement element)
		{
			// Only Sprite elements get an illustration; Text elements and every other type return
			// null.
			switch (element.Type)
			{
				case InAppDocElementType.Text:
					return null;
					
				case InAppDocElementType.Sprite:
					return BuildInAppDocSprite(element);
					
				default:
					return null;
			}
		}
		
		/// <summary>
		/// builds the illustration for an instructions element from its content key
		/// </summary>
		/// <returns>
		/// a single sprite, a scene of sprites, or null for an unknown key
		/// </returns>
		private Sprite BuildInAppDocSprite(InAppDocElement element)
		{
			// Matches the element's content key with case-sensitive Equals. Keys that need a scene
			// or a single fixed sprite return at once, while weapons, controls and bully only set
			// actor and fall through to the shared wrap at the end.
			Image image;
			Actor actor = null;
			
			if (element.Content.Equals("mutants"))
			{
				image = Movie.CreateImage("18px/instructions.png", false);
				Scene scene = InitInstructionsSpriteScene();
				// Three strips 78 px apart on the sheet, each 26x19 with 3 frames: column 0, 1 and
				// 2 read from x 0, 78 and 156 at y 44.
				for (int column = 0; column < 3; column++)
				{
					actor = new Actor(image, column * 78, 44, 26, 19, 3);
					actor.Mode = 1;
					actor.FrameRate = 4;
					actor.Scale = GraphicsScale;
					AddSpriteToInstructionsSpriteScene(new Sprite(actor));
				}
				return scene;
			}
			
			if (element.Content.Equals("minions"))
			{
				image = Movie.CreateImage("18px/instructions.png", false);
				Scene scene = InitInstructionsSpriteScene();
				for (int column = 0; column < 3; column++)
				{
					actor = new Actor(image, column * 78, 63, 26, 19, 3);
					actor.Mode = 1;
					actor.FrameRate = 4;
					actor.Scale = GraphicsScale;
					AddSpriteToInstructionsSpriteScene(new Sprite(actor));
				}
				return scene;
			}
			
			if (element.Content.Equals("babies"))
			{
				image = Movie.CreateImage("18px/instructions.png", false);
				// One 7x9 template actor with 12 frames; each baby is a duplicate given its own
				// random frame, mode and direction.
				actor = new Actor(image, 144, 35, 7, 9, 12);
				actor.Scale = GraphicsScale;
				actor.FrameRate = 40;
				Scene scene = InitInstructionsSpriteScene();
				for (int baby = 0; baby < 10; baby++)
				{
					Actor actor_baby = actor.duplicate();
					actor_baby.Frame = Movie.randRange(12);
					// Mode is 1 or 0 and direction 3 or 4, depending on whether randRange(2)
					// returns 1.
					actor_baby.Mode = Movie.randRange(2) == 1 ? 1 : 0;
					actor_baby.Direction = Movie.randRange(2) == 1 ? 3 : 4;
					
					// start each baby at a different point of its animation
					int updates = Movie.randRange(8) * 5;
					for (int update = 0; update < updates; update++)
					{
						actor_baby.forceUpdate();
					}
					
					AddSpriteToInstructionsSpriteScene(new Sprite(actor_baby));
				}
				return scene;
			}
			
			if (element.Content.Equals("enemies"))
			{
				image = Movie.CreateImage("18px/instructions.png", false);
				Scene scene = InitInstructionsSpriteScene();
				// actor_second is cut from instructions.png before image is reassigned to
				// enemies.png, because the two actors that follow come from the second sheet.
				actor = new Actor(image, 0, 82, 26, 19, 3);
				actor.Mode = 1;
				actor.FrameRate = 4;
				actor.Scale = GraphicsScale;
				AddSpriteToInstructionsSpriteScene(new Sprite(actor));
				
				Actor actor_second = new Actor(image, 78, 82, 26, 19, 3);
				actor_second.Mode = 1;
				actor_second.FrameRate = 4;
				actor_second.Scale = GraphicsScale;
				
				image = Movie.CreateImage("18px/enemies.png", false);
				actor = new Actor(image, 144, 17, 26, 14, 4);
				actor.FrameRate = 4;
				actor.Scale = GraphicsScale;
				AddSpriteToInstructionsSpriteScene(new Sprite(actor));
				AddSpriteToInstructionsSpriteScene(new Sprite(actor_second));
				
				Actor actor_last = new Actor(image, 144, 45, 17, 15, 6);
				actor_last.FrameRate = 4;
				actor_last.Scale = GraphicsScale;
				AddSpriteToInstructionsSpriteScene(new Sprite(actor_last));
				return scene;
			}
			
			if (element.Content.Equals("cash"))
			{
				image = Movie.CreateImage("18px/pickups.png", false);
				Scene scene = InitInstructionsSpriteScene();
				
				Actor actor_cash_12 = new Actor(image, 96, 172, 12, 12, 6);
				actor_cash_12.Scale = GraphicsScale;
				// The cash animations pass their frame rate through ScaleDurationForFramerate; the
				// other entries set a raw rate of 4.
				actor_cash_12.FrameRate = ScaleDurationForFramerate(4);
				
				Actor actor_cash_14 = new Actor(image, 80, 82, 14, 14, 6);
				actor_cash_14.Scale = GraphicsScale;
				actor_cash_14.FrameRate = ScaleDurationForFramerate(4);
				
				Actor actor_cash_16 = new Actor(image, 0, 172, 16, 16, 6);
				actor_cash_16.Scale = GraphicsScale;
				actor_cash_16.FrameRate = ScaleDurationForFramerate(4);
				
				Actor actor_cash_18 = new Actor(image, 0, 188, 18, 18, 6);
				actor_cash_18.Scale = GraphicsScale;
				actor_cash_18.FrameRate = ScaleDurationForFramerate(4);
				
				Actor actor_cash_22 = new Actor(image, 0, 206, 22, 22, 6);
				actor_cash_22.Scale = GraphicsScale;
				actor_cash_22.FrameRate = ScaleDurationForFramerate(4);
				
				// Coins of mixed sizes: 18, 12, 22, 16 and 14 px. Setting Bottom to 0 on each
				// sprite puts all of them on a common baseline despite the different heights.
				Actor[] actors_cash = { actor_cash_18, actor_cash_12, actor_cash_22, actor_cash_16, actor_cash_14 };
				foreach (Actor actor_cash in actors_cash)
				{
					Sprite sprite = new Sprite(actor_cash);
					sprite.Bottom = 0;
					AddSpriteToInstructionsSpriteScene(sprite);
				}
				return scene;
			}
			
			if (element.Content.Equals("jetsuit"))
			{
				image = Movie.CreateImage("18px/instructions.png", false);
				actor = new Actor(image, 0, 0, 36, 44, 4);
				actor.Scale = GraphicsScale;
				actor.FrameRate = 4;
				return new Sprite(actor);
			}
			
			if (element.Content.Equals("jets"))
			{
				image = Movie.CreateImage("18px/instructions.png", false);
				actor = new Actor(image, 144, 0, 20, 15, 1);
				actor.Scale = GraphicsScale;
				actor.FrameRate = 4;
				return new Sprite(actor);
			}
			
			if (element.Content.Equals("pickups"))
			{
				image = Movie.CreateImage("18px/pickups.png", false);
				Scene scene = InitInstructionsSpriteScene();
				// Must come after InitInstructionsSpriteScene, which resets the spacing to 0; -8
				// pulls each pickup 8 unscaled pixels into its neighbour.
				isprite_spacing = -8;
				
				actor = new Actor(image, 0, 121, 20, 20, 5);
				actor.FrameRate = 4;
				actor.Scale = GraphicsScale;
				AddSpriteToInstructionsSpriteScene(new Sprite(actor));
				
				actor = new Actor(image, 0, 141, 20, 20, 6);
				actor.FrameRate = 4;
				actor.Scale = GraphicsScale;
				AddSpriteToInstructionsSpriteScene(new Sprite(actor));
				
				actor = new Actor(image, 0, 101, 20, 20, 4);
				actor.FrameRate = 4;
				actor.Scale = GraphicsScale;
				AddSpriteToInstructionsSpriteScene(new Sprite(actor));
				return scene;
			}
			
			// The last three keys only build an actor. A key that matches nothing leaves actor
			// null and ends in the null return.
			if (element.Content.Equals("weapons"))
			{
				image = Movie.CreateImage("18px/instructions.png", false);
				actor = new Actor(image, 164, 0, 24, 16, 1);
				actor.Scale = GraphicsScale;
				actor.FrameRate = 4;
			}
			else if (element.Content.Equals("controls"))
			{
				// The controls sheet is chosen when the element is built, so it matches the input
				// device that is active at that moment.
				if (MEAT.Platform.ControllerActive)
				{
					image = Movie.CreateImage("18px/controls_xbox.png", false);
				}
				else
				{
					image = Movie.CreateImage("18px/controls_keyboard.png", false);
				}
				actor = new Actor(image);
				actor.Scale = GraphicsScale;
			}
			else if (element.Content.Equals("bully"))
			{
				image = Movie.CreateImage("18px/instructions.png", false);
				actor = new Actor(image, 0, 101, 24, 25, 4);
				actor.Mode = 1;
				// The bully is drawn at twice the normal graphics scale on the instructions
				// screen.
				actor.Scale = GraphicsScale * 2;
				actor.FrameRate = 8;
			}
			
			if (actor != null)
			{
				return new Sprite(actor);
			}
			
			return null;
		}
		
		/// <summary>
		/// initialises ISprite scene for instructions screen
		/// </summary>
		/// <returns>
		/// returns to root of scene for further initialisation
		/// </returns>
		private Scene InitInstructionsSpriteScene()
		{
			// Each new instructions scene starts with zero spacing and an empty layout, so
			// settings from the previous entry do not carry over.
			isprite_spacing = 0;
			right = 0;
			
			scene_isprites = new Scene();
			
			return scene_isprites;
		}
		
		/// <summary>
		/// adds a sprite to the instructions scene graph, keeping the total graph bounds center horizontally
		/// </summary>
		/// <param name='sprite'></param>
		private void AddSpriteToInstructionsSpriteScene(Sprite sprite)
		{
			// Places the new sprite provisionally after the current right edge, then re-lays out
			// the whole chain from Root so that the row is centred on x 0. Example with spacing 0:
			// widths 20 and 30 give bounds 50, so the walk starts at -25; the first sprite spans
			// -25 to -5 and the second -5 to 25.
			scene_isprites.addSprite(sprite);
			sprite.Left = right + AdjustForGraphicsScaling(isprite_spacing);
			
			// Bounds must be recomputed after the provisional placement so Width includes the new
			// sprite, and again after the walk so the scene reports its final extent.
			scene_isprites.calculateDefaultBounds();
			right = -scene_isprites.Bounds.Width / 2f;
			
			for (Sprite isprite = scene_isprites.Root; isprite != null; isprite = isprite.next)
			{
				isprite.Left = right;
				right = isprite.Right + AdjustForGraphicsScaling(isprite_spacing);
			}
			
			scene_isprites.calculateDefaultBounds();
		}		
		
		/* @Override */
		protected override void CreateMainMenu ()
		{
			// The base menu is built first, and the game's own sound effects are then set on it.
			base.CreateMainMenu();
			Menu.AudioChangeOption = JBJGame.SFX_UI_SWOOSH_SHORT;
			Menu.AudioSelectOption = JBJGame.SFX_UI_TSHK;
			Menu.AudioAdjustOption = JBJGame.SFX_UI_FINGERCLICK;
			Menu.AudioActivateOption = JBJGame.SFX_UI_ACTIVATE;
			Menu.AudioPopIn = JBJGame.SFX_UI_LONGSWOOSH_OUT;
			Menu.AudioPopOut = JBJGame.SFX_UI_LONGZAP_OUT;
			Menu.AudioVolume = JBJGame.SFX_VOLUME_GENERIC;
		}
		
		/* @Override */
		protected override void LoopMainMenu()
		{
			base.LoopMainMenu();
			
			if (!clang_played)
			{
				// Delay the clang until about 0.1 s after the menu state begins; time_main_menu
				// and clang_played are reset in InitStateMainMenu and InitStateAlreMexOutro.
				if (DateTime.Now - time_main_menu > timespan_clang_delay)
				{
					MEAT.Platform.MediaInterface.Play(JBJGame.SFX_MENU_CLANG, 1, JBJGame.SFX_VOLUME_GENERIC);
					clang_played = true;
				}
			}
			
			// The synth sound fires only on passes where randRange(128) returns 0, so it plays now
			// and then at random rather than on a schedule.
			if (Movie.randRange (128) == 0)
			{
				JBJGame.audio_menu_synthtri.Play();
			}
			
			// check if an update is required
			
			if (latest_build != null)
			{
				// The local build is taken as 3. A minimum above 3 forces the expired dialog;
				// otherwise a latest version above 3 offers the update. For example, minimum 2 and
				// latest 4 gives STATE_UPDATE_AVAILABLE, and minimum 3 and latest 3 changes
				// nothing.
				if (latest_build.VersionMinimum > 3)
				{
					StateNext = STATE_EXPIRED;
				}
				else if (latest_build.VersionLatest > 3)
				{
					StateNext = STATE_UPDATE_AVAILABLE;
				}
				
				latest_build = null;
			}
			
		}
		
		/* @Override */
		public override void InitStateMainMenu ()
		{
			base.InitStateMainMenu ();
			
			// Restarts the clang delay, so the clang is heard each time the menu is entered.
			time_main_menu			= DateTime.Now;
			clang_played			= false;
			
			MEAT.Platform.MediaInterface.Play(JBJGame.SONG_AMBIENCE, 0);
			Stage.BgColor = JBJGame.palette[1];
			
			Image img_logo_anim = Movie.CreateImage("18px/app_main_logo.png", false);
			// The logo sheet holds three 265x160 cells: jetboard at (0,0), joust at (0,160) and
			// the overlay at (265,160). Layers 499, 500 and 501 fix their relative stacking.
			Actor actor = new Actor(img_logo_anim, 0, 0, 265, 160, 1);
			actor.Scale = GraphicsScale;
			sprite_jetboard = new Sprite(actor);
			sprite_jetboard.loc[0] = logo_cx;
			sprite_jetboard.loc[1] = logo_cy;
			sprite_jetboard.ID = ID_JETBOARD;
			Stage.addSprite(sprite_jetboard, 500);
			
			actor = new Actor(img_logo_anim, 0, 160, 265, 160, 1);
			actor.Scale = GraphicsScale;
			sprite_joust = new Sprite(actor);
			sprite_joust.loc[0] = logo_cx;
			sprite_joust.loc[1] = logo_cy;
			sprite_joust.ID = ID_JOUST;
			Stage.addSprite(sprite_joust, 499);
			
			actor = new Actor(img_logo_anim, 265, 160, 265, 160, 1);
			actor.Scale = GraphicsScale;
			sprite_joust_overlay = new Sprite(actor);
			sprite_joust_overlay.loc[0] = logo_cx;
			sprite_joust_overlay.loc[1] = logo_cy;
			sprite_joust_overlay.ID = ID_JOUST_OVERLAY;
			Stage.addSprite(sprite_joust_overlay, 501);
			
			// With this movie as observer, the overlay's collision callback reaches
			// doCollisionDetection, which keeps it on the joust half and scrolls the scenery.
			sprite_joust_overlay.observer = this;

			// EnterLogo runs after all three sprites exist, because it moves both halves
			// off-screen and replaces the centre positions set above.
			EnterLogo();
		
			// Example at GraphicsScale 2: shift is 144, so the mountains sit at GameHeight minus
			// the floor height minus 288 plus 48.
			int shift = 72 * GraphicsScale;
			plax_mountains = new ParallaxLayer(JBJGame.actors_mountains, 0.4f, -shift, false);
			plax_mountains.loc[1] = GameHeight - JBJGame.actors_floor[0].Bounds.Height - shift * 2 + 24 * GraphicsScale;
			Stage.addSprite(plax_mountains, 0);
			
			plax_plants = new ParallaxLayer(JBJGame.actors_plants, 0.8f);
			plax_plants.loc[1] = GameHeight - JBJGame.actors_floor[0].Bounds.Height - shift / 2f;
			Stage.addSprite(plax_plants, 1);
			
			plax_floor = new ParallaxLayer(JBJGame.actors_floor, 1.0f);
			plax_floor.loc[1] = GameHeight - JBJGame.actors_floor[0].Bounds.Height / 2f;
			// The floor is on layer 600, above the logo layers.
			Stage.addSprite(plax_floor, 600);
			
			Sprite sprite = new Sprite(new Actor(Movie.CreateImage("18px/alphademo.png", false)));
			sprite.Actor.Scale = GraphicsScale;
			sprite.Left = GraphicsScale * 3;
			sprite.Top = GraphicsScale * 2;
			Stage.addSprite(sprite);

			// Added last, once Stage already holds the menu scene.
			AddBully ();
		}
		
		private void EnterLogo ()
		{
			int time_tween = 60;
			
			float transition_x;
			float transition_y;
			
			float center_x = logo_cx;
			float center_y = logo_cy;
			
			// The jetboard starts just past the left edge and the joust just past the right edge.
			// Each y is offset by a quarter of its horizontal distance from the centre, putting
			// the jetboard below the centre and the joust above it, so both arrive on a diagonal.
			sprite_jetboard.Right = 0;
			sprite_jetboard.loc[1] = center_y + (center_x - sprite_jetboard.loc[0]) / 4;
			
			sprite_joust.Left = GameWidth;
			sprite_joust.loc[1] = center_y - (sprite_joust.loc[0] - center_x) / 4;

			MoveTo move_to_transition;

			move_to_transition = new MoveTo();
			sprite_jetboard.Motion = move_to_transition;
			transition_x = center_x;
			transition_y = center_y;
			move_to_transition.Move(transition_x, transition_y, time_tween, Tween.BounceEaseOut);
			// A single iteration ending in Stop makes the tween run once and report Stop. Only the
			// jetboard gets this movie as observer, so only its arrival starts the oscillation.
			move_to_transition.MaxIterations = 1;
			move_to_transition.Action = Actions.Stop;
			sprite_jetboard.observer = this;

			move_to_transition = new MoveTo();
			sprite_joust.Motion = move_to_transition;
			transition_x = center_x;
			transition_y = center_y;
			move_to_transition.Move(transition_x, transition_y, time_tween, Tween.BounceEaseOut);
			move_to_transition.MaxIterations = 1;
			move_to_transition.Action = Actions.Stop;
		}
		
		/* @see ISpriteObserver#TweenAction(MEAT.Interface.Motion, MEAT.Interface.Actions) */
		public void TweenAction (Actions a)
		{
		}

		private void OscillateLogo()
		{
			// The horizontal radius is 1.5 times the vertical one; at GraphicsScale 2 that is 6 by
			// 4. The joust's velocities are negated, so the two halves circle in opposite
			// directions.
			int amplitude = 2;
			float velocity = GraphicsScale * 2;
			
			ElipticalMotion semotion;

			semotion = new ElipticalMotion();
			semotion.Radius = amplitude * GraphicsScale * 1.5f;
			semotion.Velocity = velocity;
			sprite_jetboard.HMotion = semotion;

			semotion = new ElipticalMotion();
			semotion.Radius = amplitude * GraphicsScale;
			semotion.Velocity = velocity;
			sprite_jetboard.VMotion = semotion;

			semotion = new ElipticalMotion();
			semotion.Radius = amplitude * GraphicsScale * 1.5f;
			semotion.Velocity = -velocity;
			sprite_joust.HMotion = semotion;

			semotion = new ElipticalMotion();
			semotion.Radius = amplitude * GraphicsScale;
			semotion.Velocity = -velocity;
			sprite_joust.VMotion = semotion;
		}
		
		/* @Override */
		public override bool doCollisionDetection (Sprite sprite)
		{
			// The overlay is snapped to the joust's position and all three parallax layers shift
			// by two scaled pixels on each call. Every sprite, this one included, gets true.
			short id = sprite.ID;
			switch (id)
			{
				case ID_JOUST_OVERLAY:
					sprite.loc[0] = sprite_joust.loc[0];
					sprite.loc[1] = sprite_joust.loc[1];
					plax_plants.Move(GraphicsScale * 2, 0);
					plax_mountains.Move(GraphicsScale * 2, 0);
					plax_floor.Move (GraphicsScale * 2, 0);
					break;
			}
			
			return true;
		}
		
		/* @Override */
		public override bool motionEvent(Sprite sprite, Motion motion, Actions action)
		{
			short id = sprite.ID;
			switch (id)
			{
				case ID_JETBOARD:
					if (action == Actions.Stop)
					{
						// The oscillation starts from the timer rather than from inside the motion
						// callback, once the tween has stopped.
						sprite.setTimedEvent(EVENT_OSCILLATE, 1);
						return false; // prevent movement by returning in the case of a stop motion action
					}
					break;
			}
			
			return true;
		}
			
		/* @see ISpriteObserver#timerEvent(MEAT.Interface.ISprite, int) */
		public override void timerEvent(Sprite sprite, int id)
		{
			// Timer events from other sprites go to the base class; jetboard events other than
			// EVENT_OSCILLATE are ignored.
			short sprite_id = sprite.ID;
			switch (sprite_id)
			{
				case ID_JETBOARD:
					switch (id)
					{
						case EVENT_OSCILLATE:
							OscillateLogo();
							break;
					}
					break;
					
				default:
					base.timerEvent(sprite, id);
					break;
			}
		}
		
		/* @Override */
		public override void InitStateDisplayHighscores (bool show_gaming_platform_highscores)
		{
			base.InitStateDisplayHighscores (show_gaming_platform_highscores);
			// These screens use palette entry 0, while the main menu and the dialogs use entry 1.
			Stage.BgColor = JBJGame.palette[0];
		}
		
		/* @Override */
		public override void InitStateRegisterHighscore ()
		{
			base.InitStateRegisterHighscore ();
			Stage.BgColor = JBJGame.palette[0];
		}
		
		/* @Override */
		public override void InitStateInstructions ()
		{
			base.InitStateInstructions ();
			Stage.BgColor = JBJGame.palette[0];
		}
		
		/* @Override */
		public override void InitStateAbout ()
		{
			base.InitStateAbout ();
			Stage.BgColor = JBJGame.palette[0];
		}
		
		/* @Override */
		public override void InitMainMenuDefaults ()
		{
			// Centres the font's height in half the button background: with a background height of
			// 40 and ascent plus descent of 10, the shift is (20 - 10) / 2 + 1 = 6.
			MenuBaselineShift = (ImageMenuButtonsBackground.Height / 2 - (GraphicalFontDefault.Ascent + GraphicalFontDefault.Descent)) / 2 + 1;
			MenuButtonSpacing = AdjustForGraphicsScaling(3);
			MenuBackgroundColour = BorderColor;
			MenuBackgroundOutlineColour = OutlineColor;
			MenuBackgroundOutlineWidth = AdjustForGraphicsScaling(1);
			MenuBackgroundWidth = AdjustForGraphicsScaling(3);
			MenuArrowSpacing = AdjustForGraphicsScaling(5);
		}
		
		/* @Override */
		public override void AddMainMenu()
		{
			base.AddMainMenu();
			
			Menu.Alignment = 2;
		}
				
		/// <summary>
		/// Builds a scene sprite, an image drawn into directly, and a text sprite, each on its own,
		/// for checking how the renderer handles each kind.
		/// </summary>
		private void setupDebug()
		{
			// debug: to show TextureFiltering=false setting
			MEAT.Platform.Graphics.TextureFiltering = false;
			
			/* test scene sprite drawing */
			Scene scene = new Scene(0, 0, 100, 100);
			
			BgColor = MEATColor.Red;
			
			Actor actor = new Actor(Movie.CreateImage("18px/pickups.png", false), 0, 0, 20, 20, 8);
			actor.Scale = 5;
			
			Sprite sprite = new Sprite(actor);
			sprite.Left = 0;
			sprite.Top = 0;
			scene.addSprite(sprite);
			
			addSprite(scene);
			
			/* test Image sprite drawing */
			Image image = Movie.CreateImage(100, 100);
			sprite = new Sprite(new Actor(image));
			sprite.Top = 0;
			sprite.Left = 200;
			addSprite(sprite);
			
			Graphics graphics = image.Graphics;
			
			// Drawing into the image happens between BeginRendering and EndRendering: a blue fill,
			// then the actor drawn at 50,50.
			graphics.BeginRendering();
			
			graphics.SetColor(MEATColor.Blue);
			graphics.FillRect(0, 0, 100, 100);
			actor.draw(graphics, 50, 50);
			
			graphics.EndRendering();
			
			/* test DrawableGraphicalText */
			sprite = new Sprite(new Actor(new DrawableGraphicalText(GraphicalFontDefault, ParagraphFormatDefaultCentered, "this is a test", null)));
			sprite.loc[0] = 400;
			sprite.loc[1] = 200;
			addSprite(sprite);
		}
		
		/* @Override */
		public override void setup()
		{
			base.setup();
			
			// The build check is started here and not awaited; its result is picked up by a later
			// main menu pass.
			RequestLatestBuildStatus();
		}
		
		/// <summary>
		/// Requests the latest build config from the website. The result is checked
		/// against the local build in the main menu loop.
		/// </summary>
		private async void RequestLatestBuildStatus()
		{
			// Any failure, in the request or in deserializing, is caught and leaves latest_build
			// null, so the menu loop changes no state.
			var client = new HttpClient();
			Uri uri = new Uri("http://updates.example/buildconfig.txt");
			client.BaseAddress = uri;
			
			try
			{
				var response = await client.GetStringAsync("");
				// Set when the download finishes. LoopMainMenu acts on it on its next pass and
				// then clears it.
				latest_build = JsonConvert.DeserializeObject<ConfigBuild>(response);
			}
			catch(Exception)
			{
				
			}
		}
		
		/// <summary>
		/// Not used - just used for local testing
		/// </summary>
		private void OutputBuildConfig()
		{
			// Writes a ConfigBuild with every per-platform version set to 1 as JSON between
			// separator lines, in the shape RequestLatestBuildStatus deserializes.
			ConfigBuild b = new ConfigBuild();
			b.VersionMinimumIos = 1;
			b.VersionMinimumAndroid = 1;
			b.VersionMinimumMacOs = 1;
			b.VersionMinimumWindows = 1;
			b.VersionLatestIos = 1;
			b.VersionLatestAndroid = 1;
			b.VersionLatestMacOs = 1;
			b.VersionLatestWindows = 1;
			
			MEAT.Platform.Debug("====================================================================");
			MEAT.Platform.Debug(JsonConvert.SerializeObject(b));
			MEAT.Platform.Debug("====================================================================");
		}

		/* @Override */
		protected override void InitCustomState (int state)
		{
			// States not listed here do nothing.
			switch (state)
			{
				case STATE_EXPIRED:
					InitStateExpired();
					break;
					
				case STATE_UPDATE_AVAILABLE:
					InitStateUpdateAvailable();
					break;
					
				case STATE_ALREMEX_INTRO:
					InitStateAlreMexIntro();
					break;

				case STATE_ALREMEX_OUTRO:
					InitStateAlreMexOutro();
					break;
			}
		}
		
		private void InitStateExpired()
		{
			BgColor = JBJGame.palette[1];
			
			// The dialog replaces Stage and is added as a sprite; its ok button calls Quit.
			Dialog dialog = new Dialog();
			dialog.Message = "This alpha version of Jetboard Joust has expired and will quit now. Please visit http://updates.example for an updated version.";
			dialog.RightButton = "ok";
			dialog.ActionRight = Quit;
			
			Stage = dialog;
			addSprite(dialog);
		}
		
		private void InitStateUpdateAvailable()
		{
			BgColor = JBJGame.palette[1];
			
			Dialog dialog = new Dialog();
			dialog.Message = "An updated version of the Jetboard Joust alpha is now available from http://updates.example.";
			dialog.RightButton = "ok";
			// Here ok calls ReturnToMainMenu, which sets StateNext back to the main menu.
			dialog.ActionRight = ReturnToMainMenu;
			
			Stage = dialog;
			addSprite(dialog);
		}
		
		private void InitStateAlreMexIntro()
		{
			AlreMexIntro a = new AlreMexIntro();

			Stage = a;
			addSprite(a);
		}
		
		private void InitStateAlreMexOutro()
		{
			// Sets up the same logo, tweens and scenery as InitStateMainMenu, with an AlreMexOutro
			// as Stage. Three text lines take the place of the badge and the bully.
			time_main_menu			= DateTime.Now;
			clang_played			= false;
			
			MEAT.Platform.MediaInterface.Play(JBJGame.SONG_AMBIENCE, 0);
			
			// Stage is set before anything is added, because every later addSprite targets the new
			// stage.
			Stage = new AlreMexOutro();
			Stage.BgColor = JBJGame.palette[1];
			addSprite(Stage);
			
			Image img_logo_anim = Movie.CreateImage("18px/app_main_logo.png", false);
			Actor actor = new Actor(img_logo_anim, 0, 0, 265, 160, 1);
			actor.Scale = GraphicsScale;
			sprite_jetboard = new Sprite(actor);
			sprite_jetboard.loc[0] = logo_cx;
			sprite_jetboard.loc[1] = logo_cy;
			sprite_jetboard.ID = ID_JETBOARD;
			Stage.addSprite(sprite_jetboard, 500);
			
			actor = new Actor(img_logo_anim, 0, 160, 265, 160, 1);
			actor.Scale = GraphicsScale;
			sprite_joust = new Sprite(actor);
			sprite_joust.loc[0] = logo_cx;
			sprite_joust.loc[1] = logo_cy;
			sprite_joust.ID = ID_JOUST;
			Stage.addSprite(sprite_joust, 499);
			
			actor = new Actor(img_logo_anim, 265, 160, 265, 160, 1);
			actor.Scale = GraphicsScale;
			sprite_joust_overlay = new Sprite(actor);
			sprite_joust_overlay.loc[0] = logo_cx;
			sprite_joust_overlay.loc[1] = logo_cy;
			sprite_joust_overlay.ID = ID_JOUST_OVERLAY;
			Stage.addSprite(sprite_joust_overlay, 501);
			
			sprite_joust_overlay.observer = this;

			EnterLogo();
		
			int shift = 72 * GraphicsScale;
			plax_mountains = new ParallaxLayer(JBJGame.actors_mountains, 0.4f, -shift, false);
			plax_mountains.loc[1] = GameHeight - JBJGame.actors_floor[0].Bounds.Height - shift * 2 + 24 * GraphicsScale;
			Stage.addSprite(plax_mountains, 0);
			
			plax_plants = new ParallaxLayer(JBJGame.actors_plants, 0.8f);
			plax_plants.loc[1] = GameHeight - JBJGame.actors_floor[0].Bounds.Height - shift / 2f;
			Stage.addSprite(plax_plants, 1);
			
			plax_floor = new ParallaxLayer(JBJGame.actors_floor, 1.0f);
			plax_floor.loc[1] = GameHeight - JBJGame.actors_floor[0].Bounds.Height / 2f;
			Stage.addSprite(plax_floor, 600);
			
			Sprite sprite = new Sprite(new Actor(
				new DrawableGraphicalText(
					GraphicalFontDefault, 
					ParagraphFormatDefaultCentered, 
					"coming soon to pc, mac and consoles.",
					null).ToImage()));
			sprite.Actor.Scale = GraphicsScale;
			sprite.loc[0] = GameWidth / 2;
			// The first line sits at two thirds of the height. Each following line is placed by
			// Top under the previous Bottom, with gaps of 4 and then 2 scaled pixels.
			sprite.loc[1] = GameHeight / 3 * 2;
			Stage.addSprite(sprite);
			
			Sprite sprite2 = new Sprite(new Actor(
				new DrawableGraphicalText(
					GraphicalFontDefault, 
					ParagraphFormatDefaultCentered, 
					"download the alpha for free at:",
					null).ToImage()));
			sprite2.Actor.Scale = GraphicsScale;
			sprite2.loc[0] = GameWidth / 2;
			sprite2.Top = sprite.Bottom + GraphicsScale * 4;
			Stage.addSprite(sprite2);
			
			Sprite sprite3 = new Sprite(new Actor(
				new DrawableGraphicalText(
					GraphicalFontDefault, 
					ParagraphFormatDefaultCentered, 
					"updates.example",
					null).ToImage()));
			sprite3.Actor.Scale = GraphicsScale;
			sprite3.loc[0] = GameWidth / 2;
			sprite3.Top = sprite2.Bottom + GraphicsScale * 2;
			Stage.addSprite(sprite3);
		}
		
		private void AddBully()
		{
			// The bully uses the same sheet cell as the instructions entry but at normal scale. It
			// sits in the bottom-left corner, 4 scaled pixels in from each edge.
			Sprite sprite = new Sprite(new Actor(Movie.CreateImage("18px/instructions.png", false), 0, 101, 24, 25, 4)
				{
					Mode = 1,
					Scale = GraphicsScale,
					FrameRate = 8
				});
			sprite.Left = GraphicsScale * 4;
			sprite.Bottom = GameHeight - GraphicsScale * 4;
			Stage.addSprite(sprite);
		}

		public bool Quit()
		{
			MEAT.Platform.QuitApp();
			// Returns true as the result of the dialog button action.
			return true;
		}
		
		public bool ReturnToMainMenu()
		{
			StateNext = STATE_MAIN_MENU;
			return true;
		}
		
		/* @Override */
		public override GenericGame CreateGame()
		{
			return new JBJGame(this);
		}
		
		/* @Override */
		public override String GameName()
		{
			return "GameTemplate";
		}
		
		/* @Override */
		public override bool GameCanSave()
		{
			return false;
		}
		
		/* @Override */
		public override bool GameHasHighscores()
		{
			return true;
		}

		/// <summary>
		/// Runs when the music is switched on and before a new score is entered: the menu's song
		/// plays as the player's settings say (a game may have forced them), also when it was
		/// asked for while the music was off and so there is nothing to restart.
		/// </summary>
		public override void SoundOn ()
		{
			// The movie's music settings are pushed to the platform before Play, so the song
			// starts with the current on/off state and volume.
			MEAT.Platform.MediaInterface.MusicOn = MusicOn;
			MEAT.Platform.MediaInterface.MusicVolume = MusicVolume;
			MEAT.Platform.MediaInterface.Play(JBJGame.SONG_AMBIENCE, 0);
		}

		/* @Override */
		public override void InitArrowActors ()
		{			
			Image img_ui = Movie.CreateImage("18px/ui.png", false);
			
			// Four 11x11 arrows sit side by side at y 24 and x 0, 11, 22 and 33. They are scaled
			// by SRC_GRAPHICS_SCALE rather than GraphicsScale.
			ArrowLeft =  new Actor(img_ui, 0, 24, 11, 11, 1);
			ArrowRight = new Actor(img_ui, 11, 24, 11, 11, 1);
			ArrowUp =    new Actor(img_ui, 22, 24, 11, 11, 1);
			ArrowDown =  new Actor(img_ui, 33, 24, 11, 11, 1);
			ArrowLeft.Scale = JBJGame.SRC_GRAPHICS_SCALE;
			ArrowRight.Scale = JBJGame.SRC_GRAPHICS_SCALE;
			ArrowUp.Scale = JBJGame.SRC_GRAPHICS_SCALE;
			ArrowDown.Scale = JBJGame.SRC_GRAPHICS_SCALE;
			
			UIMessageTile = new Actor(img_ui, 0, 35, 16, 16, 1);
			
			MenuIcon = new Actor(Movie.CreateImage("18px/menu_icon.png", false));
			MenuIcon.Scale = AdjustForGraphicsScaling(1);
		}
		
		protected override void OnControllerActivated()
		{
			base.OnControllerActivated ();
			
			// Keeps a reference to the font being replaced before a new default is loaded.
			font_cache_hack = GraphicalFontDefault;
			
			// Once a controller is active, the default font becomes jbj8px.gfnt, the file
			// InitAlternativeGraphicalFont also loads, in place of the keyboard variant. Leading
			// is set to -2, as in InitDefaultGraphicalFont.
			GraphicalFontDefault = new GraphicalFont("/jbj8px.gfnt");
			GraphicalFontDefault.DefaultLeading = -2;
		}
		
		public override void InitDefaultGraphicalFont()
		{
			String path = "";
			
			path = "/jbj8px_kb.gfnt";
			
			GraphicalFontDefault = new GraphicalFont(path);
			GraphicalFontDefault.DefaultLeading = -2;
		}
		
		public override void InitAlternativeGraphicalFont()
		{
			String path = "";
			
			path = "/jbj8px.gfnt";
			
			GraphicalFontAlternative = new GraphicalFont(path);
		}
		
		/* @Override */
		public override int DefaultHighscoreLowest()
		{
			return 1;
		}
		
		/* @Override */
		public override int DefaultHighscoreIncrement()
		{
			return 1;
		}
		
		/* @Override */
		public override void InitGraphicsScale()
		{
			// Truncates toward zero: a GridSize of 40 gives 2.5, which becomes a scale of 2.
			GraphicsScale = (int)(GridSize / 16f);
		}
	}
}
