/*
 * Pooled smoke-puff sprite that draws one small brush image many times, once per simulated
 * particle, through the "smoke" effect. GetSmoke takes an instance from the static inactive list,
 * or builds one if the list is empty, and resets its tweens and particles. OnRemovedFromScene puts
 * the instance back on that list. While it is in the scene, update moves the particles and grows
 * the sprite scale. drawToScreen feeds the tweens into the shader and draws each particle, and the
 * timer set for duration ticks calls kill.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using com.alremex.meat;
using com.alremex.generic;
using com.alremex.meat.platform.xna;

namespace com.alremex.jbj
{
    public class Smoke : Sprite
    {
        /// <summary>
        /// Loaded once in the static constructor and shared by every Smoke and by SmokeFlash, so
        /// each draw must set the parameters it relies on before applying the pass.
        /// </summary>
        public static Effect shader_smoke;
        private Tween tween_thickness, tween_centre, tween_scale, tween_alpha, tween_pixel_size;

        /// <summary>
        /// Shared length of the lifetime timer and of all five tweens, so the fade and the kill
        /// line up.
        /// </summary>
        private int duration = 360;
        private int n_particles = 6;
        private SmokeParticle[] particles;
        /// <summary>
        /// An instance sits in active from GetSmoke until it is removed from the scene, then in
        /// inactive until GetSmoke reuses it.
        /// </summary>
        private static List<Smoke> active, inactive;

        public static Smoke GetSmoke()
        {
            Smoke smoke;

            // A fresh instance needs no extra reset, because its constructor already resets the
            // particles and sets the timer.
            if (inactive.Count == 0)
            {
                smoke = new Smoke();
                active.Add(smoke);
                return smoke;
            }

            smoke = inactive[0];
            inactive.Remove(smoke);
            active.Add(smoke);

            // A reused instance was killed when its timer fired, so it is brought back and its
            // tweens, particles and timer restart before use.
            smoke.resurrect();
            smoke.ResetParticles();

            return smoke;
        }

        public static Actor PixelBrush { get; private set; }
        public static Effect Shader { get { return shader_smoke; } }

        static Smoke()
        {
            var platform = (XnaPlatform)MEAT.Platform;
            shader_smoke = platform.Game.Content.Load<Effect>("smoke");

            // A 2x2 image used as the base image of every Smoke and SmokeFlash; their ScaleX and
            // ScaleY enlarge it.
            if (PixelBrush == null)
                PixelBrush = new Actor(Movie.CreateImage(2, 2));

            active = new List<Smoke>();
            inactive = new List<Smoke>();
            // One rectangle the size of the game view, shared by all instances and recentred on
            // each read of Bounds.
            bounds = new MEATRectangle(0 - MenuMovie.GameWidth / 2, 0 - MenuMovie.GameHeight / 2, MenuMovie.GameWidth, MenuMovie.GameHeight);
            bounds_halfwidth = MenuMovie.GameWidth / 2;
            bounds_halfheight = MenuMovie.GameHeight / 2;

            // Fills the pool with 20 instances so that early GetSmoke calls reuse objects instead
            // of allocating.
            for (int i = 0; i < 20; i++)
                inactive.Add(new Smoke());
        }

        public Smoke()
            : base(PixelBrush)
        {
            tween_thickness = new Tween(0.1, 0, duration, Tween.SineEaseIn);
            tween_centre = new Tween(0.45, 0.20, duration, Tween.SineEaseOut);
            tween_centre.MaxIterations = 1;
            tween_centre.Action = Actions.Stop;
            tween_scale = new Tween(JBJGame.SRC_GRAPHICS_SCALE * 8, JBJGame.SRC_GRAPHICS_SCALE * 48, duration, Tween.SineEaseOut);
            // Every particle is drawn with this alpha, so the 6 overlapping particles of the first
            // ring together start near full opacity.
            tween_alpha = new Tween(1.0f / n_particles, 0, duration, Tween.SineEaseOut);
            tween_pixel_size = new Tween(JBJGame.SRC_GRAPHICS_SCALE * 96, 3, duration, Tween.SineEaseOut);

            setTimedEvent(duration, 0);

            // Adds each halving of n_particles: for 6 this gives 6 + 3 + 1 = 10 slots.
            int n = n_particles;
            int buffer = n_particles;
            while (buffer / 2 >= 1)
            {
                buffer = buffer / 2;
                n += buffer;
            }

            particles = new SmokeParticle[n];
            ResetParticles();
        }

        public override void OnRemovedFromScene()
        {
            base.OnRemovedFromScene();

            active.Remove(this);
            inactive.Add(this);
        }

        private void ResetParticles()
        {
            tween_thickness.Reset();
            tween_centre.Reset();
            tween_scale.Reset();
            tween_alpha.Reset();
            tween_pixel_size.Reset();

            float velocity = JBJGame.SRC_GRAPHICS_SCALE / 2;
            float diffusion = 120;
            float buoyancy = JBJGame.SRC_GRAPHICS_SCALE / 5;

            int total_index = n_particles;
            int index = 0;
            // Places rings of particles in consecutive slots. The count halves for each ring, and
            // speed, spread and buoyancy are scaled by 0.75: first 6 particles at
            // SRC_GRAPHICS_SCALE/2 across 120, then 3 particles across 90 in slots 6 to 8. The
            // loop stops once the count halves to 0.
            while (total_index / 2 > 0)
            {
                ResetParticles(index, total_index, velocity, diffusion, buoyancy);
                index += total_index;
                total_index = total_index / 2;
                velocity *= .75f;
                diffusion *= .75f;
                buoyancy *= .75f;
            }

            setTimedEvent(duration, 0);
        }

        /// <summary>
        /// Fans n particles out from the origin in directions spread evenly over diffusion and
        /// centred on the (0, -1) direction.
        /// </summary>
        private void ResetParticles(int index, int n, float velocity, float diffusion, float buoyancy)
        {
            float variance_factor = .2f;
            float variance_multiplier = 1.0f + variance_factor / 2.0f;

            // MEATVector.Unit is static and is left rotated by earlier calls, so it is set back to
            // (0, -1) before rotating.
            MEATVector.Unit[0] = 0.0f;
            MEATVector.Unit[1] = -1.0f;

            // Example with n 6 and diffusion 120: step is 24 and the first angle is -60, giving
            // -60, -36, -12, 12, 36, 60.
            float step = diffusion / (n - 1);
            float angle = -diffusion / 2;
            MEATVector.Unit.Rotate(angle);
            for (int i = index; i < index + n; i++)
            {
                particles[i].X = 0.0f;
                particles[i].Y = 0.0f;
                particles[i].VX = MEATVector.Unit.Normalized[0] * velocity;
                particles[i].VY = MEATVector.Unit.Normalized[1] * velocity;
                particles[i].Resistance = .975f;
                particles[i].Buoyancy = buoyancy;
                particles[i].Scale = 1.0f;

                // Each value is multiplied by 1.1 minus a random amount from randRangeFloat(0.2),
                // so particles in one ring differ slightly in speed, buoyancy and size.
                particles[i].VX *= variance_multiplier - Movie.randRangeFloat(variance_factor);
                particles[i].VY *= variance_multiplier - Movie.randRangeFloat(variance_factor);
                particles[i].Buoyancy *= variance_multiplier - Movie.randRangeFloat(variance_factor);
                particles[i].Scale *= variance_multiplier - Movie.randRangeFloat(variance_factor);

                MEATVector.Unit.Rotate(step);
            }
        }

        private static MEATRectangle bounds;
        private static float bounds_halfwidth, bounds_halfheight;
        public override MEATRectangle Bounds
        {
            get
            {
                // Positions the shared rectangle so that loc is its centre.
                bounds.X = loc[0] - bounds_halfwidth;
                bounds.Y = loc[1] - bounds_halfheight;

                return bounds;
            }
        }
        override public void timerEvent(System.Byte id)
        {
            // Fires once the duration passed to setTimedEvent has elapsed, ending this puff.
            kill();
        }

        /// <summary>
        /// Returns value1 + (value2 - value1) * amount; for example Lerp(1, 0, 0.0025) gives
        /// 0.9975.
        /// </summary>
        public static float Lerp(float value1, float value2, float amount)
        {
            float diff = value2 - value1;
            float lerpValue = diff * amount;
            return value1 + lerpValue;
        }

	    override public Boolean update()	// basic update, call this once per frame
	    {
            for (int i = 0; i < particles.Length; i++)
            {
                // Moves each particle by its velocity and subtracts buoyancy from Y, the same sign
                // as the initial (0, -1) direction. Velocity is then multiplied by Resistance,
                // 0.975.
                particles[i].X += particles[i].VX;
                particles[i].Y += particles[i].VY;
                particles[i].Y -= particles[i].Buoyancy;

                particles[i].VX *= particles[i].Resistance;
                particles[i].VY *= particles[i].Resistance;

                // Each frame buoyancy moves 0.25% of the way toward zero, so the lift fades
                // slowly.
                particles[i].Buoyancy = Lerp(particles[i].Buoyancy, 0, .0025f);
            }

            // NextValue advances the tween once per frame; ScaleY reads CurrentValue, so it gets
            // the same value without advancing the tween again.
            ScaleX = (float)tween_scale.NextValue;
            ScaleY = (float)tween_scale.CurrentValue;

		    return true;
	    }

	    override public Boolean drawToScreen(float h, float v, Graphics g)	// basic render, call this once a frame
	    {
            XnaGraphics xnag = g as XnaGraphics;

            // Ends the engine's current batch so that a separate SpriteBatch can run with the
            // smoke effect applied.
            g.EndRendering();

            Shader.Parameters["pixelate"].SetValue(true);
            Shader.Parameters["randomize"].SetValue(true);
            // Each NextValue here advances its tween once per draw; the pixel size shrinks from
            // SRC_GRAPHICS_SCALE * 96 toward 3.
            Shader.Parameters["pixels"].SetValue((int)tween_pixel_size.NextValue);
            Shader.Parameters["seed"].SetValue(Movie.randRangeFloat(1));
            Shader.Parameters["alpha"].SetValue((float)tween_alpha.NextValue);
            Shader.Parameters["centre_radius"].SetValue((float)tween_centre.NextValue);
            Shader.Parameters["outer_ring_radius"].SetValue(.5f);
            Shader.Parameters["outer_ring_thickness"].SetValue((float)tween_thickness.NextValue);

            // Immediate mode submits each draw as it is made, so the effect pass applied next acts
            // on the particle draws.
            xnag.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, null, xnag.RasterizerState, null);
            shader_smoke.CurrentTechnique.Passes[0].Apply();

            for (int i = 0; i < particles.Length; i++)
                base.drawToScreen(h + particles[i].X, v + particles[i].Y, g);

            // Closes this batch and reopens the engine's normal rendering for the sprites drawn
            // after it.
            xnag.EndRendering();
            xnag.BeginRendering();

            return true;
	    }
    }
}
