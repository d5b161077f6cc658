/*
 * Scrolls a strip of tiled sprites at a fraction of the movement it is given, covering the screen
 * width plus one tile and recycling tiles that leave one side to the other. Tile art comes from
 * map, an array of actor indexes built from repeatedly shuffled rounds of the actor list, and
 * map_index follows the leftmost tile through it. sprites_ordered holds the tiles from left to
 * right: Move shifts only the first tile, PositionSprites lays the rest out after it, and the
 * SpriteObserver update callback wraps a tile and rotates the array. All tiles are laid out at the
 * width of actors[0].
 */
using com.alremex.meat;
using com.alremex.meat.motion;
using com.alremex.generic;

namespace com.alremex.jbj
{
    public class ParallaxLayer : Scene, SpriteObserver
    {
        /// <summary>
        /// Indexes of x and y in loc.
        /// </summary>
        private const int HORIZONTAL = 0;
        private const int VERTICAL = 1;

        private Actor[] actors;
        /// <summary>
        /// Multiplier applied on each Move; values below 1 make the layer lag behind the input
        /// movement.
        /// </summary>
        private float speed_proportional;
        /// <summary>
        /// Gap added after each tile's width.
        /// </summary>
        private int spacing;
        private int n_sprites;
        private int[] actors_randomized;
        private int[] map;
        private int map_index;
        public bool debug = false;

        /// <summary>
        /// Defaults to no spacing and flipped sprites.
        /// </summary>
        public ParallaxLayer(Actor[] actors, float speed) : this(actors, speed, 0, true)
        {

        }

        public ParallaxLayer(Actor[] actors, float speed, int spacing, bool flip)
        {
            this.speed_proportional = speed;
            this.spacing = spacing;
            this.actors = actors;

            this.FlipSprites = flip;

            // Identity permutation that RandomizeActors shuffles in place.
            this.actors_randomized = new int[actors.Length];
            for (int i = 0; i < this.actors_randomized.Length; i++)
            {
                this.actors_randomized[i] = i;
            }
            this.CreateMap();
            float sprite_left = 0;
            this.n_sprites = 0;
            // Adds tiles while the next left edge is short of the screen width plus one tile; with
            // GameWidth 320, a tile width of 64 and no spacing, tiles start at 0, 64, ... 320,
            // giving 6.
            while (sprite_left + spacing < MenuMovie.GameWidth + actors[0].Bounds.Width + spacing)
            {
                sprite_left = this.CreateSpriteRight(sprite_left + spacing).Right;
                this.n_sprites++;
                // Each new tile takes the next map entry, so tile i starts with map[i].
                this.map_index++;
            }
            //now create an array that indexes the sprites in ascneding order of their horizontal location
            this.sprites_ordered = new Sprite[this.n_sprites];
            // Fills the order from the scene's sprite list starting at Root; the array holds
            // n_sprites entries, so the scene must contain only these tiles.
            Sprite sprt = this.Root;
            int counter = 0;
            while (sprt != null)
            {
                this.sprites_ordered[counter] = sprt;
                sprt = sprt.next;
                counter++;
            }
            //should be back at the beginning of the map
            this.map_index = 0;
        }

        private void CreateMap()
        {
            int map_length;
            if (JBJGame.World != null)
            {
                // One map entry per tile across the world width, or 72 entries when no world
                // exists yet.
                map_length = (int)(JBJGame.World.Width / this.actors[0].Bounds.Width);
            }
            else
            {
                map_length = 72;
            }
            this.map = new int[map_length];
            for (int i = 0; i < this.map.Length; i++)
            {
                // Reshuffles at the start of every round of actors.Length entries, so each round
                // uses every actor once; with 3 actors and 7 entries, entries 0-2 and 3-5 are full
                // shuffles and entry 6 starts a third.
                int rand = i % this.actors_randomized.Length;
                if (rand == 0)
                {
                    this.RandomizeActors();
                }
                this.map[i] = this.actors_randomized[rand];
            }

            this.map_index = 0;
        }

        private void RandomizeActors()
        {
            // The previous round's final actor is remembered so the new round cannot begin with
            // the same one.
            int last_value = this.actors_randomized[this.actors_randomized.Length - 1];
            int i = 0; int temp;
            for (; i < this.actors_randomized.Length; i++)
            {
                temp = this.actors_randomized[i];
                int r = Movie.randRange(this.actors_randomized.Length);
                this.actors_randomized[i] = this.actors_randomized[r];
                this.actors_randomized[r] = temp;
            }
            // Swapping the first and last entries breaks a repeat across the round boundary.
            if (this.actors_randomized[0] == last_value)
            {
                temp = this.actors_randomized[0];
                this.actors_randomized[0] = this.actors_randomized[this.actors_randomized.Length - 1];
                this.actors_randomized[this.actors_randomized.Length - 1] = temp;

            }
        }

        private Sprite CreateSpriteRight(float left)
        {
            Sprite sprite = new Sprite(this.actors[0]);
            sprite.Left = left;
            this.addSprite(sprite);
            sprite.observer = this;
            this.AllocateActor(sprite, this.map_index);
            return sprite;
        }

