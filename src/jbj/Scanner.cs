/*
 * Draws a minimap of the whole world. RenderTerrain renders the terrain once into a shared image,
 * and every update RenderScan redraws that terrain plus icons for the player, enemies, pickups,
 * bloodstains, babies and other scanner items into a second shared image, scaled from world to
 * scanner size. drawToScreen lays two copies of that image side by side so the player sits at the
 * centre with wraparound. It draws them normally, or through the impact shader while
 * ImpactInterference is positive or the player is missing, dead, teleporting or hidden, then adds
 * the border and the camera marker. Raster strips scroll each update as scanlines.
 */
using com.alremex.meat;
using com.alremex.meat.platform.xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using com.alremex.meat.util;
using Microsoft.Xna.Framework.Media;

using com.alremex.generic;

namespace com.alremex.jbj
{
    public class Scanner : Scene
	{
		/// <summary>
		/// Loaded once in the static constructor with its tint taken from color_light;
		/// RenderWithImpactShader sets every other parameter before each use.
		/// </summary>
		public static Effect shader_impact;

		/// <summary>
		/// Shared by all Scanner instances and created by the first one constructed, at that
		/// instance's size. RenderTerrain draws into image_terrain and RenderScan into image_scan.
		/// </summary>
		public static Image image_terrain;
		public static Image image_scan;

		private int width, height;
		/// <summary>
		/// Scanner pixels per world unit: a 400-wide scanner over a 4000-wide world gives 0.1. Both
		/// stay 0 until RenderTerrain or RenderScan sets them.
		/// </summary>
		private float hscale_factor, vscale_factor;

		public static Actor actor_player;
		public static Actor actor_bloodstain;
		public static Actor actor_coin_pickup;           
		public static Actor actor_mini_pickup;
		public static Actor actor_pickup_bubble;
		public static Actor actor_pickup_crate;
		public static Actor actor_enemy_surfer;
		public static Actor actor_enemy_generic;
		public static Actor actor_enemy_bastard;
		public static Actor actor_enemy_bomber;
		public static Actor actor_enemy_mother;
		public static Actor actor_enemy_child;
		public static Actor actor_enemy_mutant;
		public static Actor actor_enemy_abductor;

		public static Actor actor_warpgate;

		/// <summary>
		/// Single-column strips, 1 pixel wide and 36 tall in the sheet, which AddRasterEffect
		/// stretches across the scanner.
		/// </summary>
		public static Actor actor_raster;
		public static Actor actor_raster_highlight;
		private Sprite sprite_raster;
		private Sprite sprite_raster_highlight;
		private Sprite sprite_raster_highlight2;

		/// <summary>
		/// Both scan sprites show the same image_scan and are placed side by side by drawToScreen.
		/// sprite_terrain is not added to the scene and is drawn only inside RenderScan.
		/// </summary>
		private Sprite sprite_scan;
		private Sprite sprite_scan2;
		private Sprite sprite_terrain;

