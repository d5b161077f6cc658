/*
 * Splits the world's width, minus a margin on each side, into equal strips, one TerrainBatch per
 * strip, and places terrain by choosing strips at random. AddBatch hands a difficulty budget to
 * random strips until the budget is spent or no strips remain. AddBasicTerrain gives each random
 * pick a difficulty of 0. Strips that report IsFull are taken off the list so they are not chosen
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.galvetia.genericarcade;

namespace com.alremex.jbj
{
    public class TerrainMaker
    {
        private World world;
        private List<TerrainBatch> batches;

        /// <summary>
        /// Public tuning values that TerrainBatch reads when placing and spacing elements.
        /// </summary>
        public int SAFETY_MARGIN = ArcadeGame.GRID_SIZE * 2;
        public float MIN_ELEMENT_SPACING = JBJGame.SRC_GRAPHICS_SCALE * 3;
        public float MIN_BATCH_SPACING = JBJGame.SRC_GRAPHICS_SCALE * 18;
        public int MAX_CLOSE_ELEMENTS = 5;
        public float MIN_BATCH_WIDTH = TerrainElement.TILESIZE * 2;

        public const int MIN_BATCHES = 6;
        public const int MAX_BATCHES = 6;
        public const int MAX_ROWS_PER_ELEMENT = 7;
        public const int SAFE_ROWS_PER_ELEMENT = 3;
        
        private int n_batches;
        private float batch_width;
        
        public TerrainMaker(World world)
        {
            this.world = world;
            // Random.Next(0) returns 0, so n_batches equals MIN_BATCHES, which is 6.
            n_batches = world.Random.Next(MIN_BATCHES - MIN_BATCHES) + MIN_BATCHES;
            batch_width = (world.Width - SAFETY_MARGIN * 2) / n_batches;
            batches = new List<TerrainBatch>();

            float left = SAFETY_MARGIN;
            // Create batches
            for (int i = 0; i < n_batches; i++)
            {
                batches.Add(new TerrainBatch(this, left, batch_width));
                left += batch_width;
            }
        }

        public int AddBatch(int difficulty)
        {
            while (batches.Count > 0 && difficulty > 0)
            {
                TerrainBatch current = batches[world.Random.Next(batches.Count)];

                // The batch returns the difficulty it did not spend, and that becomes the
                // remaining budget.
                difficulty = current.AddBatch(difficulty);

                if (current.IsFull)
                    batches.Remove(current);
            }

            return difficulty;
        }

        public void AddBasicTerrain()
        {
            for (int i = 0; i < n_batches; i++)
            {
                TerrainBatch current = batches[world.Random.Next(batches.Count)];
                current.AddBatch(0);

                if (current.IsFull)
                    batches.Remove(current);
            }
        }

        /// <summary>
        /// Gives batches access to the world's random generator and terrain layer.
        /// </summary>
        public World World { get { return world; } }
    }
}
