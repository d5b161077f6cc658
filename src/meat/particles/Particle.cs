using com.alremex.meat.platform.xna;

namespace com.alremex.meat.particles
{
    /// <summary>
    /// One particle of a ParticleSystem. ParticleEmitter.EmitParticle sets its start values and
    /// then calls Activate; each frame update moves, tweens and ages it until its life is spent.
    /// Particles are reused, so next and previous link them into an emitter's list or into the
    /// system's cache of inactive particles.
    /// </summary>
    public class Particle
    {
        public Particle next;
        public Particle previous;

        /// <summary>
        /// Frames lived so far.
        /// </summary>
        private int age;

        private float opacity_start;
        private float opacity_tween_amount;
        private float rotation_start;
        private float rotation_tween_amount;
        private float scalex_start;
        private float scaley_start;

        /// <summary>
        /// Added to the fall speed (Gravity) every frame.
        /// </summary>
        private float gravity_increment;
        private float decceleration;
        private Tween.TweenAlgorithm tween;

        /// <summary>
        /// True when the actor's frames play over the particle's life; actor_updates counts the
        /// updates spent on the current frame.
        /// </summary>
        private bool update_actor;
        private int actor_updates;

        private bool modulate_scalex;
        private bool modulate_scaley;
        private int scalex_modulation_frames;
        private int scaley_modulation_frames;

        /// <summary>
        /// The position, relative to the emitter.
        /// </summary>
        public float X { get; set; }

        public float Y { get; set; }

        /// <summary>
        /// The direction of flight as a unit vector; Velocity is the speed along it.
        /// </summary>
        public float VX { get; set; }

        public float VY { get; set; }

        public float Velocity { get; set; }

        /// <summary>
        /// The speed of the fall due to gravity, which grows every frame. It starts at 0.
        /// </summary>
        public float Gravity { get; set; }

        public float Opacity { get; set; }

        /// <summary>
        /// The rotation in degrees.
        /// </summary>
        public float Rotation { get; set; }

        public float ScaleX { get; set; }

        public float ScaleY { get; set; }

        public float ScaleXModulationMin { get; set; }

        public float ScaleXModulationMax { get; set; }

        public float ScaleYModulationMin { get; set; }

        public float ScaleYModulationMax { get; set; }

        /// <summary>
        /// The change of the X scale over the particle's life.
        /// </summary>
        public float ScaleXTweenAmount { get; set; }

        public float ScaleYTweenAmount { get; set; }

        /// <summary>
        /// The index of the actor frame shown.
        /// </summary>
        public int ActorFrame { get; set; }

        /// <summary>
        /// The particle's life in frames.
        /// </summary>
        public int DurationFrames { get; set; }

        public MEATColor Tint { get; set; }

        public Actor Actor { get; set; }

        /// <summary>
        /// Starts the particle's life: takes its current values as the start of its tweens and
        /// takes the motion, tween and animation settings from the emitter's state.
        /// </summary>
        public void Activate(ParticleEmitterState state)
        {
            age = 0;

            opacity_start = Opacity;
            opacity_tween_amount = state.OpacityTweenAmount;
            rotation_start = Rotation;
            rotation_tween_amount = state.RotationTweenAmount;
            scalex_start = ScaleX;
            scaley_start = ScaleY;

            gravity_increment = state.Gravity * state.GravityY;
            decceleration = state.Decceleration;
            tween = state.TweenAlgorithm;

            update_actor = state.AnimationMode != ParticleSystem.ANIMATION_RANDOMIZE && Actor.Length > 1;
            actor_updates = 0;

            modulate_scalex = state.modulate_scalex;
            modulate_scaley = state.modulate_scaley;
            scalex_modulation_frames = state.scalex_modulation_frames;
            scaley_modulation_frames = state.scaley_modulation_frames;
        }

        /// <summary>
        /// Moves the particle one frame along its velocity and its fall, tweens its opacity,
        /// scale and rotation and plays its actor. Returns false once its life is spent.
        /// </summary>
        public bool update()
        {
            age++;
            if (age >= DurationFrames)
            {
                return false;
            }

            Velocity *= decceleration;
            Gravity += gravity_increment;
            X += VX * Velocity;
            Y += VY * Velocity + Gravity;

            // The tweens share one position that runs from 0 to 1 over the particle's life.
            float t = (float)tween(age, 0, 1, DurationFrames);

            Opacity = opacity_start + opacity_tween_amount * t;
            Rotation = rotation_start + rotation_tween_amount * t;

            if (modulate_scalex && age % scalex_modulation_frames == 0)
            {
                scalex_start = ScaleXModulationMin + Movie.randRangeFloat(ScaleXModulationMax - ScaleXModulationMin);
            }
            if (modulate_scaley && age % scaley_modulation_frames == 0)
            {
                scaley_start = ScaleYModulationMin + Movie.randRangeFloat(ScaleYModulationMax - ScaleYModulationMin);
            }
            ScaleX = scalex_start + ScaleXTweenAmount * t;
            ScaleY = scaley_start + ScaleYTweenAmount * t;

            // Frames play once at the actor's frame rate and then hold on the last one.
            if (update_actor && ++actor_updates >= Actor.FrameRate)
            {
                actor_updates = 0;
                if (ActorFrame < Actor.Length - 1)
                {
                    ActorFrame++;
                }
            }

            return true;
        }

        /// <summary>
        /// Draws the particle's actor frame at its position offset by (h, v), centred, with its
        /// opacity, rotation, scale and tint.
        /// </summary>
        public void draw(float h, float v, XnaGraphics g)
        {
            Drawable frame = Actor.getDrawable(ActorFrame);
            if (frame == null)
            {
                return;
            }
            g.Opacity = Opacity;
            g.Rotation = Rotation;
            g.ScaleX = ScaleX;
            g.ScaleY = ScaleY;
            g.Tint = Tint;
            frame.draw(g, h + X, v + Y);
        }
    }
}
