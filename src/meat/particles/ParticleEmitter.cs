/*
 * Spawns particles from a ParticleEmitterState, keeps its live ones in a doubly linked list and
 * runs a per-frame cycle of emitting and pausing. Particles come from the ParticleSystem passed to
 * Activate and go back to it, so Activate must run before anything emits, flushes or deactivates.
 * Each update first follows an attached sprite, advances every particle and unlinks those whose
 * update returns false. It then emits or counts down a pause. When the iterations are used up, the
 * emitter is not permanent and no particles remain, it hands itself back to the system.
 */
using com.alremex.meat.platform.xna;
using com.alremex.meat.particles;

namespace com.alremex.meat.particles
{
    public class ParticleEmitter
    {
        /// <summary>
        /// Resets the counters and flags only; system, sprite, IsPermanent and CurrentState keep
        /// their values. frames_emit starts at 1, not 0.
        /// </summary>
        public void Initialize()
        {
            IsActive = false;
            frames_emit = 1;
            frames_remaining = 0;
            iterations_remaining = 0;
            frames_pause = 0;
            particles_active = null;
            particles_per_frame = 0;
            paused = false;
            sprite_offset_x = 0;
            sprite_offset_y = 0;
            OriginX = 0;
            OriginY = 0;
            LocationX = 0;
            LocationY = 0;

        }

        public ParticleEmitter()
        {
            Initialize();
        }


        /// <summary>
        /// Binds the pool used for retrieving and stashing. It clears LocationX/Y but leaves
        /// OriginX/Y as they are.
        /// </summary>
        public void Activate(ParticleSystem p)
        {
            system = p;
            LocationX = 0;
            LocationY = 0;
        }

        /// <summary>
        /// Reads next before deactivating each node, because DeactivateParticle rewires the links
        /// and hands the node back to the pool. Afterwards the emitter stashes itself in the system
        /// and drops its sprite.
        /// </summary>
        public void Flush()
        {
            Particle pos = particles_active;
            while (pos != null)
            {
                Particle pos_prev = pos;
                pos = pos.next;
                DeactivateParticle(pos_prev);
            }

            system.StashEmitter(this);
            IsPermanent = false;
            sprite = null;
        }



        /// <summary>
        /// Caches next before calling update, so a particle that expires and is unlinked does not
        /// break the walk.
        /// </summary>
        public void UpdateParticles()
        {

            Particle pos = particles_active;
            while (pos != null)
            {
                Particle pos_prev = pos;
                pos = pos.next;
                if (pos_prev.update() == false)
                {
                    DeactivateParticle(pos_prev);
                }
            }

        }

        /// <summary>
        /// With a sprite attached, this reads the sprite's current position plus offset rather than
        /// LocationX/Y, which only update refreshes.
        /// </summary>
        public void DrawParticles(float h, float v, XnaGraphics g)
        {
            if (sprite != null)
            {
                h += sprite.loc[0] + sprite_offset_x;
                v += sprite.loc[1] + sprite_offset_y;
            }
            else
            {
                h += LocationX;
                v += LocationY;
            }

            for (Particle pos = particles_active; pos != null; pos = pos.next)
            {
                pos.draw(h, v, g);
            }
        }

        /// <summary>
        /// Unlinks p from its neighbours and moves the head forward if p was first. p's own next
        /// and previous are left set; EmitParticle overwrites them when the node is reused.
        /// </summary>
        public void DeactivateParticle(Particle p)
        {
            if (p.next != null)
                p.next.previous = p.previous;
            if (p.previous != null)
                p.previous.next = p.next;
            if (particles_active == p)
                particles_active = p.next;

            system.StashParticle(p);
        }

