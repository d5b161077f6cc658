/*
 * Sets up the game's shared look and physics and moves the game between its states: starting a
 * level, playing, losing a life, scrolling to the next life, completing a level, game over, and
 * the controls and upgrade screens. The static constructor fixes the palette, volumes and graphics
 * scale. The instance constructor then derives every velocity from that scale, so the order of the
 * two matters. Each Init/End method sets `state` and schedules follow-up events. The camera
 * methods move the world camera and feed the same horizontal shift to the three parallax layers,
 * wrapping across the world's seam. The Add methods place pickups and warp gates at random or
 * player-relative positions.
 */
using System;
using System.Collections.Generic;

using com.alremex.meat;
using com.alremex.generic;
using com.alremex.meat.gameutil;
using com.alremex.meat.platform.xna;
using com.galvetia.genericarcade;

namespace com.alremex.jbj {
	public partial class JBJGame : ArcadeGame {

		private System.TimeSpan timespan_level_complete_audio = System.TimeSpan.FromSeconds(4f);
		private System.TimeSpan timespan_ambience_delay = System.TimeSpan.FromSeconds(1f);
		private System.TimeSpan timespan_lost_life_audio = System.TimeSpan.FromSeconds(6f);

		public static GraphicalFont FontMessages { get; private set; }
		public static GraphicalFont FontHUD { get; private set; }

		private List<Weapon> scratch_weapons = new List<Weapon>();
		
		private TimeSpan time_reverse_held = TimeSpan.FromMilliseconds(250);
		
		private List<EnemyBones> bones = new List<EnemyBones>();
		
		private DateTime time_last_enemy_destroyed = DateTime.MinValue;
		
		private TimeSpan timespan_combo_timeout = TimeSpan.FromMilliseconds(1500);
		
		private List<Coin> coins = new List<Coin>();

		private MEATVector tn = new MEATVector();

		static JBJGame() {
			// Eight shades from the background colour up to the light glitch tint of entry 7.
			palette = new com.alremex.meat.ColorRamp(new MEATColor(38, 39, 28), new MEATColor(226, 232, 170), 8);
			color_dark = palette[1];
			color_mid_dark = palette[3];
			color_mid = palette[4];
			color_mid_light = palette[6];
			color_light = palette[7];

			SFX_VOLUME_GENERIC = 1.0f;
			SFX_VOLUME_THRUST = 0.4f;
			SFX_VOLUME_ATTACKWAVE = 0.8f;
			SFX_VOLUME_EXPLOSION_BOARD = 0.8f;
			SFX_VOLUME_PISTOL = 0.6f;
			SFX_VOLUME_MUTATION = 0.8f;
			SFX_VOLUME_START_MUTATION = 0.8f;
			SFX_VOLUME_TERRAIN_COLLISION = 0.6f;
			SFX_VOLUME_EXPLOSION = 0.7f;
			SFX_VOLUME_PLAYER_DAMAGE = 0.8f;
			SFX_VOLUME_ENEMY_DAMAGE = 0.6f;

			Graphics g = MEAT.Platform.Graphics;
			g.BeginRendering();
			for (int i = 0; i < 5000; i++) {
				g.FillRect(0, 0, 1, 1);
			}
			g.EndRendering();

			// The float result is truncated. For example, a GRID_SIZE of 36 gives 2.25, which
			// becomes 2.
			SRC_GRAPHICS_SCALE = (int)(GRID_SIZE / 16f);
			InitParallaxActors();
		}

