/*
 * Routes input for each game state, loads all sound effects and music, keeps the score and
 * extra-life thresholds, handles the bloodstain cash pickup, and turns certain sprite deaths into
 * state changes. The movie maps each key to a game action, and the handler then acts on the
 * current state. During play, key presses drive the board and player only while the board carries
 * its rider. LoadSounds fills the static sound and music handles once, then builds the grouped
 * players from those handles. The bloodstain helpers share sprite_bloodstain and the stashed_*
 * fields: a stash records where cash was lost, an unstash rebuilds the pickup there, and the
 * collision override pays the cash out when the pickup is touched. RandomAudioPlayer plays each
 * added sound once per cycle in random order and limits how often it plays by wall-clock time.
 */
#region Using Statements
using com.alremex.meat;
using com.alremex.meat.motion;
using com.galvetia.genericarcade;
#endregion

using System;
using System.Collections.Generic;
using System.Linq;

namespace com.alremex.jbj
{
	public partial class JBJGame : ArcadeGame
	{
        /// <summary>
        /// Private setters mean only JBJGame's own code can change these four properties; other
        /// code can only read them.
        /// </summary>
        public Sprite ClosestExtralife { get; private set; }
        public Sprite ClosestAmmo { get; private set; }
        public Sprite ClosestRocket { get; private set; }
        public Sprite ClosestHealth { get; private set; }

		/// <summary>
		/// Per-frame collision hook. It returns true in every state, so the switch only decides
		/// whether UpdateCamera runs, and that happens only during play.
		/// </summary>
		public override bool doCollisionDetection()
		{
			switch(state)
			{
                // The two mode-choice menus do no work and reach the shared return true, the same
                // outcome as the default branch.
                case STATE_CHOOSE_ARCADE_MODE:
                case STATE_CHOOSE_ALIENQUEST_DIFFICULTY:
                    break;
				case STATE_PLAY_GAMEPLAY:
					UpdateCamera();
		            break;
				default:
					return true;
			}
			return true;
		}
		
		/// <summary>
		/// The key is mapped to a game action once. Menu-like states pass on the raw key k, while
		/// gameplay acts on the mapped action.
		/// </summary>
		public override void keyPressed(int k)
        {
            int action = this.movie.getGameAction(k);
			switch(state)
			{
                // Any key ends the story screen. On the start credits, any key ends the state and
                // queues the masthead-end state as the next one.
                case (int)TitleState.Story:
                    EndStateControllers();
                    break;
                case (int)TitleState.StartCredits:
                    movie.EndStateGame();
                    movie.StateNext = CanvasJBJ.STATE_MASTHEAD_END;
                    break;
                // The arcade-mode menu and the upgrades screen each receive the raw key k
                // unmapped.
                case STATE_CHOOSE_ARCADE_MODE:
                    hud_lc.keyPressed(k);
                    break;
                case STATE_UPGRADES:
                    upgrades.keyPressed(k);
                    break;
                // Any key here starts the next-life scroll from the player's current x position,
                // loc[0].
                case STATE_GAME_START1:
                    InitStateNextLifeScroll(player.loc[0]);
                    break;
            case STATE_PLAY_GAMEPLAY:
                    // While the board is not carrying its rider, every gameplay key press is
                    // ignored, including fire and jump. keyReleased does not filter releases this
                    // way.
                    if(!board.CarryingRider)
                    {
                        return;
                    }
                    switch(action)
                    {
                        // Both right-move actions are handled the same way: full horizontal speed,
                        // then the thrust sound starts only if the board reports neither vertical
                        // nor horizontal thrust active at the moment of the check.
                        case JBJ_ACTION_MOVE_RIGHT:
                            // Every handled gameplay action sets IsFairGame on the player,
                            // whichever branch runs.
                            player.IsFairGame = true;
                            board.MaximiseHVelocity();
                            if(!board.VerticalThrustActive && !board.HorizontalThrustActive)
                            {
                                player.StartThrustSound();
                            }

                            break;
                        case ACTION_MOVE_RIGHT:
                            player.IsFairGame = true;
                            board.MaximiseHVelocity();
                            if(!board.VerticalThrustActive && !board.HorizontalThrustActive)
                            {
                                player.StartThrustSound();
                            }

                            break;
                        // Across and up share ThrustPressed(1), just as the release side sends
                        // both to ThrustReleased(1).
                        case JBJ_ACTION_MOVE_ACROSS:
                        case ACTION_MOVE_UP:
                            ThrustPressed(1);
                            player.IsFairGame = true;
                            break;
                        case JBJ_ACTION_FIRE:
                            FirePressed(1);
                            player.IsFairGame = true;
                            break;
                        case JBJ_ACTION_JETBOARD_JUMP:
                            JumpPressed(1);
                            player.IsFairGame = true;
                            break;
                    }
                    break;
			}
		}