        public void Move(float x, float y)
        {
            // Scaled by the layer speed: with speed 0.5, a move of -10 shifts the tiles by -5.
            x *= this.speed_proportional;
            y *= this.speed_proportional;

            if (this.debug)
            {
                MEAT.Platform.Debug("Sprite Width Is " + this.actors[0].Bounds.Width + " Spacing=" + this.spacing);
                MEAT.Platform.Debug("UNORDERED!");
                
            }
            //sprite zero is the left most tile
            this.sprites_ordered[0].loc[HORIZONTAL] += x;
            this.sprites_ordered[0].loc[VERTICAL] += y;


            this.PositionSprites();

            if (this.debug)
            {
                MEAT.Platform.Debug("ORDERED!");
                for (int i = 0; i < this.n_sprites; i++)
                {
                    MEAT.Platform.Debug("Sprite Loc Is " + this.sprites_ordered[i].loc[HORIZONTAL]);
                }
            }
        }

        private void PositionSprites()
        {
            // Positions are truncated to whole numbers, and each tile after the first sits one
            // pitch of width plus spacing further right and shares its y; with the first tile at
            // 10.7, width 64 and spacing 4, the others land at 78, 146 and so on.
            int left_pos = (int)this.sprites_ordered[0].loc[HORIZONTAL];
            int sprite_width = actors[0].Bounds.IntWidth + this.spacing;

            left_pos += sprite_width;
            for (int i = 1; i < this.n_sprites; i++)
            {
                this.sprites_ordered[i].loc[HORIZONTAL] = left_pos;
                this.sprites_ordered[i].loc[VERTICAL] = this.sprites_ordered[0].loc[VERTICAL];
                left_pos += sprite_width;
            }


        }


        private void IncreaseMapIndex()
        {
            this.map_index++;
            if (this.map_index >= this.map.Length)
            {
                // Wraps to the start of the map.
                this.map_index %= this.map.Length;
            }
        }

        private void DecreaseMapIndex()
        {
            this.map_index--;
            if (this.map_index < 0)
            {
                // Wraps to the end of the map, so -1 becomes map.Length - 1.
                this.map_index = this.map.Length + this.map_index;
            }
        }

        private void AllocateActor(Sprite sprite, int index)
        {
            // Indexes past the end wrap around; with a map length of 10, index 14 uses entry 4.
            if (index > -this.map.Length)
            {
                index %= this.map.Length;
            }
            sprite.Actor = this.actors[this.map[index]];
        }

        public bool FlipSprites
        {
            get;
            set;
        }

        public void spriteDied(Sprite sprite)
        {
        }

        public void spriteChangedActor(Sprite sprite, Actor actor)
        {
        }

        /// <summary>
        /// Observer callback run on each tile update; wraps a tile once it is entirely off one edge
        /// of the screen.
        /// </summary>
        public bool update(Sprite sprite)
        {
            if (sprite.Right < 0)
            {
                this.IncreaseMapIndex();
                // Jumps the tile one whole strip to the right and gives it the map entry n_sprites
                // past the advanced map_index.
                sprite.Right += this.n_sprites * (sprite.Bounds.Width + this.spacing);
                this.AllocateActor(sprite, this.map_index + this.n_sprites);
                //the sprite that has suddenly flung off the far right is no longer the right most sprite
                //therefore rearrange the ordered list to reflect this
                Sprite temp = this.sprites_ordered[0];
                for (int i = 0; i < this.n_sprites - 1; i++)
                {
                    this.sprites_ordered[i] = this.sprites_ordered[i + 1];
                }
                this.sprites_ordered[this.n_sprites - 1] = temp;
                // Re-laying from the new leftmost tile realigns every tile to it.
                this.PositionSprites();
            }
            else if (sprite.Left > MenuMovie.GameWidth)
            {
                this.DecreaseMapIndex();
                // Jumps the tile one whole strip to the left and, as the new leftmost tile, gives
                // it the entry at the decreased map_index.
                sprite.Left -= this.n_sprites * (sprite.Bounds.Width + this.spacing);
                this.AllocateActor(sprite, this.map_index);
                //the sprite that has suddenly flung off the far left is no longer the left most sprite
                //therefore rearrange the ordered list to reflect this
                Sprite temp = this.sprites_ordered[this.n_sprites - 1];
                for (int i = this.n_sprites - 1; i > 0; i--)
                {
                    this.sprites_ordered[i] = this.sprites_ordered[i - 1];
                }
                this.sprites_ordered[0] = temp;
                this.PositionSprites();
            }
            return true;
        }

        public bool doCollisionDetection(Sprite sprite)
        {
            return true;
        }

        public bool motionEvent(Sprite sprite, Motion motion, Actions action)
        {
            return true;
        }

        public void timerEvent(Sprite sprite, int id)
        {
        }

        public bool pointerEvent(Sprite sprite, PointerEvent pe, int event_type, int x, int y)
        {
            return false;
        }

        private Sprite[] sprites_ordered;
    }
}
