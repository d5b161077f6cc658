/*
 * Builds one randomly varied column of Aztec terrain as a stack of tile sprites. The first
 * instance built cuts three pools of tile frames (solid, solid-open and connector) and a floor
 * strip from one sprite sheet into static arrays, which every later instance shares. Each
 * constructor then picks a random layout for its row count from the matching map table and places
 * the floor. It then stacks one tile per row from the floor. Each tile's frame is drawn from this
 * instance's own copy of its pool, so no frame repeats within one element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.alremex.meat;

namespace com.alremex.jbj {
	public class AztecTerrainElement : TerrainElement {

		private int first_sprite_type = -1;

		private Sprite last_sprite;
		private int last_sprite_type;

		private JBJGame game;

		/// <summary>
		/// Tile type codes stored in the map tables. Each code picks the frame pool that a row
		/// draws from.
		/// </summary>
		const int TYPE_SOLID = 0;
		const int TYPE_SOLID_OPEN = 1;
		const int TYPE_CONNECTOR = 2;

		/// <summary>
		/// Sprite channels for placed tiles. Connectors get their own channel, while solid and
		/// solid-open tiles share CHANNEL_SOLID.
		/// </summary>
		const int CHANNEL_CONNECTOR = 20;
		const int CHANNEL_SOLID = 10;

		/// <summary>
		/// Frame pools shared by all instances. InitActors fills them once, and the constructor
		/// never changes them because it removes frames only from its own list copies.
		/// </summary>
		private static Actor[] actor_solid_2_1;
		private static Actor[] actor_solid_open_2_1;
		private static Actor[] actor_connector_2_1;
		private static Actor actor_floor;

		/// <summary>
		/// Layout tables keyed by row count. map_N holds candidate layouts, each an array of N type
		/// codes, where index 0 is the tile placed on the floor. A layout must not use more tiles
		/// of one type than that pool holds, because each pick removes the chosen frame. For
		/// example, {1, 2, 0, 2, 0, 2, 1} in map_7 takes two solid-open, three connector and two
		/// solid frames.
		/// </summary>
		private int[][] map_1 = new int[][] {
			new int[] {0}
		};

		private int[][] map_2 = new int[][] {
			new int[] {0, 0},
			new int[] {2, 0}
		};

		private int[][] map_3 = new int[][] {
			new int[] {0, 1, 0},
			new int[] {2, 0, 0},
			new int[] {0, 2, 1},
			new int[] {2, 0, 0}
		};

		private int[][] map_4 = new int[][] {
			new int[] {2, 0, 1, 0},
			new int[] {2, 0, 0, 1},
			new int[] {2, 0, 2, 0},
			new int[] {0, 2, 0, 0},
			new int[] {0, 2, 0, 1},
			new int[] {1, 2, 0, 1},
			new int[] {0, 0, 2, 0},
			new int[] {1, 0, 2, 0}
		};

		private int[][] map_5 = new int[][] {
			new int[] {2, 0, 2, 0, 0},
			new int[] {0, 2, 0, 1, 0},
			new int[] {0, 2, 0, 0, 1},
			new int[] {1, 0, 2, 0, 0},
			new int[] {0, 0, 2, 0, 1},
			new int[] {0, 1, 0, 2, 0},
			new int[] {0, 2, 0, 2, 0},
			new int[] {2, 0, 0, 2, 0}
		};

		private int[][] map_6 = new int[][] {
			new int[] {2, 0, 1, 0, 2, 0},
			new int[] {2, 0, 2, 0, 1, 0},
			new int[] {2, 0, 2, 0, 0, 1},
			new int[] {0, 2, 0, 0, 2, 0},
			new int[] {0, 0, 2, 0, 1, 0},
			new int[] {1, 0, 2, 0, 1, 0},
			new int[] {0, 0, 2, 0, 0, 1},
			new int[] {1, 0, 2, 0, 0, 1},
			new int[] {0, 1, 0, 2, 0, 0},
			new int[] {1, 0, 0, 2, 0, 0},
			new int[] {0, 2, 0, 2, 0, 0},
			new int[] {1, 2, 0, 2, 0, 0},
			new int[] {0, 2, 0, 2, 0, 1},
			new int[] {1, 2, 0, 2, 0, 1},
			new int[] {2, 0, 0, 2, 0, 0},
			new int[] {2, 0, 2, 0, 2, 0}
		};

		private int[][] map_7 = new int[][] {
			new int[] {2, 0, 1, 0, 2, 0, 0},
			new int[] {2, 0, 1, 0, 2, 0, 1},
			new int[] {2, 0, 2, 0, 1, 0, 0},
			new int[] {2, 0, 2, 0, 1, 0, 1},
			new int[] {2, 0, 2, 0, 0, 1, 0},
			new int[] {2, 0, 2, 0, 0, 1, 1},
			new int[] {0, 2, 0, 0, 2, 0, 0},
			new int[] {0, 0, 2, 0, 1, 2, 0},
			new int[] {1, 0, 2, 0, 1, 2, 0},
			new int[] {0, 0, 2, 0, 0, 1, 0},
			new int[] {1, 0, 2, 0, 0, 1, 0},
			new int[] {0, 1, 0, 2, 0, 2, 0},
			new int[] {1, 0, 0, 2, 0, 2, 0},
			new int[] {0, 2, 0, 2, 0, 2, 0},
			new int[] {1, 2, 0, 2, 0, 2, 0},
			new int[] {0, 2, 0, 2, 0, 1, 0},
			new int[] {1, 2, 0, 2, 0, 1, 0},
			new int[] {2, 0, 0, 2, 0, 2, 0},
			new int[] {2, 0, 2, 0, 2, 0, 0},
			new int[] {0, 2, 0, 0, 2, 0, 1},
			new int[] {0, 0, 2, 0, 1, 0, 1},
			new int[] {1, 0, 2, 0, 1, 0, 1},
			new int[] {0, 0, 2, 0, 0, 1, 1},
			new int[] {1, 0, 2, 0, 0, 1, 1},
			new int[] {0, 1, 0, 2, 0, 2, 1},
			new int[] {1, 0, 0, 2, 0, 0, 1},
			new int[] {1, 0, 0, 2, 0, 2, 1},
			new int[] {0, 2, 0, 2, 0, 0, 1},
			new int[] {0, 2, 0, 2, 0, 2, 1},
			new int[] {1, 2, 0, 2, 0, 0, 1},
			new int[] {1, 2, 0, 2, 0, 2, 1},
			new int[] {0, 2, 0, 2, 0, 1, 1},
			new int[] {0, 2, 0, 2, 0, 2, 1},
			new int[] {1, 2, 0, 2, 0, 1, 1},
			new int[] {1, 2, 0, 2, 0, 2, 1},
			new int[] {2, 0, 0, 2, 0, 0, 1},
			new int[] {2, 0, 0, 2, 0, 2, 1},
			new int[] {2, 0, 2, 0, 2, 0, 1},
			new int[] {2, 0, 2, 0, 2, 1, 0}
		};

		public AztecTerrainElement(int cols, int rows) : base(cols, rows){

			// Lazy static setup keyed on actor_solid_2_1 alone. This single check is enough
			// because InitActors fills all four statics in one call.
			if(actor_solid_2_1 == null){
				InitActors();
			}

			// Copy each shared pool into a fresh list. The picks below remove from these copies,
			// so the static arrays keep every frame for the next instance.
			List<Actor> actors_solid = new List<Actor>();
			for(int i=0; i<actor_solid_2_1.Length; i++){
				actors_solid.Add(actor_solid_2_1[i]);
			}
			List<Actor> actors_solid_open = new List<Actor>();
			for (int i = 0; i < actor_solid_open_2_1.Length; i++) {
				actors_solid_open.Add(actor_solid_open_2_1[i]);
			}
			List<Actor> actors_connector = new List<Actor>();
			for (int i = 0; i < actor_connector_2_1.Length; i++) {
				actors_connector.Add(actor_connector_2_1[i]);
			}

			// pos is the bottom coordinate for the next tile, starting at 0 where the floor sits.
			float pos = 0;
			int[] map = null;

			// Row counts 1 to 7 each have their own table. rows = 1 has a single layout, so no
			// random pick is made. Any other count leaves map null.
			switch(rows){
			case 1:
				map = map_1[0];
				break;
			case 2:
				map = map_2[Movie.randRange(map_2.Length)];
				break;
			case 3:
				map = map_3[Movie.randRange(map_3.Length)];
				break;
			case 4:
				map = map_4[Movie.randRange(map_4.Length)];
				break;
			case 5:
				map = map_5[Movie.randRange(map_5.Length)];
				break;
			case 6:
				map = map_6[Movie.randRange(map_6.Length)];
				break;
			case 7:
				map = map_7[Movie.randRange(map_7.Length)];
				break;
			}

			if(map == null){
				MEAT.Platform.Debug ("oops!");
			}

			// The floor strip is placed at bottom 0 without advancing pos, so the first tile
			// shares its bottom with the floor. The floor uses the default channel.
			Sprite tmp = new Sprite(actor_floor);
			tmp.Bottom = pos;
			addSprite(tmp);

			for(int r=0; r<rows; r++){

				Actor actor = null;
				int channel = 0;

				// Pick a random frame from this row type's pool and remove it, so the same frame
				// cannot appear twice in this element.
				switch(map[r]){
				case TYPE_SOLID:
					actor = actors_solid[Movie.randRange(actors_solid.Count)];
					actors_solid.Remove(actor);
					channel = CHANNEL_SOLID;
					break;
				case TYPE_SOLID_OPEN:
					actor = actors_solid_open[Movie.randRange(actors_solid_open.Count)];
					actors_solid_open.Remove(actor);
					channel = CHANNEL_SOLID;
					break;
				case TYPE_CONNECTOR:
					actor = actors_connector[Movie.randRange(actors_connector.Count)];
					actors_connector.Remove(actor);
					channel = CHANNEL_CONNECTOR;
					break;
				}

				// Each tile's bottom goes at pos. The next tile's bottom is then this tile's top
				// plus one SRC_GRAPHICS_SCALE unit, so the rows chain off each other in map order.
				tmp = new Sprite(actor);
				tmp.Bottom = pos;
				pos = tmp.Top + JBJGame.SRC_GRAPHICS_SCALE;
				addSprite(tmp,channel);

			}

			ClipShape = null;
		}

		/// <summary>
		/// Cuts every pool from one sheet. Each Actor spans a strip of W×H cells at a different
		/// vertical offset, and each of its frames becomes a standalone Actor scaled by
		/// SRC_GRAPHICS_SCALE. Pool sizes therefore follow each strip's Anim.Length.
		/// </summary>
		private void InitActors(){

			const int H = 18;
			const int W = 36;

			Actor actor;

			Image image = Movie.CreateImage("18px/terrain_aztec.png", false);

			actor = new Actor(image, 0, 0, W, H, 9, Directions.Horizontal, Anims.ONCE);
			actor_solid_2_1 = new Actor[actor.Anim.Length];
			for(int i=0; i<actor.Anim.Length; i++){
				actor_solid_2_1[i] = new Actor(actor.getFrame(i));
				actor_solid_2_1[i].Scale = JBJGame.SRC_GRAPHICS_SCALE;
			}

			actor = new Actor(image, 0, 54, W, H, 3, Directions.Horizontal, Anims.ONCE);
			actor_solid_open_2_1 = new Actor[actor.Anim.Length];
			for(int a=0; a<actor.Anim.Length; a++){
				actor_solid_open_2_1[a] = new Actor(actor.getFrame(a));
				actor_solid_open_2_1[a].Scale = JBJGame.SRC_GRAPHICS_SCALE;
			}

			actor = new Actor(image, 0, 72, W, H, 12, Directions.Horizontal, Anims.ONCE);
			actor_connector_2_1 = new Actor[actor.Anim.Length];
			for(int i=0; i<actor.Anim.Length; i++){
				actor_connector_2_1[i] = new Actor(actor.getFrame(i));
				actor_connector_2_1[i].Scale = JBJGame.SRC_GRAPHICS_SCALE;
			}

			// The floor is a single frame of height 2 taken below the tile strips, scaled like the
			// tiles.
			actor_floor = new Actor(image, 0, 144, W, 2, 1);
			actor_floor.Scale = JBJGame.SRC_GRAPHICS_SCALE;
		}
	}
}