		static Scanner()
		{
			// Each icon is a cell cut from one sheet at the given pixel offsets, mostly 3 by 3,
			// then scaled by SRC_GRAPHICS_SCALE.
			Image image_pickups = Movie.CreateImage("18px/scanner.png", false);

			actor_player = new Actor(image_pickups, 0, 0, 3, 3, 1);
			actor_player.Scale = JBJGame.SRC_GRAPHICS_SCALE;

			actor_bloodstain = new Actor(image_pickups, 18, 3, 3, 3, 1);
			actor_bloodstain.Scale = JBJGame.SRC_GRAPHICS_SCALE;

			actor_coin_pickup = new Actor(image_pickups, 3, 3, 3, 3, 1);
			actor_coin_pickup.Scale = JBJGame.SRC_GRAPHICS_SCALE;

			actor_mini_pickup = new Actor(image_pickups, 3, 0, 3, 3, 1);
			actor_mini_pickup.Scale = JBJGame.SRC_GRAPHICS_SCALE;

			actor_pickup_crate = new Actor(image_pickups, 6, 0, 3, 3, 1);
			actor_pickup_crate.Scale = JBJGame.SRC_GRAPHICS_SCALE;

			actor_pickup_bubble = new Actor(image_pickups, 6, 3, 3, 3, 1);
			actor_pickup_bubble.Scale = JBJGame.SRC_GRAPHICS_SCALE;

			actor_enemy_surfer = new Actor(image_pickups, 12, 0, 3, 3, 1);
			actor_enemy_surfer.Scale = JBJGame.SRC_GRAPHICS_SCALE;

			actor_enemy_bastard = new Actor(image_pickups, 9, 0, 3, 3, 1);
			actor_enemy_bastard.Scale = JBJGame.SRC_GRAPHICS_SCALE;

			actor_enemy_bomber = new Actor(image_pickups, 9, 3, 3, 3, 1);
			actor_enemy_bomber.Scale = JBJGame.SRC_GRAPHICS_SCALE;

			actor_enemy_mother = new Actor(image_pickups, 15, 3, 3, 3, 1);
			actor_enemy_mother.Scale = JBJGame.SRC_GRAPHICS_SCALE;

			actor_enemy_child = new Actor(image_pickups, 3, 3, 3, 3, 1);
			actor_enemy_child.Scale = JBJGame.SRC_GRAPHICS_SCALE;

			actor_enemy_generic = new Actor(image_pickups, 15, 0, 3, 3, 1);
			actor_enemy_generic.Scale = JBJGame.SRC_GRAPHICS_SCALE;

			actor_warpgate = new Actor(image_pickups, 24, 0, 5, 5, 1);
			actor_warpgate.Scale = JBJGame.SRC_GRAPHICS_SCALE;

			actor_enemy_mutant = new Actor(image_pickups, 12, 3, 3, 3, 1);
			actor_enemy_mutant.Scale = JBJGame.SRC_GRAPHICS_SCALE;

			actor_enemy_abductor = new Actor(image_pickups, 29, 0, 3, 4, 1);
			actor_enemy_abductor.Scale = JBJGame.SRC_GRAPHICS_SCALE;

			actor_raster = new Actor(image_pickups, 0, 6, 1, 36, 1);
			actor_raster.Scale = JBJGame.SRC_GRAPHICS_SCALE;

			actor_raster_highlight = new Actor(image_pickups, 1, 6, 1, 36, 1);
			actor_raster_highlight.Scale = JBJGame.SRC_GRAPHICS_SCALE;

			XnaPlatform platform = (XnaPlatform)MEAT.Platform;
			Effect effect = platform.Game.Content.Load<Effect>("scanner");
			// Colour components go from the 0..255 range to the 0..1 range the shader takes, so
			// 255 becomes 1.0.
			effect.Parameters["tint_red"].SetValue(JBJGame.color_light.RedValue / 255f);
			effect.Parameters["tint_green"].SetValue(JBJGame.color_light.GreenValue / 255f);
			effect.Parameters["tint_blue"].SetValue(JBJGame.color_light.BlueValue / 255f);
			shader_impact = effect;
		}

		public Scanner(int width, int height) : base(0, 0, width, height)
		{
			BgColor = JBJGame.color_dark;

			this.width = width;
			this.height = height;

			// Later instances reuse the first instance's images at the first size, even if their
			// own width and height differ.
			if (image_scan == null)
			{
				image_scan = Movie.CreateImage(width, height);
				image_terrain = Movie.CreateImage(width, height);
			}

			//Create scan sprite
			sprite_scan = new Sprite(new Actor(image_scan));
			sprite_scan2 = new Sprite(new Actor(image_scan));

			sprite_terrain = new Sprite(new Actor(image_terrain));

			// Only the two scan sprites and the raster strips become scene children, so base
			// drawing shows them and not the terrain sprite.
			addSprite(sprite_scan);
			addSprite(sprite_scan2);

			//Create scanner raster effect
			AddRasterEffect();

			//initial transition into scanner range
			ImpactInterference = 10;
		}