        /// <summary>
        /// Release handling applies only during play and, unlike keyPressed, does not check whether
        /// the board carries its rider, so a release still reaches the board after the rider is
        /// gone. Jump has no release case.
        /// </summary>
        public override void keyReleased(int k)
        {
            int action = movie.getGameAction(k);
            switch(state)
            {
                case STATE_PLAY_GAMEPLAY:
                    switch(action)
                    {
                        // Both right-move actions release horizontal thrust identically, mirroring
                        // their identical press handling.
                        case JBJ_ACTION_MOVE_RIGHT:
                            board.HorizontalThrustReleased();
                            break;
                        case ACTION_MOVE_RIGHT:
                            board.HorizontalThrustReleased();
                            break;
                        case JBJ_ACTION_MOVE_ACROSS:
                        case ACTION_MOVE_UP:
                            ThrustReleased(1);
                            break;
                        case JBJ_ACTION_FIRE:
                            FireReleased(1);
                            break;
                    }
                    break;
            }
        }

		#region Overrides of ArcadeGame

        
        /// <summary>
        /// The instance override only delegates to the static loader, which can also run without a
        /// game instance.
        /// </summary>
        public override void loadSounds()
        {
            LoadSounds();
        }

        /// <summary>
        /// Guarded by sounds_loaded, so repeated calls return at once. The flag is set before any
        /// load, so if a load throws partway through, later calls do not retry it. Plain effects
        /// load first, then music, then the grouped players, which take the handles that were just
        /// loaded.
        /// </summary>
        public static void LoadSounds()
        {
            if(sounds_loaded)
            {
                return;
            }
            
            sounds_loaded = true;
            
            SFX_PISTOL = MEAT.Platform.MediaInterface.LoadSound("pistol");
            SFX_THRUST = MEAT.Platform.MediaInterface.LoadSound("thrust");
            SFX_ATTACK_WAVE = MEAT.Platform.MediaInterface.LoadSound("attack_wave");
            // This load and the board explosion pass an extra count to LoadSound (5 and 3); every
            // other effect uses the single-argument call.
            SFX_EXPLOSION_BASIC = MEAT.Platform.MediaInterface.LoadSound("explosion_basic", 5);
            SFX_ABDUCTION = MEAT.Platform.MediaInterface.LoadSound("abduction");
            SFX_MUTATION = MEAT.Platform.MediaInterface.LoadSound("mutation");
            SFX_JUMP_ATTACK = MEAT.Platform.MediaInterface.LoadSound("jump_attack");
            SFX_ADD_WARP_GATE = MEAT.Platform.MediaInterface.LoadSound("add_warp_gate");
            SFX_PICKUP_MINIAMMO = MEAT.Platform.MediaInterface.LoadSound("got_ammo1");
            SFX_PICKUP_AMMO = MEAT.Platform.MediaInterface.LoadSound("got_ammo2");
            SFX_PICKUP_MINIHEALTH = MEAT.Platform.MediaInterface.LoadSound("got_health1");
            SFX_PICKUP_HEALTH = MEAT.Platform.MediaInterface.LoadSound("got_health2");
            SFX_PICKUP_COIN_1 = MEAT.Platform.MediaInterface.LoadSound("got_coin1");

            // The 5-coin and 50-coin pickups reuse the 1-coin and 10-coin handles rather than
            // loading their own. The 1/5 and 10/50 pairs therefore sound alike, and only the
            // 100-coin pickup has a third sound.
            SFX_PICKUP_COIN_5 = SFX_PICKUP_COIN_1;
            SFX_PICKUP_COIN_10 = MEAT.Platform.MediaInterface.LoadSound("got_coin2");
            SFX_PICKUP_COIN_50 = SFX_PICKUP_COIN_10;
            SFX_PICKUP_COIN_100 = MEAT.Platform.MediaInterface.LoadSound("got_coin3");
            SFX_PICKUP_ROCKET = MEAT.Platform.MediaInterface.LoadSound("got_rocket");
            SFX_UNLOCK_WEAPON = MEAT.Platform.MediaInterface.LoadSound("unlock_weapon");
            SFX_PICKUP_BOARD = MEAT.Platform.MediaInterface.LoadSound("got_jetboard");
            SFX_PICKUP_BLOODSTAIN = MEAT.Platform.MediaInterface.LoadSound("got_bloodstain");
            SFX_PICKUP_LIFE = MEAT.Platform.MediaInterface.LoadSound("got_life");
            SFX_EXPLOSION_BOARD = MEAT.Platform.MediaInterface.LoadSound("explosion_board", 3);
            SFX_FREE_BABY = MEAT.Platform.MediaInterface.LoadSound("free_baby");
            SFX_BUBBLE = MEAT.Platform.MediaInterface.LoadSound("got_bubble");
            SFX_CHANGE_WEAPON = MEAT.Platform.MediaInterface.LoadSound("change_weapon");
            SFX_BABY_BONUS = MEAT.Platform.MediaInterface.LoadSound("baby_bonus");
            
            SFX_GENERIC_SWOOSH1 = MEAT.Platform.MediaInterface.LoadSound("generic_swoosh_1");
            
            SFX_BOUNCE_METAL_BRIGHT = MEAT.Platform.MediaInterface.LoadSound("bounce_metal_light");
            SFX_BOUNCE_METAL_DARK = MEAT.Platform.MediaInterface.LoadSound("bounce_metal_dark");
            SFX_BOUNCE_SOFT_BRIGHT = MEAT.Platform.MediaInterface.LoadSound("bounce_soft_light");
            SFX_BOUNCE_SOFT_DARK = MEAT.Platform.MediaInterface.LoadSound("bounce_soft_dark");
            SFX_BOUNCE_SOFT_RESONANT = MEAT.Platform.MediaInterface.LoadSound("bounce_soft_resonant");
            SFX_BOUNCE_ROCKET = MEAT.Platform.MediaInterface.LoadSound("bounce_rocket");

            SFX_LOST_LIFE = MEAT.Platform.MediaInterface.LoadSound("lost_life");
            SFX_SHOTGUN = MEAT.Platform.MediaInterface.LoadSound("shotgun");
            SFX_GATLING = MEAT.Platform.MediaInterface.LoadSound("gatling");
            SFX_BAITER = MEAT.Platform.MediaInterface.LoadSound("baiter");
            SFX_BIRTH = MEAT.Platform.MediaInterface.LoadSound("birth");
            SFX_OUT_OF_AMMO = MEAT.Platform.MediaInterface.LoadSound("out_of_ammo");
            
            SFX_MEGAMUTATION = MEAT.Platform.MediaInterface.LoadSound("megamutation");
            SFX_MUTATION_START = MEAT.Platform.MediaInterface.LoadSound("mutation_start");

            SFX_TAKE_DAMAGE_1 = MEAT.Platform.MediaInterface.LoadSound("take_damage_1");
            SFX_TAKE_DAMAGE_2 = MEAT.Platform.MediaInterface.LoadSound("take_damage_2");
            SFX_TAKE_DAMAGE_3 = MEAT.Platform.MediaInterface.LoadSound("take_damage_3");
            SFX_TAKE_DAMAGE_4 = MEAT.Platform.MediaInterface.LoadSound("take_damage_4");
            SFX_TAKE_DAMAGE_5 = MEAT.Platform.MediaInterface.LoadSound("take_damage_5");
            SFX_TAKE_DAMAGE_6 = MEAT.Platform.MediaInterface.LoadSound("take_damage_6");
            SFX_TAKE_DAMAGE_7 = MEAT.Platform.MediaInterface.LoadSound("take_damage_7");

            SFX_ENEMY_TAKE_DAMAGE_1 = MEAT.Platform.MediaInterface.LoadSound("enemy_take_damage_1");
            SFX_ENEMY_TAKE_DAMAGE_2 = MEAT.Platform.MediaInterface.LoadSound("enemy_take_damage_2");
            SFX_ENEMY_TAKE_DAMAGE_3 = MEAT.Platform.MediaInterface.LoadSound("enemy_take_damage_3");
            SFX_ENEMY_TAKE_DAMAGE_4 = MEAT.Platform.MediaInterface.LoadSound("enemy_take_damage_4");
            SFX_ENEMY_TAKE_DAMAGE_5 = MEAT.Platform.MediaInterface.LoadSound("enemy_take_damage_5");
            SFX_ENEMY_TAKE_DAMAGE_6 = MEAT.Platform.MediaInterface.LoadSound("enemy_take_damage_6");
            
            SFX_TERRAIN_COLLISION_1 = MEAT.Platform.MediaInterface.LoadSound("terrain_collision_1");
            SFX_TERRAIN_COLLISION_2 = MEAT.Platform.MediaInterface.LoadSound("terrain_collision_2");
            SFX_TERRAIN_COLLISION_3 = MEAT.Platform.MediaInterface.LoadSound("terrain_collision_3");
            SFX_TERRAIN_COLLISION_4 = MEAT.Platform.MediaInterface.LoadSound("terrain_collision_4");
            SFX_TERRAIN_COLLISION_5 = MEAT.Platform.MediaInterface.LoadSound("terrain_collision_5");
            SFX_TERRAIN_COLLISION_6 = MEAT.Platform.MediaInterface.LoadSound("terrain_collision_6");

            SFX_UI_BUZZ = MEAT.Platform.MediaInterface.LoadSound("ui_buzz");
            SFX_UI_FAIL = MEAT.Platform.MediaInterface.LoadSound("ui_fail");
            SFX_UI_FINGERCLICK = MEAT.Platform.MediaInterface.LoadSound("ui_fingerclick");
            SFX_UI_LONGSWOOSH_OUT = MEAT.Platform.MediaInterface.LoadSound("ui_longswoosh_out");
            SFX_UI_LONGZAP_OUT = MEAT.Platform.MediaInterface.LoadSound("ui_longzap_out");
            SFX_UI_SWOOSH_SHORT = MEAT.Platform.MediaInterface.LoadSound("ui_swoosh_short");
            SFX_UI_TSHK = MEAT.Platform.MediaInterface.LoadSound("ui_tshk");
            SFX_UI_UPGRADE = MEAT.Platform.MediaInterface.LoadSound("ui_upgrade");
            SFX_UI_WOBBLEBOARD = MEAT.Platform.MediaInterface.LoadSound("ui_wobbleboard");

            SFX_UI_ACTIVATE = MEAT.Platform.MediaInterface.LoadSound("ui_activate");

            SFX_MENU_CLANG = MEAT.Platform.MediaInterface.LoadSound("menu_clang");
            SFX_MENU_C6 = MEAT.Platform.MediaInterface.LoadSound("menu_c6");
            SFX_MENU_D6 = MEAT.Platform.MediaInterface.LoadSound("menu_d6");
            SFX_MENU_DS6 = MEAT.Platform.MediaInterface.LoadSound("menu_ds6");
            SFX_MENU_F6 = MEAT.Platform.MediaInterface.LoadSound("menu_f6");
            SFX_MENU_G6 = MEAT.Platform.MediaInterface.LoadSound("menu_g6");
            SFX_MENU_GS6 = MEAT.Platform.MediaInterface.LoadSound("menu_gs6");
            SFX_MENU_AS6 = MEAT.Platform.MediaInterface.LoadSound("menu_as6");
            SFX_MENU_C7 = MEAT.Platform.MediaInterface.LoadSound("menu_c7");
            SFX_MENU_D7 = MEAT.Platform.MediaInterface.LoadSound("menu_d7");
            SFX_MENU_DS7 = MEAT.Platform.MediaInterface.LoadSound("menu_ds7");
            SFX_MENU_F7 = MEAT.Platform.MediaInterface.LoadSound("menu_f7");
            SFX_MENU_G7 = MEAT.Platform.MediaInterface.LoadSound("menu_g7");

            SFX_COMBO_C1 = MEAT.Platform.MediaInterface.LoadSound("comboc1");
            SFX_COMBO_E1 = MEAT.Platform.MediaInterface.LoadSound("comboe1");
            SFX_COMBO_G1 = MEAT.Platform.MediaInterface.LoadSound("combog1");
            SFX_COMBO_C2 = MEAT.Platform.MediaInterface.LoadSound("comboc2");

            SFX_EXPLOSION_BOOMY_1 = MEAT.Platform.MediaInterface.LoadSound("explosion_boomy_1");
            SFX_EXPLOSION_BOOMY_2 = MEAT.Platform.MediaInterface.LoadSound("explosion_boomy_2");
            SFX_EXPLOSION_BOOMY_3 = MEAT.Platform.MediaInterface.LoadSound("explosion_boomy_3");
            SFX_EXPLOSION_BOOMY_4 = MEAT.Platform.MediaInterface.LoadSound("explosion_boomy_4");
            SFX_EXPLOSION_BOOMY_5 = MEAT.Platform.MediaInterface.LoadSound("explosion_boomy_5");
            SFX_EXPLOSION_BOOMY_6 = MEAT.Platform.MediaInterface.LoadSound("explosion_boomy_6");

            // Music is loaded through LoadMusic rather than LoadSound, into separate SONG_
            // handles.
            SONG_ENTER_LEVEL = MEAT.Platform.MediaInterface.LoadMusic("start_game");
            SONG_EXIT_LEVEL = MEAT.Platform.MediaInterface.LoadMusic("exit_level");
            SONG_PLAYER_TELEPORT_IN = MEAT.Platform.MediaInterface.LoadMusic("player_teleport_in");
            SONG_PLAYER_TELEPORT_OUT = MEAT.Platform.MediaInterface.LoadMusic("player_teleport_out");
            
            SONG_MAIN_THEME = MEAT.Platform.MediaInterface.LoadMusic("JBJ_Theme");
            SONG_BAITER_THEME = MEAT.Platform.MediaInterface.LoadMusic("JBJ_Tension");
            SONG_LOST_LIFE = MEAT.Platform.MediaInterface.LoadMusic("JBJ_Lost_Life");
            SONG_LEVEL_COMPLETE = MEAT.Platform.MediaInterface.LoadMusic("JBJ_Level_Complete");
            SONG_AMBIENCE = MEAT.Platform.MediaInterface.LoadMusic("JBJ_Ambience");
            SONG_UPGRADE_THEME = MEAT.Platform.MediaInterface.LoadMusic("JBJ_Spooky_Theme");
            

            // Seven damage sounds, played at most once every 200 ms. The group Volume multiplies
            // whatever volume the caller passes to Play.
            audio_take_damage = new RandomAudioPlayer(TimeSpan.FromMilliseconds(200));
            audio_take_damage.Volume = SFX_VOLUME_PLAYER_DAMAGE;
            audio_take_damage.Add(SFX_TAKE_DAMAGE_1);
            audio_take_damage.Add(SFX_TAKE_DAMAGE_2);
            audio_take_damage.Add(SFX_TAKE_DAMAGE_3);
            audio_take_damage.Add(SFX_TAKE_DAMAGE_4);
            audio_take_damage.Add(SFX_TAKE_DAMAGE_5);
            audio_take_damage.Add(SFX_TAKE_DAMAGE_6);
            audio_take_damage.Add(SFX_TAKE_DAMAGE_7);
            
            // Terrain hits are spaced further apart (500 ms) than the 200 ms used for the damage
            // sounds.
            audio_terrain_collision = new RandomAudioPlayer(TimeSpan.FromMilliseconds(500));
            audio_terrain_collision.Volume = SFX_VOLUME_TERRAIN_COLLISION;
            audio_terrain_collision.Add(SFX_TERRAIN_COLLISION_1);
            audio_terrain_collision.Add(SFX_TERRAIN_COLLISION_2);
            audio_terrain_collision.Add(SFX_TERRAIN_COLLISION_3);
            audio_terrain_collision.Add(SFX_TERRAIN_COLLISION_4);
            audio_terrain_collision.Add(SFX_TERRAIN_COLLISION_5);
            audio_terrain_collision.Add(SFX_TERRAIN_COLLISION_6);

            audio_enemy_take_damage = new RandomAudioPlayer(TimeSpan.FromMilliseconds(200));
            audio_enemy_take_damage.Volume = SFX_VOLUME_ENEMY_DAMAGE;
            audio_enemy_take_damage.Add(SFX_ENEMY_TAKE_DAMAGE_1);
            audio_enemy_take_damage.Add(SFX_ENEMY_TAKE_DAMAGE_2);
            audio_enemy_take_damage.Add(SFX_ENEMY_TAKE_DAMAGE_3);
            audio_enemy_take_damage.Add(SFX_ENEMY_TAKE_DAMAGE_4);
            audio_enemy_take_damage.Add(SFX_ENEMY_TAKE_DAMAGE_5);
            audio_enemy_take_damage.Add(SFX_ENEMY_TAKE_DAMAGE_6);

            // Twelve menu notes, added in rising order from C6 to G7, with Randomize set. The
            // volume is half the generic effect volume.
            audio_menu_synthtri = new SequencedAudioPlayer();
            
            audio_menu_synthtri.Add(SFX_MENU_C6);
            audio_menu_synthtri.Add(SFX_MENU_D6);
            audio_menu_synthtri.Add(SFX_MENU_DS6);
            audio_menu_synthtri.Add(SFX_MENU_F6);
            audio_menu_synthtri.Add(SFX_MENU_G6);
            audio_menu_synthtri.Add(SFX_MENU_GS6);
            audio_menu_synthtri.Add(SFX_MENU_AS6);
            audio_menu_synthtri.Add(SFX_MENU_C7);
            audio_menu_synthtri.Add(SFX_MENU_D7);
            audio_menu_synthtri.Add(SFX_MENU_DS7);
            audio_menu_synthtri.Add(SFX_MENU_F7);
            audio_menu_synthtri.Add(SFX_MENU_G7);
            audio_menu_synthtri.Randomize = true;
            audio_menu_synthtri.Volume = SFX_VOLUME_GENERIC * 0.5f;

            // Eight entries in a fixed order, with G1, E1 and C2 added more than once: C1 E1 G1 C2
            // G1 E1 G1 C2. Randomize is not set here, unlike the menu and explosion players.
            audio_combo = new SequencedAudioPlayer();
            audio_combo.Add(SFX_COMBO_C1);
            audio_combo.Add(SFX_COMBO_E1);
            audio_combo.Add(SFX_COMBO_G1);
            audio_combo.Add(SFX_COMBO_C2);
            audio_combo.Add(SFX_COMBO_G1);
            audio_combo.Add(SFX_COMBO_E1);
            audio_combo.Add(SFX_COMBO_G1);
            audio_combo.Add(SFX_COMBO_C2);

            // Volume and Randomize are set before the six explosion variants are added.
            audio_explosions_boomy = new SequencedAudioPlayer();
            audio_explosions_boomy.Volume = SFX_VOLUME_EXPLOSION;
            audio_explosions_boomy.Randomize = true;
            audio_explosions_boomy.Add(SFX_EXPLOSION_BOOMY_1);
            audio_explosions_boomy.Add(SFX_EXPLOSION_BOOMY_2);
            audio_explosions_boomy.Add(SFX_EXPLOSION_BOOMY_3);
            audio_explosions_boomy.Add(SFX_EXPLOSION_BOOMY_4);
            audio_explosions_boomy.Add(SFX_EXPLOSION_BOOMY_5);
            audio_explosions_boomy.Add(SFX_EXPLOSION_BOOMY_6);
        }

