using System;
using com.galvetia.genericarcade;

namespace com.alremex.jbj
{
    public class TerrainBatch
    {
        private int last_item_height;
        private TerrainMaker parent;
        private float width, left, right;

        public TerrainBatch(TerrainMaker parent, float left, float width)
        {
            this.left = left;
            this.right = left + width;
            this.width = width;
            this.parent = parent;
        }

        /// <summary>
        /// A batch is full once too little width remains for a minimum batch plus the spacing after
        /// it.
        /// </summary>
        public Boolean IsFull
        { 
            get 
            { 
                return (right - left) < (parent.MIN_BATCH_WIDTH + parent.MIN_BATCH_SPACING); 
            }
        }

        /// <summary>
        /// left advances as elements are placed, so later calls continue where the last one
        /// stopped.
        /// </summary>
        public int AddBatch(int difficulty)
        {
            // How many items to fill the batch should be added?
            for (int iteration = 0; iteration < parent.MAX_CLOSE_ELEMENTS && !IsFull; iteration++)
            {
                int rows;
                if (difficulty > 0)
                {
                    // Set item dynamic max height
                    int dynamic_max_rows = 4;
                    // Height range grows with the level row: half the row, clamped to between 2
                    // and 4. Picked rows then fall between 4 and 3 plus that range, for example 4
                    // to 7 at the cap.
                    if (JBJGame.Game.LevelRow / 2 < dynamic_max_rows)
                        dynamic_max_rows = JBJGame.Game.LevelRow / 2;

                    if (dynamic_max_rows < 2)
                        dynamic_max_rows = 2;

                    // Pick an item
                    rows = parent.World.Random.Next(dynamic_max_rows) + TerrainMaker.SAFE_ROWS_PER_ELEMENT + 1;

                    // If item is same height as last one, pick new height
                    if (rows == last_item_height)
                    {
                        // Pick a random direction to move, but if it blows the limits, just go the other way
                        if (parent.World.Random.Next(2) == 0)
                        {
                            // Wrapping keeps the new height inside the same 4 to 3-plus-range
                            // band.
                            rows++;
                            if (rows > TerrainMaker.SAFE_ROWS_PER_ELEMENT + dynamic_max_rows)
                                rows = 4;
                        }
                        else
                        {
                            rows--;
                            if (rows <= TerrainMaker.SAFE_ROWS_PER_ELEMENT)
                                rows = TerrainMaker.SAFE_ROWS_PER_ELEMENT + dynamic_max_rows;
                        }
                    }

                    // Decrement difficulty, extra for expensive items
                    difficulty--;
                    // Elements of 6 rows or more cost 2 difficulty, so the returned difficulty can
                    // drop below zero.
                    if (rows >= 6)
                        difficulty--;
                }
                else
                    rows = parent.World.Random.Next(TerrainMaker.SAFE_ROWS_PER_ELEMENT + 1);

                // Make the item
                if (rows > 0)
                {
                    TerrainElement terrain_element;
                    terrain_element = new AztecTerrainElement(2, rows);

                    // Horizontally position the element
                    terrain_element.Left = left;
                    left += terrain_element.Bounds.Width + parent.MIN_ELEMENT_SPACING;

                    // Vertically position the element
                    terrain_element.Bottom = JBJGame.Game.GROUND + JBJGame.SRC_GRAPHICS_SCALE;

                    // Add the element as a child of the world
                    parent.World.Terrain.addSprite(terrain_element);
                    Block.AllBlocks.Add(terrain_element);
                }
                else
                    left += parent.MIN_BATCH_WIDTH;

                // Randomly skips an iteration, so a batch gets between about half of
                // MAX_CLOSE_ELEMENTS and all of them.
                if (parent.World.Random.Next(2) == 0)
                    iteration++;

                last_item_height = rows;
            }

            // Leaves spacing between this group and the next call's group.
            left += parent.MIN_BATCH_SPACING;

            return difficulty;
        }
    }
}
