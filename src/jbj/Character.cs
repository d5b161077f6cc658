/*
 * Gives game characters a health model with armour, a health bar that follows the sprite and can
 * hide itself, a damage flash drawn through a collision shader, a horizontal distance to the
 * player that wraps around the world, and a timed teleport sequence. Damage goes through
 * TakeDamage into the Health setter, which clamps the value, restarts the flash timer, updates and
 * reopens the bar and calls OnHealthDepleted; update then runs the bar's auto-hide countdown.
 * drawToScreen chooses the teleport shader first, then the collision shader while the flash timer
 * runs, and otherwise draws the plain sprite. Teleporting is a chain of setTimedEvent ids handled
 * in timerEvent, where each step schedules the next, and three pooled tweens feed the teleport
 * shader until the final event releases them.
 */
using System;
using System.Xml.Schema;
using System.Xml.Serialization;
using com.alremex.meat;
using com.alremex.meat.particles;
using com.alremex.meat.platform.xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace com.alremex.jbj
{
    public class Character : Sprite
    {
        /// <summary>
        /// These are loaded once for the class and shared with DeathFrame, so every draw writes all
        /// of its shader parameters right before Apply instead of relying on earlier values.
        /// </summary>
        public static Effect shader_collision;
        public static Effect shader_teleport;

        /// <summary>
        /// This runs before Character is first used, so MEAT.Platform must already be an
        /// XnaPlatform with its content loaded and ready; otherwise the cast throws.
        /// </summary>
        static Character()
        {
            XnaPlatform platform = (XnaPlatform)MEAT.Platform;
            shader_collision = platform.Game.Content.Load<Effect>("collision");
            shader_teleport = platform.Game.Content.Load<Effect>("teleport");
        }

        #region Healthbar

        protected HealthBar healthbar;
        /// <summary>
        /// int.MaxValue means the auto-hide countdown is stopped; ShowHealthBar sets it to 0 to
        /// start counting.
        /// </summary>
        int healthbar_visible_timer = int.MaxValue;
        int healthbar_visible_max = JBJGame.Game.ScaleDurationForFrameRate(180); // frames visible until hidden
        /// <summary>
        /// This counts frames into the damage flash, and int.MaxValue means no flash is running, so
        /// drawToScreen uses the plain sprite. RenderWithCollisionShader advances it once per draw,
        /// not once per update.
        /// </summary>
        protected int lost_health_anim_timer = int.MaxValue;
        int lost_health_anim_timer_max = JBJGame.Game.ScaleDurationForFrameRate(40);
        protected float health;
        bool healthbar_hidden;
        /// <summary>
        /// This stays false until the first update, so health set during setup never pops the bar
        /// in.
        /// </summary>
        bool initialised;

        /// <summary>
        /// Both constructors share this. The bar is built from MaxHealth before the defaults below
        /// are assigned, so it gets whatever MaxHealth returns at that moment, including a subclass
        /// override, and not int.MaxValue.
        /// </summary>
        private void Construct()
        {
            healthbar = new HealthBar(MaxHealth, HealthBarPositioning);

            // default to being not visible
            // player chars need this
            // enemies can choose to be visible
            if (AutoHideHealthBar)
            {
                healthbar_hidden = true;
                healthbar.hide();
            }
            else
            {
                healthbar_hidden = false;
            }

            // These defaults are written through the virtual setters, so subclass overrides of
            // Mass or MaxHealth receive them.
            Mass = 1.0f;
            MaxHealth = int.MaxValue;
            Armour = 0.0f;
        }

        public Character()
        {
            Construct();
        }

        public Character(Actor actor) : base(actor)
        {
            Construct();
        }

        /// <summary>
        /// initialised is set before anything else so that later health changes can show the bar.
        /// The bar is placed again after the base movement, and then the auto-hide countdown runs.
        /// </summary>
        public override bool update()
        {
            initialised = true;
            bool end_of_life = base.update();

            PositionHealthBar();

            // Once the countdown reaches healthbar_visible_max, the bar hides only if health is
            // above a quarter of MaxHealth or at 0 or below; otherwise it stays up and the check
            // repeats every frame. With MaxHealth 100, for example, health 20 keeps the bar
            // visible and health 30 hides it.
            if (healthbar_visible_timer < int.MaxValue)
            {
                if (AutoHideHealthBar)
                {
                    healthbar_visible_timer++;
                    if (healthbar_visible_timer >= healthbar_visible_max)
                    {
                        if (Health > MaxHealth / 4 || Health <= 0)
                        {
                            healthbar_visible_timer = int.MaxValue;
                            HideHealthBar();
                        }
                    }
                }
            }

            return end_of_life;
        }

        /// <summary>
        /// The health bar is its own sprite in the scene, so it has to be killed together with the
        /// character.
        /// </summary>
        public override void kill()
        {
            base.kill();

            healthbar.kill();
        }

        /// <summary>
        /// The bar is placed before it is added, so it does not first appear at an old position; it
        /// goes on the character's own channel.
        /// </summary>
        public override void AddedToScene(Scene scene)
        {
            PositionHealthBar();
            scene.addSprite(healthbar, channel);
        }

        /// <summary>
        /// Sets the bar against the sprite edge chosen by HealthBarPositioning, shifted by
        /// HealthBarOffset, and copies the sprite's coordinate on the other axis. Any other
        /// direction leaves the bar where it is.
        /// </summary>
        public virtual void PositionHealthBar()
        {
            switch (HealthBarPositioning)
            {
                case Directions.Down:
                    healthbar.Top = Bottom + HealthBarOffset;
                    healthbar.loc[0] = loc[0];
                    break;
                case Directions.Up:
                    healthbar.Bottom = Top + HealthBarOffset;
                    healthbar.loc[0] = loc[0];
                    break;
                case Directions.Left:
                    healthbar.Right = Left - HealthBarOffset;
                    healthbar.loc[1] = loc[1];
                    break;
                case Directions.Right:
                    healthbar.Left = Right + HealthBarOffset;
                    healthbar.loc[1] = loc[1];
                    break;
            }
        }

        public float Armour { get; set; }

        /// <summary>
        /// With Armour 0.25 and an amount of 40, health drops by 30. An Armour of 1 cancels all
        /// damage, and above 1 the amount turns negative and goes through the setter's increase
        /// branch.
        /// </summary>
        public virtual void TakeDamage(float amount)
        {
            amount *= (1 - Armour);

            Health -= amount;
        }

        public float Health
        {
            get { return health; }
            // A drop restarts the flash timer and stops at 0, and a rise stops at MaxHealth.
            // Collision particles appear only when a hit lands while a flash is still running, so
            // the first hit after a quiet spell shows just the flash.
            protected set
            {
                float health_old = health;

                if (value < health)
                {
                    if (lost_health_anim_timer < lost_health_anim_timer_max)
                    {
                        AddCollisionParticles();
                    }
                    lost_health_anim_timer = 0;
                    health = Math.Max(value, 0);
                }
                else
                {
                    health = Math.Min(value, MaxHealth);
                }

                // A write that starts below 1 stops here once the clamped value is stored,
                // including the first write from the starting value of 0. OnHealthDepleted
                // therefore fires only on the write that goes from 1 or more to below 1, and a
                // write from below 1 neither updates nor shows the bar.
                if (health_old < 1)
                {
                    return;
                }

                if (health < 1)
                {
                    OnHealthDepleted();
                }

                // The bar gets health cut down to an int, so 12.7 shows as 12.
                healthbar.Health = (int)health;

                // Any change that gets this far, hit or heal, reopens the bar through
                // ShowHealthBar, and that restarts the auto-hide countdown.
                if (initialised && AutoHideHealthBar && health_old > 0)
                {
                    ShowHealthBar();
                }
            }
        }

        public HealthBar HealthBar
        {
            get { return healthbar; }
        }

        /// <summary>
        /// Construct sets this to int.MaxValue, so rises in Health have no practical cap until a
        /// subclass sets a real value.
        /// </summary>
        public virtual int MaxHealth { get; set; }

        public virtual int DamageInflicted
        {
            get { return 0; }
        }

        /// <summary>
        /// This is negative by default: one scaled source pixel, which PositionHealthBar adds or
        /// subtracts depending on the side.
        /// </summary>
        public virtual int HealthBarOffset
        {
            get { return -JBJGame.SRC_GRAPHICS_SCALE * 1; }
        }

        public virtual Directions HealthBarPositioning
        {
            get { return Directions.Down; }
        }

        /// <summary>
        /// This changes the shared Explosions.pgen_collisions in place, so its velocity, spawn
        /// radius, tint and speed stay set for whatever uses that state next. When the player is
        /// riding the board, the board's motion is used so the particles travel with it, and a
        /// missing motion counts as zero velocity. The spawn radius is half the longer side of the
        /// collision box; a 20 by 32 box gives 16 on both axes.
        /// </summary>
        private void AddCollisionParticles()
        {
            ParticleEmitterState pgen = Explosions.pgen_collisions;

            Sprite origin = this;
            Player player = this as Player;
            if (player != null && player.State == Player.STATE_RIDING_BOARD)
            {
                origin = JBJGame.Game.board;
            }

            if (origin.HMotion != null)
            {
                pgen.InitialVelocityX = origin.HMotion.Velocity;
            }
            else
            {
                pgen.InitialVelocityX = 0;
            }
            if (origin.VMotion != null)
            {
                pgen.InitialVelocityY = origin.VMotion.Velocity;
            }
            else
            {
                pgen.InitialVelocityY = 0;
            }

            pgen.SpawnRadiusX = Math.Max(CollisionBoundary.BoundingBox.Width, CollisionBoundary.BoundingBox.Height) / 2;
            pgen.SpawnRadiusY = Math.Max(CollisionBoundary.BoundingBox.Width, CollisionBoundary.BoundingBox.Height) / 2;
            pgen.Tint = JBJGame.color_mid_light;
            pgen.Velocity = JBJGame.SRC_GRAPHICS_SCALE * 1;

            // 64 particles are emitted at the character's own position, even when their velocity
            // comes from the board.
            Explosions.particles_optimised.AddParticles(pgen, loc[0], loc[1], 64);
        }

        /// <summary>
        /// The Health setter calls this hook on the write that takes health from 1 or more to below
        /// 1.
        /// </summary>
        public virtual void OnHealthDepleted()
        {

        }

        /// <summary>
        /// Calling this again does nothing, because healthbar_hidden guards it. Hiding the bar also
        /// ends any damage flash that is running.
        /// </summary>
        public void HideHealthBar()
        {
            if (healthbar_hidden) return;
            JBJGame.PopOut(healthbar, false);
            healthbar_hidden = true;
            lost_health_anim_timer = int.MaxValue;
        }

        /// <summary>
        /// Calling this again does nothing. It restarts the countdown only when the bar auto-hides;
        /// otherwise the timer stays stopped and the bar stays up until something hides it.
        /// </summary>
        public void ShowHealthBar()
        {
            if (!healthbar_hidden) return;
            JBJGame.PopIn(healthbar);
            healthbar_hidden = false;
            if (AutoHideHealthBar)
            {
                healthbar_visible_timer = 0;
            }
        }

        /// <summary>
        /// This also decides the starting visibility in Construct; a subclass that returns false
        /// keeps its bar shown.
        /// </summary>
        public virtual bool AutoHideHealthBar
        {
            get { return true; }
        }

        #endregion

        /// <summary>
        /// The teleport effect takes priority over the damage flash.
        /// </summary>
        public override bool drawToScreen(float h, float v, Graphics g)
        {
            bool draw = true;

            if (teleporting)
            {
                return RenderWithTeleportShader(h, v, g);
            }

            if (lost_health_anim_timer < int.MaxValue)
            {
                draw = RenderWithCollisionShader(h, v, g);
            }
            else
            {
                return base.drawToScreen(h, v, g);
            }

            return draw;
        }

        /// <summary>
        /// Ends the caller's batch, sets the shader parameters for the current flash frame and
        /// draws in an immediate-mode batch so the applied pass affects the draw. It then starts
        /// normal rendering again. Each call moves the flash forward one frame and stops it when
        /// the timer reaches lost_health_anim_timer_max.
        /// </summary>
        private bool RenderWithCollisionShader(float h, float v, Graphics g)
        {
            XnaGraphics xg = g as XnaGraphics;

            g.EndRendering();

            shader_collision.Parameters["alpha"].SetValue(1.0f);
            shader_collision.Parameters["deathframe"].SetValue(0.0f);

            // Frames 0 to 3 draw bright and inverted with deathframe on. Frames 6-7, 10-11, 14-15
            // and 18-19 draw dark and inverted, which makes a strobe. Every other frame fades
            // brightness in a straight line, and the 1.1 factor takes it below 0 near the end:
            // with a max of 40, frame 20 gives 1 - 20/40*1.1 = 0.45 and frame 38 gives -0.045.
            switch (lost_health_anim_timer)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                    shader_collision.Parameters["brightness"].SetValue(1.0f);
                    shader_collision.Parameters["invert"].SetValue(1.0f);
                    shader_collision.Parameters["deathframe"].SetValue(1.0f);
                    break;

                case 6:
                case 7:
                case 10:
                case 11:
                case 14:
                case 15:
                case 18:
                case 19:
                    shader_collision.Parameters["brightness"].SetValue(0.0f);
                    shader_collision.Parameters["invert"].SetValue(1.0f);
                    break;

                default:
                    shader_collision.Parameters["invert"].SetValue(0.0f);
                    shader_collision.Parameters["brightness"].SetValue(1.0f - (float)lost_health_anim_timer / lost_health_anim_timer_max * 1.1f);
                    break;
            }

            // In immediate sort mode the pass applied next stays active for the draws that follow.
            xg.SpriteBatch.Begin(SpriteSortMode.Immediate,
                       BlendState.AlphaBlend,
                       SamplerState.PointClamp,
                       null, xg.RasterizerState,
                       null);
            shader_collision.CurrentTechnique.Passes[0].Apply();

            // This subclass hook draws under the same shader and frame settings, before the
            // character itself.
            RenderAdditionalSpritesWithCollisionShader(h, v, g);

            bool value = base.drawToScreen(h, v, g);

            xg.EndRendering();

            // The timer becomes int.MaxValue on the last frame, which sends drawToScreen back to
            // the plain path.
            lost_health_anim_timer++;
            if (lost_health_anim_timer == lost_health_anim_timer_max)
            {
                lost_health_anim_timer = int.MaxValue;
            }

            xg.BeginRendering();

            return value;
        }

        protected virtual void RenderAdditionalSpritesWithCollisionShader(float h, float v, Graphics g)
        {

        }

        #region Mass

        public virtual float Mass { get; set; }

        #endregion

        #region Real distance

        /// <summary>
        /// These are the cache keys for RealDistanceFromPlayer; float.MinValue makes sure the first
        /// read does the calculation.
        /// </summary>
        float last_rdfp_calculated_at_this = float.MinValue;
        float last_rdfp_calculated_at_player = float.MinValue;
        float rdfp = float.MinValue;
        
        /// <summary>
        /// Returns the signed horizontal offset from the player, wrapped so it stays within half
        /// the world width in either direction. With a width of 1000, a character at 950 and a
        /// player at 50 give 900, which is above 500 and so becomes -100. The value is worked out
        /// again only when either x position changes.
        /// </summary>
        public float RealDistanceFromPlayer
        {
            get
            {
                if (last_rdfp_calculated_at_this == loc[0] && last_rdfp_calculated_at_player == JBJGame.Game.player.loc[0])
                {
                    return rdfp;
                }
                last_rdfp_calculated_at_this = loc[0];
                last_rdfp_calculated_at_player = JBJGame.Game.player.loc[0];

                rdfp = loc[0] - JBJGame.Game.player.loc[0];

                if (rdfp < (-JBJGame.World.HalfWidth))
                {
                    rdfp += JBJGame.World.Width;
                }
                else if (rdfp > JBJGame.World.HalfWidth)
                {
                    rdfp -= JBJGame.World.Width;
                }

                return rdfp;
            }
        }

        /// <summary>
        /// This uses the same wrap as RealDistanceFromPlayer, against any x and without caching.
        /// </summary>
        public float RealDistanceFrom(float x)
        {
            float position = loc[0] - x;

            if (position < 0 - JBJGame.World.Width / 2)
            {
                position += JBJGame.World.Width;
            }
            else if (position > JBJGame.World.Width / 2)
            {
                position -= JBJGame.World.Width;
            }

            return position;
        }

        #endregion

        #region Controls

        public const int STATE_RIDING_BOARD = 0;
        public const int STATE_JUMPING = 1;
        public const int STATE_FALLING = 2;
        public const int STATE_STUNNED = 3; // from flights colliding and water
        public const int STATE_TELEPORTING_IN = 4;
        public const int STATE_TELEPORTING_OUT = 5;
        public const int STATE_INACTIVE = 6;

        #endregion

        #region Teleportation

        public int State { get; set; }

        public bool IsTeleporting
        {
            get { return teleporting; }
        }

        /// <summary>
        /// This is true from TeleportIn or TeleportOut until EVENT_TELEPORTED_IN or
        /// EVENT_TELEPORTED_OUT, and while it is set drawToScreen uses RenderWithTeleportShader.
        /// </summary>
        bool teleporting;

        /// <summary>
        /// These are timer event ids that timerEvent handles.
        /// </summary>
        public const byte EVENT_TELEPORTED_IN = 128;
        public const byte EVENT_TELEPORTED_OUT = 129;

        public const byte EVENT_TELEPORT_IN = 130;
        public const byte EVENT_TELEPORT_OUT = 131;
        public const byte EVENT_TELEPORT_SHADER_IN = 132;
        public const byte EVENT_TELEPORT_PARTICLES_OUT = 133;
        public const byte EVENT_TELEPORT_PARTICLES_IN = 134;
        public const byte EVENT_TELEPORT_EXPLOSION_OUT = 135;

        public const byte EVENT_MAKE_FAIR_GAME = 136; // assume all parked characters have fallen

        /// <summary>
        /// First step of teleporting in: it stops motion updates, emits five particle waves offset
        /// by a quarter of the bounds height on y, hides the sprite and schedules the shader step
        /// 12 ticks later. The tweens that RenderWithTeleportShader reads are only created in
        /// TeleportShaderIn, which is also where the sprite is shown again.
        /// </summary>
        public virtual void TeleportIn()
        {
            setFlag(UPDATE_HMOTION, false);
            setFlag(UPDATE_VMOTION, false);

            for (int i = 0; i < 5; i++)
            {
                Explosions.particles_optimised.EmitParticles(Explosions.pgen_teleport_in[i], loc[0], loc[1] + Bounds.Height / 4, 2, 30);
            }

            teleporting = true;
            hide();

            setTimedEvent(12, EVENT_TELEPORT_SHADER_IN);
        }

        /// <summary>
        /// This counts teleport-shader draws and drives the switching of invert and randomize.
        /// </summary>
        int counter;

        /// <summary>
        /// These feed sample_size, target and alpha in RenderWithTeleportShader. Each is a pooled
        /// chain that timerEvent releases when the teleport finishes.
        /// </summary>
        Tween tween_sampler;
        Tween tween_target;
        Tween tween_alpha;

        /// <summary>
        /// Emits two waves from the shared light and mid pixel emitters at the same offset point
        /// that TeleportIn uses.
        /// </summary>
        public void TeleportParticlesIn()
        {
            // first wave
            ParticleEmitterState pgen_orig1 = Explosions.pgen_teleport_in_pixels_light;
            Explosions.particles_optimised.EmitParticles(pgen_orig1, loc[0], loc[1] + Bounds.Height / 4, 2, 30);

            // second wave
            ParticleEmitterState pgen_orig2 = Explosions.pgen_teleport_in_pixels_mid;
            Explosions.particles_optimised.EmitParticles(pgen_orig2, loc[0], loc[1] + Bounds.Height / 4, 1, 60);
        }

        /// <summary>
        /// Shows the sprite and builds the three tween chains that each draw reads; each NextTween
        /// links the following segment. The target chain goes 1 to 0.8 twice, 1 to 0.5, 0.5 to 0, 0
        /// to 0.1 twice, then holds at 0. The sampler chain ends in two segments that point at each
        /// other, so it never finishes and only EVENT_TELEPORTED_IN releases it. Alpha rises from 0
        /// to 1 and then holds, and particles follow 24 ticks later.
        /// </summary>
        public void TeleportShaderIn()
        {
            show();

            tween_target = Tween.FromPool(1, 0.8f, 12, Tween.SmoothEaseInOut);
            tween_target.MaxIterations = 2;
            tween_target.TrackPool = true;
            Tween last;

            Tween tween = Tween.FromPool(1, 0.5, 12, Tween.SmoothEaseOut);
            tween.MaxIterations = 1;
            tween_target.NextTween = tween;

            last = Tween.FromPool(0.5, 0, 48, Tween.SmoothEaseInOut);
            last.MaxIterations = 1;
            tween.NextTween = last;

            tween = Tween.FromPool(0.0, 0.1f, 8, Tween.SmoothEaseInOut);
            tween.MaxIterations = 2;
            last.NextTween = tween;

            last = Tween.FromPool(0, 0, 48, Tween.Linear);
            last.MaxIterations = 1;
            tween.NextTween = last;
            
            tween_sampler = Tween.FromPool(2, 4, 12, Tween.SmoothEaseInOut);
            tween_sampler.MaxIterations = 2;

            // sample between 24 (last fade in value) and 0
            tween = Tween.FromPool(2, 24, 60, Tween.SmoothEaseOut);
            tween.MaxIterations = 1;
            tween_sampler.NextTween = tween;

            // fade back in
            last = Tween.FromPool(24, 22, 16, Tween.SmoothEaseInOut);
            last.MaxIterations = 1;
            tween.NextTween = last;

            // loop out again
            tween = Tween.FromPool(24, 24, 8, Tween.Linear);
            tween.MaxIterations = 1;
            last.NextTween = tween;
            tween.NextTween = last;

            tween_alpha = Tween.FromPool(0, 1, 24, Tween.SmoothEaseOut);
            tween_alpha.MaxIterations = 1;

            last = Tween.FromPool(1, 1, 124, Tween.Linear);
            last.MaxIterations = 1;
            tween_alpha.NextTween = last;

            setTimedEvent(24, EVENT_TELEPORT_PARTICLES_IN);
        }

        /// <summary>
        /// Five bursts from fresh emitter states: three with size-6 square particles and two with
        /// size-4, across three tints.
        /// </summary>
        public void TeleportExplosionOut()
        {
            ParticleEmitterState pgen;

            pgen = TeleportParticleGeneratorOut(JBJGame.Game.actor_particles_static_square_6);
            pgen.Tint = JBJGame.color_light;
            Explosions.particles_optimised.EmitParticles(pgen, loc[0], loc[1] + Bounds.Height / 4, 2, 30);

            pgen = TeleportParticleGeneratorOut(JBJGame.Game.actor_particles_static_square_6);
            pgen.Tint = JBJGame.color_mid_light;
            Explosions.particles_optimised.EmitParticles(pgen, loc[0], loc[1] + Bounds.Height / 4, 2, 30);

            pgen = TeleportParticleGeneratorOut(JBJGame.Game.actor_particles_static_square_6);
            pgen.Tint = JBJGame.color_mid;
            Explosions.particles_optimised.EmitParticles(pgen, loc[0], loc[1] + Bounds.Height / 4, 2, 30);

            pgen = TeleportParticleGeneratorOut(JBJGame.Game.actor_particles_static_square_4);
            pgen.Tint = JBJGame.color_mid_light;
            Explosions.particles_optimised.EmitParticles(pgen, loc[0], loc[1] + Bounds.Height / 4, 2, 30);

            pgen = TeleportParticleGeneratorOut(JBJGame.Game.actor_particles_static_square_4);
            pgen.Tint = JBJGame.color_light;
            Explosions.particles_optimised.EmitParticles(pgen, loc[0], loc[1] + Bounds.Height / 4, 2, 30);
            
        }

        /// <summary>
        /// A new state is built on every call, so setting Tint on the result does not change the
        /// shared emitters. Particles spread in all directions at one scaled unit of speed and last
        /// half a second.
        /// </summary>
        public ParticleEmitterState TeleportParticleGeneratorOut(Actor actor)
        {
            return new ParticleEmitterState()
            {
                Actor = actor,
                VelocityDeviation = 0,
                Velocity = JBJGame.SRC_GRAPHICS_SCALE * 1,
                StartAngle = 0,
                StopAngle = 360,
                ParticleDuration = TimeSpan.FromSeconds(0.5),
                ParticleDurationDeviation = TimeSpan.FromSeconds(0),
                TweenAlgorithm = Tween.Delayed75SmoothEaseOut,
                Decceleration = 1.05f,
                SpawnDeviationX = JBJGame.SRC_GRAPHICS_SCALE * 6,
                SpawnDeviationY = JBJGame.SRC_GRAPHICS_SCALE * 6,
                Gravity = 0
            };
        }

        /// <summary>
        /// Two short bursts, one mid and one light, with zero speed and a wide spawn spread, so the
        /// particles appear scattered around the character and stay where they spawn.
        /// </summary>
        public void TeleportParticlesOut()
        {
            ParticleEmitterState pgen;
            pgen = new ParticleEmitterState()
            {
                Actor = JBJGame.Game.actor_particles_static_square_6,
                VelocityDeviation = 0,
                Velocity = 0,
                StartAngle = 0,
                StopAngle = 360,
                ParticleDuration = TimeSpan.FromSeconds(0.1),
                ParticleDurationDeviation = TimeSpan.FromSeconds(0),
                TweenAlgorithm = Tween.SmoothEaseOut,
                Decceleration = 0,
                SpawnDeviationX = JBJGame.SRC_GRAPHICS_SCALE * 48,
                SpawnDeviationY = JBJGame.SRC_GRAPHICS_SCALE * 48,
                Gravity = 0,
                Tint = JBJGame.color_mid
            };
            Explosions.particles_optimised.EmitParticles(pgen, loc[0], loc[1] + Bounds.Height / 4, 2, 30);

            pgen = new ParticleEmitterState()
            {
                Actor = JBJGame.Game.actor_particles_static_square_6,
                VelocityDeviation = 0,
                Velocity = 0,
                StartAngle = 0,
                StopAngle = 360,
                ParticleDuration = TimeSpan.FromSeconds(0.1),
                ParticleDurationDeviation = TimeSpan.FromSeconds(0),
                TweenAlgorithm = Tween.SmoothEaseOut,
                Decceleration = 0,
                SpawnDeviationX = JBJGame.SRC_GRAPHICS_SCALE * 48,
                SpawnDeviationY = JBJGame.SRC_GRAPHICS_SCALE * 48,
                Gravity = 0,
                Tint = JBJGame.color_light
            };
            Explosions.particles_optimised.EmitParticles(pgen, loc[0], loc[1] + Bounds.Height / 4, 2, 30);
        }

        /// <summary>
        /// First step of teleporting out: it drops all motion, builds the reverse tween chains and
        /// starts the event chain EVENT_TELEPORT_PARTICLES_OUT after 48,
        /// EVENT_TELEPORT_EXPLOSION_OUT after 30 more and EVENT_TELEPORTED_OUT after 86 more, 164
        /// ticks in all. The sampler runs 24 to 22, holds at 24, goes 24 to 22 twice, drops to 2
        /// and ends at 2 to 4 twice, without looping. Alpha holds at 1 for 116 steps and then falls
        /// to 0 over 24.
        /// </summary>
        public virtual void TeleportOut()
        {
            State = STATE_TELEPORTING_OUT;
            HMotion = null;
            VMotion = null;

            teleporting = true;

            tween_target = Tween.FromPool(0, 0.1f, 8, Tween.SmoothEaseInOut);
            tween_target.MaxIterations = 1;

            Tween last;

            last = Tween.FromPool(0, 0, 48, Tween.Linear);
            last.MaxIterations = 1;
            tween_target.NextTween = last;

            // fade back sample out
            Tween tween = Tween.FromPool(0, 0.5, 48, Tween.SmoothEaseInOut);
            tween.MaxIterations = 1;
            last.NextTween = tween;

            last = Tween.FromPool(0.5, 1, 12, Tween.SmoothEaseIn);
            last.MaxIterations = 1;
            tween.NextTween = last;

            tween = Tween.FromPool(1, 0.9f, 12, Tween.SmoothEaseInOut);
            tween.MaxIterations = 2;
            last.NextTween = tween;

            // sample out
            tween_sampler = Tween.FromPool(24, 22, 16, Tween.SmoothEaseInOut);
            tween_sampler.MaxIterations = 1;

            // fade back sample out
            last = Tween.FromPool(24, 24, 8, Tween.Linear);
            last.MaxIterations = 1;
            tween_sampler.NextTween = last;

            tween = Tween.FromPool(24, 22, 22, Tween.SmoothEaseInOut);
            tween.MaxIterations = 2;
            last.NextTween = tween;
            last = Tween.FromPool(22, 2, 48, Tween.SmoothEaseIn);
            last.MaxIterations = 1;
            tween.NextTween = last;

            tween = Tween.FromPool(2, 4, 12, Tween.SmoothEaseInOut);
            tween.MaxIterations = 2;
            last.NextTween = tween;

            tween_alpha = Tween.FromPool((float)1, (float)1, 116, Tween.Linear);
            tween_alpha.MaxIterations = 1;

            last = Tween.FromPool(1, 0, 24, Tween.SmoothEaseIn);
            last.MaxIterations = 1;
            tween_alpha.NextTween = last;

            setTimedEvent(48, EVENT_TELEPORT_PARTICLES_OUT);
        }

        /// <summary>
        /// Each teleport step schedules the next one, so these ids drive the whole sequence. The
        /// two final cases release all three tweens, which relies on the matching shader setup
        /// having created them.
        /// </summary>
        public override void timerEvent(byte id)
        {
            switch (id)
            {
                // End of teleporting out: the character becomes inactive and hidden, and the
                // tweens go back to the pool.
                case EVENT_TELEPORTED_OUT:
                    State = STATE_INACTIVE;
                    teleporting = false;
                    tween_sampler.PoolRelease();
                    tween_sampler = null;
                    tween_target.PoolRelease();
                    tween_target = null;
                    tween_alpha.PoolRelease();
                    tween_alpha = null;
                    hide();
                    break;
                case EVENT_TELEPORT_EXPLOSION_OUT:
                    TeleportExplosionOut();
                    setTimedEvent(86, EVENT_TELEPORTED_OUT);
                    break;
                case EVENT_TELEPORT_PARTICLES_IN:
                    TeleportParticlesIn();
                    setTimedEvent(92, EVENT_TELEPORTED_IN);
                    break;
                case EVENT_TELEPORT_PARTICLES_OUT:
                    TeleportParticlesOut();
                    setTimedEvent(30, EVENT_TELEPORT_EXPLOSION_OUT);
                    break;
                case EVENT_TELEPORT_SHADER_IN:
                    TeleportShaderIn();
                    break;
                case EVENT_TELEPORT_OUT:
                    TeleportOut();
                    break;
                case EVENT_TELEPORT_IN:
                    TeleportIn();
                    break;
                // Motion updates start again only here, after the whole teleport-in sequence, and
                // then subclasses react through OnTeleportedIn.
                case EVENT_TELEPORTED_IN:
                    teleporting = false;
                    setFlag(UPDATE_HMOTION, true);
                    setFlag(UPDATE_VMOTION, true);
                    tween_sampler.PoolRelease();
                    tween_sampler = null;
                    tween_target.PoolRelease();
                    tween_target = null;
                    tween_alpha.PoolRelease();
                    tween_alpha = null;
                    OnTeleportedIn();
                    break;
            }
        }

        public virtual void OnTeleportedIn()
        {

        }

        /// <summary>
        /// Moves all three tweens forward once per draw, then draws up to three layers, each in its
        /// own immediate batch. For a Rider the board comes first, then its attachment, then the
        /// character. Each layer gets the UV rectangle of its current animation frame, so the
        /// shader works inside that frame's part of the texture.
        /// </summary>
        private bool RenderWithTeleportShader(float h, float v, Graphics g)
        {
            float sample_size = (float)tween_sampler.NextValue;
            float target = (float)tween_target.NextValue;
            float alpha = (float)tween_alpha.NextValue;
            counter++;
            // The shader gets sample_size cut down to a whole number, while the exact value
            // decides invert below.
            float sample_size_int = (int)sample_size;

            XnaGraphics xg = g as XnaGraphics;
            XnaPlatform xp = (XnaPlatform)MEAT.Platform;

            g.EndRendering();

            float tex_loc_x, tex_loc_y, tex_width, tex_height;

            DrawableImage anim_image = Actor.Anim[Actor.Frame] as DrawableImage;
            anim_image.HLSLClip(out tex_loc_x, out tex_loc_y, out tex_width, out tex_height);
            
            shader_teleport.Parameters["sample_size"].SetValue(sample_size_int);

            shader_teleport.Parameters["ux"].SetValue(tex_loc_x);
            shader_teleport.Parameters["uy"].SetValue(tex_loc_y);
            shader_teleport.Parameters["uw"].SetValue(tex_width);
            shader_teleport.Parameters["uh"].SetValue(tex_height);

            shader_teleport.Parameters["tx"].SetValue(0.25f);
            shader_teleport.Parameters["ty"].SetValue(0.5f);

            shader_teleport.Parameters["tw"].SetValue(0.5f);
            shader_teleport.Parameters["th"].SetValue(0.5f);

            // A new random seed is set on every draw.
            shader_teleport.Parameters["seed"].SetValue(Movie.randRangeFloat(512));

            shader_teleport.Parameters["alpha"].SetValue(alpha);

            // Invert turns on every fourth draw, but only once the sample size has dropped to 23
            // or less; randomize switches on and off every draw.
            if (sample_size <= 23 && counter % 4 == 0)
            {
                shader_teleport.Parameters["invert"].SetValue(true);
            }
            else
            {
                shader_teleport.Parameters["invert"].SetValue(false);
            }

            if (counter % 2 == 0)
            {
                shader_teleport.Parameters["randomize"].SetValue(false);
            }
            else
            {
                shader_teleport.Parameters["randomize"].SetValue(true);
            }

            Rider rider = this as Rider;
            if (rider != null)
            {
                Board board = rider.Board;

                anim_image = board.BoardActor.Anim[board.BoardActor.Frame] as DrawableImage;
                anim_image.HLSLClip(out tex_loc_x, out tex_loc_y, out tex_width, out tex_height);

                shader_teleport.Parameters["ux"].SetValue(tex_loc_x);
                shader_teleport.Parameters["uy"].SetValue(tex_loc_y);
                shader_teleport.Parameters["uw"].SetValue(tex_width);
                shader_teleport.Parameters["uh"].SetValue(tex_height);

                xg.SpriteBatch.Begin(SpriteSortMode.Immediate,
                       BlendState.AlphaBlend,
                       SamplerState.PointClamp,
                       null, xg.RasterizerState,
                       null);

                // The board is drawn with target 0, unlike the other two layers.
                shader_teleport.Parameters["target"].SetValue(0.0f);
                shader_teleport.CurrentTechnique.Passes[0].Apply();
                // The drawing position moves by the board's offset from the character: h - loc[0]
                // + board.loc[0].
                board.BoardSprite.drawToScreen(
                    h - loc[0] + board.loc[0],
                    v - loc[1] + board.loc[1],
                    g);

                xg.EndRendering();
                
                anim_image = board.Attachment.Actor.Anim[board.Attachment.Actor.Frame] as DrawableImage;
                anim_image.HLSLClip(out tex_loc_x, out tex_loc_y, out tex_width, out tex_height);

                shader_teleport.Parameters["ux"].SetValue(tex_loc_x);
                shader_teleport.Parameters["uy"].SetValue(tex_loc_y);
                shader_teleport.Parameters["uw"].SetValue(tex_width);
                shader_teleport.Parameters["uh"].SetValue(tex_height);

                xg.SpriteBatch.Begin(SpriteSortMode.Immediate,
                       BlendState.AlphaBlend,
                       SamplerState.PointClamp,
                       null, xg.RasterizerState,
                       null);

                shader_teleport.Parameters["target"].SetValue(target);
                shader_teleport.CurrentTechnique.Passes[0].Apply();
                board.Attachment.drawToScreen(
                    h - loc[0] + board.loc[0] + board.Attachment.loc[0],
                    v - loc[1] + board.loc[1] + board.Attachment.loc[1],
                    g);

                xg.EndRendering();
            }

            anim_image = Actor.Anim[Actor.Frame] as DrawableImage;
            anim_image.HLSLClip(out tex_loc_x, out tex_loc_y, out tex_width, out tex_height);

            shader_teleport.Parameters["ux"].SetValue(tex_loc_x);
            shader_teleport.Parameters["uy"].SetValue(tex_loc_y);
            shader_teleport.Parameters["uw"].SetValue(tex_width);
            shader_teleport.Parameters["uh"].SetValue(tex_height);
            shader_teleport.Parameters["target"].SetValue(target);

            xg.SpriteBatch.Begin(SpriteSortMode.Immediate,
                       BlendState.AlphaBlend,
                       SamplerState.PointClamp,
                       null, xg.RasterizerState,
                       null);
            shader_teleport.CurrentTechnique.Passes[0].Apply();
            bool draw = base.drawToScreen(h, v, g);
            xg.EndRendering();

            // Starts the normal rendering again that the caller had before EndRendering.
            xg.BeginRendering();

            return draw;
        }

        #endregion
    }
}