		//Add raster-scanline effect
		private void AddRasterEffect()
		{
			//Light raster
			sprite_raster = new Sprite(actor_raster);
			// loc is the sprite centre, so width / 2f centres the strip. ScaleX uses integer
			// division, for example 300 / 3 = 100. Top at one scale unit keeps the strip below the
			// border row.
			sprite_raster.loc[0] = width / 2f;
			sprite_raster.Top = JBJGame.SRC_GRAPHICS_SCALE;
			sprite_raster.ScaleX = width / JBJGame.SRC_GRAPHICS_SCALE;
			// This strip stays fixed at low opacity while the two highlights scroll over it.
			sprite_raster.Opacity = 0.1f;
			addSprite(sprite_raster);

			//Highlight raster scans top to bottom
			sprite_raster_highlight = new Sprite(actor_raster_highlight);
			sprite_raster_highlight.loc[0] = width / 2f;
			sprite_raster_highlight.Top = JBJGame.SRC_GRAPHICS_SCALE;
			sprite_raster_highlight.ScaleX = width / JBJGame.SRC_GRAPHICS_SCALE;
			sprite_raster_highlight.Opacity = 0.05f;
			addSprite(sprite_raster_highlight);

			//Highlight raster also scans top to bottom, ahead of Highlight by height of highlight
			sprite_raster_highlight2 = new Sprite(actor_raster_highlight);
			sprite_raster_highlight2.loc[0] = width / 2f;
			// Setting its bottom at the first highlight's top stacks the two bands with no gap,
			// one band height apart.
			sprite_raster_highlight2.Bottom = sprite_raster_highlight.Top;
			sprite_raster_highlight2.ScaleX = width / JBJGame.SRC_GRAPHICS_SCALE;
			sprite_raster_highlight2.Opacity = 0.05f;
			addSprite(sprite_raster_highlight2);
		}

		public override bool update()
		{
			//Scan raster top to bottom
			sprite_raster_highlight.loc[1] += JBJGame.SRC_GRAPHICS_SCALE / 2;

			if (sprite_raster_highlight.Top >= JBJGame.SRC_GRAPHICS_SCALE +
											   sprite_raster_highlight.Bounds.Height)
			{
				sprite_raster_highlight.loc[1] -= (sprite_raster_highlight.Bounds.Height * 2);
			}

			sprite_raster_highlight2.loc[1] += JBJGame.SRC_GRAPHICS_SCALE / 2;

			// Uses the first band's height, since both bands come from the same actor with the
			// same scaling.
			if (sprite_raster_highlight2.Top >= JBJGame.SRC_GRAPHICS_SCALE +
												sprite_raster_highlight.Bounds.Height)
			{
				sprite_raster_highlight2.loc[1] -= (sprite_raster_highlight.Bounds.Height * 2);
			}

			// The minimap image is redrawn on every update, before the base scene update.
			RenderScan();
			return base.update();
		}