		public JBJGame(MenuMovie movie) : base(movie) {

			// The fonts are static, so they are loaded by the first game instance and reused by
			// later ones.
			if (FontMessages == null) {
				FontMessages = new GraphicalFont ("/jbj8px.gfnt");
			}
			if (FontHUD == null) {
				FontHUD = new GraphicalFont ("/jbj16px.gfnt");
			}
		
			BgColor = new MEATColor(38, 39, 28);
		
			movie.FrameRate = PRIORITY_SAVIOR;
		
			if (image_backbuffer == null) {
				CreateBackBuffer();
			}
			// If loading the effect throws, the exception is ignored and shader_teleport stays
			// null.
			if (shader_teleport == null) {
				XnaPlatform xbp = (XnaPlatform)MEAT.Platform;
				try {
					shader_teleport = xbp.Game.Content.Load<Microsoft.Xna.Framework.Graphics.Effect>("teleport");
				} catch (Exception) {
				
				}
			}
		
			// This must be set before the velocity constants below, because
			// ScaleVelocityForFrameRate reads it. ACTUAL_BG_TILE_SIZE relies on
			// SRC_GRAPHICS_SCALE, which the static constructor has already set.
			SRC_FRAMERATE_SCALE = 1.0f;
			ACTUAL_BG_TILE_SIZE = SRC_BG_TILE_SIZE * SRC_GRAPHICS_SCALE;
		
			MEAT.Platform.Graphics.TextureFiltering = false;
		
			// Each speed is scaled by frame rate, then by grid size. With GRID_SIZE 36, gravity
			// becomes 0.05 × 1.0 × 2 = 0.1.
			BOARD_GRAVITY = ScaleForGridSize(ScaleVelocityForFrameRate(0.05f));
			BOARD_MAX_V_VELOCITY = ScaleForGridSize(ScaleVelocityForFrameRate(4.0f));
			BOARD_MAX_V_THRUST_VELOCITY = ScaleForGridSize(ScaleVelocityForFrameRate(2.25f));
			BOARD_MAX_H_VELOCITY = ScaleForGridSize(ScaleVelocityForFrameRate(5.0f));
			BOARD_MIN_H_VELOCITY = ScaleForGridSize(ScaleVelocityForFrameRate(2.0f));
			BOARD_H_BOOST_VELOCITY = BOARD_MAX_H_VELOCITY * 2;
			BOARD_THRUST = ScaleForGridSize(ScaleVelocityForFrameRate(0.4f));
			
			BOARD_GROUND_FRICTION_V = 0.4f;
			BOARD_GROUND_FRICTION_H = 0.95f;
			
			PLAYER_GROUND_FRICTION_V = 0.95f;
		
			BOARD_AIR_FRICTION_H = 0.9925f;
		
			BOARD_ACCELERATION = ScaleForGridSize(ScaleVelocityForFrameRate(0.25f));
			CAMERA_ACCELERATION = ScaleForGridSize(ScaleVelocityForFrameRate(1f));
			CAMERA_MAX_VELOCITY = BOARD_MAX_H_VELOCITY;
		
			// With SRC_GRAPHICS_SCALE 2, the ground strip is 24 pixels deep, and GROUND is the y
			// of its top edge.
			GROUND_DEPTH = 12 * SRC_GRAPHICS_SCALE;
			GROUND = MenuMovie.GameHeight - GROUND_DEPTH;
			
			game = this;

			MiniPickupGenerator = new MiniPickupGenerator();

			pickup_counter = new int [N_PICKUPS];

			MEAT.Platform.GenerateKeyEventsFromThumbstick(Directions.Left, Directions.Horizontal, false);
			MEAT.Platform.GenerateKeyEventsFromThumbstick(Directions.Left, Directions.Vertical, false);
			MEAT.Platform.ThumbstickThresholdX = 0.05f;
			MEAT.Platform.ThumbstickThresholdY = 0.05f;

			// Both shake tweens start as 0→0 single runs. They count as finished until a shake
			// replaces them, so UpdateCamera then zeroes the offsets.
			camera_shake_x_tween = new Tween (0.0, 0.0, 20, Tween.SmoothEaseIn);
			camera_shake_x_tween.MaxIterations = 1;
			camera_shake_x_tween.Action = Actions.Stop;
			camera_shake_y_tween = new Tween (0.0, 0.0, 20, Tween.SmoothEaseIn);
			camera_shake_y_tween.MaxIterations = 1;
			camera_shake_y_tween.Action = Actions.Stop;

			InitCharacterState();

			Cash = CHANNEL_PLAYER;
		}
	
