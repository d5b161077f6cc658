/*
 * Builds the sprite actors for particles, projectiles and enemies from three sprite sheets,
 * setting scale, frame rate, animation mode and collision bounds on each and storing them in
 * fields of the partial game class. Each Init method loads its own sheet image once and cuts every
 * actor it makes from that image, so all three must run before any of these fields is read.
 * Particle actors are made through one shared helper. Single frames of the static particles are
 * then gathered into composite "_all" actors. Enemy landing actors hand over to surf actors
 * through NextActor, and the mutation actor borrows a frame from the mutant, so within
 * InitEnemyActors the surf actors have to exist before the actors that refer to them.
 */
using com.alremex.meat;
using com.galvetia.genericarcade;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace com.alremex.jbj {
public partial class JBJGame : ArcadeGame
    {
        /// <summary>
        /// Loads the particle sheet once and passes it, with a sheet x, y, square size and frame
        /// count, to InitParticleActor for every particle field, so every particle shares that
        /// helper's scale and frame rate.
        /// </summary>
        public void InitParticleActors()
        {
            Image particles_image = Movie.CreateImage("18px/particles.png", use_device_resource_path: false);

            // hollow box particles
            actor_particles_static_hollowbox_3 = InitParticleActor(particles_image, N_PICKUPS, 48, 3, 1);
            actor_particles_static_hollowbox_4 = InitParticleActor(particles_image, 18 + 9, 48, 4, 1);
            actor_particles_static_hollowbox_5 = InitParticleActor(particles_image, 17 + 14, 48, 5, 1);
            actor_particles_static_hollowbox_6 = InitParticleActor(particles_image, N_PICKUPS, 52, 6, 1);
            actor_particles_static_hollowbox_8 = InitParticleActor(particles_image, PRIORITY_OUT_OF_AMMO, 53, 8, 1);
            actor_particles_static_hollowbox_14 = InitParticleActor(particles_image, N_PICKUPS, 18 * 3 + 7, STATE_CONTROLLERS, 1);
            // The composite starts with no drawable of its own (autoDrawable: false). It is then
            // given frame 0 of each hollow box actor, so it holds one drawable per size in the
            // order added, here ascending. Those actors must already exist, and inserting or
            // reordering a line shifts the index of every later drawable.
            actor_particles_static_hollowbox_all = new Actor(autoDrawable: false);
            actor_particles_static_hollowbox_all.addDrawable(actor_particles_static_hollowbox_3.getFrame(0));
            actor_particles_static_hollowbox_all.addDrawable(actor_particles_static_hollowbox_4.getFrame(0));
            actor_particles_static_hollowbox_all.addDrawable(actor_particles_static_hollowbox_5.getFrame(0));
            actor_particles_static_hollowbox_all.addDrawable(actor_particles_static_hollowbox_6.getFrame(0));
            actor_particles_static_hollowbox_all.addDrawable(actor_particles_static_hollowbox_8.getFrame(0));
            actor_particles_static_hollowbox_all.addDrawable(actor_particles_static_hollowbox_14.getFrame(0));

            // circular particles
            actor_particles_static_circular_18 = InitParticleActor(particles_image, 0, PRIORITY_OUT_OF_AMMO, 18, 1);
            actor_particles_static_circular_12 = InitParticleActor(particles_image, 18, PRIORITY_OUT_OF_AMMO, 12, 1);
            actor_particles_static_circular_8 = InitParticleActor(particles_image, PRIORITY_OUT_OF_AMMO, PRIORITY_OUT_OF_AMMO, 8, 1);
            actor_particles_static_circular_6 = InitParticleActor(particles_image, 13 + 10, 42, 6, 1);
            actor_particles_static_circular_5 = InitParticleActor(particles_image, 18, 42, 5, 1);
            actor_particles_static_circular_4 = InitParticleActor(particles_image, PRIORITY_OUT_OF_AMMO, 38, 6, 1);
            // Circular and square composites are filled from largest to smallest size, the reverse
            // of the hollow box and ring composites, so the same index picks opposite ends of the
            // size range in different groups.
            actor_particles_static_circular_all = new Actor(autoDrawable: false);
            actor_particles_static_circular_all.addDrawable(actor_particles_static_circular_18.getFrame(0));
            actor_particles_static_circular_all.addDrawable(actor_particles_static_circular_12.getFrame(0));
            actor_particles_static_circular_all.addDrawable(actor_particles_static_circular_8.getFrame(0));
            actor_particles_static_circular_all.addDrawable(actor_particles_static_circular_6.getFrame(0));
            actor_particles_static_circular_all.addDrawable(actor_particles_static_circular_5.getFrame(0));
            actor_particles_static_circular_all.addDrawable(actor_particles_static_circular_4.getFrame(0));

            // square particles
            actor_particles_static_square_6 = InitParticleActor(particles_image, 23 + 6, 42, 6, 1);
            // All five square particles start at the same sheet point (23 + 6 = 29, 42) and differ
            // only in size. Each smaller square therefore reads the top-left part of the region
            // the 6-pixel square covers.
            actor_particles_static_square_4 = InitParticleActor(particles_image, 23 + 6, 42, 4, 1);
            actor_particles_static_square_3 = InitParticleActor(particles_image, 23 + 6, 42, 3, 1);
            actor_particles_static_square_2 = InitParticleActor(particles_image, 23 + 6, 42, 2, 1);
            actor_particles_static_square_1 = InitParticleActor(particles_image, 23 + 6, 42, 1, 1);
            actor_particles_static_square_all = new Actor(autoDrawable: false);
            actor_particles_static_square_all.addDrawable(actor_particles_static_square_6.getFrame(0));
            actor_particles_static_square_all.addDrawable(actor_particles_static_square_4.getFrame(0));
            actor_particles_static_square_all.addDrawable(actor_particles_static_square_3.getFrame(0));
            actor_particles_static_square_all.addDrawable(actor_particles_static_square_2.getFrame(0));
            actor_particles_static_square_all.addDrawable(actor_particles_static_square_1.getFrame(0));
            
            // ring particles
            actor_particles_static_ring_3 = InitParticleActor(particles_image, 38, 18 * 3 + 12, 3, 1);
            // The first ring row sits at y = 18 * 3 + 12 = 66, with x stepping 38, 41, 45, 50, 55,
            // 63 as the sizes grow. Later rows use y = 71, 76 and 80, except ring_8, which takes
            // its y from SRC_BG_TILE_SIZE.
            actor_particles_static_ring_4 = InitParticleActor(particles_image, 38 + 3, 18 * 3 + 12, 4, 1);
            actor_particles_static_ring_5 = InitParticleActor(particles_image, 38 + 7, 18 * 3 + 12, 5, 1);
            actor_particles_static_ring_6 = InitParticleActor(particles_image, 38 + 12, 18 * 3 + 12, 6, 1);
            actor_particles_static_ring_7 = InitParticleActor(particles_image, 38 + 17, 18 * 3 + 12, 7, 1);
            actor_particles_static_ring_10 = InitParticleActor(particles_image, 38 + 25, 18 * 3 + 12, 10, 1);
            actor_particles_static_ring_9 = InitParticleActor(particles_image, 38, 18 * 3 + 17, 9, 1);
            actor_particles_static_ring_8 = InitParticleActor(particles_image, 38 + 9, SRC_BG_TILE_SIZE, 8, 1);
            actor_particles_static_ring_12 = InitParticleActor(particles_image, 38 + 17, 18 * 3 + 17 + 5, 12, 1);
            actor_particles_static_ring_18 = InitParticleActor(particles_image, 38 + 25 + 4, 18 * 3 + 17 + 5, 18, 1);
            actor_particles_static_ring_16 = InitParticleActor(particles_image, 38, 18 * 3 + 17 + 9, 16, 1);
            actor_particles_static_ring_all = new Actor(autoDrawable: false);
            // Ring drawables go into the composite in ascending size order (3, 4, 5, 6, 7, 8, 9,
            // 10, 12, 16, 18) rather than the order the actors were created, so a drawable's index
            // in the composite follows its size.
            actor_particles_static_ring_all.addDrawable(actor_particles_static_ring_3.getFrame(0));
            actor_particles_static_ring_all.addDrawable(actor_particles_static_ring_4.getFrame(0));
            actor_particles_static_ring_all.addDrawable(actor_particles_static_ring_5.getFrame(0));
            actor_particles_static_ring_all.addDrawable(actor_particles_static_ring_6.getFrame(0));
            actor_particles_static_ring_all.addDrawable(actor_particles_static_ring_7.getFrame(0));
            actor_particles_static_ring_all.addDrawable(actor_particles_static_ring_8.getFrame(0));
            actor_particles_static_ring_all.addDrawable(actor_particles_static_ring_9.getFrame(0));
            actor_particles_static_ring_all.addDrawable(actor_particles_static_ring_10.getFrame(0));
            actor_particles_static_ring_all.addDrawable(actor_particles_static_ring_12.getFrame(0));
            actor_particles_static_ring_all.addDrawable(actor_particles_static_ring_16.getFrame(0));
            actor_particles_static_ring_all.addDrawable(actor_particles_static_ring_18.getFrame(0));

            // These two outline actors are not gathered into any composite, so they are only
            // reachable through their own fields.
            actor_particles_outline_circular_24 = InitParticleActor(particles_image, 0, 48, N_PICKUPS, 1);
            actor_particles_outline_circular_36 = InitParticleActor(particles_image, 18 * 2 + 2, PRIORITY_OUT_OF_AMMO, 36, 1);

            // bubbles
            actor_particles_bubble_7 = InitParticleActor(particles_image, PRIORITY_SAVIOR, 18 + 4, 7, 1);
            // The two smaller bubbles share x = 18 * 3 + 13 = 67 and stack vertically at y = 22
            // and y = 26.
            actor_particles_bubble_4 = InitParticleActor(particles_image, 18 * 3 + 13, 18 + 4, 4, 1);
            actor_particles_bubble_3 = InitParticleActor(particles_image, 18 * 3 + 13, 18 + 4 + 4, 3, 1);

            // animated circular particles
            actor_particles_circular_18 = InitParticleActor(particles_image, 0, 0, 18, 3);
            // Animated particles pass three frames, so InitParticleActor also sets MaxSequences to
            // one for them. circular_18 at (0, 0) and circular_12 at (0, 18) occupy rows 18 pixels
            // apart.
            actor_particles_circular_12 = InitParticleActor(particles_image, 0, 18, 12, 3);
            actor_particles_circular_8 = InitParticleActor(particles_image, 2 * 18, 18, 8, 3);
            actor_particles_circular_6 = InitParticleActor(particles_image, 6 * 8 + 6, 0, 6, 3);

            // animated square particles
            actor_particles_square_6 = InitParticleActor(particles_image, 6 * 8 + 6, 10, 6, 3);
            actor_particles_square_4 = InitParticleActor(particles_image, PRIORITY_SAVIOR, 18, 4, 3);
            actor_particles_square_2 = InitParticleActor(particles_image, 66, 6, 2, 3);

            // Six frames of 2-pixel squares read from (36, 26). Because it is multi-frame, it also
            // gets the single-sequence cap.
            actor_particles_palette_2 = InitParticleActor(particles_image, 18 * 2, 18 + 8, 2, 6);
        }

        /// <summary>
        /// Wraps the Actor constructor with the settings every particle shares, and returns the new
        /// actor for the caller to store.
        /// </summary>
        public Actor InitParticleActor(Image image, int x, int y, int size, int frames)
        {
            // Width and height both come from size, so every particle actor is square.
            Actor a = new Actor(image, x, y, size, size, frames);
            a.Scale = SRC_GRAPHICS_SCALE;
            a.FrameRate = 2;
            // Only multi-frame particles get MaxSequences = 1. Single-frame ones keep whatever
            // Actor sets by default, since they have nothing to cycle.
            if (frames > 1)
            {
                a.MaxSequences = 1;
            }
            return a;
        }

        /// <summary>
        /// Loads the projectile sheet and builds four pistol bullet actors, one per direction, plus
        /// the homing bullet. It reuses the mr variable for each bullet's collision box.
        /// </summary>
        public void InitProjectileActors()
        {
            MEATRectangle mr;
            Image image = Movie.CreateImage("18px/projectiles.png", use_device_resource_path: false);
        
            // Pistol bullet (right)
            actor_pistol_bullet = new Actor[4];
            // The right and left bullets are two-frame 6x5 cuts at (16, 0) and (16, 5), one row
            // below the other on the sheet.
            actor_pistol_bullet[0] = new Actor(image, 16, 0, 6, 5, 2);
            actor_pistol_bullet[0].Scale = SRC_GRAPHICS_SCALE;
            // The box is measured in source pixels times SRC_GRAPHICS_SCALE so it tracks the
            // scaled sprite. It runs from -4 to +3 horizontally (width 7) and from -4 to +2
            // vertically (height 6) around the actor origin.
            mr = new MEATRectangle((0 - SRC_GRAPHICS_SCALE * 4), (0 - SRC_GRAPHICS_SCALE * 4), (SRC_GRAPHICS_SCALE * 7), (SRC_GRAPHICS_SCALE * 6));
            actor_pistol_bullet[0].CollisionBounds = mr;

            // Pistol bullet (left)
            actor_pistol_bullet[1] = new Actor(image, 16, 5, 6, 5, 2);
            actor_pistol_bullet[1].Scale = SRC_GRAPHICS_SCALE;
            mr = new MEATRectangle((0 - SRC_GRAPHICS_SCALE * 4), (0 - SRC_GRAPHICS_SCALE * 4), (SRC_GRAPHICS_SCALE * 7), (SRC_GRAPHICS_SCALE * 6));
            actor_pistol_bullet[1].CollisionBounds = mr;

            // Vertical pistol beam (up)
            actor_pistol_bullet[2] = new Actor(image, 8, 0, 4, 3, 2);
            actor_pistol_bullet[2].Scale = SRC_GRAPHICS_SCALE;
            // Vertical beams use a 4 by 4 box from -2 to +2 on both axes, smaller than the
            // horizontal bullets' 7 by 6 box.
            mr = new MEATRectangle((0 - SRC_GRAPHICS_SCALE * 2), (0 - SRC_GRAPHICS_SCALE * 2), (SRC_GRAPHICS_SCALE * 4), (SRC_GRAPHICS_SCALE * 4));
            actor_pistol_bullet[2].CollisionBounds = mr;

            // Vertical pistol beam (down)
            actor_pistol_bullet[3] = new Actor(image, 8, 3, 4, 3, 2);
            actor_pistol_bullet[3].Scale = SRC_GRAPHICS_SCALE;
            mr = new MEATRectangle((0 - SRC_GRAPHICS_SCALE * 2), (0 - SRC_GRAPHICS_SCALE * 2), (SRC_GRAPHICS_SCALE * 4), (SRC_GRAPHICS_SCALE * 4));
            actor_pistol_bullet[3].CollisionBounds = mr;

            // Trackers
            actor_homing_bullet = new Actor(image, 2, 0, 3, 3, 2);
            // The homing bullet is a two-frame 3x3 cut at (2, 0) that animates faster (FrameRate
            // 6) than the particles. No CollisionBounds is assigned to it here.
            actor_homing_bullet.Scale = SRC_GRAPHICS_SCALE;
            actor_homing_bullet.FrameRate = 6;
        }

        /// <summary>
        /// Loads the enemy sheet and builds each enemy's actors in turn, giving every one
        /// SRC_GRAPHICS_SCALE and, where it can be hit, a box in source pixels multiplied by that
        /// scale. Order matters inside this method: each surf array is filled before the landing
        /// actors that point at its first element, and the mutant surf actor is built before the
        /// mutation actor borrows its frame.
        /// </summary>
        public void InitEnemyActors() {
            Image image = Movie.CreateImage("18px/enemies.png", use_device_resource_path: false);
            MEATRectangle mr;
        
            // altx and alty carry the running sheet position used by the surf loops. They are
            // reset before each enemy group so one group's offsets do not leak into the next.
            int altx = 0;
            int alty = 0;

            // mine
            mr = new MEATRectangle((-3 * SRC_GRAPHICS_SCALE), (-6 * SRC_GRAPHICS_SCALE), (6 * SRC_GRAPHICS_SCALE), (STATE_UPGRADE_EQUPMENT * SRC_GRAPHICS_SCALE));
            // The mine uses four 18x18 frames from (0, 0). Its box spans -3 to +3 horizontally and
            // starts 6 source pixels above the origin, with its height taken from
            // STATE_UPGRADE_EQUPMENT.
            actor_enemy_mine = new Actor(image, 0, 0, 18, 18, 4);
            actor_enemy_mine.Scale = SRC_GRAPHICS_SCALE;
            actor_enemy_mine.FrameRate = 6;
            actor_enemy_mine.CollisionBounds = mr;

            // ground pilot
            mr = new MEATRectangle((-3 * SRC_GRAPHICS_SCALE), (0 * SRC_GRAPHICS_SCALE), (6 * SRC_GRAPHICS_SCALE), (4 * SRC_GRAPHICS_SCALE));
            // The pilot uses 8x8... more precisely, eight 10x8 frames laid out horizontally from
            // (78, 0). ANIM_CHOOSE_RANDOM_SEQUENCE makes it pick its sequences at random instead
            // of playing them linearly like most enemies here.
            actor_enemy_bastard_pilot = new Actor(image, 78, 0, 10, 8, 8, Directions.Horizontal, 4);
            actor_enemy_bastard_pilot.Scale = SRC_GRAPHICS_SCALE;
            actor_enemy_bastard_pilot.FrameRate = 12;
            actor_enemy_bastard_pilot.Mode = Actor.ANIM_CHOOSE_RANDOM_SEQUENCE;
            actor_enemy_bastard_pilot.CollisionBounds = mr;

            // ship with base
            mr = new MEATRectangle((-11 * SRC_GRAPHICS_SCALE), (-4 * SRC_GRAPHICS_SCALE), (11 * 2 * SRC_GRAPHICS_SCALE), (6 * SRC_GRAPHICS_SCALE));
            // The ship box spans -11 to +11 horizontally (11 * 2 wide), matching the 26-pixel
            // frame's width minus a margin.
            actor_enemy_bastard_ship = new Actor(image, 0, 0, 26, 12, 3);
            actor_enemy_bastard_ship.Scale = SRC_GRAPHICS_SCALE;
            actor_enemy_bastard_ship.FrameRate = 4;
            actor_enemy_bastard_ship.CollisionBounds = mr;
            // The base is cut directly under the ship's 12-pixel-high frames, at y = 12. It has
            // the same three frames and rate so the two can stay aligned when drawn together, and
            // it has no collision box of its own.
            actor_enemy_bastard_ship_base = new Actor(image, 0, 12, 26, 4, 3);
            actor_enemy_bastard_ship_base.Scale = SRC_GRAPHICS_SCALE;
            actor_enemy_bastard_ship_base.FrameRate = 4;
            actor_enemy_bastard_ship_base.Mode = Actor.ANIM_LINEAR;

            // ship teleporting
            mr = new MEATRectangle((-11 * SRC_GRAPHICS_SCALE), (-3 * SRC_GRAPHICS_SCALE), (11 * 2 * SRC_GRAPHICS_SCALE), (7 * SRC_GRAPHICS_SCALE));
            // The teleport pose is a single 26x16 frame at (118, 0). Its box starts one pixel
            // lower than the ship's (-3 instead of -4) and is 7 high instead of 6.
            actor_enemy_bastard_teleporting = new Actor(image, 118, 0, 26, 16, 1);
            actor_enemy_bastard_teleporting.Scale = SRC_GRAPHICS_SCALE;
            actor_enemy_bastard_teleporting.CollisionBounds = mr;

            // ship with child in pod
            mr = new MEATRectangle((-6 * SRC_GRAPHICS_SCALE), (-4 * SRC_GRAPHICS_SCALE), (6 * 2 * SRC_GRAPHICS_SCALE), (4 * 2 * SRC_GRAPHICS_SCALE));
            // The mother's box is centred on the origin, from -6 to +6 horizontally and -4 to +4
            // vertically; the frame height comes from STATE_TRANSITION.
            actor_enemy_mother = new Actor(image, 144, 45, 17, STATE_TRANSITION, 6);
            actor_enemy_mother.FrameRate = 4;
            actor_enemy_mother.Mode = Actor.ANIM_LINEAR;
            actor_enemy_mother.Scale = SRC_GRAPHICS_SCALE;
            actor_enemy_mother.CollisionBounds = mr;

            // falling child (bob)
            mr = new MEATRectangle((-3 * SRC_GRAPHICS_SCALE), (-3 * SRC_GRAPHICS_SCALE), (3 * 2 * SRC_GRAPHICS_SCALE), (3 * 2 * SRC_GRAPHICS_SCALE));
            // The child box is a 6 by 6 square from -3 to +3 on both axes, centred on the origin.
            actor_enemy_child = new Actor(image, 247, 49, 9, 8, 3, Directions.Vertical, 3);
            actor_enemy_child.FrameRate = 8;
            actor_enemy_child.Mode = Actor.ANIM_LINEAR;
            actor_enemy_child.Scale = SRC_GRAPHICS_SCALE;
            actor_enemy_child.CollisionBounds = mr;

            // bomber
            mr = new MEATRectangle((-8 * SRC_GRAPHICS_SCALE), (-6 * SRC_GRAPHICS_SCALE), (8 * 2 * SRC_GRAPHICS_SCALE), (6 * 2 * SRC_GRAPHICS_SCALE));
            // Both bomber facings share one box of -8 to +8 by -6 to +6. The right-facing cut
            // starts 196 - 144 = 52 pixels, or two 26-pixel frames, after the left one on the same
            // row.
            actor_enemy_bomber_left = new Actor(image, 144, 17, 26, STATE_CONTROLLERS, 4, Directions.Horizontal, 2);
            actor_enemy_bomber_left.FrameRate = 4;
            actor_enemy_bomber_left.Mode = Actor.ANIM_LINEAR;
            actor_enemy_bomber_left.Scale = SRC_GRAPHICS_SCALE;
            actor_enemy_bomber_left.CollisionBounds = mr;
            actor_enemy_bomber_right = new Actor(image, 196, 17, 26, STATE_CONTROLLERS, 4, Directions.Horizontal, 2);
            actor_enemy_bomber_right.FrameRate = 4;
            actor_enemy_bomber_right.Mode = Actor.ANIM_LINEAR;
            actor_enemy_bomber_right.Scale = SRC_GRAPHICS_SCALE;
            actor_enemy_bomber_right.CollisionBounds = mr;

            // bomb
            mr = new MEATRectangle((-3 * SRC_GRAPHICS_SCALE), (-3 * SRC_GRAPHICS_SCALE), (5 * SRC_GRAPHICS_SCALE), (5 * SRC_GRAPHICS_SCALE));
            // The held and dropped bombs are cut 16 rows apart (y = 17 and 33), each two
            // vertically stacked 8x8 frames. Both get the same bounds from one mr, running from -3
            // to +2 on each axis.
            actor_enemy_bomb_held = new Actor(image, 248, 17, 8, 8, 2, Directions.Vertical, 2);
            actor_enemy_bomb = new Actor(image, 248, 33, 8, 8, 2, Directions.Vertical, 2);
            actor_enemy_bomb_held.FrameRate = 3;
            actor_enemy_bomb.FrameRate = 3;
            actor_enemy_bomb_held.Scale = SRC_GRAPHICS_SCALE;
            actor_enemy_bomb.Scale = SRC_GRAPHICS_SCALE;
            actor_enemy_bomb.CollisionBounds = mr;
            actor_enemy_bomb_held.CollisionBounds = mr;

            // skullheads
            mr = new MEATRectangle((-5 * SRC_GRAPHICS_SCALE), (-1 * SRC_GRAPHICS_SCALE), (9 * SRC_GRAPHICS_SCALE), (12 * SRC_GRAPHICS_SCALE));
            // Each pass advances altx by N_PICKUPS, so the three surf actors read adjacent columns
            // at x = 0, N_PICKUPS and 2 * N_PICKUPS on row 17. All three share the skullhead box
            // from -5 to +4 horizontally and -1 to +11 vertically.
            altx = 0;
            alty = 0;
            actor_enemy_skullhead_surf = new Actor[3];
            for (int i = 0; i < 3; i++) {
                actor_enemy_skullhead_surf[i] = new Actor(image, altx, 17, N_PICKUPS, N_PICKUPS, 3, Directions.Vertical, PRIORITY_MIN);
                actor_enemy_skullhead_surf[i].Scale = SRC_GRAPHICS_SCALE;
                actor_enemy_skullhead_surf[i].FrameRate = 4;
                actor_enemy_skullhead_surf[i].Mode = Actor.ANIM_LINEAR;
                actor_enemy_skullhead_surf[i].CollisionBounds = mr;
                actor_enemy_skullhead_surf[i].freeze();
                altx += N_PICKUPS;
            }   
            // The two-frame landing plays a single sequence (MaxSequences = 1) and names surf[0]
            // as its NextActor. surf[0] must already exist here, or NextActor would be left null.
            actor_enemy_skullhead_land_short = new Actor(image, 0, 41, N_PICKUPS, N_PICKUPS, 2, Directions.Vertical, PRIORITY_MIN);
            actor_enemy_skullhead_land_short.Scale = SRC_GRAPHICS_SCALE;
            actor_enemy_skullhead_land_short.FrameRate = 4;
            actor_enemy_skullhead_land_short.MaxSequences = 1;
            actor_enemy_skullhead_land_short.NextActor = actor_enemy_skullhead_surf[0];
            // Frame 0 is appended as an extra drawable after the two sheet frames, so the landing
            // ends back on its first pose.
            actor_enemy_skullhead_land_short.addDrawable(actor_enemy_skullhead_land_short.getFrame(0));
            actor_enemy_skullhead_land_short.CollisionBounds = mr;
            // The "shorter" landing is the same cut with only one frame, and it also leads into
            // surf[0].
            actor_enemy_skullhead_land_shorter = new Actor(image, 0, 41, N_PICKUPS, N_PICKUPS, 1);
            actor_enemy_skullhead_land_shorter.Scale = SRC_GRAPHICS_SCALE;
            actor_enemy_skullhead_land_shorter.FrameRate = 4;
            actor_enemy_skullhead_land_shorter.MaxSequences = 1;
            actor_enemy_skullhead_land_shorter.NextActor = actor_enemy_skullhead_surf[0];
            actor_enemy_skullhead_land_shorter.CollisionBounds = mr;

            // minion
            mr = new MEATRectangle((-5 * SRC_GRAPHICS_SCALE), (-1 * SRC_GRAPHICS_SCALE), (9 * SRC_GRAPHICS_SCALE), (12 * SRC_GRAPHICS_SCALE));
            // Minions follow the same layout as skullheads, but their columns start at
            // SRC_BG_TILE_SIZE instead of 0.
            altx = SRC_BG_TILE_SIZE;
            alty = 0;
            actor_enemy_minion_surf = new Actor[3];
            for (int i = 0; i < 3; i++) {
                actor_enemy_minion_surf[i] = new Actor(image, altx, 17, N_PICKUPS, N_PICKUPS, 3, Directions.Vertical, PRIORITY_MIN);
                actor_enemy_minion_surf[i].Scale = SRC_GRAPHICS_SCALE;
                actor_enemy_minion_surf[i].FrameRate = 4;
                actor_enemy_minion_surf[i].Mode = Actor.ANIM_LINEAR;
                actor_enemy_minion_surf[i].CollisionBounds = mr;
                actor_enemy_minion_surf[i].freeze();
                altx += N_PICKUPS;
            }    
            actor_enemy_minion_land_short = new Actor(image, SRC_BG_TILE_SIZE, 41, N_PICKUPS, N_PICKUPS, 2, Directions.Vertical, PRIORITY_MIN);
            actor_enemy_minion_land_short.Scale = SRC_GRAPHICS_SCALE;
            actor_enemy_minion_land_short.FrameRate = 4;
            actor_enemy_minion_land_short.MaxSequences = 1;
            actor_enemy_minion_land_short.NextActor = actor_enemy_minion_surf[0];
            actor_enemy_minion_land_short.addDrawable(actor_enemy_minion_land_short.getFrame(0));
            actor_enemy_minion_land_short.CollisionBounds = mr;
            actor_enemy_minion_land_shorter = new Actor(image, SRC_BG_TILE_SIZE, 41, N_PICKUPS, N_PICKUPS, 1);
            actor_enemy_minion_land_shorter.Scale = SRC_GRAPHICS_SCALE;
            actor_enemy_minion_land_shorter.FrameRate = 4;
            actor_enemy_minion_land_shorter.MaxSequences = 1;
            actor_enemy_minion_land_shorter.NextActor = actor_enemy_minion_surf[0];
            actor_enemy_minion_land_shorter.CollisionBounds = mr;

            // bodyguard
            mr = new MEATRectangle((-5 * SRC_GRAPHICS_SCALE), (-1 * SRC_GRAPHICS_SCALE), (9 * SRC_GRAPHICS_SCALE), (12 * SRC_GRAPHICS_SCALE));
            altx = SRC_BG_TILE_SIZE;
            // Bodyguards reuse the minion columns from SRC_BG_TILE_SIZE but sit lower, at alty =
            // 72 + 17 = 89. Their landing row is alty + N_PICKUPS.
            alty = 72 + 17;
            actor_enemy_bodyguard_surf = new Actor[3];
            for (int i = 0; i < 3; i++) {
                actor_enemy_bodyguard_surf[i] = new Actor(image, altx, alty, N_PICKUPS, N_PICKUPS, 3, Directions.Vertical, PRIORITY_MIN);
                actor_enemy_bodyguard_surf[i].Scale = SRC_GRAPHICS_SCALE;
                actor_enemy_bodyguard_surf[i].FrameRate = 4;
                actor_enemy_bodyguard_surf[i].Mode = Actor.ANIM_LINEAR;
                actor_enemy_bodyguard_surf[i].CollisionBounds = mr;
                actor_enemy_bodyguard_surf[i].freeze();
                altx += N_PICKUPS;
            }
            actor_enemy_bodyguard_land_short = new Actor(image, SRC_BG_TILE_SIZE, alty + N_PICKUPS, N_PICKUPS, N_PICKUPS, 2, Directions.Vertical, PRIORITY_MIN);
            actor_enemy_bodyguard_land_short.Scale = SRC_GRAPHICS_SCALE;
            actor_enemy_bodyguard_land_short.FrameRate = 4;
            actor_enemy_bodyguard_land_short.MaxSequences = 1;
            actor_enemy_bodyguard_land_short.NextActor = actor_enemy_bodyguard_surf[0];
            actor_enemy_bodyguard_land_short.addDrawable(actor_enemy_bodyguard_land_short.getFrame(0));
            actor_enemy_bodyguard_land_short.CollisionBounds = mr;
            actor_enemy_bodyguard_land_shorter = new Actor(image, SRC_BG_TILE_SIZE, alty + N_PICKUPS, N_PICKUPS, N_PICKUPS, 1);
            actor_enemy_bodyguard_land_shorter.Scale = SRC_GRAPHICS_SCALE;
            actor_enemy_bodyguard_land_shorter.FrameRate = 4;
            actor_enemy_bodyguard_land_shorter.MaxSequences = 1;
            actor_enemy_bodyguard_land_shorter.NextActor = actor_enemy_bodyguard_surf[0];
            actor_enemy_bodyguard_land_shorter.CollisionBounds = mr;

            // mutant
            mr = new MEATRectangle((-9 * SRC_GRAPHICS_SCALE), (-2 * SRC_GRAPHICS_SCALE), (9 * 2 * SRC_GRAPHICS_SCALE), (STATE_CONTROLLERS * SRC_GRAPHICS_SCALE));
            altx = 0;
            alty = 0;
            actor_enemy_mutant_surf = new Actor[3];
            // The mutant has a single horizontal three-frame surf cut at (0, 89). Its wider box
            // spans -9 to +9, with the height taken from STATE_CONTROLLERS.
            actor_enemy_mutant_surf[0] = new Actor(image, 0, 89, N_PICKUPS, N_PICKUPS, 3, Directions.Horizontal, PRIORITY_MIN);
            actor_enemy_mutant_surf[0].Scale = SRC_GRAPHICS_SCALE;
            actor_enemy_mutant_surf[0].FrameRate = 4;
            actor_enemy_mutant_surf[0].Mode = Actor.ANIM_LINEAR;
            actor_enemy_mutant_surf[0].CollisionBounds = mr;
            // All three array slots hold the same actor, so code indexing the mutant surf array by
            // 0, 1 or 2 gets that one instance, unlike the three distinct surf actors of the other
            // enemies.
            actor_enemy_mutant_surf[1] = actor_enemy_mutant_surf[0];
            actor_enemy_mutant_surf[2] = actor_enemy_mutant_surf[0];
            actor_enemy_mutant_land_short = new Actor(image, 0, 113, N_PICKUPS, N_PICKUPS, 2, Directions.Vertical, PRIORITY_MIN);
            actor_enemy_mutant_land_short.Scale = SRC_GRAPHICS_SCALE;
            actor_enemy_mutant_land_short.FrameRate = 4;
            actor_enemy_mutant_land_short.MaxSequences = 1;
            actor_enemy_mutant_land_short.NextActor = actor_enemy_mutant_surf[0];
            actor_enemy_mutant_land_short.addDrawable(actor_enemy_mutant_land_short.getFrame(0));
            actor_enemy_mutant_land_short.CollisionBounds = mr;
            actor_enemy_mutant_land_shorter = new Actor(image, 0, 113, N_PICKUPS, N_PICKUPS, 1);
            actor_enemy_mutant_land_shorter.Scale = SRC_GRAPHICS_SCALE;
            actor_enemy_mutant_land_shorter.FrameRate = 4;
            actor_enemy_mutant_land_shorter.MaxSequences = 1;
            actor_enemy_mutant_land_shorter.NextActor = actor_enemy_mutant_surf[0];
            actor_enemy_mutant_land_shorter.CollisionBounds = mr;
            // The vertical-thrust pose is a linear three-frame cut at (0, 137). It has no
            // NextActor or sequence cap.
            actor_enemy_mutant_vthrust_hold = new Actor(image, 0, 137, N_PICKUPS, N_PICKUPS, 3);
            actor_enemy_mutant_vthrust_hold.Scale = SRC_GRAPHICS_SCALE;
            actor_enemy_mutant_vthrust_hold.FrameRate = 4;
            actor_enemy_mutant_vthrust_hold.Mode = Actor.ANIM_LINEAR;
            actor_enemy_mutant_vthrust_hold.CollisionBounds = mr;

            // mutation!
            mr = new MEATRectangle((-5 * SRC_GRAPHICS_SCALE), (-1 * SRC_GRAPHICS_SCALE), (9 * SRC_GRAPHICS_SCALE), (12 * SRC_GRAPHICS_SCALE));
            actor_enemy_mutation = new Actor(image, 0, 162, N_PICKUPS, N_PICKUPS, 6);
            // Frame 1 of the mutant surf actor is appended after the six sheet frames, so the
            // mutant surf actor must be built before this line.
            actor_enemy_mutation.addDrawable(actor_enemy_mutant_surf[0].getFrame(1));
            // Entries are filled in pairs (n, n + 1), where n = (int)(i / 5.05). For example, i =
            // 0, 2 and 4 give n = 0; i = 6, 8 and 10 give 1; and i = 12 gives 2. The animation
            // therefore flickers between neighbouring frames while stepping forward, and if the
            // length is odd the last entry stays at 0.
            int[] seq = new int[PRIORITY_OUT_OF_AMMO];
            for (int i = 0; i < seq.Length - 1; i+=2) {
                seq[i] = (int)(i/5.05f);
                seq[i + 1] = seq[i] + 1;
            }
            // The hand-built order replaces the plain frame order for this actor, and each value
            // has to index one of its drawables.
            actor_enemy_mutation.Sequence = seq;
            actor_enemy_mutation.Scale = SRC_GRAPHICS_SCALE;
            actor_enemy_mutation.CollisionBounds = mr;
        }
    }
}
