/*
 * Builds the game's sprite actors by cutting frames from sprite-sheet images, applying
 * SRC_GRAPHICS_SCALE to each actor, and attaching collision rectangles to the ones that take part
 * in collisions. InitActors calls the player, enemy, particle and projectile setup methods first,
 * then works through the HUD sheet, the pickups sheet, the got_pickup sheet and the single-image
 * warp gate and pipe. Each sheet is loaded into one `img` variable, so every actor is cut from
 * whichever image was loaded most recently. Some actors are built from frames taken out of
 * template actors, and some have extra frames appended to them. InitParallaxActors is static and
 * fills the floor, roof, plant and mountain tile arrays from their own images.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using com.alremex.meat;
using com.galvetia.genericarcade;

namespace com.alremex.jbj
{
    public partial class JBJGame : ArcadeGame
    {
        /// <summary>
        /// Creates all non-parallax actors and stores them in instance fields. The order of the
        /// calls below matters wherever one actor's frames are copied into another.
        /// </summary>
        public void InitActors()
        {
            // These four setup methods run before anything else, so the HUD and pickup actors
            // below are built after theirs.
            InitPlayerActors();
            InitEnemyActors();
            InitParticleActors();
            InitProjectileActors();
            
            Image img = Movie.CreateImage("18px/hud.png", false);
            // Ten 6x8 digit frames starting at x=0 cover x 0 to 59 of the strip at y=15. The
            // single "x" glyph on the next line is cut at x=60, just after the last digit.
            actor_combo_digits = new Actor(img, 0, 15, 6, 8, 10);
            actor_combo_digits.Scale = SRC_GRAPHICS_SCALE;
            actor_combo_x = new Actor(img, 60, 15, 6, 8, 1);
            actor_combo_x.Scale = SRC_GRAPHICS_SCALE;

            // The 9-pixel-wide arrow at x=187 ends at x=196, which is where the column of
            // indicator labels begins.
            actor_pickup_indicator_arrow = new Actor(img, 187, 0, 9, 10, 1);
            actor_pickup_indicator_arrow.Scale = SRC_GRAPHICS_SCALE;
            // The indicator labels share the column at x=196 and are each 29x7, stacked at y 0, 7,
            // 14, 21 and 28. Adding another label means continuing at y=35.
            actor_pickup_indicator_health = new Actor(img,  196, 000, 29, 7, 1);
            actor_pickup_indicator_health.Scale = SRC_GRAPHICS_SCALE;
            actor_pickup_indicator_ammo = new Actor(img,    196, 007, 29, 7, 1);
            actor_pickup_indicator_ammo.Scale = SRC_GRAPHICS_SCALE;
            actor_pickup_indicator_rockets = new Actor(img, 196, 014, 29, 7, 1);
            actor_pickup_indicator_rockets.Scale = SRC_GRAPHICS_SCALE;
            actor_pickup_indicator_jetsuit = new Actor(img, 196, 021, 29, 7, 1);
            actor_pickup_indicator_jetsuit.Scale = SRC_GRAPHICS_SCALE;
            actor_pickup_indicator_extralife = new Actor(img,196, 028, 29, 7, 1);
            actor_pickup_indicator_extralife.Scale = SRC_GRAPHICS_SCALE;
            
            // The two 14-pixel arrows sit at x=130 and x=144, so the right arrow ends at x=158,
            // where the ammo detector icon starts.
            actor_pickup_detector_arrow_left = new Actor(img,  130, 014, 14, 12, 1);
            actor_pickup_detector_arrow_left.Scale = SRC_GRAPHICS_SCALE;
            actor_pickup_detector_arrow_right = new Actor(img, 144, 014, 14, 12, 1);
            actor_pickup_detector_arrow_right.Scale = SRC_GRAPHICS_SCALE;

            // Detector icons lie on a 12-pixel grid: ammo, health and rockets at x 158, 170 and
            // 182 on row y=14, and extralife and jetsuit at x 158 and 170 on row y=26.
            actor_pickup_detector_ammo = new Actor(img, 158, 014, 12, 12, 1);
            actor_pickup_detector_ammo.Scale = SRC_GRAPHICS_SCALE;
            actor_pickup_detector_health = new Actor(img, 170, 014, 12, 12, 1);
            actor_pickup_detector_health.Scale = SRC_GRAPHICS_SCALE;
            actor_pickup_detector_rockets = new Actor(img, 182, 014, 12, 12, 1);
            actor_pickup_detector_rockets.Scale = SRC_GRAPHICS_SCALE;
            actor_pickup_detector_jetsuit = new Actor(img, 170, 026, 12, 12, 1);
            actor_pickup_detector_jetsuit.Scale = SRC_GRAPHICS_SCALE;
            actor_pickup_detector_extralife = new Actor(img, 158, 026, 12, 12, 1);
            actor_pickup_detector_extralife.Scale = SRC_GRAPHICS_SCALE;

            // `img` now points at the pickups sheet, and every actor up to the next CreateImage
            // call is cut from it.
            img = Movie.CreateImage("18px/pickups.png",false);

            int srcX;
            // All four numbers are multiples of SRC_GRAPHICS_SCALE, so the box is written in
            // source-image pixels and matches the scaled sprite. For the skull the values are
            // -2.5, -3, 5 and 5 source pixels.
            var r = new MEATRectangle(-SRC_GRAPHICS_SCALE * 2.5f, -SRC_GRAPHICS_SCALE * 3f, SRC_GRAPHICS_SCALE * 5, SRC_GRAPHICS_SCALE * 5);

            // `bt` serves only as a template, and its frames are split out into separate actors
            // below.
            Actor bt = new Actor(img, 81, 165, 9, 7, 4);
            // The array length comes from the template's Anim, so it always matches the number of
            // frames the template produced.
            actor_enemy_skulls = new Actor[bt.Anim.Length];
            for (int i = 0; i < actor_enemy_skulls.Length; ++i)
            {
                // Each element is built from a single frame, so every skull variant is a separate
                // still actor instead of one animation.
                actor_enemy_skulls[i] = new Actor(bt.getFrame(i));
                actor_enemy_skulls[i].Scale = SRC_GRAPHICS_SCALE;
                actor_enemy_skulls[i].CollisionBounds = r;
            }

            // Assigning a new rectangle to `r` does not change the bounds already given to the
            // skull actors. The bones use a flatter box of 7x3 source pixels.
            r = new MEATRectangle(-SRC_GRAPHICS_SCALE * 3.5f, -SRC_GRAPHICS_SCALE * 2f, SRC_GRAPHICS_SCALE * 7, SRC_GRAPHICS_SCALE * 3);
            // The bones template passes Directions.Vertical and PRIORITY_MIN, unlike the skull
            // template, and its 14 frames are split out in the same way as the skulls.
            bt = new Actor(img, 154, 184, 9, 5, 14, Directions.Vertical, PRIORITY_MIN);
            actor_enemy_bones = new Actor[bt.Anim.Length];
            for (int i = 0; i < actor_enemy_bones.Length; ++i)
            {
                actor_enemy_bones[i] = new Actor(bt.getFrame(i));
                actor_enemy_bones[i].Scale = SRC_GRAPHICS_SCALE;
                actor_enemy_bones[i].CollisionBounds = r;
            }

            actor_alienbaby = new Actor(img, 107, 110, 9, 11, 4);
            actor_alienbaby.Scale = SRC_GRAPHICS_SCALE;
            actor_alienbaby.FrameRate = ScaleDurationForFrameRate(2);           
            
            actor_alienbaby_panic = new Actor(img, 80, 110, 9, 11, 3);
            actor_alienbaby_panic.Scale = SRC_GRAPHICS_SCALE;
            actor_alienbaby_panic.Mode = 1;
            actor_alienbaby_panic.FrameRate = ScaleDurationForFrameRate(4);
            // Panic frames 0 and 2 are appended after the idle actor's own frames, so the idle
            // cycle ends on two panic poses before it wraps around.
            actor_alienbaby.addDrawable(actor_alienbaby_panic.getFrame(0));
            actor_alienbaby.addDrawable(actor_alienbaby_panic.getFrame(2));
            
            actor_alienbaby_absorb = new Actor(img, 0, 161, 9, 11, 9);
            actor_alienbaby_absorb.Scale = SRC_GRAPHICS_SCALE;
            actor_alienbaby_absorb.FrameRate = ScaleDurationForFrameRate(2);
            actor_alienbaby_absorb.MaxSequences = 1;

            // The same rectangle object is assigned to all three alien baby states, so switching
            // between them keeps an identical hit box.
            r = new MEATRectangle(-2 * SRC_GRAPHICS_SCALE, -3 * SRC_GRAPHICS_SCALE, 5 * SRC_GRAPHICS_SCALE, 6.5f * SRC_GRAPHICS_SCALE);
            actor_alienbaby.CollisionBounds = r;
            actor_alienbaby_panic.CollisionBounds = r;
            actor_alienbaby_absorb.CollisionBounds = r;

            actor_extra_life_pickup = new Actor(img, 0, 228, 21, 21, 2);
            actor_extra_life_pickup.Scale = SRC_GRAPHICS_SCALE;
            actor_extra_life_pickup.FrameRate = ScaleDurationForFrameRate(2);
            r = new MEATRectangle(-SRC_GRAPHICS_SCALE * 9.5f, 0 - SRC_GRAPHICS_SCALE * 9, SRC_GRAPHICS_SCALE * 19, SRC_GRAPHICS_SCALE * 19);
            actor_extra_life_pickup.CollisionBounds = r;

            actor_got_extra_life_pickup = new Actor(img, 20, 20, 20, 20, 7);
            actor_got_extra_life_pickup.Scale = SRC_GRAPHICS_SCALE;
            actor_got_extra_life_pickup.FrameRate = ScaleDurationForFrameRate(2);
            actor_got_extra_life_pickup.MaxSequences = 1;
            // `der` exists only to supply one 21x21 frame from (42,228), the same area the
            // extra-life pickup uses. That frame becomes the first frame of the collection effect.
            Actor der = new Actor(img, 42, 228, 21, 21, 1);
            actor_got_extra_life_pickup.Anim[0] = der.Anim[0];

            actor_health_pickup = new Actor(img, 0, 000, 20, 20, 8);
            actor_health_pickup.Scale = SRC_GRAPHICS_SCALE;
            actor_health_pickup.FrameRate = ScaleDurationForFrameRate(2);
            // Frame 0 is appended twice after the eighth frame. Together with the wrap back to
            // frame 0, the first pose is shown for three steps in a row.
            actor_health_pickup.addDrawable(actor_health_pickup.Anim[0]);
            actor_health_pickup.addDrawable(actor_health_pickup.Anim[0]);
            r = new MEATRectangle(0 - SRC_GRAPHICS_SCALE * 9, 0 - SRC_GRAPHICS_SCALE * 9, SRC_GRAPHICS_SCALE * 18, SRC_GRAPHICS_SCALE * 18);
            actor_health_pickup.CollisionBounds = r;

            actor_got_health_pickup = new Actor(img, 20, 20, 20, 20, 7);
            actor_got_health_pickup.Scale = SRC_GRAPHICS_SCALE;
            actor_got_health_pickup.FrameRate = ScaleDurationForFrameRate(2);
            actor_got_health_pickup.MaxSequences = 1;
            // As with the extra-life effect, the first frame of the shared strip is replaced, here
            // by the 20x20 cell at (0,20).
            Actor derp = new Actor(img, 00, 20, 20, 20, 1);
            actor_got_health_pickup.Anim[0] = derp.Anim[0];

            actor_coin_pickup_1 = new Actor(img, 96, 172, 12, 12, 6);
            actor_coin_pickup_1.Scale = SRC_GRAPHICS_SCALE;
            actor_coin_pickup_1.FrameRate = ScaleDurationForFrameRate(4);

            // Coin hit boxes are 2 source pixels smaller than the sprite: 12 to 10 here, then 14
            // to 12, 16 to 14, 18 to 16 and 22 to 20 for the larger coins.
            r = new MEATRectangle(0 - SRC_GRAPHICS_SCALE * 5, 0 - SRC_GRAPHICS_SCALE * 5, SRC_GRAPHICS_SCALE * 10, SRC_GRAPHICS_SCALE * 10);
            actor_coin_pickup_1.CollisionBounds = r;

            // Each "got coin" actor is a single frame cut from the coin art. MaxSequences is set
            // to 1, as for the other "got" actors.
            actor_got_coin_1 = new Actor(img, 142, 188, 12, 12, 1);
            actor_got_coin_1.Scale = SRC_GRAPHICS_SCALE;
            actor_got_coin_1.FrameRate = ScaleDurationForFrameRate(2);
            actor_got_coin_1.MaxSequences = 1;

            actor_coin_pickup_5 = new Actor(img, 80, 82, 14, 14, 6);
            actor_coin_pickup_5.Scale = SRC_GRAPHICS_SCALE;
            actor_coin_pickup_5.FrameRate = ScaleDurationForFrameRate(4);

            r = new MEATRectangle(0 - SRC_GRAPHICS_SCALE * 6, 0 - SRC_GRAPHICS_SCALE * 6, SRC_GRAPHICS_SCALE * 12, SRC_GRAPHICS_SCALE * 12);
            actor_coin_pickup_5.CollisionBounds = r;

            actor_got_coin_5 = new Actor(img, 80, 96, 14, 14, 1);
            actor_got_coin_5.Scale = SRC_GRAPHICS_SCALE;
            actor_got_coin_5.FrameRate = ScaleDurationForFrameRate(2);
            actor_got_coin_5.MaxSequences = 1;

            actor_coin_pickup_10 = new Actor(img, 0, 172, 16, 16, 6);
            actor_coin_pickup_10.Scale = SRC_GRAPHICS_SCALE;
            actor_coin_pickup_10.FrameRate = ScaleDurationForFrameRate(4);

            r = new MEATRectangle(0 - SRC_GRAPHICS_SCALE * 7, 0 - SRC_GRAPHICS_SCALE * 7, SRC_GRAPHICS_SCALE * 14, SRC_GRAPHICS_SCALE * 14);
            actor_coin_pickup_10.CollisionBounds = r;

            actor_got_coin_10 = new Actor(img, 126, 188, 16, 16, 1);
            actor_got_coin_10.Scale = SRC_GRAPHICS_SCALE;
            actor_got_coin_10.FrameRate = ScaleDurationForFrameRate(2);
            actor_got_coin_10.MaxSequences = 1;

            actor_coin_pickup_50 = new Actor(img, 0, 188, 18, 18, 6);
            actor_coin_pickup_50.Scale = SRC_GRAPHICS_SCALE;
            actor_coin_pickup_50.FrameRate = ScaleDurationForFrameRate(4);

            r = new MEATRectangle(0 - SRC_GRAPHICS_SCALE * 8, 0 - SRC_GRAPHICS_SCALE * 8, SRC_GRAPHICS_SCALE * 16, SRC_GRAPHICS_SCALE * 16);
            actor_coin_pickup_50.CollisionBounds = r;

            actor_got_coin_50 = new Actor(img, 108, 188, 18, 18, 1);
            actor_got_coin_50.Scale = SRC_GRAPHICS_SCALE;
            actor_got_coin_50.FrameRate = ScaleDurationForFrameRate(2);
            actor_got_coin_50.MaxSequences = 1;

            // Apart from the sprite size and the box size, the 100-value coin is set up the same
            // way as the smaller coins.
            actor_coin_pickup_100 = new Actor(img, 0, 206, 22, 22, 6);
            actor_coin_pickup_100.Scale = SRC_GRAPHICS_SCALE;
            actor_coin_pickup_100.FrameRate = ScaleDurationForFrameRate(4);

            r = new MEATRectangle(0 - SRC_GRAPHICS_SCALE * 10, 0 - SRC_GRAPHICS_SCALE * 10, SRC_GRAPHICS_SCALE * 20, SRC_GRAPHICS_SCALE * 20);
            actor_coin_pickup_100.CollisionBounds = r;

            actor_got_coin_100 = new Actor(img, 132, 206, 22, 22, 1);
            actor_got_coin_100.Scale = SRC_GRAPHICS_SCALE;
            actor_got_coin_100.FrameRate = ScaleDurationForFrameRate(2);
            actor_got_coin_100.MaxSequences = 1;

            // The mini health sprite is 20x20, but its box is only 10x10 source pixels, half the
            // size of the full health pickup's 18x18.
            actor_minihealth_pickup = new Actor(img, 0, 141, 20, 20, 8);
            actor_minihealth_pickup.Scale = SRC_GRAPHICS_SCALE;
            actor_minihealth_pickup.FrameRate = ScaleDurationForFrameRate(4);
            
            r = new MEATRectangle(0 - SRC_GRAPHICS_SCALE * 5, 0 - SRC_GRAPHICS_SCALE * 5, SRC_GRAPHICS_SCALE * 10, SRC_GRAPHICS_SCALE * 10);
            actor_minihealth_pickup.CollisionBounds = r;

            actor_got_minihealth_pickup = new Actor(img, 122, 96, 14, 14, 1);
            actor_got_minihealth_pickup.Scale = SRC_GRAPHICS_SCALE;
            actor_got_minihealth_pickup.FrameRate = ScaleDurationForFrameRate(2);
            actor_got_minihealth_pickup.MaxSequences = 1;

            actor_ammo_pickup = new Actor(img, 00, 81, 20, 20, 4);
            actor_ammo_pickup.Scale = SRC_GRAPHICS_SCALE;
            actor_ammo_pickup.FrameRate = ScaleDurationForFrameRate(4);
            r = new MEATRectangle(0 - SRC_GRAPHICS_SCALE * 9, 0 - SRC_GRAPHICS_SCALE * 9, SRC_GRAPHICS_SCALE * 18, SRC_GRAPHICS_SCALE * 18);
            actor_ammo_pickup.CollisionBounds = r;

            actor_got_ammo_pickup = new Actor(img, 20, 20, 20, 20, 7);
            actor_got_ammo_pickup.Scale = SRC_GRAPHICS_SCALE;
            actor_got_ammo_pickup.FrameRate = ScaleDurationForFrameRate(2);
            actor_got_ammo_pickup.MaxSequences = 1;
            // `der8` cuts from (20,20), the same origin as the strip it writes into, and its frame
            // becomes Anim[0].
            Actor der8 = new Actor(img, 20, 20, 20, 20, 1);
            actor_got_ammo_pickup.Anim[0] = der8.Anim[0];

            actor_miniammo_pickup = new Actor(img, 00, 101, 20, 20, 4);
            actor_miniammo_pickup.Scale = SRC_GRAPHICS_SCALE;
            actor_miniammo_pickup.FrameRate = ScaleDurationForFrameRate(4);

            // The mini ammo box is narrow and tall: 6 wide by 10 high, offset -3 and -5.
            r = new MEATRectangle(0 - SRC_GRAPHICS_SCALE * 3, 0 - SRC_GRAPHICS_SCALE * 5, SRC_GRAPHICS_SCALE * 6, SRC_GRAPHICS_SCALE * 10);
            actor_miniammo_pickup.CollisionBounds = r;

            actor_got_miniammo_pickup = new Actor(img, 94, 96, 14, 14, 1);
            actor_got_miniammo_pickup.Scale = SRC_GRAPHICS_SCALE;
            actor_got_miniammo_pickup.FrameRate = ScaleDurationForFrameRate(2);
            actor_got_miniammo_pickup.MaxSequences = 1;

            actor_rocket_pickup = new Actor(img, 00, 121, 20, 20, 5);
            actor_rocket_pickup.Scale = SRC_GRAPHICS_SCALE;
            actor_rocket_pickup.FrameRate = ScaleDurationForFrameRate(4);

            // The rocket box is 8x14 source pixels, also taller than it is wide.
            r = new MEATRectangle(0 - SRC_GRAPHICS_SCALE * 4, 0 - SRC_GRAPHICS_SCALE * 7, SRC_GRAPHICS_SCALE * 8, SRC_GRAPHICS_SCALE * 14);
            actor_rocket_pickup.CollisionBounds = r;

            actor_got_rocket_pickup = new Actor(img, 108, 96, 14, 14, 1);
            actor_got_rocket_pickup.Scale = SRC_GRAPHICS_SCALE;
            actor_got_rocket_pickup.FrameRate = ScaleDurationForFrameRate(2);
            actor_got_rocket_pickup.MaxSequences = 1;

            actor_weapon_crate = new Actor(img, 00, 40, 25, 21, 1);
            actor_weapon_crate.Scale = SRC_GRAPHICS_SCALE;
            // With offset -8 and width 17, the crate's box spans from -8 to +9 source pixels
            // horizontally, so it is not symmetric about the origin.
            r = new MEATRectangle(0 - SRC_GRAPHICS_SCALE * 8, 0 - SRC_GRAPHICS_SCALE * 7, SRC_GRAPHICS_SCALE * 17, SRC_GRAPHICS_SCALE * 17);
            actor_weapon_crate.CollisionBounds = r;


            // The flash frame is the same 25x21 size as the crate, cut from (135,61), so it can be
            // drawn in the crate's place.
            actor_weapon_crate_flash = new Actor(img, 135, 61, 25, 21, 1);
            actor_weapon_crate_flash.Scale = SRC_GRAPHICS_SCALE;

            // The spin strip starts at the crate's own cell (0,40), so frame 0 of the spin is the
            // resting crate image.
            actor_weapon_crate_spin_right = new Actor(img, 00, 40, 25, 21, 6);
            actor_weapon_crate_spin_right.Scale = SRC_GRAPHICS_SCALE;
            actor_weapon_crate_spin_right.FrameRate = ScaleDurationForFrameRate(2);
            actor_weapon_crate_spin_right.MaxSequences = 4;
            // After the spin, play hands over to the resting crate actor through NextActor, which
            // therefore has to exist before this line.
            actor_weapon_crate_spin_right.NextActor = actor_weapon_crate;
            // Frame is set to 1, so the spin does not start on the frame that matches the resting
            // crate.
            actor_weapon_crate_spin_right.Frame = 1;

            // Starting from frame 5 and appending frames 4 down to 0 gives the sequence
            // 5,4,3,2,1,0, which plays the right spin backwards without a second strip on the
            // sheet.
            actor_weapon_crate_spin_left = new Actor(actor_weapon_crate_spin_right.getFrame(5));
            for (int i = 4; i >= 0; --i)
            {
                actor_weapon_crate_spin_left.addDrawable(actor_weapon_crate_spin_right.getFrame(i));
            }
            actor_weapon_crate_spin_left.FrameRate = ScaleDurationForFrameRate(2);
            actor_weapon_crate_spin_left.MaxSequences = 4;
            actor_weapon_crate_spin_left.NextActor = actor_weapon_crate;
            // Scale is set after the frames are added. The right-spin actor sets its scale right
            // after construction.
            actor_weapon_crate_spin_left.Scale = SRC_GRAPHICS_SCALE;

            int numActors = 6;
            srcX = 0;
            // Six icons are cut side by side along y=61, and srcX advances by the 11-pixel icon
            // width. For example, icon 3 starts at x=33 and the last icon at x=55.
            actors_weapon_icons = new Actor[numActors];
            for (int i = 0; i < numActors; ++i)
            {
                // Each icon has two frames laid out with Directions.Vertical and is frozen right
                // after it is created.
                actors_weapon_icons[i] = new Actor(img, srcX, 61, 11, 10, 2, Directions.Vertical, PRIORITY_MIN);
                actors_weapon_icons[i].freeze();
                actors_weapon_icons[i].Scale = SRC_GRAPHICS_SCALE;
                srcX += 11;                
            }

            // The collection bursts use 64x64 cells from their own sheet.
            img = Movie.CreateImage("18px/got_pickup.png", false);

            actor_got_pickup = new Actor(img, 0, 0, 64, 64, 7, Directions.Horizontal, 4);
            actor_got_pickup.Scale = SRC_GRAPHICS_SCALE;
            actor_got_pickup.FrameRate = ScaleDurationForFrameRate(2);
            actor_got_pickup.MaxSequences = 2;

            // The weapon-crate burst starts at y=128, two 64-pixel rows below the start of the
            // generic burst.
            actor_got_weaponcrate = new Actor(img, 0, 128, 64, 64, 7, Directions.Horizontal, 4);
            actor_got_weaponcrate.Scale = SRC_GRAPHICS_SCALE;
            actor_got_weaponcrate.FrameRate = ScaleDurationForFrameRate(2);
            actor_got_weaponcrate.MaxSequences = 2;

            img = Movie.CreateImage("18px/warpgate.png", false);
            actor_warpgate = new Actor(img, 0, 0, 35, 35, 6, Directions.Horizontal, 3);
            actor_warpgate.Scale = SRC_GRAPHICS_SCALE;
            actor_warpgate.FrameRate = ScaleDurationForFrameRate(4);
            // The warp gate's 32x20 box starts 16 source pixels left of the origin and 4 above it.
            r = new MEATRectangle(0 - SRC_GRAPHICS_SCALE * 16, 0 - SRC_GRAPHICS_SCALE * 4, SRC_GRAPHICS_SCALE * 32, SRC_GRAPHICS_SCALE * 20);
            actor_warpgate.CollisionBounds = r;

            img = Movie.CreateImage("18px/pipe.png", false);
            // The pipe is a single 48x48 frame with no collision bounds set here.
            actor_pipe = new Actor(img, 0, 0, 48, 48, 1);
            actor_pipe.Scale = SRC_GRAPHICS_SCALE;
        }
        
        /// <summary>
        /// Static, so it can only touch static fields, and InitActors does not call it. Each tile
        /// array is filled from its own image.
        /// </summary>
        public static void InitParallaxActors()
        {
            actors_floor = new Actor[2];
            Image img = Movie.CreateImage("18px/floor.png", false);
            int srcY = 0;
            int srcX = 0;
            for (int i = 0; i < actors_floor.Length; ++i)
            {
                // Every floor tile is cut at x=0. `srcX` is not used in this loop, and only srcY
                // advances, by the 12-pixel tile height: tiles start at y 0 and 12.
                actors_floor[i] = new Actor(img, 0, srcY, JBJGame.SRC_BG_TILE_SIZE, 12, 1);
                actors_floor[i].Scale = SRC_GRAPHICS_SCALE;
                srcY += 12;
            }

            actors_roof = new Actor[2];
            img = Movie.CreateImage("18px/roof.png", false);
            srcY = 0;
            for (int i = 0; i < actors_roof.Length; ++i)
            {
                // Roof tiles are 18 pixels tall and stacked the same way, at y 0 and 18.
                actors_roof[i] = new Actor(img, 0, srcY, JBJGame.SRC_BG_TILE_SIZE, 18, 1);
                actors_roof[i].Scale = SRC_GRAPHICS_SCALE;
                srcY += 18;
            }

            img = Movie.CreateImage("18px/plants.png", false);
            actors_plants = new Actor[6];
            srcY = 0;
            srcX = 0;
            // Plants form a 2-row by 3-column grid of square tiles. srcX resets to 0 after each
            // row while srcY moves down one tile.
            for (int j = 0; j < 2; ++j)
            {
                for (int i = 0; i < 3; ++i)
                {

                    // The index j*3+i is row-major. For example, j=1 and i=2 give index 5, cut at
                    // (2*SRC_BG_TILE_SIZE, SRC_BG_TILE_SIZE).
                    actors_plants[j*3+i] = new Actor(img, srcX, srcY, SRC_BG_TILE_SIZE, SRC_BG_TILE_SIZE, 1);
                    actors_plants[j*3+i].Scale = SRC_GRAPHICS_SCALE;
                    srcX += SRC_BG_TILE_SIZE;
                }
                srcY += SRC_BG_TILE_SIZE;
                srcX = 0;
            }

            img = Movie.CreateImage("18px/mountains.png", false);
            actors_mountains = new Actor[4];
            srcY = 0;
            srcX = 0;
            for (int j = 0; j < 2; ++j)
            {
                for (int i = 0; i < 2; ++i)
                {

                    // Mountains use a fixed 144-pixel (72*2) cell in a 2x2 grid. For example, j=1
                    // and i=0 give index 2, cut at (0,144).
                    actors_mountains[j * 2 + i] = new Actor(img, srcX, srcY, 72*2, 72*2, 1);
                    actors_mountains[j * 2 + i].Scale = SRC_GRAPHICS_SCALE;
                    srcX += 72*2;
                }
                srcY += 72*2;
                srcX = 0;
            }
        }
    }
}