		public override bool drawToScreen(float fh, float fv, Graphics g)
		{
			int h, v;
			h = (int)(fh);
			v = (int)(fv);
			Player player = JBJGame.Game.player;

			//Move scan to render at the center of the screen.
			float scan_loc = 0;

			if (player != null)
			{
				// Shifts the map so the player lands in the middle. With world width 4000 and
				// hscale 0.1, a player at 3000 gives (2000 - 3000) * 0.1 = -100, so the first
				// copy's left edge sits at -100.
				scan_loc = (JBJGame.World.Width / 2 - player.loc[0]) * hscale_factor;
			}

			sprite_scan.loc[0] = scan_loc + (sprite_scan.Bounds.Width/2);
			sprite_scan.loc[1] = (Bounds.Height/2);

			// The second copy follows the first by default, and goes before it when scan_loc is
			// positive, covering whichever side the shift exposed.
			sprite_scan2.Left = sprite_scan.Right;
			sprite_scan2.Top = sprite_scan.Top;

			if (scan_loc > 0)
			{
				sprite_scan2.Right = sprite_scan.Left;
			}

			bool render_success;

			//When player isn't there, display scanner as 'blinking into existence' before reappearing.
			if (player == null || player.IsDead || player.IsTeleporting || !player.getFlag(VISIBLE))
			{
				// While the player is missing, dead, teleporting or hidden, ImpactInterference is
				// raised to at least 11, never lowered here, and the shader path draws static.
				// After the player returns it counts down by one per draw until it reaches 0 and
				// the normal path resumes.
				int interference = 11 + Movie.randRange(15);

				if (interference > ImpactInterference)
				{
					ImpactInterference = interference;
				}
				render_success = RenderWithImpactShader(fh, fv, g);
			}

			else if (ImpactInterference <= 0)
			{
				render_success = base.drawToScreen(fh, fv, g);
			}

			else
			{
				render_success = RenderWithImpactShader(fh, fv, g);
			}

			// The border and the viewport marker are drawn on top on every path.
			RenderFrame(h, v, g);

			return render_success;
		}

		private bool RenderWithImpactShader(float fh, float fv, Graphics g)
		{
			XnaGraphics gpu = g as XnaGraphics;
			XnaPlatform platform = (XnaPlatform)MEAT.Platform;

			// The shader needs its own immediate-mode SpriteBatch, so the current batch is ended
			// here and normal rendering is restarted at the end of this method.
			g.EndRendering();

			// ImpactInterference is at least 1 here, because drawToScreen only calls this when it
			// is positive or has just been raised to 11 or more, so these divisions never divide
			// by zero. Width 400 and interference 10 give sample_x 40, noise 0.133, brightness 1.2
			// and target 1.1, all computed from the value before the decrement below.
			float sample_x = (float)width / (float)ImpactInterference;
			float sample_y = (float)height / (float)ImpactInterference;

			//Amount of noise/glitch patterns in scanner
			float noise = ImpactInterference / 75f;

			//Amount of brightness to add to scanner, to make it washed out when impact interference is high.
			float brightness = 1f + (ImpactInterference / 50f);
			float target = 1f + (1f / ImpactInterference);

			if (JBJGame.Game.player == null || JBJGame.Game.player.IsDead || JBJGame.Game.player.IsTeleporting || !JBJGame.Game.player.getFlag(VISIBLE))
			{
				// With no visible player, the noise is 0.25 plus a fresh random amount each frame,
				// and brightness stays at 1.
				noise = 0.25f + (Movie.randRangeFloat(0.25f));
				brightness = 1f;
			}

			else if (ImpactInterference < 12)
			{
				// Below 12 the tint is set to white; this includes the starting value of 10.
				shader_impact.Parameters["tint_red"].SetValue(1f);
				shader_impact.Parameters["tint_green"].SetValue(1f);
				shader_impact.Parameters["tint_blue"].SetValue(1f);
			}

			// Each shader draw uses up one unit, so the interference fades frame by frame.
			ImpactInterference--;

			//Set shader values for greyscale and pixel sizes.
			shader_impact.Parameters["sample_size_x"].SetValue(sample_x);
			shader_impact.Parameters["sample_size_y"].SetValue(sample_y * 2f);
			shader_impact.Parameters["ux"].SetValue(0f);
			shader_impact.Parameters["uy"].SetValue(0f);
			shader_impact.Parameters["uw"].SetValue(1f);
			shader_impact.Parameters["uh"].SetValue(1f);
			shader_impact.Parameters["tx"].SetValue(0f);
			shader_impact.Parameters["ty"].SetValue(0f);
			shader_impact.Parameters["tw"].SetValue(1f);
			shader_impact.Parameters["th"].SetValue(1f);
			shader_impact.Parameters["seed"].SetValue(Movie.randRangeFloat(512f));
			shader_impact.Parameters["alpha"].SetValue(1f);
			shader_impact.Parameters["randomize"].SetValue(true);
			shader_impact.Parameters["invert"].SetValue(false);
			shader_impact.Parameters["brightness"].SetValue(brightness);
			shader_impact.Parameters["noise"].SetValue(noise);
			shader_impact.Parameters["target"].SetValue(target);

			//Set shader
			gpu.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend,
				SamplerState.PointClamp, null, gpu.RasterizerStateClipped, null, null);
			// Clips to this scene's shape, offset by its location, so the fill and the sprites
			// stay inside the scanner.
			gpu.ClipGraphicsDevice(ClipShape.IntX + (int)loc[0], ClipShape.IntY + (int)loc[1],
				ClipShape.IntWidth, ClipShape.IntHeight);

