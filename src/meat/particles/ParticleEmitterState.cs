using System;

namespace com.alremex.meat.particles
{
    /// <summary>
    /// The settings an emitter gives each particle it makes: look, life, spawn spread, speed,
    /// direction, gravity and the tweens of opacity, scale and rotation. Each "Deviation" is the
    /// full width of a random spread centred on its value, e.g. Velocity 10 with VelocityDeviation
    /// 4 gives speeds from 8 to 12. Setting a deviation keeps its lowercase half in step, since the
    /// emitter reads the half for every particle.
    /// </summary>
    public class ParticleEmitterState
    {
        #region Derived values read by ParticleEmitter

        public float spawnx_deviation_half;
        public float spawny_deviation_half;
        public float velocity_deviation_half;
        public float rotation_deviation_half;
        public float opacity_deviation_half;
        public float scale_deviation_half;
        public float scalex_deviation_half;
        public float scaley_deviation_half;

        /// <summary>
        /// Set by ModulateScaleX: each particle's X scale is then picked again between
        /// scalex_modulation_min and scalex_modulation_max (ScaleX minus and plus the modulation
        /// amount) every few frames, instead of staying at its start value.
        /// </summary>
        public bool modulate_scalex;
        public float scalex_modulation_min;
        public float scalex_modulation_max;

        /// <summary>
        /// The same as modulate_scalex for the Y scale.
        /// </summary>
        public bool modulate_scaley;
        public float scaley_modulation_min;
        public float scaley_modulation_max;

        #endregion

        private float spawn_deviation_x;
        private float spawn_deviation_y;
        private float velocity_deviation;
        private float rotation_deviation;
        private float opacity_deviation;
        private float scale_deviation;
        private float scalex_deviation;
        private float scaley_deviation;
        private float scale_x = 1;
        private float scale_y = 1;
        private float scalex_modulation;
        private float scaley_modulation;
        private float scale_tween_amount;

        /// <summary>
        /// How often, in frames, a modulated particle picks a new scale.
        /// </summary>
        internal int scalex_modulation_frames = 1;
        internal int scaley_modulation_frames = 1;

        #region Look

        /// <summary>
        /// The actor whose frames the particles show.
        /// </summary>
        public Actor Actor { get; set; } = Actor.blank_actor;

        public MEATColor Tint { get; set; } = MEATColor.White;

        /// <summary>
        /// ParticleSystem.ANIMATION_ANIMATE (0) plays the actor's frames once over the particle's
        /// life; ParticleSystem.ANIMATION_RANDOMIZE (1) shows one frame picked at random.
        /// </summary>
        public int AnimationMode { get; set; }

        #endregion

        #region Life

        /// <summary>
        /// How long a particle lives.
        /// </summary>
        public TimeSpan ParticleDuration { get; set; } = TimeSpan.FromSeconds(1);

        /// <summary>
        /// The full width of the random spread of ParticleDuration.
        /// </summary>
        public TimeSpan ParticleDurationDeviation { get; set; }

        /// <summary>
        /// The shortest life in frames at the current frame rate. For example, 0.25 s with a
        /// deviation of 0.1 s at 60 fps gives 12 to 18 frames.
        /// </summary>
        public int MinParticleFrames
        {
            get
            {
                return (int)Math.Round((ParticleDuration.TotalSeconds - ParticleDurationDeviation.TotalSeconds / 2) * com.alremex.generic.MenuMovie.ActualFrameRate);
            }
        }

        /// <summary>
        /// The longest life in frames at the current frame rate.
        /// </summary>
        public int MaxParticleFrames
        {
            get
            {
                return (int)Math.Round((ParticleDuration.TotalSeconds + ParticleDurationDeviation.TotalSeconds / 2) * com.alremex.generic.MenuMovie.ActualFrameRate);
            }
        }

        #endregion

        #region Spawn

        /// <summary>
        /// The width of the random spread of spawn positions around the emitter's origin.
        /// </summary>
        public float SpawnDeviationX
        {
            get { return spawn_deviation_x; }
            set
            {
                spawn_deviation_x = value;
                spawnx_deviation_half = value / 2;
            }
        }

        public float SpawnDeviationY
        {
            get { return spawn_deviation_y; }
            set
            {
                spawn_deviation_y = value;
                spawny_deviation_half = value / 2;
            }
        }

        /// <summary>
        /// Particles spawn this far from the origin along their direction of flight.
        /// </summary>
        public float SpawnRadiusX { get; set; }

        public float SpawnRadiusY { get; set; }

        #endregion

        #region Motion

        /// <summary>
        /// The speed in pixels per frame.
        /// </summary>
        public float Velocity { get; set; }

        public float VelocityDeviation
        {
            get { return velocity_deviation; }
            set
            {
                velocity_deviation = value;
                velocity_deviation_half = value / 2;
            }
        }