        /// <summary>
        /// Pushes a pooled particle onto the head of the active list, then fills every field from
        /// state.
        /// </summary>
        public void EmitParticle(ParticleEmitterState state)
        {
            Particle new_p = system.RetrieveParticle();

            new_p.next = particles_active;
            new_p.previous = null;

            if (particles_active != null)
                particles_active.previous = new_p;

            particles_active = new_p;



            // Builds a random direction by rotating the unit vector (0, -1) by
            // randRangeFloat(360).
            vector_scratch[0] = 0;
            vector_scratch[1] = -1;
            vector_scratch.Rotate(Movie.randRangeFloat(360));



            // The spawn jitter lies along that random direction. The X and Y parts are scaled by
            // separate random amounts drawn from their own half-deviations.
            float spawnx = Movie.randRangeFloat(state.spawnx_deviation_half);
            float spawnrx = vector_scratch[0] * spawnx;

            spawnx = Movie.randRangeFloat(state.spawny_deviation_half);
            float spawnry = vector_scratch[1] * spawnx;
            new_p.Velocity = state.Velocity;
            float velmod = state.Velocity;


            // The base is lowered by half the deviation before the random term is added. For
            // Velocity 10 and deviation 4, the result is 8 plus randRangeFloat(4).
            if (state.VelocityDeviation > 0)
            {
                velmod -= state.velocity_deviation_half;
                new_p.Velocity = velmod + Movie.randRangeFloat(state.VelocityDeviation);
            }
            // The travel vector is (0, -Velocity) turned by StartAngle, plus a further random turn
            // within the arc StopAngle - StartAngle when the two differ.
            vector_scratch[0] = 0;
            vector_scratch[1] = -new_p.Velocity;
            vector_scratch.Rotate(state.StartAngle);

            if (state.StartAngle != state.StopAngle)
                vector_scratch.Rotate(Movie.randRangeFloat(state.StopAngle - state.StartAngle));

            // The inherited velocity is added before normalizing, so it bends the direction and
            // also changes the speed set on the particle further down.
            vector_scratch[0] += state.InitialVelocityX;
            vector_scratch[1] += state.InitialVelocityY;

            float unit_vx = vector_scratch.Normalized[0];
            float unit_vy = vector_scratch.Normalized[1];

            // Position is origin plus jitter plus SpawnRadius along the travel direction. The
            // reverse flags are applied only afterwards, so a reversed particle starts out on the
            // radius but moves back toward the origin.
            new_p.X = spawnrx + OriginX + (state.SpawnRadiusX * unit_vx);
            new_p.Y = spawnry + OriginY + (state.SpawnRadiusY * unit_vy);

            if (state.ReverseVelocityX)
                unit_vx = -unit_vx;

            if (state.ReverseVelocityY)
                unit_vy = -unit_vy;

            // VX/VY hold a unit direction; the speed is kept separately in Velocity.
            new_p.VX = unit_vx;
            new_p.VY = unit_vy;

            new_p.Velocity = vector_scratch.Length;

            new_p.ActorFrame = 0;

            new_p.Gravity = 0;

            // Duration is MinParticleFrames plus randRange of the span; with Min 20 and Max 50
            // that is 20 + randRange(30).
            new_p.DurationFrames = state.MinParticleFrames + Movie.randRange(state.MaxParticleFrames - state.MinParticleFrames);

            new_p.Tint = state.Tint;
            new_p.Actor = state.Actor;

            if (state.RotationDeviation != 0)
                new_p.Rotation = state.Rotation - state.rotation_deviation_half + Movie.randRangeFloat(state.RotationDeviation);
            else new_p.Rotation = state.Rotation;

            if (state.OpacityDeviation != 0)
                new_p.Opacity = state.Opacity - state.opacity_deviation_half + Movie.randRangeFloat(state.OpacityDeviation);
            else new_p.Opacity = state.Opacity;

            // Scale above float.MinValue selects one uniform scale. Otherwise ScaleX and ScaleY
            // are set independently. Every scale value is multiplied by system.GraphicsScale.
            if (state.Scale > float.MinValue)
            {
                if (state.ScaleDeviation != 0)
                {
                    float scale = (state.Scale - state.scale_deviation_half + Movie.randRangeFloat(state.ScaleDeviation)) * system.GraphicsScale;
                    new_p.ScaleX = scale;
                    new_p.ScaleY = scale;
                }
                else
                {
                    new_p.ScaleX = state.Scale * system.GraphicsScale;
                    new_p.ScaleY = state.Scale * system.GraphicsScale;
                }
            }
            else
            {

                if (state.ScaleXDeviation != 0)
                    new_p.ScaleX = (state.ScaleX - state.scalex_deviation_half + Movie.randRangeFloat(state.ScaleXDeviation)) * system.GraphicsScale;
                else new_p.ScaleX = state.ScaleX * system.GraphicsScale;

                if (state.ScaleYDeviation != 0)
                    new_p.ScaleY = (state.ScaleY - state.scaley_deviation_half + Movie.randRangeFloat(state.ScaleYDeviation)) * system.GraphicsScale;
                else new_p.ScaleY = state.ScaleY * system.GraphicsScale;
            }

            if (state.Actor != Actor.blank_actor)
            {
                // AnimationMode 1 starts each particle on a random frame of its actor.
                if (state.AnimationMode == 1)
                    new_p.ActorFrame = Movie.randRange(state.Actor.Length);
            }


            if (state.modulate_scalex)
            {
                new_p.ScaleXModulationMin = state.scalex_modulation_min * system.GraphicsScale;
                new_p.ScaleXModulationMax = state.scalex_modulation_max * system.GraphicsScale;
            }

            if (state.modulate_scaley)
            {
                new_p.ScaleYModulationMin = state.scaley_modulation_min * system.GraphicsScale;
                new_p.ScaleYModulationMax = state.scaley_modulation_max * system.GraphicsScale;
            }

            new_p.ScaleXTweenAmount = state.ScaleXTweenAmount * system.GraphicsScale;
            new_p.ScaleYTweenAmount = state.ScaleYTweenAmount * system.GraphicsScale;
            new_p.Activate(state);
        }

