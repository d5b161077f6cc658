/*
 * Draws the terrain of a world that wraps horizontally and, after an impact, a decaying
 * screen-shake effect. ImpactEffect raises two one-shot tweens, and each drawToScreen reads them
 * to choose between drawing straight to the screen and drawing to an offscreen backbuffer.
 * RenderWindow draws the TerrainElement blocks, and drawToScreen calls it up to twice per frame so
 * that the wrap seam is covered. When the backbuffer is used, RenderBackBufferToScreen draws it
 * through the terrain shader up to three times, within time limits, and then the plain image is
 * drawn on top.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using com.alremex.meat;
using com.alremex.meat.platform.xna;


using com.alremex.generic;

namespace com.alremex.jbj
{
    public class TerrainScene : WrappingScene
    {
        /// <summary>
        /// A movie-sized scene used as Segment.Target while terrain is drawn. Its horizontal offset
        /// is set before each RenderWindow call.
        /// </summary>
        private Scene window;
        /// <summary>
        /// Reused between frames and cleared at the start of each RenderWindow, so it only holds
        /// the latest collection.
        /// </summary>
        private List<List<Block>> blocklist;
        private Tween impact_tween_x;
        private Tween impact_tween_y;
        private const bool RENDER_OFFSCREEN = true;

        /// <summary>
        /// Loaded once per process from the game's content under the name terrain.
        /// </summary>
        private static Effect shader_terrain;

        /// <summary>
        /// Set just before the backbuffer's rendering ends. RenderBackBufferToScreen measures its
        /// 0.1 ms and 0.2 ms limits from this time.
        /// </summary>
        DateTime time_impact_render_start;

        /// <summary>
        /// Runs before the type is first used, so MEAT.Platform must already be an XnaPlatform
        /// whose content can load. If the cast or the load throws, the type cannot be used for the
        /// rest of the run.
        /// </summary>
        static TerrainScene()
        {
            shader_terrain = ((XnaPlatform)MEAT.Platform).Game.Content.Load<Effect>("terrain");
        }

        /// <summary>
        /// How long the last effect frame took, compared with 0.4 ms by drawToScreen; it is zero
        /// while the effect is not running.
        /// </summary>
        TimeSpan time_last_impact_render = TimeSpan.FromMilliseconds(0);

        public TerrainScene(World world, int x, int y, int width, int height)
            : base(world, x, y, width, height)
        {
            window = new Scene(0, 0, Movie.width, Movie.height);
            blocklist = new List<List<Block>>();
            // Each tween eases from 1.0 toward 0.0 with a duration argument of 20, runs once and
            // stops. ImpactEffect raises its start and resets it.
            impact_tween_x = new Tween(1.0, 0.0, 20, Tween.SmoothEaseOut);
            impact_tween_x.MaxIterations = 1;
            impact_tween_x.Action = Actions.Stop;

            impact_tween_y = new Tween(1.0, 0.0, 20, Tween.SmoothEaseOut);
            impact_tween_y.MaxIterations = 1;
            impact_tween_y.Action = Actions.Stop;
        }

        /// <summary>
        /// Always returns true. h and v go to RenderWindow unchanged; only the window's horizontal
        /// offset changes between calls.
        /// </summary>
        public override bool drawToScreen(float h, float v, Graphics g_screen)
        {

            JBJGame game = JBJGame.Game;
            double x = impact_tween_x.NextValue;
            double y = impact_tween_y.NextValue;
            bool use_car = true;

            // Read before this frame renders, so the limit applies to the previous effect frame.
            var ctl = time_last_impact_render.TotalMilliseconds;
            use_car = use_car && !JBJGame.Game.BackBuffer;
            use_car = use_car && !impact_tween_x.IsOnLastFrame;
            // The effect runs only while JBJGame.Game.BackBuffer is false, the x tween is not on
            // its last frame and either axis is above 0.05.
            use_car = use_car && (x > 0.05 || y > 0.05);
            // The timer is reset only in this branch, so one frame slower than 0.4 ms turns the
            // effect off until these conditions fail. Example: after a 0.5 ms frame, every later
            // frame skips the effect until x and y both fall to 0.05 or below.
            if (use_car == false)
            {
                time_last_impact_render = TimeSpan.FromMilliseconds(0);
            }
            else if (ctl > 0.4)
            {
                use_car = false;
            }
                    
            Graphics g;
            // The backbuffer is cleared to transparent each frame, so only this frame's terrain
            // reaches the shader.
            if (use_car)
            {
                g = JBJGame.graphics_backbuffer;
                g.Color = MEATColor.Transparent;
                g.Clear();
                g.BeginRendering();
            }
            else
            {
                g = g_screen;
            }
            // A positive world offset exposes the wrap seam, so an extra copy is drawn one world
            // width over before the main copy.
            if (world.loc[0] > 0)
            {
                window.loc[0] = -h + world.Width;
                RenderWindow(h, v, g);
            }
            else if (world.loc[0] < -(world.Width - MenuMovie.GameWidth))
            {
                // The other seam: with world width 2000 and game width 640, this copy is drawn
                // once the offset goes below -1360, shifted one world width the other way.
                window.loc[0] = -h - world.Width;
                RenderWindow(h, v, g);
            }
            // The main copy is drawn last, on top of any seam copy.
            window.loc[0] = -h;
            RenderWindow(h, v, g);

            if (use_car)
            {
                // Timing starts before the backbuffer is closed, so the shader's time limits
                // include that work.
                time_impact_render_start = DateTime.Now;
                g.EndRendering();
                // Closes the screen's rendering, which is open on entry and is reopened at the end
                // of this block.
                g_screen.EndRendering();
                
                RenderBackBufferToScreen(g_screen);
                g_screen.BeginRendering();
                // The plain backbuffer is drawn after the shader passes, so it lies on top of
                // them.
                g_screen.DrawImage(JBJGame.image_backbuffer, 0, 0, Graphics.TOP | Graphics.LEFT);
                g_screen.EndRendering();
                // Left open for the caller, as it was on entry.
                g_screen.BeginRendering();
                // Stored for the next frame's 0.4 ms check.
                time_last_impact_render = DateTime.Now - time_impact_render_start;
            }

            return true;
        }

        /// <summary>
        /// Each axis takes the larger of the new amount and its current value, so a weaker hit
        /// never cuts a stronger shake short. With current 0.6 and new 0.3 the tween restarts from
        /// 0.6; with new 0.9 it restarts from 0.9. Amounts are not clamped.
        /// </summary>
        public void ImpactEffect(float amount_x, float amount_y)
        {
            impact_tween_x.Start = amount_x > impact_tween_x.CurrentValue ? amount_x : impact_tween_x.CurrentValue;
            impact_tween_x.Reset();
            impact_tween_y.Start = amount_y > impact_tween_y.CurrentValue ? amount_y : impact_tween_y.CurrentValue;
            impact_tween_y.Reset();
        }

        #region Shader
        /// <summary>
        /// Draws JBJGame.image_backbuffer through the terrain shader in up to three passes. Every
        /// exit leaves the screen's rendering closed, which drawToScreen relies on before it
        /// reopens it.
        /// </summary>
        void RenderBackBufferToScreen(Graphics g_screen)
        {
            float shake_x = (float)impact_tween_x.CurrentValue;
            float shake_y = (float)impact_tween_y.CurrentValue;
            // The larger axis drives alpha as 0.5 * shake, so a full shake of 1.0 draws each pass
            // at half opacity.
            float shake = Math.Max(shake_x, shake_y);
            float shake_avg = (shake_x + shake_y) / 2f;

            var g = (g_screen as XnaGraphics);
            // Scan size grows with the shake but never drops below SRC_GRAPHICS_SCALE, which keeps
            // the divisors below at least that size. With scale s, shake_x 0.5 gives 3s, while
            // shake_x 0.1 gives 0.6s, which is raised to s.
            float hscan_size = JBJGame.SRC_GRAPHICS_SCALE * 6 * shake_x;
            float vscan_size = JBJGame.SRC_GRAPHICS_SCALE * 6 * shake_y;
            if (hscan_size < JBJGame.SRC_GRAPHICS_SCALE)
            {
                hscan_size = JBJGame.SRC_GRAPHICS_SCALE;
            }
            if (vscan_size < JBJGame.SRC_GRAPHICS_SCALE)
            {
                vscan_size = JBJGame.SRC_GRAPHICS_SCALE;
            }
            

            // The first pass scans horizontally, and its x sample count comes from the mean of
            // both scan sizes.
            shader_terrain.Parameters["sample_size_x"].SetValue(MenuMovie.GameWidth / ((hscan_size + vscan_size)/2));
            shader_terrain.Parameters["sample_size_y"].SetValue(MenuMovie.GameHeight / vscan_size);
            shader_terrain.Parameters["raster_size_x"].SetValue(MenuMovie.GameWidth / (float)JBJGame.SRC_GRAPHICS_SCALE);
            shader_terrain.Parameters["raster_size_y"].SetValue(MenuMovie.GameHeight / (float)JBJGame.SRC_GRAPHICS_SCALE);
            // Tint from palette entry 7, with each component divided by 255.
            shader_terrain.Parameters["red"].SetValue(JBJGame.palette[7].RedValue / 255f);
            shader_terrain.Parameters["green"].SetValue(JBJGame.palette[7].GreenValue / 255f);
            shader_terrain.Parameters["blue"].SetValue(JBJGame.palette[7].BlueValue / 255f);
            shader_terrain.Parameters["ux"].SetValue(0f);
            shader_terrain.Parameters["uy"].SetValue(0f);
            shader_terrain.Parameters["uw"].SetValue(1f);
            shader_terrain.Parameters["uh"].SetValue(1f);
            shader_terrain.Parameters["tx"].SetValue(0.05f);
            shader_terrain.Parameters["ty"].SetValue(0.2f);
            shader_terrain.Parameters["tw"].SetValue(0.9f);
            shader_terrain.Parameters["th"].SetValue(0.8f);
            // Each pass gets a fresh random seed.
            shader_terrain.Parameters["seed"].SetValue(Movie.randRangeFloat(512));
            shader_terrain.Parameters["alpha"].SetValue(0.5f * shake);
            shader_terrain.Parameters["randomize"].SetValue(true);
            shader_terrain.Parameters["target_x"].SetValue(shake_y / 2f);
            shader_terrain.Parameters["target_y"].SetValue(shake_y / 2f);
            shader_terrain.Parameters["hscan"].SetValue(true);
            shader_terrain.Parameters["vscan"].SetValue(false);

            // In Immediate sort mode, applying the pass after Begin makes the shader act on the
            // draw that follows, and point sampling keeps the pixels square.
            g.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend,
                               SamplerState.PointClamp, null, g.RasterizerStateClipped, null);
            shader_terrain.CurrentTechnique.Passes[0].Apply();
            g_screen.DrawImage(JBJGame.image_backbuffer, 0, 0, Graphics.TOP | Graphics.LEFT);
            g_screen.EndRendering();
            

            // Later passes run only while little time has passed since time_impact_render_start.
            // After 0.1 ms only this pass is drawn, and after 0.2 ms the third pass is skipped.
            if (DateTime.Now - time_impact_render_start > TimeSpan.FromMilliseconds(0.1))
                return;

            // Second pass: a vertical scan with both sample counts taken from hscan_size, and
            // target_x set to half of shake_x.
            shader_terrain.Parameters["sample_size_x"].SetValue(MenuMovie.GameWidth / hscan_size);
            shader_terrain.Parameters["sample_size_y"].SetValue(MenuMovie.GameHeight / hscan_size);
            shader_terrain.Parameters["raster_size_x"].SetValue(MenuMovie.GameWidth / (float)JBJGame.SRC_GRAPHICS_SCALE);
            shader_terrain.Parameters["raster_size_y"].SetValue(MenuMovie.GameHeight / (float)JBJGame.SRC_GRAPHICS_SCALE);
            shader_terrain.Parameters["red"].SetValue(JBJGame.palette[7].RedValue / 255f);
            shader_terrain.Parameters["green"].SetValue(JBJGame.palette[7].GreenValue / 255f);
            shader_terrain.Parameters["blue"].SetValue(JBJGame.palette[7].BlueValue / 255f);
            shader_terrain.Parameters["ux"].SetValue(0f);
            shader_terrain.Parameters["uy"].SetValue(0f);
            shader_terrain.Parameters["uw"].SetValue(1f);
            shader_terrain.Parameters["uh"].SetValue(1f);
            shader_terrain.Parameters["tx"].SetValue(0f);
            shader_terrain.Parameters["ty"].SetValue(0f);
            shader_terrain.Parameters["tw"].SetValue(0.85f);
            shader_terrain.Parameters["th"].SetValue(0f);
            shader_terrain.Parameters["seed"].SetValue(Movie.randRangeFloat(512));
            shader_terrain.Parameters["alpha"].SetValue(0.5f * shake);
            shader_terrain.Parameters["randomize"].SetValue(true);
            shader_terrain.Parameters["target_x"].SetValue(shake_x / 2f);
            shader_terrain.Parameters["target_y"].SetValue(0f);
            shader_terrain.Parameters["hscan"].SetValue(false);
            shader_terrain.Parameters["vscan"].SetValue(true);
            g.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend,
                               SamplerState.PointClamp, null, g.RasterizerStateClipped, null);
            shader_terrain.CurrentTechnique.Passes[0].Apply();
            g_screen.DrawImage(JBJGame.image_backbuffer, 0, 0, Graphics.TOP | Graphics.LEFT);
            g_screen.EndRendering();

            if (DateTime.Now - time_impact_render_start > TimeSpan.FromMilliseconds(0.2))
                return;

            shader_terrain.Parameters["sample_size_x"].SetValue(MenuMovie.GameWidth / hscan_size);
            shader_terrain.Parameters["sample_size_y"].SetValue(MenuMovie.GameHeight / hscan_size);
            shader_terrain.Parameters["raster_size_x"].SetValue(MenuMovie.GameWidth / (float)JBJGame.SRC_GRAPHICS_SCALE);
            shader_terrain.Parameters["raster_size_y"].SetValue(MenuMovie.GameHeight / (float)JBJGame.SRC_GRAPHICS_SCALE);
            shader_terrain.Parameters["red"].SetValue(JBJGame.palette[7].RedValue / 255f);
            shader_terrain.Parameters["green"].SetValue(JBJGame.palette[7].GreenValue / 255f);
            shader_terrain.Parameters["blue"].SetValue(JBJGame.palette[7].BlueValue / 255f);
            shader_terrain.Parameters["ux"].SetValue(0f);
            shader_terrain.Parameters["uy"].SetValue(0f);
            shader_terrain.Parameters["uw"].SetValue(1f);
            shader_terrain.Parameters["uh"].SetValue(1f);
            // The third pass matches the second except for its tx and ty values.
            shader_terrain.Parameters["tx"].SetValue(0.15f);
            shader_terrain.Parameters["ty"].SetValue(0.1f);
            shader_terrain.Parameters["tw"].SetValue(0.85f);
            shader_terrain.Parameters["th"].SetValue(0f);
            shader_terrain.Parameters["seed"].SetValue(Movie.randRangeFloat(512));
            shader_terrain.Parameters["alpha"].SetValue(0.5f * shake);
            shader_terrain.Parameters["randomize"].SetValue(true);
            shader_terrain.Parameters["target_x"].SetValue(shake_x / 2f);
            shader_terrain.Parameters["target_y"].SetValue(0f);
            shader_terrain.Parameters["hscan"].SetValue(false);
            shader_terrain.Parameters["vscan"].SetValue(true);
            g.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend,
                               SamplerState.PointClamp, null, g.RasterizerStateClipped, null);
            shader_terrain.CurrentTechnique.Passes[0].Apply();
            g_screen.DrawImage(JBJGame.image_backbuffer, 0, 0, Graphics.TOP | Graphics.LEFT);
            g_screen.EndRendering();
        }
        #endregion

        /// <summary>
        /// Draws only the collected blocks that are TerrainElement; every other kind of block is
        /// skipped.
        /// </summary>
        private void RenderWindow(float h, float v, Graphics g)
        {
            blocklist.Clear();
            // A static target shared by all segments. It is set only while these blocks draw and
            // is cleared again at the end.
            Segment.Target = window;
            Block.AllBlocks.CollectBlocks(blocklist);
            foreach (List<Block> blocks in blocklist)
            {
                foreach (Block block in blocks)
                {
                    if (block is TerrainElement)
                    {
                        // Each block is wrapped on its own. With world width 2000, h -1900 and a
                        // block spanning 50 to 80, the right edge at -1820 is off screen, so the
                        // block is drawn with h 100 at 150 to 180.
                        float real_h = h;
                        if (h + block.Right < 0)
                        {
                            // Only this block is shifted; h itself stays the same, so blocks
                            // handled later in the same call start from the unshifted offset.
                            real_h = h + world.Width;
                        }
                        else if (h + block.Left > MenuMovie.GameWidth)
                        {
                            real_h = h - world.Width;
                        }

                        block.draw(real_h, v, g);
                    }
                }
            }
            Segment.Target = null;
        }
    }
}