        /// <summary>
        /// Score reads as 0 during the quit confirmation and in the none state, whatever value is
        /// stored.
        /// </summary>
        public override int Score
        {
            get
            {
                if(state == STATE_QUIT_GAME_CONFIRMATION || state == STATE_NONE)
                {
                    return 0;
                }
                return score;
            }
            // Every set also pushes the value to the HUD. An extra life is granted only when this
            // one assignment moves the score from below next_extra_life to at or above it. During
            // play the life bubble appears at once; otherwise AddExtraLifeNextLevel defers it.
            set
            {
                            
                int previous_score = score;
                score = value;
                Hud.Score = value;
                if(previous_score < next_extra_life && score >= next_extra_life)
                {
                    if(state == STATE_PLAY_GAMEPLAY)
                    {
                        AddExtraLifeBubble();
                    }
                    else
                    {
                        AddExtraLifeNextLevel = true;
                    }
                    // The threshold then advances and the gap widens. With next_extra_life 10000,
                    // increment 10000 and increase 5000, later lives come at 20000 and then 35000.
                    // One assignment grants at most one life, even if it jumps past several
                    // thresholds.
                    next_extra_life += extra_life_increment;
                    extra_life_increment += extra_life_increment_increase;
                }
            }
        }

        public override void soundOn()
        {
        }

