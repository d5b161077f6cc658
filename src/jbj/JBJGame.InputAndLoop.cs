/*
 * Builds the player, board, effect and HUD actors from sprite sheets, and turns controller and
 * touch input into jet-board thrust, gravity, brake, jump and fire calls. It also scores enemy
 * kills and runs the per-frame loop. A kill flows through GotEnemy: the combo is updated from the
 * time since the last kill, then ConvertEnemyToCash and AddEnemyBones spawn coins and bones, each
 * fanned out from the static scratch vector MEATVector.Unit. Both spawners overwrite that vector,
 * so no caller can rely on its value afterwards. The loop runs only in state 1 (play) and state 3
 * (next-life scroll), and hands off to a debug dialog (state 16) whenever debug text is pending.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;

using com.alremex.meat;
using com.alremex.generic;
using com.galvetia.genericarcade;

namespace com.alremex.jbj
{
    public partial class JBJGame : ArcadeGame
    {
        /// <summary>
        /// Loads the player sheet once and cuts every player, board, muzzle-flash and dust actor
        /// from it, then the health bar actors from a second sheet. Each actor gets
        /// SRC_GRAPHICS_SCALE so sheet coordinates stay in source pixels.
        /// </summary>
        public void InitPlayerActors() {
            com.alremex.meat.Image image_player = com.alremex.meat.Movie.CreateImage("18px/player.png", false);
            
            // Holds the three surf actors; the landing actors below hand over to element 0.
            actor_player_surf = new com.alremex.meat.Actor[3];
            com.alremex.meat.MEATRectangle bounds;
            int x = 0;

            // One collision rectangle shared by the surf, jump, land and fall actors. Its offsets
            // and size are source pixels multiplied by the scale, so the hitbox grows with the
            // art.
            bounds = new MEATRectangle(-5 * SRC_GRAPHICS_SCALE, -1 * SRC_GRAPHICS_SCALE, 9 * SRC_GRAPHICS_SCALE, 12 * SRC_GRAPHICS_SCALE);
            actor_dust_cloud = new com.alremex.meat.Actor(image_player, 168, 0, 8, 8, 8, Directions.Vertical, PRIORITY_MIN);
            actor_dust_cloud.Scale = SRC_GRAPHICS_SCALE;
            actor_dust_cloud.FrameRate = 4;
            actor_dust_cloud.MaxSequences = 1;
            actor_dust_particle_2 = new com.alremex.meat.Actor(image_player, 166, N_PICKUPS, 2, 2, 4, Directions.Vertical, PRIORITY_MIN);
            actor_dust_particle_2.Scale = SRC_GRAPHICS_SCALE;
            actor_dust_particle_2.FrameRate = 2;

            // The three surf actors are cut side by side: x starts at 0 and advances by N_PICKUPS
            // per pass, giving columns 0, N_PICKUPS and 2*N_PICKUPS. Each actor is frozen once
            // configured.
            for (int n = 0; n < 3; n++) {
                actor_player_surf[n] = new com.alremex.meat.Actor(image_player, x, 0, N_PICKUPS, N_PICKUPS, 3, Directions.Vertical, PRIORITY_MIN);
                actor_player_surf[n].Scale = SRC_GRAPHICS_SCALE;
                actor_player_surf[n].FrameRate = 4;
                actor_player_surf[n].Mode = 1;
                actor_player_surf[n].CollisionBounds = bounds;
                actor_player_surf[n].freeze();
                x += N_PICKUPS;
            }
            actor_player_jump_up = new com.alremex.meat.Actor(image_player, SRC_BG_TILE_SIZE, 0, N_PICKUPS, N_PICKUPS, 3, Directions.Horizontal, 3);
            actor_player_jump_up.Scale = SRC_GRAPHICS_SCALE;
            actor_player_jump_up.FrameRate = 4;
            actor_player_jump_up.CollisionBounds = bounds;
            actor_player_jump_up.MaxSequences = 1;
            actor_player_jump_hold = new com.alremex.meat.Actor(image_player, SRC_BG_TILE_SIZE, N_PICKUPS, N_PICKUPS, N_PICKUPS, 3, Directions.Horizontal, 3);
            actor_player_jump_hold.Scale = SRC_GRAPHICS_SCALE;
            actor_player_jump_hold.FrameRate = 4;
            actor_player_jump_hold.CollisionBounds = bounds;
            actor_player_jump_hold.Mode = 1;
            // Links jump_up, which plays a single sequence, to jump_hold as its NextActor. The
            // landing actors below use the same link back to surf[0].
            actor_player_jump_up.NextActor = actor_player_jump_hold;
            // Built with the parameterless constructor, so it has no image or frames of its own.
            actor_player_jump_down = new com.alremex.meat.Actor();
            actor_player_land = new com.alremex.meat.Actor(image_player, 96, 48, N_PICKUPS, N_PICKUPS, 3);
            actor_player_land.Scale = SRC_GRAPHICS_SCALE;
            actor_player_land.FrameRate = 4;
            actor_player_land.MaxSequences = 1;
            actor_player_land.NextActor = actor_player_surf[0];
            // Appends two extra drawables after the land animation: its own frame 1, then the
            // first frame of surf[0].
            actor_player_land.addDrawable(actor_player_land.getFrame(1));
            actor_player_land.addDrawable(actor_player_surf[0].getFrame(0));
            actor_player_land.CollisionBounds = bounds;
            actor_player_land_short = new com.alremex.meat.Actor(image_player, 0, N_PICKUPS, N_PICKUPS, N_PICKUPS, 2, Directions.Vertical, PRIORITY_MIN);
            actor_player_land_short.Scale = SRC_GRAPHICS_SCALE;
            actor_player_land_short.FrameRate = 4;
            actor_player_land_short.MaxSequences = 1;
            actor_player_land_short.NextActor = actor_player_surf[0];
            // Unlike the other landing actors, the short landing repeats its own frame 0 as an
            // extra drawable.
            actor_player_land_short.addDrawable(actor_player_land_short.getFrame(0));
            actor_player_land_short.CollisionBounds = bounds;
            actor_player_land_shorter = new com.alremex.meat.Actor(image_player, 0, N_PICKUPS, N_PICKUPS, N_PICKUPS, 1);
            actor_player_land_shorter.Scale = SRC_GRAPHICS_SCALE;
            actor_player_land_shorter.FrameRate = 4;
            actor_player_land_shorter.MaxSequences = 1;
            actor_player_land_shorter.NextActor = actor_player_surf[0];
            actor_player_land_shorter.CollisionBounds = bounds;
            actor_player_fall = new com.alremex.meat.Actor(image_player, 0, SRC_BG_TILE_SIZE, N_PICKUPS, N_PICKUPS, 8, Directions.Horizontal, 6);
            actor_player_fall.Scale = SRC_GRAPHICS_SCALE;
            actor_player_fall.FrameRate = 4;
            actor_player_fall.CollisionBounds = bounds;
            actor_player_stun_hold = new com.alremex.meat.Actor(image_player, 48, 96, N_PICKUPS, N_PICKUPS, 4);
            actor_player_stun_hold.Scale = SRC_GRAPHICS_SCALE;
            actor_player_stun_hold.FrameRate = 2;
            // The stun actor gets its own rectangle instead of the shared one; its y offset is a
            // plain -5, not multiplied by the scale.
            actor_player_stun_hold.CollisionBounds = new MEATRectangle(0 - 6 * SRC_GRAPHICS_SCALE,-5,12*SRC_GRAPHICS_SCALE,8*SRC_GRAPHICS_SCALE);
            actor_player_tweetybirds = new com.alremex.meat.Actor(image_player, 144, N_PICKUPS, STATE_UPGRADE_EQUPMENT, 3, 8, Directions.Horizontal, 2);
            actor_player_tweetybirds.Scale = SRC_GRAPHICS_SCALE;
            actor_player_tweetybirds.FrameRate = 2;
            actor_board = new com.alremex.meat.Actor(image_player, 144, 0, N_PICKUPS, 8, 2, Directions.Vertical, PRIORITY_MIN);
            actor_board.Scale = SRC_GRAPHICS_SCALE;
            actor_board.FrameRate = 4;
            // Reassigning the local variable creates a new rectangle, so actors that already
            // received the earlier one are unaffected.
            bounds = new MEATRectangle(-9 * SRC_GRAPHICS_SCALE, 0 - 1 * SRC_GRAPHICS_SCALE, STATE_TRANSITION * SRC_GRAPHICS_SCALE, 3 * SRC_GRAPHICS_SCALE);
            actor_board.CollisionBounds = bounds;
            actor_board_rocket = new com.alremex.meat.Actor(image_player, 162, SRC_BG_TILE_SIZE, N_PICKUPS, 12, 5, Directions.Vertical, PRIORITY_MIN);
            actor_board_rocket.Scale = SRC_GRAPHICS_SCALE;
            actor_board_rocket.FrameRate = 4;
            // The rocket board has a taller box, 18 source pixels centred on its origin, in place
            // of the flat board box.
            bounds = new MEATRectangle(-9 * SRC_GRAPHICS_SCALE, -9 * SRC_GRAPHICS_SCALE, STATE_TRANSITION * SRC_GRAPHICS_SCALE, 18 * SRC_GRAPHICS_SCALE);
            actor_board_rocket.CollisionBounds = bounds;
            bounds = new MEATRectangle(-9 * SRC_GRAPHICS_SCALE, 0 - SRC_GRAPHICS_SCALE*6, STATE_TRANSITION * SRC_GRAPHICS_SCALE, 9 * SRC_GRAPHICS_SCALE);
            actor_board_booty = new com.alremex.meat.Actor(image_player, 144, 16, N_PICKUPS, 8, 1, Directions.Vertical, PRIORITY_MIN);
            actor_board_booty.Scale = SRC_GRAPHICS_SCALE;

            // The back and front blast actors are cut from the same columns 18 pixels wide, 9
            // frames each, one row apart, and play a single sequence.
            actor_board_blast_back = new com.alremex.meat.Actor(image_player, 0, 120, 18, N_PICKUPS, 9);
            actor_board_blast_back.Scale = SRC_GRAPHICS_SCALE;
            actor_board_blast_back.FrameRate = 4;
            actor_board_blast_back.MaxSequences = 1;
            actor_board_blast_front = new com.alremex.meat.Actor(image_player, 0, 144, 18, N_PICKUPS, 9);
            actor_board_blast_front.Scale = SRC_GRAPHICS_SCALE;
            actor_board_blast_front.FrameRate = 4;
            actor_board_blast_front.MaxSequences = 1;

            actor_pistol_muzzleflash = new com.alremex.meat.Actor(image_player, 176, N_PICKUPS, 8, 8, 6, Directions.Vertical, PRIORITY_MIN);
            actor_pistol_muzzleflash.Scale = SRC_GRAPHICS_SCALE;
            actor_pistol_muzzleflash.MaxSequences = 1;
            actor_shotgun_muzzleflash = new com.alremex.meat.Actor(image_player, 184, 16, 16, 16, 3, Directions.Vertical, PRIORITY_MIN);
            actor_shotgun_muzzleflash.Scale = SRC_GRAPHICS_SCALE;
            actor_shotgun_muzzleflash.FrameRate = 1;
            actor_shotgun_muzzleflash.MaxSequences = 1;

            // The HUD actors come from the health bar sheet; the bar is frozen and the digits
            // actor holds 10 frames.
            com.alremex.meat.Image image_hud = com.alremex.meat.Movie.CreateImage("18px/healthbar.png", false);
            actor_healthbar = new com.alremex.meat.Actor(image_hud, 0, 0, 19, 6, 16, Directions.Vertical, PRIORITY_MIN);
            actor_healthbar.Scale = SRC_GRAPHICS_SCALE;
            actor_healthbar.freeze();
            actor_healthbar_digits = new com.alremex.meat.Actor(image_hud, 0, 96, 5, 7, 10, Directions.Horizontal, 4);
            actor_healthbar_digits.Scale = SRC_GRAPHICS_SCALE;
        }

        /// <summary>
        /// Clears the three static bubble generators on Pickup, re-initialises the Actor, Sprite,
        /// MoveBy and Tween pools with the UPDATE flag, then creates the Hud and Message sprites
        /// and adds them. The pools are set up before those two sprites are created.
        /// </summary>
        public void InitSprites() {
            Pickup.pgen_bubbles3 = null;
            Pickup.pgen_bubbles4 = null;
            Pickup.pgen_bubbles7 = null;
            com.alremex.meat.Actor.InitializePool(UPDATE);
            com.alremex.meat.Sprite.InitializePool(UPDATE);
            com.alremex.meat.motion.MoveBy.InitializePool(UPDATE);
            com.alremex.meat.Tween.InitializePool(UPDATE);
            hud = new Hud();
            addSprite(hud);

            Message = new Message();
            addSprite(Message);
        }

        public int LevelRow { get; private set; }
        public int LevelCol { get; private set; }

        public List<IUpgradeable> Upgradeables {
            get {
                return upgradeables;
            }
        }

        public static bool SleepNextFrame { get; set; }

        /// <summary>
        /// The setter pushes the new amount into PlayerState and, when a Hud exists, into its
        /// display. The null check lets Cash be set before InitSprites has created the hud.
        /// </summary>
        public int Cash {
            get {
                return cash;
            }
            set {
                cash = value;
                PlayerState.Cash = value;
                if (Hud != null) {
                    Hud.Cash = value;
                }
            }
        }

        public bool BackBuffer { get; set; }

        public static World World {
            get {
                return world;
            }
        }

        public static JBJGame Game {
            get {
                return game;
            }
        }

        /// <summary>
        /// Created and added as a sprite by InitSprites; GotEnemy shows combo text through it.
        /// </summary>
        public Message Message { get; set; }

        public bool AddBoardBlastAtNextUpdate { get; set; }

        /// <summary>
        /// Acts only in CONTROL_MODE 1. The thrust sound starts only when neither thrust axis was
        /// active, so a second press while thrusting does not restart it.
        /// </summary>
        public void ThrustPressed(int input) {
            if (CONTROL_MODE == 1) {
                if (!board.VerticalThrustActive && !board.HorizontalThrustActive) {
                    player.StartThrustSound();
                }
                board.EnableVThrust();
                board.ThrustVertical();
            }
        }

        /// <summary>
        /// Stops the thrust sound only when horizontal thrust is not still running. It does not
        /// switch vertical thrust off.
        /// </summary>
        public void ThrustReleased(int input) {
            if (CONTROL_MODE == 1) {
                if (!board.HorizontalThrustActive) {
                    MEAT.Platform.MediaInterface.Stop(SFX_THRUST);
                }
            }
        }

        /// <summary>
        /// A jump needs at least one rocket and a rider on the board. The decrement goes through
        /// the Rockets property, so the hud updates too. With one rocket left, the press drops the
        /// count to 0 and later presses are ignored.
        /// </summary>
        public void JumpPressed(int input) {
            if (n_rockets <= 0 || !board.CarryingRider) {
                return;
            }
            Rockets--;
            board.InitJump();
        }

        /// <summary>
        /// With ammo left the weapon fires. With none, the default weapon only reports OutOfAmmo,
        /// while any other weapon makes the player switch back to the default one.
        /// </summary>
        public void FirePressed(int input) {
            if (board.Weapon.Ammo > 0) {
                board.Weapon.FirePressed();
            }
            else {
                if (board.Weapon == JetBoard.DefaultWeapon) {
                    board.Weapon.OutOfAmmo();
                }
                else {
                    Game.player.SwitchToDefaultWeapon();
                }
            }
        }

        public void FireReleased(int input) {
            board.Weapon.FireReleased();
        }

        /// <summary>
        /// The order matters: difficulty is removed and the level-complete check runs first, then
        /// the combo is updated, and only then are score and cash computed with the new combo. The
        /// cast to Sprite is dereferenced without a check, so every enemy passed in must be a
        /// Sprite.
        /// </summary>
        public void GotEnemy(IEnemy enemy) {
            Sprite sprite_enemy = enemy as Sprite;
            if (enemy.Definition != null) {
                CurrentDifficulty -= enemy.Definition.Difficulty;
            }
            if (enemy.MustBeDestroyedToClearLevel) {
                CheckForLevelComplete();
            }
            // A kill after more than timespan_combo_timeout since the previous one resets the
            // combo to 1 and silences the combo audio. A faster kill increments the combo and
            // shows "combo xN".
            if (DateTime.Now - time_last_enemy_destroyed > timespan_combo_timeout) {
                combo = 1;
                audio_combo.Reset();
            }
            else {
                combo++;
                audio_combo.Play();
                Message.Display("combo x" + combo, 120, PRIORITY_COMBO);
                AddComboDigits(sprite_enemy.loc[0], sprite_enemy.loc[1], combo);
            }
            // The timestamp is written only after the comparison above, so each kill is measured
            // against the previous kill.
            time_last_enemy_destroyed = DateTime.Now;
            // Points are Difficulty * 10 * combo. For example, an enemy of difficulty 3 killed as
            // the second in a combo scores 3 * 10 * 2 = 60, and the same figure floats up from the
            // enemy's top.
            Score += enemy.Difficulty * 10 * combo;
            ConvertEnemyToCash(enemy);
            AddEnemyBones(enemy);
            AddFloatingDigits(sprite_enemy.loc[0], sprite_enemy.CTop, enemy.Difficulty * 10 * combo);
        }

        /// <summary>
        /// Casts the enemy to Sprite and passes along its own skull frame index and bone count.
        /// </summary>
        public void AddEnemyBones(IEnemy enemy) {
            AddEnemyBones(enemy as Sprite, enemy.SkullIndex, enemy.NBones);
        }

        /// <summary>
        /// Clears the shared bones list, spawns one skull plus n_bones random bones at the enemy
        /// position, and adds each one to the front or back bone layer at random. The list always
        /// ends with the skull at index 0.
        /// </summary>
        public void AddEnemyBones(Sprite sprite_enemy, int skull_index, int n_bones) {
            bones.Clear();
            EnemyBones skull = new EnemyBones(actor_enemy_skulls[skull_index]);
            if (Movie.randRange(2) == 0) {
                skull.FlipHorizontal = true;
            }
            skull.loc[0] = sprite_enemy.loc[0];
            skull.loc[1] = sprite_enemy.loc[1];
            skull.VMotion.Velocity = SRC_GRAPHICS_SCALE / 2f - Movie.randRangeFloat(SRC_GRAPHICS_SCALE);
            if (Movie.randRange(2) == 0) {
                world.BonesFront.addSprite(skull);
            }
            else {
                world.BonesBack.addSprite(skull);
            }
            PopIn(skull);
            bones.Add(skull);

            for (int n = 0; n < n_bones; n++)
            {
                EnemyBones bone = new EnemyBones(actor_enemy_bones[Movie.randRange(actor_enemy_bones.Length)]);
                bone.loc[0] = sprite_enemy.loc[0];
                bone.loc[1] = sprite_enemy.loc[1];

                // Before the fan, the bone's horizontal speed is taken from the enemy's HMotion.
                // If the enemy has none but is a Rider, HVelocity is used, and otherwise only the
                // random term.
                if (sprite_enemy.HMotion != null) {
                    bone.HMotion.Velocity = sprite_enemy.HMotion.Velocity;
                    bone.HMotion.Velocity += (Movie.randRangeFloat(SRC_GRAPHICS_SCALE / 2f) + SRC_GRAPHICS_SCALE / 3f);
                }
                else if (sprite_enemy is Rider) {
                    Rider rider = sprite_enemy as Rider;
                    bone.HMotion.Velocity = rider.HVelocity;
                    bone.HMotion.Velocity += (Movie.randRangeFloat(SRC_GRAPHICS_SCALE / 2f) + SRC_GRAPHICS_SCALE / 3f);
                }
                else {
                    bone.HMotion.Velocity = Movie.randRangeFloat(SRC_GRAPHICS_SCALE / 2f) + SRC_GRAPHICS_SCALE / 3f;
                }
                bone.VMotion.Velocity = SRC_GRAPHICS_SCALE / 2f - Movie.randRangeFloat(SRC_GRAPHICS_SCALE);
                if (Movie.randRange(2) == 0) {
                    world.BonesFront.addSprite(bone, 0);
                }
                else {
                    world.BonesBack.addSprite(bone, 0);
                }
                PopIn(bone);
                bones.Add(bone);
            }

            // After the increment, n_bones equals bones.Count (the skull plus the bones), so the
            // fan loop below visits every entry.
            n_bones++;
            float deg = 10f;
            float magnitude = SRC_GRAPHICS_SCALE;
            // The fan starts from the unit vector (0, -1). An even count starts at -2.5 with a
            // first step of 20; an odd count starts at +2.5 with a first step of 10.
            MEATVector.Unit[0] = 0;
            MEATVector.Unit[1] = -1;
            float deg_offset = 0;
            if (n_bones % 2 == 0) {
                deg_offset = 0 - deg / 4;
                deg *= 2;
            }
            else {
                deg_offset = deg / 4;
            }
            MEATVector.Unit.Rotate(deg_offset);
            // Assigns the launch velocity of every entry, skull included. After each entry the
            // vector rotates by deg, then deg grows by 10 in magnitude and flips sign, so entries
            // alternate sides. For 3 entries the angles are 2.5, 12.5 and -7.5.
            for(int n = 0; n < n_bones; n++) {
                EnemyBones bone = bones[n];
                bone.loc[0] = sprite_enemy.loc[0];
                bone.loc[1] = sprite_enemy.loc[1];
                bone.HMotion.Velocity = magnitude * MEATVector.Unit[0];
                bone.VMotion.Velocity = magnitude * MEATVector.Unit[1];
                // Adds a random horizontal jitter scaled by SRC_GRAPHICS_SCALE on top of the fan
                // direction.
                bone.HMotion.Velocity += (Movie.randRangeFloat(0.5f) - 1) * SRC_GRAPHICS_SCALE;
                MEATVector.Unit.Rotate(deg);
                if (deg > 0) {
                    deg += 10;
                }
                else {
                    deg -= 10;
                }
                deg = 0 - deg;
            }
        }

        /// <summary>
        /// The coin total is CashValue * combo, split greedily into denominations: CHANNEL_GROUND
        /// (frame 16), then 50, 10 and 5 (frames 4, 5 and 6), then 1 (frame 7). For a total below
        /// CHANNEL_GROUND, 17 becomes coins of 10, 5, 1 and 1. A total of zero or less produces no
        /// coins.
        /// </summary>
        private void ConvertEnemyToCash(IEnemy enemy) {
            Sprite sprite_enemy = enemy as Sprite;
            int n_added = 0;
            int value_enemy = enemy.CashValue * combo;
            coins.Clear();
            while(n_added < value_enemy) {
                int chunk = value_enemy - n_added;
                short frame_id;
                if (chunk >= CHANNEL_GROUND) {
                    frame_id = 16;
                    n_added += CHANNEL_GROUND;
                }
                else if (chunk >= 50) {
                    frame_id = 4;
                    n_added += 50;
                }
                else if (chunk >= 10) {
                    frame_id = 5;
                    n_added += 10;
                }
                else if (chunk >= 5) {
                    frame_id = 6;
                    n_added += 5;
                }
                else {
                    frame_id = 7;
                    n_added++;
                }
                Coin coin = new Coin(frame_id);
                coins.Add(coin);
            }
            int n_pieces = coins.Count;
            float deg = 15f;
            float magnitude = SRC_GRAPHICS_SCALE;
            MEATVector.Unit[0] = 0;
            MEATVector.Unit[1] = -1;
            float deg_offset = 0;
            // An even coin count starts at -15 with a first step of 30; an odd count starts
            // straight along (0, -1) with a step of 15. Each step then grows by 15 and flips sign.
            // Four coins land at -15, 15, -30 and 30, which is symmetric about the start.
            if (n_pieces % 2 == 0) {
                deg_offset = 0 - deg;
                deg *= 2;
            }
            else {
                deg_offset = 0;
            }
            MEATVector.Unit.Rotate(deg_offset);
            for (int n = 0; n < n_pieces; n++) {
                Sprite coin = coins[n];
                coin.loc[0] = sprite_enemy.loc[0];
                coin.loc[1] = sprite_enemy.loc[1];
                // Each coin goes into the Pickups layer and pops in before its velocities are
                // assigned.
                world.Pickups.addSprite(coin);
                PopIn(coin);
                coin.HMotion.Velocity = magnitude * MEATVector.Unit[0];
                coin.VMotion.Velocity = magnitude * MEATVector.Unit[1];
                coin.HMotion.Velocity += (Movie.randRangeFloat(0.5f) - 1) * SRC_GRAPHICS_SCALE;
                MEATVector.Unit.Rotate(deg);
                if (deg > 0) {
                    deg += 15;
                }
                else {
                    deg -= 15;
                }
                deg = 0 - deg;
            }
        }

        /// <summary>
        /// Reads the left stick into the tn vector each frame. The normalised values are the raw
        /// readings divided by tn's unit components; only the vertical one is used, when the stick
        /// is pushed down.
        /// </summary>
        public void UpdateInput() {
            float thumb_lstick_h = MEAT.Platform.ThumbstickState(Directions.Left, Directions.Horizontal);
            float thumb_lstick_v = MEAT.Platform.ThumbstickState(Directions.Left, Directions.Vertical);
            tn[0] = thumb_lstick_h;
            tn[1] = thumb_lstick_v;
            float thumb_lstick_h_normalised = thumb_lstick_h / tn.Normalized[0];
            float thumb_lstick_v_normalised = thumb_lstick_v / tn.Normalized[1];

            if (CONTROL_MODE == 1) {
                bool thrust_is_brake = false;

                // Without a rider on the board, input is ignored entirely and the thrust sound is
                // left as it is.
                if (!board.CarryingRider) {
                    return;
                }

                // Vertical handling takes the first matching case. Keys 1 or 12 give full thrust.
                // An upward stick gives thrust scaled by the stick value. Key 6 increases gravity
                // and brakes. A stick at -0.5 or below increases gravity by the normalised value.
                // Otherwise gravity returns to normal and vertical thrust stops.
                if (Movie.movie.keyHeld(1) || Movie.movie.keyHeld(12)) {
                    if (!board.VerticalThrustActive && !board.HorizontalThrustActive) {
                        player.StartThrustSound();
                    }
                    board.AccelerationVMultipler = 1;
                    board.ThrustVertical();
                    board.NormaliseGravity();
                    player.IsFairGame = true;
                }
                else if (thumb_lstick_v > 0) {
                    board.AccelerationVMultipler = thumb_lstick_v;
                    board.ThrustVertical();
                    board.NormaliseGravity();
                    player.IsFairGame = true;
                }
                else if (Movie.movie.keyHeld(6)) {
                    board.IncreaseGravity(1);
                    board.AccelerationVMultipler = 1;
                    board.VerticalThrustActive = false;
                    thrust_is_brake = true;
                }
                else if (thumb_lstick_v <= -0.5f) {
                    board.IncreaseGravity(thumb_lstick_v_normalised);
                    board.AccelerationVMultipler = Math.Abs(thumb_lstick_v);
                    board.VerticalThrustActive = false;
                    // Only a stick pushed to -0.9 or below also brakes. For example, -0.95 sets
                    // the multiplier to 0.95 and triggers Brake(0.9), while -0.6 only adds
                    // gravity.
                    if (thumb_lstick_v <= -0.9f) {
                        thrust_is_brake = true;
                    }
                }
                else {
                    board.NormaliseGravity();
                    board.VerticalThrustActive = false;
                }
                // Braking overrides all horizontal input and releases horizontal thrust. Keys 2
                // and 5 thrust left and right at full strength. A stick deflection thrusts
                // proportionally and first caps speed with LimitHVelocity, using the same absolute
                // stick value.
                if (thrust_is_brake) {
                    board.Brake(0.9f);
                    board.HorizontalThrustReleased();
                }
                else if (Movie.movie.keyHeld(2)) {
                    if (!board.VerticalThrustActive && !board.HorizontalThrustActive) {
                        player.StartThrustSound();
                    }
                    board.AccelerationHMultipler = 1;
                    board.ThrustHorizontal(Directions.Left);
                    player.IsFairGame = true;
                }
                else if (Movie.movie.keyHeld(5)) {
                    if (!board.VerticalThrustActive && !board.HorizontalThrustActive) {
                        player.StartThrustSound();
                    }
                    board.AccelerationHMultipler = 1;
                    board.ThrustHorizontal(Directions.Right);
                    player.IsFairGame = true;
                }
                else if (MEAT.Platform.ThumbstickState(Directions.Left, Directions.Horizontal) < 0) {
                    if (!board.VerticalThrustActive && !board.HorizontalThrustActive) {
                        player.StartThrustSound();
                    }
                    board.LimitHVelocity(Math.Abs(MEAT.Platform.ThumbstickState(Directions.Left, Directions.Horizontal)));
                    board.AccelerationHMultipler = Math.Abs(MEAT.Platform.ThumbstickState(Directions.Left, Directions.Horizontal));
                    board.ThrustHorizontal(Directions.Left);
                    player.IsFairGame = true;
                }
                else if (MEAT.Platform.ThumbstickState(Directions.Left, Directions.Horizontal) > 0) {
                    if (!board.VerticalThrustActive && !board.HorizontalThrustActive) {
                        player.StartThrustSound();
                    }
                    board.LimitHVelocity(MEAT.Platform.ThumbstickState(Directions.Left, Directions.Horizontal));
                    board.AccelerationHMultipler = MEAT.Platform.ThumbstickState(Directions.Left, Directions.Horizontal);
                    board.ThrustHorizontal(Directions.Right);
                    player.IsFairGame = true;
                }
                else {
                    board.HorizontalThrustReleased();
                }
                // Runs after both axes have been handled, so the sound stops only when neither
                // thrust remains active this frame.
                if (!board.VerticalThrustActive && !board.HorizontalThrustActive) {
                    MEAT.Platform.MediaInterface.Stop(SFX_THRUST);
                }
            }
        }

        /// <summary>
        /// Pickup ids are 1-based: id n uses slot n-1. Id 0, or an id beyond the array, throws
        /// IndexOutOfRangeException.
        /// </summary>
        public void IncreasePickupCounter(short id) {
            pickup_counter[id - 1]++;
        }

        public void DecreasePickupCounter(short id) {
            pickup_counter[id - 1]--;
        }

        public int CountPickups(short id) {
            return pickup_counter[id - 1];
        }

        /// <summary>
        /// Walks the Pickups layer's linked list from Root through next, counting sprites with the
        /// given ID that also have flag 512 set.
        /// </summary>
        public int CountPickupsOnscreen(short id) {
            int count = 0;
            for (Sprite sprite_pickup = world.Pickups.Root; sprite_pickup != null; sprite_pickup = sprite_pickup.next) {
                if (sprite_pickup.ID == id && sprite_pickup.getFlag(512)) {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Zeroes the first N_PICKUPS slots, one per 1-based pickup id.
        /// </summary>
        private void ResetPickupCounter() {
            for (int n = 0; n < N_PICKUPS; n++) {
                pickup_counter[n] = 0;
            }
        }

        public Weapon StoredWeapon {
            get {
                return stored_weapon;
            }
        }

        public Hud Hud {
            get {
                return hud;
            }
        }

        public int MaxRockets {
            get {
                return JetBoardState.MaxRockets;
            }
        }

        /// <summary>
        /// Stores the raw count, which may go negative, but the hud never shows less than 0. Unlike
        /// Cash, there is no null check, so the hud must already exist.
        /// </summary>
        public int Lives {
            get {
                return n_lives;
            }
            set {
                n_lives = value;
                Hud.Lives = Math.Max(n_lives, 0);
            }
        }

        /// <summary>
        /// Every change, including the decrement in JumpPressed, is pushed straight to the hud,
        /// which must exist.
        /// </summary>
        public int Rockets {
            get {
                return n_rockets;
            }
            set {
                n_rockets = value;
                Hud.Rockets = n_rockets;
            }
        }

        public int CurrentDifficulty { get; set; }

        public MiniPickupGenerator MiniPickupGenerator { get; set; }

        public override void freeMemory() {
        }

        /// <summary>
        /// The base class gets the event first and a consumed event returns true. Pause-button
        /// events return false without further handling. In state 4 any other pointer event is
        /// turned into keyPressed(8). The method returns false in every case the base did not
        /// consume.
        /// </summary>
        public override bool pointerEvent(com.alremex.meat.PointerEvent pe, int event_type, int x, int y) {
            if (base.pointerEvent(pe, event_type, x, y)) {
                return true;
            }
            if (movie.IsPausePointerEvent(pe)) {
                return false;
            }

            if (state == 4) {
              keyPressed(8);
            }

            return false;
        }

        /// <summary>
        /// Loads the saved player state first, because lives and rockets are read from PlayerState
        /// and JetBoardState. It then resets the level position to row 0, column 0 and resets the
        /// three extra-life counters to their starting values.
        /// </summary>
        public void NewGame() {
            LoadPlayerState();
            Lives = PlayerState.MaxLives;
            Rockets = JetBoardState.MaxRockets;
            LevelCol = 0;
            LevelRow = 0;
            next_extra_life = 10000;
            extra_life_increment = 15000;
            extra_life_increment_increase = 5000;
        }

        /// <summary>
        /// Pausing stops the attack wave's baiter timer; resuming restarts it and plays the main
        /// theme again.
        /// </summary>
        public override void pause(bool on) {
            base.pause(on);
            if (on) {
                world.AttackWave.StopBaiterTimer();
            }
            else {
                world.AttackWave.StartBaiterTimer();
                PlayMainTheme();
            }
        }

        public override void startGame() {
            InitStateControllers();
        }

        public override void startNewGame() {
        }

        public override void validateSavedGame(BinaryReader @in) {
        }

        public override void saveGame() {
        }

        public override void resumeGame() {
        }

        /// <summary>
        /// Dispatches global timers by id. Id 4 drops the hud_lc and upgrades references, then
        /// removes the current level before LevelUp and the new-level state. Id 2 scrolls to the
        /// next life from the player's x. Ids not listed are ignored.
        /// </summary>
        public override void timerEvent(byte id) {
            switch (id) {
                case 4:
                    hud_lc = null;
                    upgrades = null;
                    RemoveLevel();
                    LevelUp();
                    InitStateNewLevel();
                    break;
                case 3:
                    InitStateEnterLevel();
                    break;
                case 1:
                    player.TeleportIn();
                    break;
                case 2:
                    InitStateNextLifeScroll(player.loc[0]);
                    break;
                case 5:
                    InitStateLevelCompleteHud();
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Timer 6 fades the sprite's opacity from 1 to 0 with a smooth ease-out and calls decay;
        /// the same PRIORITY_SAVIOR value is passed to both. Every other id goes to the base class.
        /// </summary>
        public override void timerEvent(Sprite sprite, int id) {
            if (id == 6) {
                Tween tween_flicker = Tween.FromPool(1, 0, PRIORITY_SAVIOR, Tween.SmoothEaseOut);
                sprite.TweenOpacity(tween_flicker);
                sprite.decay(PRIORITY_SAVIOR);
                return;
            }
        
            base.timerEvent(sprite, id);
        }

        /// <summary>
        /// States STATE_CONTROLLERS, STATE_TRANSITION and 16 (the debug dialog state set below)
        /// skip the whole update but still return true, so the loop keeps running.
        /// </summary>
        public override bool loop() {
            if (state == STATE_CONTROLLERS || state == STATE_TRANSITION || state == 16) {
                return true;
            }
            // A one-shot delay: the next frame sleeps 32 ms on the calling thread, then the flag
            // clears itself.
            if (SleepNextFrame) {
                Thread.Sleep(32);
                SleepNextFrame = false;
            }

            // Once the player has been dead longer than timespan_lost_life_audio, the ambience
            // song starts, and lostlife_ambience_started keeps it from starting again.
            if (!lostlife_ambience_started && player != null && player.IsDead && DateTime.Now - player.TimeOfDeath > timespan_lost_life_audio) {
                lostlife_ambience_started = true;
                PlaySongAsFX(SONG_AMBIENCE, 0);
            }

            switch (state) {
                case 1:
                // Pending debug text takes over the frame: the dialog opens and no input or game
                // update runs.
                if (debug_message != null || debug_warning != null) {
                    InitStateDebugDialog();
                    return true;
                }
                UpdateInput();
                audio_combo.Update();
                // After timespan_ambience_delay the ambience starts unless IsFairGame is already
                // set. Either way ambience_started is set, so the check happens only once.
                if (!ambience_started && DateTime.Now - time_started_playing > timespan_ambience_delay) {
                    if (!player.IsFairGame) {
                        PlaySongAsFX(SONG_AMBIENCE, 0);
                    }
                    ambience_started = true;
                }
                movie.on(PRIORITY_SAVIOR);
                Hud.Ammo = board.Weapon.Ammo;
                // A blast requested during the previous frame through AddBoardBlastAtNextUpdate is
                // added here, and the request is cleared.
                if (AddBoardBlastAtNextUpdate) {
                    board.AddBlast();
                    AddBoardBlastAtNextUpdate = false;
                }
                // When the pistol is empty, no pickup 1 is counted and no pickup 8 is on screen,
                // an ammo bubble spawns at a random x within one game width of the camera.
                if (board.Weapon.Ammo == 0 && board.Weapon.Type == WeaponTypes.Pistol && CountPickups(1) == 0 && CountPickupsOnscreen(8) == 0) {
                    Sprite sprite_ammo = AddAmmoBubble();
                    sprite_ammo.loc[0] = (world.CameraX + Movie.randRange((int)(MenuMovie.GameWidth - sprite_ammo.Bounds.Width))) + sprite_ammo.Bounds.Width / 2f;
                    // Wraps an x past the world's end back to the start. For example, with a world
                    // width of 4000, CameraX 3900, a random offset of 200 and a bubble 10 wide, x
                    // is 4105 and becomes 105.
                    if (sprite_ammo.loc[0] > world.Width) {
                        sprite_ammo.loc[0] -= world.Width;
                    }
                }
                if (!player.IsDead) {
                    UpdatePickupIndicators();
                    UpdatePickupDetectors();
                    // Warp gates appear only when none have been added, every enemy is destroyed
                    // and timespan_level_complete_audio has passed since the level was completed.
                    if (!warp_gates_added && world.AllEnemiesDestroyed && DateTime.Now - time_level_complete > timespan_level_complete_audio) {
                        AddWarpgates();
                    }
                }
                else {
                    detector_closest_ammo.Hide();
                    detector_closest_health.Hide();
                }
                break;
                // State 3 only scrolls the camera toward the next life; no input or pickups are
                // updated.
                case 3:
                UpdateCameraNextLifeScroll();
                break;
                default:
                break;
            }

            return true;
        }

        /// <summary>
        /// Writes the counts for pickup ids 8, 10 and 9 and CurrentDifficulty to the platform debug
        /// output, framed by blank lines.
        /// </summary>
        private void DebugPickupCount() {
            MEAT.Platform.Debug("");
            MEAT.Platform.Debug("MiniAmmo " + CountPickups(8));
            MEAT.Platform.Debug("MiniHeath " + CountPickups(10));
            MEAT.Platform.Debug("MiniRockets " + CountPickups(9));
            MEAT.Platform.Debug("Difficulty " + CurrentDifficulty);
            MEAT.Platform.Debug("");
        }

        /// <summary>
        /// Saves the current state, switches to state 16 so the loop skips updates, and clears the
        /// UPDATE flag. It shows the warning and message in one dialog and clears the touch
        /// controller. Both strings are then nulled so the next loop does not open the dialog
        /// again.
        /// </summary>
        private void InitStateDebugDialog() {
            previous_state = state;
            state = 16;
            setFlag(UPDATE, false);
            Dialog dialog = new Dialog();
            dialog.RightButton = movie.GetProperty("G_OK", "ok");
            dialog.Message = debug_warning + " \n " + debug_message;
            dialog.ActionRight = EndStateDebugDialog;
            movie.addSprite(dialog);
            MEAT.Platform.TouchController = null;
            debug_warning = null;
            debug_message = null;
        }

        /// <summary>
        /// Bound to the dialog's right button. It restores the saved state and the UPDATE flag, and
        /// returns true.
        /// </summary>
        private bool EndStateDebugDialog() {
            state = previous_state;
            setFlag(UPDATE, true);
            return true;
        }
    }
}