			//Apply shader to the image
			shader_impact.CurrentTechnique.Passes[0].Apply();

			//Then draw a rectangle with the scanner image, so that MEAT can use the shaders
			g.SetColor(JBJGame.color_mid_dark);
			g.FillRect(ClipShape.IntX + (int)loc[0], ClipShape.IntY + (int)loc[1],
				ClipShape.IntWidth, ClipShape.IntHeight);
			sprite_scan.drawToScreen(fh + sprite_scan.loc[0], fv + sprite_scan.loc[1], g);
			sprite_scan2.drawToScreen(fh + sprite_scan2.loc[0], fv + sprite_scan2.loc[1], g);

			// Ends the shader batch, resets the clip to the whole game screen and begins normal
			// rendering for the caller; the method returns true in every case.
			gpu.EndRendering();

			//Return to normal drawing
			gpu.SetClip(0, 0, MenuMovie.GameWidth, MenuMovie.GameHeight);
			gpu.BeginRendering();

			return true;
		}

		private void RenderRaster(int h, int v, Graphics g)
		{

		}

		public void RenderTerrain()
		{
			// Takes the scale factors from the current world's size, so a world must exist before
			// this is called.
			hscale_factor = (float)width / (float)JBJGame.World.Width;
			vscale_factor = (float)height / (float)JBJGame.World.Height;

			Graphics g = image_terrain.Graphics;
			g.Color = MEATColor.Transparent;
			g.Clear();
			g.TextureFiltering = false;

			g.BeginRendering();
			g.Color = JBJGame.color_mid_dark;

			for (Sprite terrain = JBJGame.World.Terrain.Root; terrain != null; terrain = terrain.next)
			{
				int x = (int)(terrain.Left * hscale_factor);
				int y = (int)(terrain.Top * vscale_factor);
				int w = (int)(terrain.Bounds.Width * hscale_factor);
				int h = image_terrain.Height - y;

				// x - 1 and w + 1 extend each column one pixel to the left so truncated neighbours
				// overlap. Left 1005 and width 50 at scale 0.1 give x 100 and w 5, filling from 99
				// with width 6.
				g.FillRect(x - 1, y, w + 1, h);
			}

			g.EndRendering();
		}

