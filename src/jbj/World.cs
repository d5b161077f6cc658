/*
 * Builds and runs one horizontally wrapping level. The constructor sets the shared segment limits,
 * adds ground and ceiling blocks to the global block list, seeds a random generator from the
 * level's row and column, and creates the layered child scenes. The level's caller then fills it
 * with Populate, AddAlienBabies and AddWeaponCrates. After Populate has run, each update advances
 * the attack wave. The camera is stored as the negated scene location, and drawing can add a copy
 * of the world shifted by one world width so the screen stays covered across the wrap seam.
 */
using System.Collections.Generic;
using com.alremex.generic;
using com.alremex.meat;
using com.galvetia.genericarcade;
using Graphics = com.alremex.meat.Graphics;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace com.alremex.jbj
{
    /// <summary>
    /// A Scene holding every layer of a level; the camera moves by shifting this scene's own loc.
    /// </summary>
    public class World: Scene
    {
        /// <summary>
        /// Filled by AddAlienBabies and stays null until then, so BabiesRemaining and OnBabyMutated
        /// would throw if called first. OnBabyMutated nulls entries rather than shrinking the
        /// array.
        /// </summary>
        private AlienBaby[] babies;
        /// <summary>
        /// Stays null until Populate runs; update checks for that, but Mutate does not.
        /// </summary>
        private AttackWave attackwave;
        private TerrainMaker terrain_maker;
        /// <summary>
        /// Seeded from the level position, so a given level always produces the same sequence
        /// through the Random property.
        /// </summary>
        private System.Random random;

        private Scene roof_and_floor;  //contains the ground and ceiling (i know. probably not necessary).
        private int width;
        /// <summary>
        /// Computed as width / 2 in integer arithmetic before being stored, so a width of 1001
        /// gives 500, not 500.5.
        /// </summary>
        private float halfwidth;
        private int height;
        private Block ground;
        private Block ceiling;

        private Scene scene_projectiles;
        private Scene scene_enemies;
        private TerrainScene scene_terrain;
        private Scene scene_pickups;
        private Scene scene_bones_front;
        private Scene scene_bones_back;
        private Scene scene_babies;
        private Scene scene_particles; 
        private Scene scene_particles_front; 
        private Scene scene_scanner;
        private Scene scene_floaters;
        private Scene scene_smoke;
        /// <summary>
        /// Starts false, so the first update call does a one-off garbage collection.
        /// </summary>
        private bool first_update;

        public World(int width, int height)
        {
            MEAT.Platform.Debug("World Width is " + width);

            this.width = width; 
            // These are static, so building another World overwrites the limits for every Segment.
            Segment.MaxWidth = width;
            Segment.MaxHeight = height;

            this.halfwidth = width / 2;
            this.height = height;

            // For example, row 2 and column 3 give a seed of 2*1234 + 3 = 2471.
            int seed = JBJGame.Game.LevelRow*1234 + JBJGame.Game.LevelCol;
            random = new System.Random(seed);

            // Row 0 gives a difficulty of 48 and a MaxDifficulty of 8. Row 3 gives 72 and 14.
            // Populate splits Difficulty into sixths.
            this.Difficulty = 48 + 8 * JBJGame.Game.LevelRow;
            this.MaxDifficulty = 8 + 2*JBJGame.Game.LevelRow;
            this.BabyChasers = 0;

            // The ground starts one screen width left of 0 and ends one screen width past the
            // world's width, so it still covers the view near the wrap seam. Its top sits
            // GROUND_DEPTH above the bottom of the game screen, and it is two grid cells tall.
            ground = new Block(0 - MenuMovie.GameWidth, (int)(MenuMovie.GameHeight - JBJGame.Game.GROUND_DEPTH), width + (MenuMovie.GameWidth * 2), ArcadeGame.GRID_SIZE * 2);
            // The left, right and bottom flags are cleared. TopSolid keeps whatever value Block
            // gives it.
            ground.LeftSolid = false;
            ground.RightSolid = false;
            ground.BottomSolid = false;
            // The ceiling has the same horizontal overhang. It starts two grid cells above 0, so
            // its bottom edge lands at 26 * SRC_GRAPHICS_SCALE. Its top flag is cleared instead of
            // its bottom flag.
            ceiling = new Block(0 - MenuMovie.GameWidth, 0-ArcadeGame.GRID_SIZE * 2, width + (MenuMovie.GameWidth * 2), (26 * JBJGame.SRC_GRAPHICS_SCALE) + ArcadeGame.GRID_SIZE * 2);
            ceiling.LeftSolid = false;
            ceiling.RightSolid = false;
            ceiling.TopSolid = false;
            // Block.AllBlocks is a static list shared beyond this world, so these two blocks stay
            // in it after the World is gone unless removed elsewhere.
            Block.AllBlocks.Add(ground);
            Block.AllBlocks.Add(ceiling);

            // This goes through the CameraMidX setter to centre the view on the world. With a
            // Width of 4000 and a GameWidth of 800, CameraX becomes 1600 and loc[0] becomes -1600.
            CameraMidX = Width / 2;
            // Every layer except the two particle layers is a WrappingScene given this world. Each
            // layer is unbounded and has no clip shape. The second argument to addSprite differs
            // per layer, from 600 here down to 275 for terrain.
            scene_projectiles = new WrappingScene(this, 0, 0, int.MaxValue, int.MaxValue);
            scene_projectiles.ClipShape = null;
            addSprite(scene_projectiles, 600);

            scene_scanner = new WrappingScene(this, 0, 0, int.MaxValue, int.MaxValue);
            scene_scanner.ClipShape = null;
            addSprite(scene_scanner, 520);

            scene_enemies = new WrappingScene(this, 0, 0, int.MaxValue, int.MaxValue);
            scene_enemies.ClipShape = null;
            addSprite(scene_enemies, 450);

            scene_pickups = new WrappingScene(this, 0, 0, int.MaxValue, int.MaxValue);
            scene_pickups.ClipShape = null;
            // Only the pickup, bone and baby layers also get their channel set, always to the same
            // number they are added with. The scanner and pickup layers share 520.
            scene_pickups.channel = 520;
            addSprite(scene_pickups, 520);

            scene_bones_front = new WrappingScene(this, 0, 0, int.MaxValue, int.MaxValue);
            scene_bones_front.ClipShape = null;
            scene_bones_front.channel = 510;
            addSprite(scene_bones_front, 510);
            scene_bones_back = new WrappingScene(this, 0, 0, int.MaxValue, int.MaxValue);
            scene_bones_back.ClipShape = null;
            scene_bones_back.channel = 400;
            addSprite(scene_bones_back, 400);

            scene_babies = new WrappingScene(this, 0, 0, int.MaxValue, int.MaxValue);
            scene_babies.ClipShape = null;
            scene_babies.channel = 535;
            addSprite(scene_babies, 535);

            scene_terrain = new TerrainScene(this, 0, 0, int.MaxValue, int.MaxValue);
            scene_terrain.ClipShape = null;
            addSprite(scene_terrain, 275);

            // The particle layers are plain Scenes, not WrappingScenes, and they get no reference
            // to this world.
            scene_particles = new Scene(0, 0, int.MaxValue, int.MaxValue);
            scene_particles.ClipShape = null;
            addSprite(scene_particles, 290);
            scene_particles_front = new Scene(0, 0, int.MaxValue, int.MaxValue);
            scene_particles_front.ClipShape = null;
            addSprite(scene_particles_front, 460);

            scene_floaters = new WrappingScene(this, 0, 0, int.MaxValue, int.MaxValue);
            scene_floaters.ClipShape = null;
            addSprite(scene_floaters, 452);
            scene_smoke = new WrappingScene(this, 0, 0, int.MaxValue, int.MaxValue);
            scene_smoke.ClipShape = null;
            addSprite(scene_smoke, 451);

            // With BackBuffer false, drawToScreen hands straight to the base Scene.
            BackBuffer = false;
            ClipShape = null;
        }

        /// <summary>
        /// Runs the one-off collection, then steps the attack wave, then returns the base Scene's
        /// update result.
        /// </summary>
        public override bool update()
        {
            if (!first_update)
            {
                first_update = true;
                System.GC.Collect();
            }
            if (attackwave != null)
            {
                attackwave.Update();
            }
            return base.update();
        }

        //obsolete.
        //adds terrain in a left-to right "chunky" fashion.
        public void AddTerrainOld()
        {
            int added_pieces = 0;
            float tile_w = JBJGame.Game.ACTUAL_BG_TILE_SIZE;
            float usable_tile_w = Width - tile_w;
            int pieces_to_group = 0;
            // x walks from one background tile in to one tile short of Width. Each pass either
            // places a group of pieces or skips an empty stretch.
            for (float x = tile_w; x < usable_tile_w; )
            {
                int prob_pieces = Movie.randRange(5);
                // The limit is the smaller of 16 and the remaining width in TILESIZE units. For
                // example, 320 units left with a TILESIZE of 32 gives randRange(10).
                int max_fillable_w = Movie.randRange((int)System.Math.Min(16, ((usable_tile_w - x) / TerrainElement.TILESIZE)));

                pieces_to_group = 0;

                if (prob_pieces > 0 && max_fillable_w > 0)
                {
                    prob_pieces += 2;
                    while(max_fillable_w > 0)
                    {
                        TerrainElement ters = new AztecTerrainElement(2, prob_pieces);
                        ters.Left = x;
                        // The cursor moves past the new piece plus a gap of three scale units
                        // before the next piece.
                        x += ters.Bounds.Width + (JBJGame.SRC_GRAPHICS_SCALE * 3);
                        ters.Bottom = JBJGame.Game.GROUND + JBJGame.SRC_GRAPHICS_SCALE;
                        Terrain.addSprite(ters);
                        Block.AllBlocks.Add(ters);
                        added_pieces ++;

                        int new_prob_pieces = Movie.randRange(5) + 2;
                        // The value is re-rolled until it differs from the previous piece's, so
                        // neighbouring pieces never get the same value.
                        while(new_prob_pieces == prob_pieces)
                        {
                            new_prob_pieces = Movie.randRange(5) + 2;
                        }
                        prob_pieces = new_prob_pieces;

                        // Each piece uses up 2 units of the fillable width, so a starting width of
                        // 5 gives three pieces (5, 3, 1, then -1 ends the loop).
                        max_fillable_w = max_fillable_w - 2;
                        pieces_to_group++;
                        // A gap of six scale units can break a long group. After 3 pieces it
                        // happens when randRange(3) returns 0. After 4 pieces it happens when
                        // randRange(2) returns 0. From 5 pieces on it always happens. In every
                        // case at least 4 units of width must remain, and the count restarts after
                        // a gap.
                        switch(pieces_to_group)
                        {
                            case 3:
                                if (max_fillable_w >= 4 && Movie.randRange(3) == 0)
                                {
                                    x += JBJGame.SRC_GRAPHICS_SCALE * 6;
                                    pieces_to_group = 0;
                                }
                                break;
                            case 4:
                                if (max_fillable_w >= 4 && Movie.randRange(2) == 0)
                                {
                                    x += JBJGame.SRC_GRAPHICS_SCALE * 6;
                                    pieces_to_group = 0;
                                }
                                break;
                            case 0:
                            case 1:
                            case 2:
                                break;
                            default:
                                if (max_fillable_w >= 4)
                                {
                                    x += JBJGame.SRC_GRAPHICS_SCALE * 6;
                                    pieces_to_group = 0;
                                }
                                break;
                        }
                    }
                    // A full background tile separates one group from the next.
                    x += JBJGame.Game.ACTUAL_BG_TILE_SIZE;
                }
                else
                {
                    // The clamp to 1 makes x advance by at least half a tile, so an empty roll
                    // still moves the loop forward.
                    max_fillable_w = System.Math.Max(max_fillable_w, 1);
                    x += (max_fillable_w * JBJGame.Game.ACTUAL_BG_TILE_SIZE) / 2;
                }
            }
            MEAT.Platform.Debug("**********************************************.");
            MEAT.Platform.Debug("************* Added " + added_pieces + " terrain elements.");
            MEAT.Platform.Debug("**********************************************.");

        }

        private void AddDemoEnemies()
        {
            // Places two surfers on boards near mid-screen. Each board shares its surfer's x and
            // has its top set to the surfer's bottom. The second pair is 1.5 grid cells left and
            // one unit higher, and its shotgun board is flipped.
            Board brd = new Board();
            brd.Weapon = new AutomaticPistol();
            EnemySurfer mn = new EnemyShowOff(JBJGame.Game.actor_enemy_minion_surf);
            mn.Board = brd;
            mn.loc[0] = Width / 2;
            mn.loc[1] = MenuMovie.GameHeight / 2;
            brd.loc[0] = mn.loc[0];
            brd.Top = mn.Bottom;
            this.Enemies.addSprite(mn);
            this.Enemies.addSprite(brd);

            brd = new Board();
            brd.Weapon = new Shotgun();
            brd.FlipHorizontal = true;
            mn = new EnemyShowOff(JBJGame.Game.actor_enemy_minion_surf);
            mn.Board = brd;
            mn.loc[0] = Width / 2 - ArcadeGame.GRID_SIZE * 1.5f;
            mn.loc[1] = MenuMovie.GameHeight / 2 - 1;
            brd.loc[0] = mn.loc[0];
            brd.Top = mn.Bottom;
            this.Enemies.addSprite(mn);
            this.Enemies.addSprite(brd);
        }


        //the sloppy setup for a level's elements.  should SOOOO be refactored.
        public void Populate()
        {
            // A new attack wave and terrain maker replace any earlier ones.
            attackwave = new AttackWave();
            terrain_maker = new TerrainMaker(this);

            terrain_maker.AddBasicTerrain();

            //add enemies
            int budget = this.Difficulty;
            // The budget is spent in sixths: a Difficulty of 48 gives groups worth 8 each. The
            // loop stops when the budget runs out or when BabyChasers reaches MaxBabyChasers.
            int each_budget = budget/6;
            bool invert = false;
            while (budget > 0 && BabyChasers < this.MaxBabyChasers)
            {
                int b = each_budget;
                if (b < 0)
                {//'carry over' the difficulty from the last batch that overstepped its budget
                    b = EnemyRandomizer.MIN_BATCH_DIFFICULTY_BABYCHASERS;
                    invert = false;
                }
                List<List<IEnemy>> enemylist = new List<List<IEnemy>>();
                // Intro weighting is cleared at the start of each group of batches.
                EnemyDefinitionBucket.ClearIntroWeighting();
                while (b > 0)
                {
                    // The flag flips before every batch, so consecutive CreateBatch calls
                    // alternate their invert argument.
                    invert = !invert;

                    // CreateBatch takes b by reference and lowers it by what the batch used. The
                    // inner loop ends once b reaches zero or below.
                    List<IEnemy> enemies = EnemyRandomizer.CreateBatch(this, ref b, invert);

                    if (enemies.Count != 0)
                    {
                        if (enemies.Count > 0)
                        {
                            enemylist.Add(enemies);
                        }
                        if (enemies.Count == 0 || b < EnemyRandomizer.MIN_BATCH_DIFFICULTY_BABYCHASERS)
                        {
                            MEAT.Platform.Debug("Added some difficult terrain!");
                            // When the leftover in b is below the minimum batch difficulty, the
                            // terrain maker spends it on terrain and returns the new remainder.
                            b = terrain_maker.AddBatch(b);
                        }
                    }

                }

                // All batches from one group go to the attack wave together as a single entry.
                attackwave.AddBatch(enemylist);
                // The budget drops by what the group actually used. If each_budget is 8 and b ends
                // at -2, budget falls by 10, so overspending shortens later rounds.
                budget -=  each_budget - b;
            }
        }
        //end populate.

        public void AddAlienBabies()
        {
            bool must_doublecheck_terrain = false;
            int num_babies = 10;
            babies = new AlienBaby[num_babies];
            int bg_tile_sizeactual = (int)JBJGame.Game.ACTUAL_BG_TILE_SIZE;
            // Each candidate spot is the centre of one background tile. A Width of 4096 with
            // 128-unit tiles gives 32 spots.
            int tiles = Width / bg_tile_sizeactual;

            //set up an array containing every possible index.
            List<int> openings = new List<int>();
            for (int i = 0; i < tiles; i++)
            {
                openings.Add(i);
            }

            //add all of the aliens
            for (int n = 0; n < num_babies; n++)
            {
                AlienBaby baby = new AlienBaby();
                Babies.addSprite(baby);
                this.babies[n] = baby;
                bool work = false;
                while (!work)
                {
                    // The first pass accepts only ground spots and throws away indices that lie
                    // over terrain. Once the indices are used up, they are refilled and only
                    // terrain spots are accepted from then on.
                    if (openings.Count == 0)
                    {
                        //if we've used up all the indices, we're double-checking.
                        must_doublecheck_terrain = true;
                        for (int i = 0; i < tiles; i++)
                        {
                            openings.Add(i);
                        }
                    }
                    // Each attempted index is removed whether or not it is accepted, so no index
                    // is tried twice in one pass.
                    int i2 = Movie.randRange(openings.Count);
                    int loc = openings[i2];
                    openings.RemoveAt(i2);
                    baby.loc[0] = loc * bg_tile_sizeactual + bg_tile_sizeactual / 2;
                    // The bottom is reset to the ground on every attempt because
                    // PositionOverTerrain may have moved the baby on an earlier, rejected try.
                    baby.CBottom = Ground.CTop;
                    //if there's terrain on top of this index, put the baby there.
                    if(JBJGame.Game.PositionOverTerrain(baby))
                    {
                        if(must_doublecheck_terrain)
                        {
                            baby.ResetPreviousPosition();
                            work = true;
                        }
                    }
                    else if (!must_doublecheck_terrain)
                    {
                        //Otherwise: (as long as we haven't run out of spots and are double-checking)
                        //the baby stays on the ground.
                        baby.CBottom = Ground.CTop;
                        baby.ResetPreviousPosition();
                        work = true;
                    }
                }
            }
        }

        public void AddWeaponCrates()
        {
            List<Weapon> weapons = JBJGame.Game.GetUnlockedWeaponsFromPlayerState();
            Weapon crapWeapon = JBJGame.Game.StoredWeapon;
            // Crates only offer weapons other than the default one. With nothing else unlocked, no
            // crates appear.
            weapons.Remove(JetBoard.DefaultWeapon);

            if (weapons.Count == 0)
            {
                return;
            }

            // Random.Next(n) returns 0 to n-1, so 4 weapons give 1 to 3 crates. A single weapon
            // gives Next(0) = 0 and one crate. With more than one weapon, the crates never show
            // every weapon.
            int to_display = Random.Next(weapons.Count - 1) + 1;
            int num_possible_spawns = 16;
            List<int> spawn_indexes = new List<int>();
            for (int i = 0; i < num_possible_spawns; i++)
            {
                spawn_indexes.Add(i);
            }
            while(to_display > 0)
            {
                int i = Random.Next(weapons.Count);
                Weapon w = weapons[i];
                // Each chosen weapon is removed from the list, so no two crates hold the same one.
                // A crate's ammo is topped up to a full clip if it is short.
                weapons.Remove(w);
                if(w.Ammo < w.ClipSize)
                {
                    w.Ammo = w.ClipSize;
                }
                WeaponCrate wc = new WeaponCrate(w);
                 
                // The world is cut into 16 equal slots, and each crate takes an unused slot at its
                // centre. With a Width of 3200, slot 5 sits at 5*200 + 100 = 1100.
                int index = spawn_indexes[Random.Next(spawn_indexes.Count)];
                spawn_indexes.Remove(index);
                wc.loc[0] = index * (Width / num_possible_spawns) + (Width / num_possible_spawns)/2;
                wc.CBottom = JBJGame.Game.GROUND;
                // As with the babies, the crate starts on the ground line and PositionOverTerrain
                // is then applied to it.
                JBJGame.Game.PositionOverTerrain(wc);
                Pickups.addSprite(wc);
                --to_display;
            }
        }

        /// <summary>
        /// Returns the live array itself, including the null entries left by mutated babies.
        /// </summary>
        public AlienBaby [] AllBabies
        {
            get
            {
                return babies;
            }
        }

        public void Mutate()
        {
            // Runs at most once per world because the flag is checked first and set before the
            // loop.
            if (HasMutated) return;
            JBJGame.Game.Message.Display("~mutant frenzy~", 90, 0);
            MEAT.Platform.MediaInterface.Play(JBJGame.SFX_MEGAMUTATION, 1, JBJGame.SFX_VOLUME_GENERIC);

            HasMutated = true;
            // Walks the enemy layer's sprite chain. Each EnemySurfer that isn't already an
            // EnemyMutant and isn't already mutating starts mutating.
            for (Sprite s = Enemies.Root; s != null; s = s.next)
            {
                EnemySurfer surfer = s as EnemySurfer;
                if (surfer != null && !(surfer is EnemyMutant) && !surfer.IsMutating)
                {
                    surfer.StartMutating();
                }
            }

            // Every queued batch is released at once, so this requires Populate to have created
            // the attack wave.
            this.AttackWave.ReleaseAllBatches();
        }
        public bool HasMutated
        {
            get;
            private set;
        }

        public void OnBabyMutated(AlienBaby baby)
        {
            // Clears only the first matching slot. A baby that isn't in the array leaves it
            // unchanged.
            for (int i = 0; i < babies.Length; i++)
            {
                if (babies[i] == baby)
                {
                    babies[i] = null;
                    break;
                }
            }
        }

        public int BabiesRemaining
        {
            get
            {
                int remaining = 0;
                for (int i = 0; i < babies.Length; i++)
                {
                    // With all 10 babies placed and 3 mutated, this returns 7.
                    if (babies[i] != null) remaining++;
                }
                return remaining;
            }
        }

        public Scene Floaters
        {
            get
            {
                return scene_floaters;
            }
        }

        public Scene Smoke
        {
            get
            {
                return scene_smoke;
            }
        }

        public Scene Babies
        {
            get
            {
                return scene_babies;
            }
        }
        public Scene Pickups
        {
            get
            {
                return scene_pickups;
            }
        }
        public Scene Enemies
        {
            get
            {
                return scene_enemies;
            }
        }
        /// <summary>
        /// Terrain is the one layer exposed as a TerrainScene and not a plain Scene.
        /// </summary>
        public TerrainScene Terrain
        {
            get
            {
                return scene_terrain;
            }
        }
        public Scene Particles
        {
            get
            {
                return scene_particles;
            }
        }

        public Scene ParticlesFront
        {
            get
            {
                return scene_particles_front;
            }
        }

        public Scene Projectiles
        {
            get
            {
                return scene_projectiles;
            }
        }

        public Scene BonesFront
        {
            get
            {
                return scene_bones_front;
            }
        }

        public Scene BonesBack
        {
            get
            {
                return scene_bones_back;
            }
        }

        public Scene ScannerItems
        {
            get
            {
                return scene_scanner;
            }
        }
        
        public AttackWave AttackWave
        {
            get
            {
                return attackwave;
            }
        }

        /// <summary>
        /// Neither flag is set in this class; both keep their default false until set from outside.
        /// </summary>
        public bool AllEnemiesDestroyed
        {
            get;set;
        }

        public bool AllEnemiesExceptBaitersDestroyed
        {
            get; set;
        }

        public void Exit()
        {
        }

        public override bool drawToScreen(float h, float v, Graphics g_screen)
        {

            // The back buffer is cleared to the background colour and filled through RenderWorld,
            // which adds the wrap copy, and is then drawn onto the screen at 0, 0. The other
            // branch calls the base draw once and skips RenderWorld.
            if (BackBuffer) {
                JBJGame.graphics_backbuffer.BeginRendering();
                JBJGame.graphics_backbuffer.SetColor(JBJGame.Game.BgColor);
                JBJGame.graphics_backbuffer.FillRect(0, 0, MenuMovie.GameWidth, MenuMovie.GameHeight);
                
                
                bool isVisible = RenderWorld(h, v, JBJGame.graphics_backbuffer);
                JBJGame.graphics_backbuffer.EndRendering();
                g_screen.DrawImage(JBJGame.image_backbuffer, 0, 0, 20);
                return isVisible;
            } else {
                return base.drawToScreen(h, v, g_screen);
            }
        }

        private bool RenderWorld(float h, float v, Graphics g)
        {
            // loc[0] equals -CameraX, so a positive loc[0] means the camera has moved left of 0,
            // and a copy shifted one world width left fills the gap.
            if (loc[0] > 0) //to the right of the 0 position
            {
                base.drawToScreen(h - Width, v, g);
            }
            else if (loc[0] < -(Width - MenuMovie.GameWidth)) //to the left of the 0 position
            {
                    base.drawToScreen(h + Width, v, g);
            }

            // The main copy is drawn last, so it sits over the wrap copy. Only its visibility
            // result is returned.
            return base.drawToScreen(h, v, g);
        }

        /// <summary>
        /// The camera is the negated scene offset: moving the camera right moves the whole world
        /// left.
        /// </summary>
        public float CameraX
        {
            get
            {
                return -loc[0];
            }
            set
            {
                loc[0] = -value;
            }
        }

        public float CameraMidX
        {
            get
            {
                return CameraX + MenuMovie.GameWidth / 2;
            }
            // Setting the midpoint stores CameraX half a screen width to its left.
            set
            {
                CameraX = value - MenuMovie.GameWidth / 2;
            }
        }

        public float CameraRight
        {
            get
            {
                return CameraX + MenuMovie.GameWidth;
            }
            set
            {
                CameraX = value - MenuMovie.GameWidth;
            }
        }

        public float CameraY
        {
            get
            {
                return -loc[1];
            }
            set
            {
                loc[1] = -value;
            }
        }

        /// <summary>
        /// The vertical midpoint and bottom are read-only and are derived from CameraY, just as the
        /// horizontal ones are from CameraX.
        /// </summary>
        public float CameraMidY
        {
            get
            {
                return CameraY + MenuMovie.GameHeight / 2;
            }
        }

        public float CameraBottom
        {
            get
            {
                return CameraY + MenuMovie.GameHeight;
            }
        }

        public int Width
        {
            get
            {
                return width;
            }
        }

        public float HalfWidth
        {
            get
            {
                return halfwidth;
            }
        }

        public int Height
        {
            get
            {
                return height;
            }
        }

        public Block Ground
        {
            get
            {
                return ground;
            }
        }

        public Block Ceiling
        {
            get
            {
                return ceiling;
            }
        }

        public bool BackBuffer
        {
            get;
            set;
        }

        public int Difficulty
        {
            get;
            set;
        }

        public int MaxBabyChasers
        {
            get{
                // Row 0 allows 24 baby chasers and row 2 allows 26. Populate stops adding groups
                // once BabyChasers reaches this limit.
                return 24 + JBJGame.Game.LevelRow;
            }
        }

        public int BabyChasers
        {
            get;
            set;
        }

        public int MaxDifficulty
        {
            get;
            set;
        }

        /// <summary>
        /// Because it is seeded from the level position, crate choices repeat for the same level.
        /// </summary>
        public System.Random Random
        {
            get
            {
                return random;
            }
        }

        
        /// <summary>
        /// Moves x by at most one world width toward the camera. With a Width of 4000, a GameWidth
        /// of 800 and a CameraX of 3600, x = 100 is more than a screen left of the view and becomes
        /// 4100, which is on screen. A value more than a world width away stays off screen after
        /// the single shift.
        /// </summary>
        public float ToOnscreenLocation(float x)
        {
            if (x < CameraX - MenuMovie.GameWidth)
            {
                x += Width;
            }
            else if (x > CameraRight + MenuMovie.GameWidth)
            {
                x -= Width;
            }
            return x;
        }
    }
}
