/*
 * A Block subtype whose TILESIZE is a quarter of the background tile size.
 */
using com.alremex.meat;

namespace com.alremex.jbj {
	public class TerrainElement : Block {
		public static int TILESIZE = JBJGame.Game.ACTUAL_BG_TILE_SIZE / 4;

		public TerrainElement (int cols, int rows)
		{
		}
	}
}