		private void CreateBackBuffer() {
			image_backbuffer = MEAT.Platform.CreateImage(MenuMovie.GameWidth, MenuMovie.GameHeight);
			graphics_backbuffer = image_backbuffer.Graphics;
			graphics_backbuffer.TextureFiltering = false;
		}
	
		public float ScaleVelocityForFrameRate(float f) {
			return f * SRC_FRAMERATE_SCALE;
		}

		public int ScaleDurationForFrameRate(int i) {
			// The scale is cast to int before dividing. At the scale of 1.0 set in the
			// constructor, durations pass through unchanged.
			return i / (int)SRC_FRAMERATE_SCALE;
		}
	
		public float ScaleForGridSize(float f) {
			// Eighteen is the reference grid size. A GRID_SIZE of 36 doubles the value, and 9
			// halves it.
			float d = (float)GRID_SIZE / (float)18;
			return f * d;
		}
		
		private void UpdateCameraFixedCentre() {
			World.CameraMidX = player.loc[0];
		}
		
		private void UpdateCameraLostLife() {
			// The camera coasts on camera_velocity, keeping 90% each call and stopping once below
			// SRC_GRAPHICS_SCALE. Afterwards it is pushed so the player stays at least one
			// GRID_SIZE inside either edge.
			int move_length = GRID_SIZE;

			camera_velocity *= 0.9f;
			if (System.Math.Abs(camera_velocity) < SRC_GRAPHICS_SCALE) camera_velocity = 0f;

			world.CameraX += camera_velocity;
			if (player.loc[0] < world.CameraX + move_length) {
				world.CameraX = player.loc[0] - move_length;
			}
			else if (player.loc[0] > (world.CameraRight - move_length)) {
				world.CameraRight = player.loc[0] + move_length;
			}
		}
		
		private void UpdateCameraNextLifeScroll() {
			float mid_cam_x_org = World.CameraMidX;
			// This is the player's offset from the camera centre, folded into ±half the world
			// width so the camera takes the shorter way round the wrapped world. For example, with
			// width 1000, player at 950 and centre at 50, the raw offset of 900 becomes -100.
			float loc = player.loc[0] - World.CameraMidX;
		
			if (loc < 0 - (world.Width / 2)) {
				loc = loc + world.Width;
			}
			else if (loc > (world.Width / 2)) {
				loc = loc - world.Width;
			}
				
			float v;
				
			// The step is the offset clamped to ±CAMERA_MAX_VELOCITY, so the final step lands
			// exactly on the player.
			if (loc < 0) {
				v = 0-CAMERA_MAX_VELOCITY;
				if (v < loc) {
					v = loc;
				}
			}
			else {
				v = CAMERA_MAX_VELOCITY;
				if (v > loc) {
					v = loc;
				}
			}
		
			World.CameraMidX += v;
		
			// Within a pixel, the camera snaps to the player and the scroll state ends. The
			// parallax shift and wrap below still run this frame.
			if (Math.Abs(world.CameraMidX - player.loc[0]) < 1) {
				world.CameraMidX = player.loc[0];
				EndStateNextLifeScroll();
			}
				
			UpdateParallax(mid_cam_x_org - world.CameraMidX);

			// The centre is wrapped back into 0..Width after moving.
			if (World.CameraMidX < 0) World.CameraMidX += World.Width;
			else if (World.CameraMidX > World.Width) World.CameraMidX -= World.Width;
		}