        /// <summary>
        /// n_iterations 0 gives a single run: after it, update drops the count to -1 and waits only
        /// for the particles to die.
        /// </summary>
        public void EmitParticles(ParticleEmitterState state, int n_particles_per_frame, int n_frames)
        {
            EmitParticles(state, n_particles_per_frame, n_frames, 0, 0);
        }

        /// <summary>
        /// frames_emit keeps n_frames so that each later iteration can restore its emit length
        /// after a pause.
        /// </summary>
        public void EmitParticles(ParticleEmitterState state, int n_particles_per_frame, int n_frames, int n_iterations, int frames_pause)
        {
            IsActive = true;
            CurrentState = state;
            particles_per_frame = n_particles_per_frame;
            frames_remaining = n_frames;
            paused = false;
            iterations_remaining = n_iterations;
            this.frames_pause = frames_pause;
            frames_emit = n_frames;
        }

        /// <summary>
        /// Emits n particles at once, outside the emit/pause cycle.
        /// </summary>
        public void AddParticles(ParticleEmitterState state, int n)
        {
            for (int i = 0; i < n; i++)
                EmitParticle(state);
        }



        /// <summary>
        /// For EmitParticles(s, 5, 3, 2, 10): three calls emit 5 each. The fourth drops iterations
        /// to 1 and pauses with 10 frames. Ten calls count down, and the eleventh restores 3 frames
        /// and unpauses without emitting. After three more emitting calls, iterations reach 0 and
        /// the emitter idles until its particles are gone.
        /// </summary>
        public void update()
        {

            if (sprite != null)
            {
                LocationX = sprite.loc[0] + sprite_offset_x;
                LocationY = sprite.loc[1] + sprite_offset_y;
            }

            UpdateParticles();

            if (paused == false)
            {
                if (frames_remaining > 0)
                {
                    AddParticles(CurrentState, particles_per_frame);
                    frames_remaining--;
                    return;
                }

                iterations_remaining--;

                paused = true;
                if (iterations_remaining > 0)
                {
                    frames_remaining = frames_pause;
                    return;
                }
            }
            else
            {
                // A permanent emitter never stashes itself here; it stays paused and idle.
                if (iterations_remaining <= 0 && !IsPermanent && particles_active == null)
                {
                    IsActive = false;
                    sprite = null;
                    particles_per_frame = 0;
                    system.StashEmitter(this);
                    return;
                }

                if (iterations_remaining > 0)
                {
                    if (frames_remaining > 0)
                    {
                        frames_remaining--;
                        return;
                    }
                    else
                    {
                        frames_remaining = frames_emit;
                        paused = false;
                    }
                }
            }
        }

        public bool IsActive { get; private set; }
        public bool IsPermanent { get; set; }



        ParticleSystem system;
        internal ParticleEmitter next;
        internal ParticleEmitter previous;
        int particles_per_frame;
        int frames_emit;
        int frames_pause;
        /// <summary>
        /// Counts emit frames while not paused and pause frames while paused.
        /// </summary>
        int frames_remaining;

        int iterations_remaining;
        bool paused;
        Particle particles_active;



        public float OriginX { get; set; }
        public float OriginY { get; set; }
        public float LocationX { get; set; }
        public float LocationY { get; set; }

        private ParticleEmitterState CurrentState { get; set; }

        Sprite sprite;
        float sprite_offset_x;
        float sprite_offset_y;
        public void AttachToSprite(Sprite sprite)
        {
            AttachToSprite(sprite, 0, 0);
        }
        public void AttachToSprite(Sprite sprite, float x_offset, float y_offset)
        {
            this.sprite = sprite;
            sprite_offset_x = x_offset;
            sprite_offset_y = y_offset;
        }


        /// <summary>
        /// Shared by every emitter; EmitParticle resets it on each call and reads it only within
        /// that call.
        /// </summary>
        private static MEATVector vector_scratch = new MEATVector();
    }
}