		/// <summary>
		/// Renders the scanner screen in the scree's local Graphics.
		/// </summary>
		private void RenderScan()
		{
			World world = JBJGame.World;
			Player player = JBJGame.Game.player;

			// Set lazily if RenderTerrain has not run yet. While no world exists they stay 0, and
			// the world item loops below are skipped.
			if (hscale_factor == 0 && world != null)
			{
				hscale_factor = (float)width / (float)world.Width;
				vscale_factor = (float)height / (float)world.Height;
			}

			// Each call clears the shared scan image to color_dark and redraws everything in it.
			Graphics g = image_scan.Graphics;
			g.TextureFiltering = false;
			g.Color = JBJGame.color_dark;
			g.Clear();
			g.BeginRendering();

			//Render terrain
			g.ScaleX = 1;
			g.ScaleY = 1;
			// Terrain is drawn unscaled and centred on its own bounds so it covers the image from
			// its origin. Icons after this are drawn at SRC_GRAPHICS_SCALE.
			sprite_terrain.drawToScreen(sprite_terrain.Bounds.Width/2, sprite_terrain.Bounds.Height/2, g);

			g.ScaleX = JBJGame.SRC_GRAPHICS_SCALE;
			g.ScaleY = JBJGame.SRC_GRAPHICS_SCALE;

			//Display robotboy and aliens
			if (player != null)
			{
				// The player icon is drawn even without a world; the world check below then ends
				// rendering early.
				RenderIcon(g, player, actor_player, 0f);
			}

			Sprite iterator;

			if (world == null)
			{
				g.EndRendering();
				return;
			}

			//Render enemies
            for (iterator = world.Enemies.Root; iterator != null; iterator = iterator.next)
            {
				// Each list is walked through its next links. Later lists draw over earlier ones,
				// so scanner items end up on top.
				if (iterator is IEnemy)
                {
						IEnemy enemy = (IEnemy)iterator;

						Actor scanner_icon = enemy.ScannerIcon;

						RenderIcon(g, iterator, scanner_icon, 0f);
                }
            }

			//Render pickups
			for (iterator = world.Pickups.Root; iterator != null; iterator = iterator.next)
			{
				// Pickups with a null ScannerIcon are left off the map, and non-Pickup sprites in
				// this list with ID 17 get the bloodstain icon.
				if (iterator is Pickup)
                {
						Pickup pickup = (Pickup)iterator;
						Actor scanner_icon = pickup.ScannerIcon;

						if (scanner_icon != null)
						{
							RenderIcon(g, iterator, scanner_icon, 0f);
						}
                }

				//Render bloodstains
				else if (iterator.ID == 17)
				{
					RenderIcon(g, iterator, actor_bloodstain, 0f);
				}
			}

			//Render babies
			for (iterator = world.Babies.Root; iterator != null; iterator = iterator.next)
			{
				if (iterator is AlienBaby)
				{
					AlienBaby baby = (AlienBaby)iterator;

					Actor scanner_icon = baby.ScannerIcon;

					// Babies that are being abducted are not drawn.
					if (!baby.IsBeingAbducted)
					{
						RenderIcon(g, iterator, scanner_icon, 0f);
					}
				}
			}

			//Render other scanner items
            for (iterator = world.ScannerItems.Root; iterator != null; iterator = iterator.next)
            {
				if (iterator is IScannerItem)
                {
						IScannerItem item = (IScannerItem)iterator;
						Actor scanner_icon = item.ScannerIcon;

						RenderIcon(g, iterator, scanner_icon, 0f);
                }
            }

			g.EndRendering();
		}

		private void RenderIcon(Graphics g, Sprite sprite, Actor actor, float offset)
		{
			// x is the world position in scanner pixels. Odd-width icons move left by
			// SRC_GRAPHICS_SCALE / 2 + 1 in integer math, which is 2 at scale 3.
			float x = ((sprite.loc[0] + (float)offset) * hscale_factor);

			if ((actor.Bounds.Width % 2) != 0)
			{
				x -= JBJGame.SRC_GRAPHICS_SCALE / 2 + 1;
			}

			//Wrap around the screen
			if (x < 0)
			{
				// Brings x back into 0..width, so -3 becomes 397 for width 400. Only one width is
				// added or removed, so x must be within one width of that range.
				x += width;
			}

			if (x > width)
			{
				x -= width;
			}

			// y is scaled but not wrapped.
			actor.draw(g, x, sprite.loc[1] * vscale_factor);

			//Wrap around the screen
			if (x + actor.Bounds.X < 0)
			{
				// An icon crossing the left or right edge of the image is drawn a second time one
				// image width away, so it shows on both sides of the seam.
				actor.draw(g, x + image_scan.Width, sprite.loc[1] * vscale_factor);
			}

			else if (x + actor.Bounds.X + actor.Bounds.Width > image_scan.Width)
			{
				actor.draw(g, x - image_scan.Width, sprite.loc[1] * vscale_factor);
			}
		}