		private void UpdateCamera() {
			// Last frame's shake offsets are removed from the camera and layers first. This lets
			// Camera.Update and the parallax shift work from unshaken positions. UpdateCameraShake
			// then reapplies a fresh offset.
			world.CameraX -= camera_x_shake_offset;
			world.CameraY -= camera_y_shake_offset;
			
			plax_floor.loc[0] += camera_x_shake_offset;
			plax_floor.loc[1] += camera_y_shake_offset;
			plax_plants.loc[0] += camera_x_shake_offset;
			plax_plants.loc[1] += camera_y_shake_offset;
			plax_mountains.loc[0] += camera_x_shake_offset;
			plax_mountains.loc[1] += camera_y_shake_offset;
			
			float org_cam_x = world.CameraX;
			this.Camera.Update();
			float x_shift;

			UpdateCameraLerp ();

			// The parallax layers move opposite to how far the camera moved during this update.
			x_shift = 0 - (world.CameraX - org_cam_x);		
			UpdateParallax(x_shift);
			
			if (!camera_shake_x_tween.IsOnLastFrame || !camera_shake_y_tween.IsOnLastFrame) {
				UpdateCameraShake();
			}
			else {
				// Zeroing the offsets here means the next call's undo step subtracts nothing.
				camera_x_shake_offset = 0f;
				camera_y_shake_offset = 0f;
			}
		}
		
		private void UpdateCameraLerp() {
			World.CameraMidX = this.Camera.X;
		}
		
		private void UpdateCameraShake() {
			// MEATVector.Unit is shared, so it is reset to (0,1) before rotating. The angle
			// accumulates by 135 plus a random amount per call, so the shake direction jumps
			// sharply each frame.
			MEATVector.Unit [0] = 0;
			MEATVector.Unit [1] = 1;
			last_rotation += 135 + Movie.randRange(90);
			MEATVector.Unit.Rotate(last_rotation);

			camera_x_shake_offset = (float)(MEATVector.Unit [0] *  camera_shake_x_tween.NextValue);
			camera_y_shake_offset = (float)(MEATVector.Unit [1] *  camera_shake_y_tween.NextValue);
			
			// The camera gets the offset and the parallax layers get its negative. The next
			// UpdateCamera reverses both.
			World.CameraX += camera_x_shake_offset;
			World.CameraY += camera_y_shake_offset;
			
			plax_floor.loc[0] -= camera_x_shake_offset;
			plax_floor.loc[1] -= camera_y_shake_offset;
			plax_plants.loc[0] -= camera_x_shake_offset;
			plax_plants.loc[1] -= camera_y_shake_offset;
			plax_mountains.loc[0] -= camera_x_shake_offset;
			plax_mountains.loc[1] -= camera_y_shake_offset;
		}

		private void UpdateParallax(float x) {

			// When the camera crosses the world seam, its position jumps by about a world width.
			// Such a shift is folded back, so with width 1000, a shift of 990 becomes -10.
			if (x > MenuMovie.GameWidth) {
				x = x - World.Width;
			}
			else if (x < 0-MenuMovie.GameWidth) {
				x = x + World.Width;
			}
			if (Math.Abs(x) > MenuMovie.GameWidth) {
				MEAT.Platform.Debug("WTF?");
			}
				
			plax_floor.Move(x, 0);
			plax_plants.Move(x, 0);
			plax_mountains.Move(x, 0);
		}

		public void InitStateLostLife () {
			// A negative life count moves straight on to game over, which overwrites this state.
			State = 4;
			if (Lives < 0) {
				InitStateGameOver();
			}
		}
		
		private void CheckForLevelComplete() {
		
			bool level_complete = true;
			bool only_baiters_remaining = true;

			// Only sprites with flag 64 set are counted. One enemy that must be destroyed blocks
			// completion. Anything other than an EnemyBastard also clears only_baiters_remaining,
			// which otherwise stays true, including when nothing blocks.
			for (Sprite s = world.Enemies.Root; s != null; s = s.next) {
				if (s.getFlag(64)) {
					IEnemy e = s as IEnemy;
					if (e != null  &&  e.MustBeDestroyedToClearLevel) {
						level_complete = false;
						if (! (s is EnemyBastard)) {
							only_baiters_remaining = false;
						}
					}
				}
			}
			
			if (only_baiters_remaining  &&  (!World.AttackWave.HasMoreBatches) && World.AttackWave.BaitersActive) {
				World.AllEnemiesExceptBaitersDestroyed = true;
			}
		
			// If batches remain and nothing blocks, the next batch is brought forward. The level
			// completes only when no batches remain and no blocking enemy is left.
			if (World.AttackWave.HasMoreBatches && level_complete) {
				World.AttackWave.FastForwardNextBatch();
			}
			else {
				if (level_complete) InitStateLevelComplete();
			}
		}

