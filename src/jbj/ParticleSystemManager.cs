/*
 * Splits the world horizontally into equal-width segments, each with its own ParticleSystem.
 * AddParticles, EmitParticles and RetrieveEmitter route work to the segment whose strip holds the
 * x position. Drawing skips segments whose widened draw bounds are off screen. drawToScreen also
 * draws a copy shifted by one world width whenever the world's scroll leaves a gap at either
 * screen edge, so particles appear across the wrap seam.
 */
using com.alremex.meat;
using com.alremex.meat.particles;
using com.alremex.generic;

using com.alremex.jbj;

namespace com.alremex.jbj
{
    public class ParticleSystemManager : Sprite
    {
        /// <summary>
        /// bounds_add are the exact strips used to route new particles. bounds_draw widen each
        /// strip by the overlap on both sides and are used only for the on-screen test, so
        /// particles that drift a little past their strip are still drawn.
        /// </summary>
        private MEATRectangle [] bounds_draw, bounds_add;
        private ParticleSystem [] generators;
        private int n_segments;
        private World world;
        private ParticleEmitterState state;

        public ParticleSystemManager(World world, int n_segments, float overlap) : base()
        {
            generators = new ParticleSystem[n_segments];
            bounds_add = new MEATRectangle[n_segments];
            bounds_draw = new MEATRectangle[n_segments];
            this.n_segments = n_segments;
            this.world = world;

            // Example: a world 1000 wide with 4 segments gives 250-wide strips. With overlap 20,
            // segment 1 accepts x from 250 to 500 and is drawn while 230 to 520 is visible.
            float segment_width = world.Width / n_segments;
            for(int i = 0; i < n_segments; i++)
            {
                generators[i] = new ParticleSystem(JBJGame.SRC_GRAPHICS_SCALE);
                bounds_add[i] = new MEATRectangle(i*segment_width, 0, segment_width, world.Height);
                bounds_draw[i] = new MEATRectangle((i*segment_width)-overlap, 0, segment_width+(overlap*2), world.Height);
            }
        }

        public void AddParticles(ParticleEmitterState state, float x, float y, int n)
        {
            for(int i = 0; i < n_segments; i++)
            {
                // Edges are inclusive, so an x on a shared boundary goes to the lower-indexed
                // segment because the loop returns on the first match. An x outside every strip
                // adds nothing.
                if(bounds_add[i].X <= x && bounds_add[i].Right >= x)
                {
                    generators[i].AddParticles(state, x, y, n);
                    return;
                }
            }
        }

        public void EmitParticles(ParticleEmitterState state, float x, float y, int n_particles, int n_frames)
        {
            for(int i = 0; i < n_segments; i++)
            {
                if(bounds_add[i].X <= x && bounds_add[i].Right >= x)
                {
                    generators[i].EmitParticles(state, x, y, n_particles, n_frames);
                    return;
                }
            }
        }

        public override bool update()
        {
            for(int i = 0; i < n_segments; i++)
            {
                generators[i].update();
            }

            return base.update();
        }
        
        public override bool drawToScreen(float h, float v, Graphics g)
        {
            // A positive world offset leaves empty space left of the world's start, so the world's
            // far end is drawn one width to the left. Scrolling past the right end draws a copy
            // one width to the right instead. The unshifted pass below always runs.
            if(world.loc[0] > 0)
            {
                RenderParticles(h - world.Width, v, g);
            }
            else if(world.loc[0] < (0 - (world.Width - MenuMovie.GameWidth)))
            {
                RenderParticles(h + world.Width, v, g);
            }

            RenderParticles(h, v, g);
            return true;
        }

        public void Flush()
        {
            for(int i = 0; i < n_segments; i++)
            {
                generators[i].Flush();
            }

            ParticleSystem.CountInactiveParticles();
        }

        private void RenderParticles(float h, float v, Graphics g)
        {
            for(int i = 0; i < n_segments; i++)
            {
                MEATRectangle bounds = bounds_draw[i];
                float left = bounds.X + h;
                float right = bounds.Right + h;

                // Screen-space edges come from adding h. A segment is drawn if its left edge is on
                // screen, its right edge is on screen, or it spans the whole screen.
                if((left >= 0 && left <= (MenuMovie.GameWidth)) ||
                    (right >= 0 && right <= (MenuMovie.GameWidth)) ||
                    (left <= 0 && right >= (MenuMovie.GameWidth)))
                {
                    generators[i].drawToScreen(h, v, g);
                }
            }
        }

        public ParticleEmitter RetrieveEmitter(float x, float y)
        {
            for(int i = 0; i < n_segments; i++)
            {
                // Unlike the add and emit routing, this tests y as well through ContainsPoint. It
                // returns null when no segment contains the point.
                if(bounds_add[i].ContainsPoint(x, y))
                {
                    return generators[i].RetrieveEmitter();
                }
            }

            return null;
        }
        public override Actor Actor { 
            get 
            { 
                return base.Actor; 
            } 
            set
            { 
                base.Actor = value; 
            }
        }
    }
}