		/// <summary>
		/// Renders the border of the scanner screen.
		/// </summary>
		/// <param name="h"></param>
		/// <param name="v"></param>
		/// <param name="g"></param>
		private void RenderFrame(int h, int v, Graphics g)
		{
			World world = JBJGame.World;
			Player player = JBJGame.Game.player;

			// The border is SRC_GRAPHICS_SCALE thick, and its bottom and sides reach height + 1.
			g.Color = JBJGame.color_mid_light;

			//top
			g.FillRect(h, v, width, JBJGame.SRC_GRAPHICS_SCALE);
			//bottom
			g.FillRect(h, v + height + 1 - JBJGame.SRC_GRAPHICS_SCALE, width, JBJGame.SRC_GRAPHICS_SCALE);
			//left
			g.FillRect(h, v, JBJGame.SRC_GRAPHICS_SCALE, height + 1);
			//right
			g.FillRect(h + width - JBJGame.SRC_GRAPHICS_SCALE, v, JBJGame.SRC_GRAPHICS_SCALE, height + 1);

			// In any game state other than 3, a bracket marks the camera's view. Its width is
			// GameWidth * hscale_factor, for example 1280 * 0.1 = 128.
			if (JBJGame.Game.State != 3)
			{
				//Camera 'x' viewport indicator
				int scan_x_extent = (int)(MenuMovie.GameWidth * hscale_factor);
				float scan_x_center = Bounds.Width / 2;

				if (world != null && player != null)
				{
					// scan_x_center becomes the marker's left edge. Since the player sits at the
					// scanner centre, the edge lies the player's scaled distance from CameraX to
					// the left: 200 - (3000 - 2400) * 0.1 = 140. Without a player or world the
					// marker is centred instead: 200 - 64 = 136.
					scan_x_center -= (player.loc[0] - world.CameraX) * hscale_factor;
				}

				else
				{
					scan_x_center -= scan_x_extent / 2;
				}

				g.Color = JBJGame.color_light;

				//top
				g.FillRect(h + (int)scan_x_center, v, scan_x_extent, JBJGame.SRC_GRAPHICS_SCALE);
				//bottom
				g.FillRect(h + (int)scan_x_center, v + height + 1 - JBJGame.SRC_GRAPHICS_SCALE, scan_x_extent, JBJGame.SRC_GRAPHICS_SCALE);
				//left
				g.FillRect(h + (int)scan_x_center, v, JBJGame.SRC_GRAPHICS_SCALE, JBJGame.SRC_GRAPHICS_SCALE * 2);
				//right
				g.FillRect(h + (int)scan_x_center + scan_x_extent - JBJGame.SRC_GRAPHICS_SCALE, v, JBJGame.SRC_GRAPHICS_SCALE, JBJGame.SRC_GRAPHICS_SCALE * 2);

				//left
				g.FillRect(h + (int)scan_x_center, v + height + 1 - (JBJGame.SRC_GRAPHICS_SCALE * 3), JBJGame.SRC_GRAPHICS_SCALE, JBJGame.SRC_GRAPHICS_SCALE * 2);
				//right
				g.FillRect(h + (int)scan_x_center + scan_x_extent - JBJGame.SRC_GRAPHICS_SCALE, v + height + 1 - (JBJGame.SRC_GRAPHICS_SCALE * 3), JBJGame.SRC_GRAPHICS_SCALE, JBJGame.SRC_GRAPHICS_SCALE * 2);
			}
		}

		/// <summary>
		/// While this is above zero, drawToScreen renders through the impact shader, which lowers
		/// it by one per draw; the constructor starts it at 10.
		/// </summary>
		public int ImpactInterference
		{
			get;
			set;
		}
	}
}