		/// <summary>
		/// The state is not changed here. The completion time is recorded so later code can compare
		/// against it; the field otherwise holds DateTime.MaxValue.
		/// </summary>
		private void InitStateLevelComplete() {
			this.Message.Display("all enemies destroyed!", PRIORITY_MIN, 0);
			world.AllEnemiesDestroyed = true;
			JBJGame.Game.PlaySong(SONG_LEVEL_COMPLETE, 1);
			time_level_complete = DateTime.Now;
			SavePlayerState();
		}

		public void AddWarpgates() {
			MEAT.Platform.MediaInterface.Play(SFX_ADD_WARP_GATE, 1, SFX_VOLUME_GENERIC);
			PlaySong(SONG_AMBIENCE, 0);
		
			Warpgate w = new Warpgate();
			// One gate is placed a quarter screen left of the player and one a quarter screen
			// right, each wrapped into the world. For example, a player at 50 with a 320-pixel
			// screen puts the left gate at Width - 30.
			w.loc[0] = player.loc[0] - (MenuMovie.GameWidth / 4);
			if (w.loc[0] < 0) {
				w.loc[0] += World.Width;
			}
			w.CBottom = Game.GROUND;
			Game.PositionOverTerrain(w);
			world.ScannerItems.addSprite(w);
			// ColShift is added to LevelCol on teleport. The left gate keeps the current column
			// and the right one advances it by one.
			w.ColShift = 0;
		
			w = new Warpgate();
			w.loc[0] = player.loc[0] + (MenuMovie.GameWidth / 4);
			if (w.loc[0] > World.Width) {
				w.loc[0] -= World.Width;
			}
			w.CBottom = Game.GROUND;
			Game.PositionOverTerrain(w);
			world.ScannerItems.addSprite(w);
			w.ColShift = 1;
		
			warp_gates_added = true;
		}

		private void InitStateUpgrades() {
			state = STATE_UPGRADE_EQUPMENT;
		
			upgrades = new Upgrades();
			upgrades.observer = this;
			addSprite(upgrades);
			PopIn(upgrades);
			
			MEAT.Platform.MediaInterface.Play(SFX_UI_WOBBLEBOARD, 1, SFX_VOLUME_GENERIC);
			PlaySong(SONG_UPGRADE_THEME, 0);
		}
	
		private void LevelUp() {
			LevelRow ++;
		}
		
		private void InitStateControllers() {
			Image i;
			if (MEAT.Platform.ControllerActive) {
				i = Movie.CreateImage("18px/controls_xbox.png", false);
			}
			else {
				i = Movie.CreateImage("18px/controls_keyboard.png", false);
			}
			
			BgColor = palette[1];
			
			// The image is drawn at the game's graphics scale and centred on screen. It fades in
			// over PRIORITY_SAVIOR frames, used here as the tween length.
			Sprite s = new Sprite(new Actor(i) {Scale = SRC_GRAPHICS_SCALE});
			s.loc[0] = MenuMovie.GameWidth / 2;
			s.loc[1] = MenuMovie.GameHeight / 2;
			s.ID = 20;
			s.observer = this;
			
			sprite_controllers = s;
			
			addSprite(s);
			
			Tween t = new Tween(0, 1, PRIORITY_SAVIOR, Tween.SmoothEaseIn);
			t.MaxIterations = 1;
			t.Action = Actions.Stop;
			sprite_controllers.TweenOpacity(t);
			
			State = STATE_CONTROLLERS;
		}
		