        /// <summary>
        /// The direction of flight in degrees, 0 being up; when StopAngle differs, each particle
        /// takes a random direction from StartAngle to StopAngle.
        /// </summary>
        public float StartAngle { get; set; }

        public float StopAngle { get; set; }

        /// <summary>
        /// A velocity added to every particle's, e.g. the speed of the thing giving off the
        /// particles.
        /// </summary>
        public float InitialVelocityX { get; set; }

        public float InitialVelocityY { get; set; }

        /// <summary>
        /// Flip the direction of flight, so particles spawned on a ring fly inward.
        /// </summary>
        public bool ReverseVelocityX { get; set; }

        public bool ReverseVelocityY { get; set; }

        /// <summary>
        /// The factor a particle's speed is multiplied by every frame: below 1 slows it down,
        /// above 1 speeds it up.
        /// </summary>
        public float Decceleration { get; set; } = 1;

        /// <summary>
        /// How much a particle's fall speed grows every frame, times GravityY.
        /// </summary>
        public float Gravity { get; set; }

        /// <summary>
        /// The direction and weight of Gravity on the Y axis: 1 pulls down, -1 pulls up.
        /// </summary>
        public float GravityY { get; set; } = 1;

        #endregion

        #region Tweens

        /// <summary>
        /// The easing that the opacity, scale and rotation tweens follow over a particle's life.
        /// </summary>
        public Tween.TweenAlgorithm TweenAlgorithm { get; set; } = Tween.Linear;

        public float Opacity { get; set; } = 1;

        public float OpacityDeviation
        {
            get { return opacity_deviation; }
            set
            {
                opacity_deviation = value;
                opacity_deviation_half = value / 2;
            }
        }

        /// <summary>
        /// The change of opacity over a particle's life, e.g. -1 to fade from 1 to 0.
        /// </summary>
        public float OpacityTweenAmount { get; set; }

        /// <summary>
        /// The start rotation in degrees.
        /// </summary>
        public float Rotation { get; set; }

        public float RotationDeviation
        {
            get { return rotation_deviation; }
            set
            {
                rotation_deviation = value;
                rotation_deviation_half = value / 2;
            }
        }

        /// <summary>
        /// The turn in degrees over a particle's life.
        /// </summary>
        public float RotationTweenAmount { get; set; }

        /// <summary>
        /// A scale for both axes; float.MinValue (the default) uses ScaleX and ScaleY instead.
        /// </summary>
        public float Scale { get; set; } = float.MinValue;

        public float ScaleDeviation
        {
            get { return scale_deviation; }
            set
            {
                scale_deviation = value;
                scale_deviation_half = value / 2;
            }
        }

        /// <summary>
        /// The change of scale on both axes over a particle's life; sets ScaleXTweenAmount and
        /// ScaleYTweenAmount.
        /// </summary>
        public float ScaleTweenAmount
        {
            get { return scale_tween_amount; }
            set
            {
                scale_tween_amount = value;
                ScaleXTweenAmount = value;
                ScaleYTweenAmount = value;
            }
        }

        public float ScaleX
        {
            get { return scale_x; }
            set
            {
                scale_x = value;
                scalex_modulation_min = value - scalex_modulation;
                scalex_modulation_max = value + scalex_modulation;
            }
        }

        public float ScaleXDeviation
        {
            get { return scalex_deviation; }
            set
            {
                scalex_deviation = value;
                scalex_deviation_half = value / 2;
            }
        }

        public float ScaleXTweenAmount { get; set; }

        public float ScaleY
        {
            get { return scale_y; }
            set
            {
                scale_y = value;
                scaley_modulation_min = value - scaley_modulation;
                scaley_modulation_max = value + scaley_modulation;
            }
        }

        public float ScaleYDeviation
        {
            get { return scaley_deviation; }
            set
            {
                scaley_deviation = value;
                scaley_deviation_half = value / 2;
            }
        }

        public float ScaleYTweenAmount { get; set; }

        /// <summary>
        /// Makes each particle's X scale flicker: every <paramref name="frames"/> frames it is
        /// picked again at random within <paramref name="amount"/> either side of ScaleX.
        /// </summary>
        public void ModulateScaleX(float amount, int frames)
        {
            modulate_scalex = true;
            scalex_modulation = amount;
            scalex_modulation_frames = frames;
            ScaleX = scale_x;
        }

        /// <summary>
        /// The same as ModulateScaleX for the Y scale.
        /// </summary>
        public void ModulateScaleY(float amount, int frames)
        {
            modulate_scaley = true;
            scaley_modulation = amount;
            scaley_modulation_frames = frames;
            ScaleY = scale_y;
        }

        #endregion
    }
}