        /// <summary>
        /// Display a dialog asking if the game should leave the
        /// game to return to the main menu.
        /// </summary>
        public override bool quitToMainMenu()
        {
            // Only enters the confirmation state; false is returned without waiting for the
            // player's answer.
            initStateQuitGameConfirmation();
            return false;
        }

        /// <summary>
        /// Any read of Border throws NotImplementedException.
        /// </summary>
        public override Drawable Border
        {
            get
            {
                throw new NotImplementedException("No Border Defined");
            }
        }
		
        #endregion

        #region JBJGame-specific public static functions

        /// <summary>
        /// Tests one projectile against the shared Game instance. Outside play it does nothing and
        /// returns false; during play it returns true whatever was hit. Affiliations other than
        /// Good and Bad are not tested.
        /// </summary>
        public static bool doProjectileCollisionDetection(IProjectile p)
        {
            if(Game.state != STATE_PLAY_GAMEPLAY)
            {
                return false;
            }
            switch(p.Affiliation)
            {
                case Affiliation.Good:
                    // Walks the enemy linked list from Root through next and stops at the first
                    // IEnemy whose rectangle overlaps. One call therefore hits at most one enemy,
                    // even when several overlap, and list sprites that are not IEnemy are skipped.
                    for(Sprite enemy = World.Enemies.Root; enemy != null; enemy = enemy.next)
                    {
                        IEnemy e = enemy as IEnemy;
                        if(e != null && enemy.CollidesWithRect(p.Sprite))
                        {
                            e.CollidedWithProjectile(p);
                            break;
                        }
                    }
                    break;
                case Affiliation.Bad:
                    // PlayerCollisionsDisabled acts as a latch. The first overlapping call hits
                    // the player and sets it, later overlapping calls do nothing, and it is
                    // cleared once the projectile stops overlapping. A projectile that stays on
                    // the player for several frames hits once, and can hit again only after
                    // leaving and re-entering.
                    if(Game.player.CollidesWithRect(p.Sprite))
                    {
                        if(!p.PlayerCollisionsDisabled)
                        {
                            // Order: the player reacts first, then the projectile's own callback
                            // runs, then the latch is set.
                            Game.player.CollidedWithProjectile(p);
                            p.OnCollidedWithPlayer();
                            p.PlayerCollisionsDisabled = true;
                        }
                    }
                    else
                    {
                        p.PlayerCollisionsDisabled = false;
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Plays the click and the short swoosh together, at generic volume.
        /// </summary>
        public static void PlayGenericUIClick()
        {
            MEAT.Platform.MediaInterface.Play(SFX_UI_FINGERCLICK, 1, SFX_VOLUME_GENERIC);
            MEAT.Platform.MediaInterface.Play(SFX_UI_SWOOSH_SHORT, 1, SFX_VOLUME_GENERIC);
        }

        public static void PopIn(Sprite sprite)
        {
            // Scale grows from 0.25 to 1.25 over 8, then settles to 1.0 over 4, while opacity
            // rises from 0 to 1 over 12. Scale and fade therefore both span 8 + 4 = 12. Each tween
            // runs once, and the last tween in each chain carries Actions.Stop.
            Tween tween1 = new Tween(0.25, 1.25, 8, Tween.SmoothEaseIn);
            tween1.MaxIterations = 1;

            Tween tween_end = new Tween(1.25, 1.0, 4, Tween.SmoothEaseOut);
            tween_end.MaxIterations = 1;
            tween_end.Action = Actions.Stop;

            tween1.NextTween = tween_end;

            sprite.TweenScaleX(tween1);

            // Y needs its own tween objects, so both links are cloned and chained again; otherwise
            // the instances already handed to X would be shared.
            tween1 = tween1.Clone();
            tween_end = tween_end.Clone();
            tween1.NextTween = tween_end;
            sprite.TweenScaleY(tween1);

            tween1 = new Tween(0.0, 1.0, 12, Tween.Smooth2EaseOut);
            tween1.MaxIterations = 1;
            tween1.Action = Actions.Stop;

            sprite.TweenOpacity(tween1);
            
            // show runs after the opacity tween is set, and that tween starts at 0.
            sprite.show();
        }

        /// <summary>
        /// Shorthand for PopOut that also removes the sprite.
        /// </summary>
        public static void PopOut(Sprite sprite)
        {
            PopOut(sprite, true);
        }

        /// <summary>
        /// The reverse of PopIn, using pooled tweens: scale goes from 1.0 up to 1.25 over 4, then
        /// down to 0.25 over 8, while opacity fades from its current value, not from 1, to 0 over
        /// 12.
        /// </summary>
        public static void PopOut(Sprite sprite, bool remove)
        {
            Tween tween1 = Tween.FromPool(1.0, 1.25, 4, Tween.SmoothEaseIn);
            tween1.MaxIterations = 1;

            Tween tween_end = Tween.FromPool(1.25, 0.25, 8, Tween.SmoothEaseOut);
            tween_end.MaxIterations = 1;
            tween_end.Action = Actions.Stop;

            tween1.NextTween = tween_end;

            sprite.TweenScaleX(tween1);

            tween1 = tween1.Clone();
            tween_end = tween_end.Clone();
            tween1.NextTween = tween_end;
            sprite.TweenScaleY(tween1);

            tween1 = Tween.FromPool(sprite.Opacity, 0.0, 12, Tween.Smooth4EaseIn);
            tween1.MaxIterations = 1;
            tween1.Action = Actions.Stop;

            sprite.TweenOpacity(tween1);

            // decay uses the same 12 as the tween lengths. With remove false, the sprite stays in
            // the world at 0.25 scale and zero opacity.
            if(remove)
            {
                sprite.decay(12);
            }
        }

        public static Sprite AddDustCloud(float x, float y)
        {
            // Defaults: a frame rate of 4 and a speed of one eighth of SRC_GRAPHICS_SCALE.
            return AddDustCloud(x, y, 4, SRC_GRAPHICS_SCALE / 8f);
        }

        /// <summary>
        /// Builds a pooled dust sprite at (x, y), adds it to the world and gives it a vertical
        /// MoveBy motion. The sign of velocity is ignored: 2 and -2 both become -2, so every cloud
        /// moves the same vertical direction.
        /// </summary>
        public static Sprite AddDustCloud(float x, float y, int framerate, float velocity)
        {
            Sprite smoke = Sprite.FromPool(Actor.FromPool(Game.actor_dust_cloud));
            smoke.loc[0] = x;
            smoke.loc[1] = y;
            smoke.Actor.FrameRate = framerate;
            world.addSprite(smoke);
            MoveBy m = MoveBy.FromPool();
            m.Velocity = -System.Math.Abs(velocity);
            smoke.VMotion = m;
            return smoke;
        }

        #endregion

        #region JBJGame-specific private bloodstain functions

        /// <summary>
        /// Records the player's x, the lost cash, and the level row and column so UnstashBloodstain
        /// can rebuild the stain later; stashed_bloodstain marks the record as pending.
        /// </summary>
        private void StashBloodstain()
        {
            stashed_bloodstain_x = player.loc[0];
            stashed_bloodstain_cash = player.LostCash;
            stashed_bloodstain_levelrow = LevelRow;
            stashed_bloodstain_levelcol = LevelCol; 
            
            stashed_bloodstain = true;
        }

        /// <summary>
        /// Rebuilds the stain at the saved x, then resets the record to x -1 with zero cash, row
        /// and column, and clears the flag. The row and column are reset but not read here.
        /// </summary>
        private void UnstashBloodstain()
        {
            // The y of 0 is replaced at once: the bottom edge is set to GROUND, then
            // PositionOverTerrain places the sprite over the terrain at that x.
            AddBloodstain(stashed_bloodstain_x, 0, stashed_bloodstain_cash);
            sprite_bloodstain.CBottom = GROUND;
            PositionOverTerrain(sprite_bloodstain);
        
            stashed_bloodstain_x = -1;
            stashed_bloodstain_cash = 0;
            stashed_bloodstain_levelrow = 0;
            stashed_bloodstain_levelcol = 0;

            stashed_bloodstain = false;
        }

        /// <summary>
        /// Creates the pickup with new rather than from the sprite pool and stores it in
        /// sprite_bloodstain, replacing any earlier reference. The PICKUP_BLOODSTAIN ID is what
        /// doCollisionDetection(Sprite) matches, and the cash travels with the sprite as the
        /// PROP_BLOODSTAIN_CASH property.
        /// </summary>
        private void AddBloodstain(float x, float y, int cash)
        {
            sprite_bloodstain = new Sprite(Actor.FromPool(actor_player_stun_hold));
            sprite_bloodstain.loc[0] = x;
            sprite_bloodstain.loc[1] = y;
            sprite_bloodstain.channel = CHANNEL_PLAYER;
            sprite_bloodstain.ID = PICKUP_BLOODSTAIN;
            sprite_bloodstain.observer = this;
            
            sprite_bloodstain.setProperty(PROP_BLOODSTAIN_CASH, cash);

            World.Pickups.addSprite(sprite_bloodstain);

            // player may be null here, so the flip is copied only when a player exists.
            if(player != null)
            {
                sprite_bloodstain.FlipHorizontal = player.FlipHorizontal;
            }
        }
        
        /// <summary>
        /// Adds the stored cash, shows the message, kills the sprite, spawns the pickup effect at
        /// its position and plays two sounds.
        /// </summary>
        private void GotBloodstain(Sprite bloodstain)
        {
            Cash += bloodstain.getProperty(PROP_BLOODSTAIN_CASH);

            this.Message.Display("cash recovered", 120, 20);
            bloodstain.kill();
            Explosions.GotBloodstain(bloodstain.loc[0], bloodstain.loc[1]);
            MEAT.Platform.MediaInterface.Play(SFX_PICKUP_BLOODSTAIN, 1, SFX_VOLUME_GENERIC);
            MEAT.Platform.MediaInterface.Play(SFX_PICKUP_COIN_100, 1, SFX_VOLUME_GENERIC);
        }
        
        /// <summary>
        /// Kills the current stain with a board explosion at its position and drops the reference,
        /// so a second call does nothing.
        /// </summary>
        public void RemoveBloodstain()
        {
            if(sprite_bloodstain != null)
            {
                sprite_bloodstain.kill();
                Explosions.BoardExplosion(sprite_bloodstain.loc[0], sprite_bloodstain.loc[1]);
                sprite_bloodstain = null;
            }
        }

        #endregion

        #region Overrides of Game

        public override bool doCollisionDetection(Sprite sprite)
        {
            // Bloodstains are handled here and never passed to base; every other ID goes to the
            // base handler. A stain is collected when it touches the player, the board or the
            // pickup detector, but not while the player is dead, and true is returned either way.
            switch(sprite.ID)
            {
                case PICKUP_BLOODSTAIN:
                    if(!player.IsDead)
                    {
                        if(sprite.CollidesWithRect(player) ||
                           sprite.CollidesWithRect(player.Board) ||
                           sprite.CollidesWithRect(player.pickup_detector))
                        {
                            GotBloodstain(sprite);
                        }
                    }
                    return true; // terminate collision detection
            }
            return base.doCollisionDetection(sprite);
        }

        /// <summary>
        /// Turns the deaths of certain sprites into state changes. An item-select sprite starts a
        /// new game. A dead scavenger opens the upgrade screen if the HUD has an upgrade selected;
        /// otherwise it calls setTimedEvent(PRIORITY_SAVIOR, 4) and enters the lost-life scroll. A
        /// dead rocket always takes that second path.
        /// </summary>
        public override void spriteDied(Sprite sprite)
        {
            switch(sprite.ID)
            {
                case ITEMSELECT:
                    NewGameImpl();
                    break;
                case ENEMY_SCAV_DEAD:
                    if(hud_lc.UpgradeSelected)
                    {
                        InitStateUpgrades();
                    }
                    else
                    {
                        setTimedEvent(PRIORITY_SAVIOR, 4);
                        state = STATE_LOST_LIFE_SCROLL;
                    }
                    break;
                case ENEMY_ROCKET_DEAD:
                    setTimedEvent(PRIORITY_SAVIOR, 4);
                    state = STATE_LOST_LIFE_SCROLL;
                    break;
                // Sprites with no ID are ignored and are not passed to base.
                case Sprite.NO_ID:
                    break;
                default:
                    base.spriteDied(sprite);
                    break;
            }
        }

        #endregion

        public Camera Camera { get; set; }
    }

    /// <summary>
    /// Shuffle-bag player: list holds every added handle and to_play holds those not yet played in
    /// this cycle, so each entry plays once before any repeats.
    /// </summary>
    public class RandomAudioPlayer
    {
        List<int> list;
        List<int> to_play;
        /// <summary>
        /// Handle of the most recent sound, used to avoid an immediate repeat when a cycle
        /// restarts. It starts at 0.
        /// </summary>
        int last_played;
        public RandomAudioPlayer(TimeSpan min_interval)
        {
            list = new List<int>();
            to_play = new List<int>();
            Volume = JBJGame.SFX_VOLUME_GENERIC;
            timespan_min_interval = min_interval;
            // DateTime.MinValue lets the first Play pass the interval check.
            time_last_played = DateTime.MinValue;
        }
        /// <summary>
        /// Refills to_play with one copy of each entry in list, duplicates included.
        /// </summary>
        private void StartAgain()
        {
            to_play.Clear();
            for(int i=0;i<list.Count;i++)
            {
                to_play.Add(list[i]);
            }
        }
        /// <summary>
        /// Adds to both lists, so a sound added mid-cycle can still play in the current cycle.
        /// </summary>
        public void Add(int i)
        {
            list.Add(i);
            to_play.Add(i);
        }
        public void Play()
        {
            Play(1f);
        }
        TimeSpan timespan_min_interval;
        DateTime time_last_played;
        public void Play(float volume)
        {
            // Calls closer together than the minimum interval are dropped silently, and the clock
            // resets only when a call gets through. With 200 ms, calls at 0, 150 and 250 ms play
            // at 0 and 250.
            if(DateTime.Now - time_last_played < timespan_min_interval)
            {
                return;
            }
            time_last_played = DateTime.Now;

            int i;
            // When the cycle is used up, the bag is refilled and the draw repeats until the pick
            // differs from last_played, unless only one entry exists. With A, B and C, and C
            // played last, the new cycle starts with A or B.
            if(to_play.Count == 0)
            {
                StartAgain();
                do
                {
                    i = to_play[Movie.randRange(to_play.Count)];
                }
                while(i == last_played && to_play.Count > 1);
            }
            else
            {
                i = to_play[Movie.randRange(to_play.Count)];
            }
            // The caller's volume is scaled by the player's own Volume; Play() passes 1, so Volume
            // alone applies.
            MEAT.Platform.MediaInterface.Play(i, 1, volume * Volume);
            // List.Remove drops only the first matching entry, so a handle added twice stays in
            // the bag for a second draw.
            to_play.Remove(i);
            last_played = i;
        }
        public float Volume
        {
            get;
            set;
        }
    }
}