		private void EndStateControllers() {
			state = STATE_TRANSITION;
			
			MEAT.Platform.MediaInterface.Play(SFX_UI_ACTIVATE, 1);
			
			// The image fades from its current opacity, in case the fade-in was cut short. The
			// sprite decays one frame before the fade-out ends, and the field is cleared so it is
			// not ended twice.
			Tween t = new Tween(sprite_controllers.Opacity, 0, PRIORITY_SAVIOR, Tween.SmoothEaseOut);
			sprite_controllers.TweenOpacity(t);
			sprite_controllers.decay(PRIORITY_SAVIOR-1);
			sprite_controllers = null;
		}

		private void NewGameImpl() {
			// Actors and sprites must exist before NewGame and the level build use them. The
			// player state is saved only once the level is built.
			InitActors ();
			InitSprites();
			
			NewGame();
			InitStateNewLevel();

			SavePlayerState();
		}

		private DateTime time_last_poll = DateTime.Now;

		private void InitStateNewLevel() {
		
			// Old blocks are cleared before the new world is populated, so PositionOverTerrain
			// only sees this level's terrain.
			Block.ClearBlocks();
			
			world = new World(ACTUAL_BG_TILE_SIZE * 36, MenuMovie.GameHeight);
			world.channel = CHANNEL_WORLD;
			addSprite(world);
			Explosions.Init();
			
			ResetPickupCounter();
			CurrentDifficulty = 0;
			
			world.Populate();
			world.AddAlienBabies();
			world.AddWeaponCrates();
 
			// A stashed bloodstain is restored only on the same level row and column where it was
			// stashed.
			if (stashed_bloodstain && stashed_bloodstain_levelcol == LevelCol && stashed_bloodstain_levelrow == LevelRow) {
				UnstashBloodstain();
			}

			AddParallaxSprites();
		
			this.Hud.Scanner.RenderTerrain();
			this.Hud.UpdateLevel();
		
			EnemyBones.InitZones();
		
			// The player is created before the Camera here, so CreateBoardAndPlayer skips its
			// camera reset on this path.
			CreateBoardAndPlayer(world.Width / 2);
			this.Camera = new Camera();

			indicator_closest_ammo = new PickupIndicator(actor_pickup_indicator_ammo);
			indicator_closest_health  = new PickupIndicator(actor_pickup_indicator_health);
			indicator_closest_rocket = new PickupIndicator(actor_pickup_indicator_rockets);
			indicator_closest_jetsuit = new PickupIndicator(actor_pickup_indicator_jetsuit);
			indicator_closest_extralife = new PickupIndicator(actor_pickup_indicator_extralife);
			World.Floaters.addSprite(indicator_closest_ammo);
			World.Floaters.addSprite(indicator_closest_health );
			World.Floaters.addSprite(indicator_closest_rocket);
			World.Floaters.addSprite(indicator_closest_jetsuit);
			World.Floaters.addSprite(indicator_closest_extralife);
			indicator_closest_ammo .hide();
			indicator_closest_health .hide();
			indicator_closest_rocket.hide();
			indicator_closest_jetsuit.hide();
			indicator_closest_extralife.hide();
			
			detector_closest_ammo = new PickupDetector(actor_pickup_detector_ammo);
			addSprite(detector_closest_ammo);
			detector_closest_health  = new PickupDetector(actor_pickup_detector_health);
			addSprite(detector_closest_health );
			detector_closest_rocket = new PickupDetector(actor_pickup_detector_rockets);
			addSprite(detector_closest_rocket);
			detector_closest_jetsuit = new PickupDetector(actor_pickup_detector_jetsuit);
			addSprite(detector_closest_jetsuit);
			detector_closest_extralife = new PickupDetector(actor_pickup_detector_extralife);
			addSprite(detector_closest_extralife);

			// The camera is centred on the player before EnterLevel and the first UpdateCamera.
			World.CameraMidX = player.loc[0];

			EnterLevel();

			UpdateCamera();

			// DateTime.MaxValue marks "not yet happened" for both timestamps.
			time_level_complete = DateTime.MaxValue;
			time_started_playing = DateTime.MaxValue;
			warp_gates_added = false;
			ambience_started = false;
			
			// This runs after the player exists, because the bubble is placed relative to the
			// player's position.
			if (AddExtraLifeNextLevel) AddExtraLifeBubble();
		}

		private void AddParallaxSprites() {
			plax_mountains = new ParallaxLayer(actors_mountains, 0.4f, 0-ACTUAL_BG_TILE_SIZE, false);
			plax_mountains.loc[1] = MenuMovie.GameHeight - actors_floor[0].Bounds.Height - ACTUAL_BG_TILE_SIZE - ACTUAL_BG_TILE_SIZE + (N_PICKUPS*SRC_GRAPHICS_SCALE);
			addSprite(plax_mountains, 0);
			
			plax_plants = new ParallaxLayer(actors_plants, 0.8f);
			plax_plants.loc[1] = MenuMovie.GameHeight - actors_floor[0].Bounds.Height - ((float)ACTUAL_BG_TILE_SIZE / 2);
			addSprite(plax_plants, 1);
			
			plax_floor = new ParallaxLayer(actors_floor, 1.0f);
			plax_floor.loc[1] = MenuMovie.GameHeight - (actors_floor[0].Bounds.Height / 2);
			addSprite(plax_floor, CHANNEL_GROUND);
		}
		
		public void InitStatePlayerTeleportOut(Warpgate w) {
			// The gate's column shift is applied to LevelCol before the teleport-out starts.
			LevelCol += w.ColShift;
			player.Board.PositionRider();

			player.TeleportOut ();
			this.Message.FadeOut();
			PlaySongAsFX(SONG_PLAYER_TELEPORT_OUT, 1);
		}
		
		private void InitStateGameOver() {
			HudGameOver h = new HudGameOver ();
			world.Pickups.addSprite(h);
		
			state = STATE_GAME_OVER;

			StashBloodstain();
		}

		private void InitStateEnterLevel() {
			state = 9;
		
			// A player is created only if the scroll or previous level left none.
			if (player == null) {
				CreateBoardAndPlayer (world.Width / 2);
			}
		
			setTimedEvent(ScaleDurationForFrameRate(2), 1);
		}

		private void CreateBoardAndPlayer(float x) {
			board = new JetBoard();
			board.loc[0] = x;
			board.CBottom = GROUND;
			board.channel = CHANNEL_PLAYER;
			// Previous positions are reset again after the board is placed on terrain and the
			// rider moved. This keeps stored and current positions matching at the final spot.
			board.ResetPreviousPosition();

			board.Weapon = JetBoard.DefaultWeapon;
			this.Hud.UpdateWeapon(board.Weapon);
		
			player = new Player(board);
			player.channel = CHANNEL_PLAYER;

			board.channel = CHANNEL_BOARD;
		
			world.addSprite(board);
			world.addSprite(player);

			player.ResetPreviousPosition();
		
			PositionOverTerrain(board);
			board.PositionRider();

			player.ResetPreviousPosition();

			// Camera is null when a level is first built, and later calls reset it.
			if (this.Camera != null) this.Camera.Reset();
		}

		/// <summary>
		/// The first block overlapping the sprite is used, other than World.Ground and
		/// World.Ceiling. The sprite is centred horizontally on that block and set standing on its
		/// top. With no overlap, the sprite is left where it was and the method returns false.
		/// </summary>
		public bool PositionOverTerrain(Sprite sprite) {
			Segment.Target = sprite;
			foreach (Block b in Block.AllBlocks) {
				if (b.CollidesWithRect(sprite)  &&  b != World.Ground && b != World.Ceiling) {
					sprite.loc[0] = b.CLeft + (((b.CRight - b.CLeft)) / 2);
					sprite.CBottom = b.CTop;
				
					return true;
				}
			}
		
			return false;
		}
		
		public void InitStateNextLifeScroll(float org_x) {
			ambience_started = false;
			time_started_playing = DateTime.MaxValue;
			// The bloodstain records where the player died and the cash lost. The board's weapon
			// is kept in stored_weapon before player and board are dropped.
			AddBloodstain(player.loc[0], player.loc[1], player.LostCash);
			player.SwitchToDefaultWeapon();
			player.kill();
			if (player.sprite_tweetybirds != null) player.sprite_tweetybirds.decay (120);
			player.HealthBar.decay(120);
			stored_weapon = board.Weapon;
			
			player = null;
			board = null;
		
			float f;
			// The new player is placed half a world away from the death spot, in a random
			// direction, and wrapped. For example, with width 1000, an org_x of 800 gives 1300,
			// which wraps to 300. The camera then scrolls there until EndStateNextLifeScroll runs.
			if (Movie.randRange(2) == 0) {
				f = org_x + World.Width / 2;
			}
			else {
				f = org_x - World.Width / 2;
			}
			if (f < 0) {
				f = f + world.Width;
			}
			else if (f > world.Width) {
				f = f - world.Width;
			}
			
			CreateBoardAndPlayer(f);
			
			state = 3;
		}
		
		private void EndStateNextLifeScroll() {
			state = 6;
			
			PlaySongAsFX(SONG_PLAYER_TELEPORT_IN, 1);
		
			// This schedules a timed event 90 frames later, after the teleport-in sound starts.
			setTimedEvent(90, 1);
		}

		public void InitStatePlaying() {
			state = 1;
			if (world.AttackWave != null) {
				// The spawn timer is reset so enemies do not spawn immediately after a pause in
				// play.
				world.AttackWave.ResetSpawnTimer();
			}
			time_started_playing = DateTime.Now;
			lostlife_ambience_started = false;
		}

		public void AddHealthBubble() {
			Sprite s = new HealthBubble();
			s.Bottom = 0;
			// The range keeps the bubble at least one width from each world end. For example, with
			// width 1000 and bubble width 20, x is randRange(960) + 20. Bottom 0 starts it at the
			// top of the screen.
			s.loc[0] = Movie.randRange((int)World.Width - (int)s.Bounds.Width*2) + s.Bounds.IntWidth;
			World.Pickups.addSprite(s);
		}
		
		public void AddExtraLifeBubble() {
			Sprite s = new ExtraLifeBubble();
			s.Bottom = 0;
			// The bubble is given a random x within one screen width centred on the player, then
			// converted with ToOnscreenLocation. The flag is cleared so the next level does not
			// add another.
			s.loc[0] = Movie.randRange(MenuMovie.GameWidth);
			s.loc[0] += player.loc[0] - (MenuMovie.GameWidth / 2);
			s.loc[0] = world.ToOnscreenLocation(s.loc[0]);
			World.Pickups.addSprite(s);
			AddExtraLifeNextLevel = false;
		}

		private bool AddExtraLifeNextLevel { get; set; }
		
		public Sprite AddAmmoBubble() {
			Sprite s = new AmmoBubble();
			s.Bottom = 0;
			s.loc[0] = Movie.randRange((int)World.Width - (int)s.Bounds.Width*2) + s.Bounds.IntWidth;
			World.Pickups.addSprite(s);
			return s;
		}

		public WeaponCrate AddWeaponCrate(Weapon weapon) {
			WeaponCrate w = new WeaponCrate(weapon);
			// The crate's centre is kept at least half its width inside the world: randRange(Width
			// - crateWidth) + crateWidth / 2.
			w.loc[0] = Movie.randRange((int)World.Width - (int)w.Bounds.Width) + (w.Bounds.IntWidth / 2);
			w.Bottom = 0;
			World.Pickups.addSprite(w);
			return w;
		}
		
	}
}
