/*
 * Builds the game's shared particle layers and a catalogue of preset particle emitter settings,
 * and offers helpers that drop one-off effect sprites into the world. Init creates three particle
 * systems and attaches them to the world's particle layers. It then fills every static emitter
 * field, which code elsewhere reads when it emits particles. Each effect helper builds a sprite at
 * the given point, adds it to JBJGame.World and returns it; BasicExplosion and BoardExplosion also
 * play a sound first. Because all state is static, Init needs JBJGame.World, JBJGame.Game and the
 * game's particle actors to exist already, and must run before any emitter field is read.
 */
using System;
using com.alremex.meat;
using com.alremex.meat.particles;
using com.alremex.generic;
using Microsoft.Xna.Framework;
using com.galvetia.genericarcade;

namespace com.alremex.jbj
{
    /// <summary>
    /// Static holder, so every caller shares one set of particle systems and emitter presets;
    /// nothing here is per-instance.
    /// </summary>
    public static class Explosions
    {
        /// <summary>
        /// Built in Init with the world, 8 and ten grid cells, then added to World.Particles. Init
        /// also checks it for null to tell a first call from a repeat call.
        /// </summary>
        public static ParticleSystemManager particles_optimised;
        /// <summary>
        /// General particle system scaled by SRC_GRAPHICS_SCALE, drawn in the World.Particles layer
        /// alongside the manager above.
        /// </summary>
        public static ParticleSystem particles;
        /// <summary>
        /// Same kind of system as particles, but added to the World.ParticlesFront layer instead of
        /// World.Particles.
        /// </summary>
        public static ParticleSystem particles_front;

        /// <summary>
        /// Emitter presets. None holds configured settings until Init assigns it, so reading one
        /// before Init gives an unconfigured value.
        /// </summary>
        public static ParticleEmitterState pgen_explosions_enemies_generic;
        public static ParticleEmitterState pgen_explosions_board;
        public static ParticleEmitterState pgen_got_coin;
        public static ParticleEmitterState pgen_got_board;
        public static ParticleEmitterState pgen_got_bloodstain;
        public static ParticleEmitterState pgen_got_bloodstain_burst;
        public static ParticleEmitterState pgen_board_vthrust;
        public static ParticleEmitterState pgen_board_hthrust;
        public static ParticleEmitterState pgen_board_dust;
        public static ParticleEmitterState pgen_bomber_vthrust;
        public static ParticleEmitterState pgen_collisions;
        public static ParticleEmitterState pgen_bullet_explosions;
        public static ParticleEmitterState pgen_emitter_test;
        public static ParticleEmitterState pgen_teleport_in_pixels_light;
        public static ParticleEmitterState pgen_teleport_in_pixels_mid;
        public static ParticleEmitterState pgen_mutation_spinner;
        public static ParticleEmitterState pgen_mutation_spitter;
        public static ParticleEmitterState pgen_absorb_baby;
        public static ParticleEmitterState pgen_birth;

        /// <summary>
        /// Three blast rings of growing size and lifetime, plus smoke and pellets, all configured
        /// at the end of Init.
        /// </summary>
        public static ParticleEmitterState emitter_shotgun_blast_1;
        public static ParticleEmitterState emitter_shotgun_blast_2;
        public static ParticleEmitterState emitter_shotgun_blast_3;
        public static ParticleEmitterState emitter_shotgun_smoke;
        public static ParticleEmitterState emitter_shotgun_pellets;

        /// <summary>
        /// Ash preset that uses palette[0] as its tint rather than one of the named colours.
        /// </summary>
        public static ParticleEmitterState emitter_explosion_ash;

        /// <summary>
        /// Five teleport-in presets built by TeleportParticleGeneratorIn. They differ only in actor
        /// and tint.
        /// </summary>
        public static ParticleEmitterState[] pgen_teleport_in;

        #region Effects

        /// <summary>
        /// Heaviest effect here: before it spawns the sprite, it plays the boomy explosion sound,
        /// calls the game's ImpactEffect and raises SleepNextFrame. The sprite is returned so the
        /// caller can keep adjusting it.
        /// </summary>
        public static Sprite BasicExplosion(float x, float y)
        {
            JBJGame.audio_explosions_boomy.Play();
            JBJGame.Game.ImpactEffect(25, 25, true, true, null);
            // Set to true on every call, never cleared here, so several explosions in one frame
            // leave it in the same state as one.
            JBJGame.SleepNextFrame = true;

            var b = new BasicExplosion(x, y);

            // Until the sprite is added to the world, it is never updated or drawn; the helpers
            // below follow the same construct, add and return pattern.
            JBJGame.World.addSprite(b);

            return b;
        }

        /// <summary>
        /// Silent pickup effect: no sound or impact call, just the sprite added to the world.
        /// </summary>
        public static Sprite GotMiniPickup(float x, float y)
        {
            var g = new GotMiniPickup(x, y);

            JBJGame.World.addSprite(g);

            return g;
        }

        /// <summary>
        /// Same pattern as GotMiniPickup, with a GotBoard sprite.
        /// </summary>
        public static Sprite GotBoard(float x, float y)
        {
            var g = new GotBoard(x, y);

            JBJGame.World.addSprite(g);

            return g;
        }

        /// <summary>
        /// Same pattern, with a GotBloodstain sprite; the pgen_got_bloodstain presets below are
        /// configured for this kind of pickup.
        /// </summary>
        public static Sprite GotBloodstain(float x, float y)
        {
            var g = new GotBloodstain(x, y);

            JBJGame.World.addSprite(g);

            return g;
        }

        /// <summary>
        /// Same pattern, with a GotCoin sprite; pgen_got_coin below holds coin particle settings.
        /// </summary>
        public static Sprite GotCoin(float x, float y)
        {
            var b = new GotCoin(x, y);

            JBJGame.World.addSprite(b);

            return b;
        }

        /// <summary>
        /// Spawns the removal effect for a pickup. As with the others, the caller still has to
        /// remove the pickup itself.
        /// </summary>
        public static Sprite RemovePickup(float x, float y)
        {
            var r = new RemovePickup(x, y);

            JBJGame.World.addSprite(r);

            return r;
        }

        /// <summary>
        /// Unlike BasicExplosion, this plays its sound through the platform media interface with a
        /// dedicated volume constant, and triggers no impact effect or frame flag.
        /// </summary>
        public static Sprite BoardExplosion(float x, float y)
        {
            MEAT.Platform.MediaInterface.Play(JBJGame.SFX_EXPLOSION_BOARD, 1, JBJGame.SFX_VOLUME_EXPLOSION_BOARD);
            var b = new BoardExplosion(x, y);

            JBJGame.World.addSprite(b);

            return b;
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Can run more than once: a repeat call flushes the previous manager and main system, then
        /// replaces all three systems and rebuilds every preset. Each assignment below goes into a
        /// static field that other code may already hold.
        /// </summary>
        public static void Init()
        {
            // Static setting, so it applies to the ParticleSystem type as a whole. It is assigned
            // before either ParticleSystem below is constructed.
            ParticleSystem.InitialCapacity = 5000;

            // A non-null manager means Init has run before. Only the manager and the main system
            // are flushed in that case.
            if (particles_optimised != null)
            {
                particles_optimised.Flush();
                particles.Flush();
            }

            // Spans ten grid cells for the size argument; 8 is passed as given.
            particles_optimised = new ParticleSystemManager(JBJGame.World, 8, ArcadeGame.GRID_SIZE * 10);

            // All three systems get channel 1 before they are added to a layer.
            particles_optimised.channel = 1;
            JBJGame.World.Particles.addSprite(particles_optimised);

            // The graphics scale passed here matches the one many presets below use for their
            // spreads and speeds.
            particles = new ParticleSystem(JBJGame.SRC_GRAPHICS_SCALE);

            particles.channel = 1;
            JBJGame.World.Particles.addSprite(particles);

            // Kept separate from particles so its effects draw in the front particle layer.
            particles_front = new ParticleSystem(JBJGame.SRC_GRAPHICS_SCALE);

            particles_front.channel = 1;
            JBJGame.World.ParticlesFront.addSprite(particles_front);

            #region Particle generators
            // Every block below starts from new ParticleEmitterState() before it sets anything, so
            // no preset carries settings from the block above it.
            ParticleEmitterState pgen;

            // Explosions
            pgen = new ParticleEmitterState();

            // Enemy explosion: particles start on a ring of radius GridSize/3 and leave at one
            // fixed speed in every direction.
            pgen.Actor = JBJGame.Game.actor_particles_static_square_3;
            pgen.VelocityDeviation = 0;
            // Uses MenuMovie.GridSize, while other presets size themselves with
            // ArcadeGame.GRID_SIZE or SRC_GRAPHICS_SCALE.
            pgen.Velocity = MenuMovie.GridSize / 3.5f;
            pgen.Decceleration = 0.965f;

            // 0 to 360 gives a full circle of launch directions; presets with equal start and stop
            // angles fire in one direction only.
            pgen.StartAngle = 0;
            pgen.StopAngle = 360;

            pgen.SpawnDeviationX = 0;
            pgen.SpawnDeviationY = 0;
            // With zero duration deviation, every particle of a burst lives exactly 500 ms and
            // fades out at the same moment.
            pgen.ParticleDuration = TimeSpan.FromMilliseconds(500);
            pgen.ParticleDurationDeviation = TimeSpan.FromSeconds(0);

            pgen.TweenAlgorithm = Tween.Delayed50SmoothEaseOut;

            pgen.SpawnRadiusX = MenuMovie.GridSize / 3f;
            pgen.SpawnRadiusY = MenuMovie.GridSize / 3f;

            pgen.Gravity = 0;
            pgen.Tint = JBJGame.color_light;
            pgen_explosions_enemies_generic = pgen;
            //END EXPLOSIONS

            // Explosions when hitting the board
            pgen = new ParticleEmitterState();
            // Board-hit debris: no launch speed, so the motion comes from gravity 0.25 acting on
            // particles scattered over a wide, flat patch.
            pgen.Actor = JBJGame.Game.actor_particles_static_square_2;
            pgen.VelocityDeviation = 0;
            pgen.Velocity = 0;
            pgen.Decceleration = 0.925f;
            pgen.StartAngle = 0;
            pgen.StopAngle = 360;
            // The patch is 20 by 6 scale units; at a scale of 2, for example, that is 40 by 12.
            pgen.SpawnDeviationX = JBJGame.SRC_GRAPHICS_SCALE * 20;
            pgen.SpawnDeviationY = JBJGame.SRC_GRAPHICS_SCALE * 6;
            pgen.ParticleDuration = TimeSpan.FromMilliseconds(350);
            pgen.ParticleDurationDeviation = TimeSpan.FromSeconds(0);
            pgen.TweenAlgorithm = Tween.Delayed50SmoothEaseOut;
            pgen.SpawnRadiusX = 0;
            pgen.SpawnRadiusY = 0;
            pgen.Gravity = 0.25f;
            pgen.Tint = JBJGame.color_light;
            pgen_explosions_board = pgen;
            //END EXPLOSIONS WHEN HITTING THE BOARD

            pgen = new ParticleEmitterState();

            // Coin sparkle: StartAngle and StopAngle are both 0, so every particle moves one way
            // at speed 0.1. Lifetime is 300 ms with 100 ms deviation.
            pgen.Actor = JBJGame.Game.actor_particles_static_square_1;
            pgen.VelocityDeviation = 0;
            pgen.Velocity = 0.1f;
            pgen.Decceleration = 1.5f;
            pgen.StartAngle = 0;
            pgen.StopAngle = 0;

            // A square scatter area of 14 scale units on each axis around the coin.
            pgen.SpawnDeviationX = JBJGame.SRC_GRAPHICS_SCALE * 14;
            pgen.SpawnDeviationY = JBJGame.SRC_GRAPHICS_SCALE * 14;
            pgen.ParticleDuration = TimeSpan.FromMilliseconds(300);
            pgen.ParticleDurationDeviation = TimeSpan.FromMilliseconds(100);
            pgen.TweenAlgorithm = Tween.SmoothEaseOut;
            pgen.SpawnRadiusX = 0;
            pgen.SpawnRadiusY = 0;
            pgen.Gravity = 0;
            pgen.Tint = JBJGame.color_light;
            pgen_got_coin = pgen;

            // Got large pickup pieces
            pgen = new ParticleEmitterState();

            // Board pickup: particles start on a ring one grid cell wide, move outward at speed 1
            // and all last 300 ms.
            pgen.Actor = JBJGame.Game.actor_particles_static_square_2;
            pgen.VelocityDeviation = 0;
            pgen.Velocity = 1;
            pgen.Decceleration = 1.5f;
            pgen.StartAngle = 0;
            pgen.StopAngle = 360;

            pgen.SpawnDeviationX = 0;
            pgen.SpawnDeviationY = 0;
            pgen.ParticleDuration = TimeSpan.FromMilliseconds(300);
            pgen.ParticleDurationDeviation = TimeSpan.FromMilliseconds(0);
            pgen.TweenAlgorithm = Tween.SmoothEaseOut;
            pgen.SpawnRadiusX = ArcadeGame.GRID_SIZE;
            pgen.SpawnRadiusY = ArcadeGame.GRID_SIZE;
            pgen.Gravity = 0;
            pgen.Tint = JBJGame.color_light;
            pgen_got_board = pgen;

            // Got bloodstain pickup pieces
            pgen = new ParticleEmitterState();

            // Bloodstain pickup: a tight ring of one scale unit with a faster launch of 2.
            // Lifetime is 500 ms with no deviation.
            pgen.Actor = JBJGame.Game.actor_particles_static_square_2;
            pgen.VelocityDeviation = 0;
            pgen.Velocity = 2;
            pgen.Decceleration = 1.1f;
            pgen.StartAngle = 0;
            pgen.StopAngle = 360;

            pgen.SpawnDeviationX = 0;
            pgen.SpawnDeviationY = 0;
            pgen.ParticleDuration = TimeSpan.FromMilliseconds(500);
            pgen.ParticleDurationDeviation = TimeSpan.FromMilliseconds(0);
            pgen.TweenAlgorithm = Tween.SmoothEaseOut;
            pgen.SpawnRadiusX = JBJGame.SRC_GRAPHICS_SCALE;
            pgen.SpawnRadiusY = JBJGame.SRC_GRAPHICS_SCALE;
            pgen.Gravity = 0;
            pgen.Tint = JBJGame.color_light;
            pgen_got_bloodstain = pgen;

            // Pickup pieces burst emitter, like for item spawns
            pgen = new ParticleEmitterState();

            // Every motion value is zero, so burst particles stay where they spawn for 250 ms
            // while the tween runs.
            pgen.Actor = JBJGame.Game.actor_particles_static_square_2;
            pgen.VelocityDeviation = 0;
            pgen.Velocity = 0;
            pgen.Decceleration = 0;
            pgen.StartAngle = 0;
            pgen.StopAngle = 0;

            pgen.SpawnDeviationX = 0;
            pgen.SpawnDeviationY = 0;
            pgen.ParticleDuration = TimeSpan.FromMilliseconds(250);
            pgen.ParticleDurationDeviation = TimeSpan.FromMilliseconds(0);
            pgen.TweenAlgorithm = Tween.SmoothEaseOut;
            pgen.SpawnRadiusX = 0;
            pgen.SpawnRadiusY = 0;
            pgen.Gravity = 0;
            pgen.Tint = JBJGame.color_light;
            pgen_got_bloodstain_burst = pgen;

            // V thrust
            pgen = new ParticleEmitterState();

            // Board vertical thrust: one fixed direction of 180 degrees. Speed is 1.75 scale units
            // with a deviation of 3.5, so particle speeds vary widely.
            pgen.Actor = JBJGame.Game.actor_particles_static_square_2;
            pgen.VelocityDeviation = JBJGame.SRC_GRAPHICS_SCALE * 3.5f;
            pgen.Velocity = JBJGame.SRC_GRAPHICS_SCALE * 1.75f;
            pgen.StartAngle = 180;
            pgen.StopAngle = 180;

            pgen.SpawnDeviationX = JBJGame.SRC_GRAPHICS_SCALE * 4;
            pgen.SpawnDeviationY = 0;
            pgen.ParticleDuration = TimeSpan.FromSeconds(0.25f);
            pgen.ParticleDurationDeviation = TimeSpan.FromSeconds(0.05);
            pgen.TweenAlgorithm = Tween.SineEaseOut;
            pgen.Gravity = 0;

            // ScaleX runs from 6 with a tween of -5 and ScaleY from 1 with -1, so the pair spans 6
            // down to 1 wide and 1 down to 0 high.
            pgen.ScaleX = 6;
            pgen.ScaleXTweenAmount = -5;
            pgen.ScaleY = 1;
            pgen.ScaleYTweenAmount = -1;

            // Opacity 0.8 with a tween of -0.8 spans the full fade to 0.
            pgen.Opacity = 0.8f;
            pgen.OpacityTweenAmount = -0.8f;
            pgen.Tint = JBJGame.color_mid_light;
            pgen_board_vthrust = pgen;

            // H thrust
            pgen = new ParticleEmitterState();

            // Horizontal thrust: a 20-degree cone from 260 to 280. Lifetime is 0.25 s with a 0.25
            // s deviation.
            pgen.Actor = JBJGame.Game.actor_particles_static_square_2;
            pgen.VelocityDeviation = JBJGame.SRC_GRAPHICS_SCALE * 4f;
            pgen.Velocity = JBJGame.SRC_GRAPHICS_SCALE * 2f;
            pgen.StartAngle = 260;
            pgen.StopAngle = 280;
            pgen.SpawnDeviationX = 0;
            pgen.SpawnDeviationY = 0;
            pgen.ParticleDuration = TimeSpan.FromSeconds(0.25f);
            pgen.ParticleDurationDeviation = TimeSpan.FromSeconds(0.25);
            pgen.TweenAlgorithm = Tween.SineEaseOut;
            pgen.Gravity = 0;
            pgen.Tint = JBJGame.color_mid_light;
            pgen_board_hthrust = pgen;

            // Dust
            pgen = new ParticleEmitterState();

            // Board dust: the launch cone spans -70 to 70 degrees. This block reads
            // actor_board.Bounds, so the board actor must be loaded before Init.
            pgen.Actor = JBJGame.Game.actor_particles_static_square_2;
            pgen.VelocityDeviation = 0;
            pgen.StartAngle = -70;
            pgen.StopAngle = 70;
            // Spawn scatter is as wide as the board actor's bounds, so dust can appear along its
            // whole width.
            pgen.SpawnDeviationX = JBJGame.Game.actor_board.Bounds.Width;
            pgen.SpawnDeviationY = 0;
            pgen.ParticleDuration = TimeSpan.FromSeconds(2);
            // Gravity is 90% of the board's own gravity value.
            pgen.Gravity = JBJGame.Game.BOARD_GRAVITY * 0.9f;
            pgen.Tint = JBJGame.color_mid_light;
            pgen.Velocity = 0;
            pgen_board_dust = pgen;

            // V thrust for bomber cjam
            pgen = new ParticleEmitterState();

            // Bomber thrust: same direction and spread as the board's vertical thrust, but slower,
            // at 1.25 scale units.
            pgen.Actor = JBJGame.Game.actor_particles_static_square_2;
            pgen.VelocityDeviation = JBJGame.SRC_GRAPHICS_SCALE * 3.5f;
            pgen.Velocity = JBJGame.SRC_GRAPHICS_SCALE * 1.25f;
            pgen.StartAngle = 180;
            pgen.StopAngle = 180;

            pgen.SpawnDeviationX = JBJGame.SRC_GRAPHICS_SCALE * 4;
            pgen.SpawnDeviationY = 0;
            // Lifetime is 0.128 s with 0.064 s deviation, about half the board thrust's duration.
            // No scale or opacity tween is set here.
            pgen.ParticleDuration = TimeSpan.FromSeconds(0.128f);
            pgen.ParticleDurationDeviation = TimeSpan.FromSeconds(0.064);
            pgen.TweenAlgorithm = Tween.SineEaseOut;
            pgen.Gravity = 0;
            pgen.Tint = JBJGame.color_mid_light;
            pgen_bomber_vthrust = pgen;

            // Patrolballs' collisions
            pgen = new ParticleEmitterState();

            // Collision sparks: a slow, full-circle drift of half a scale unit that lasts 1 s,
            // with 0.2 s deviation.
            pgen.Actor = JBJGame.Game.actor_particles_static_square_2;
            pgen.VelocityDeviation = 0;
            pgen.Velocity = JBJGame.SRC_GRAPHICS_SCALE / 2f;
            pgen.StartAngle = 0;
            pgen.StopAngle = 360;
            pgen.ParticleDuration = TimeSpan.FromSeconds(1);
            pgen.ParticleDurationDeviation = TimeSpan.FromSeconds(0.2);
            pgen.TweenAlgorithm = Tween.SineEaseOut;
            pgen.Decceleration = 0.95f;
            pgen.SpawnDeviationX = JBJGame.SRC_GRAPHICS_SCALE;
            pgen.SpawnDeviationY = JBJGame.SRC_GRAPHICS_SCALE;
            pgen.Gravity = 0;
            pgen.Tint = JBJGame.color_mid_light;
            pgen_collisions = pgen;

            //Bullet explosions
            pgen = new ParticleEmitterState();

            // Bullet hits: full-circle spray at one twentieth of a grid cell per step, all lasting
            // 0.5 s.
            pgen.Actor = JBJGame.Game.actor_particles_static_square_2;
            pgen.VelocityDeviation = 0;
            pgen.Velocity = ArcadeGame.GRID_SIZE / 20f;
            pgen.StartAngle = 0;
            pgen.StopAngle = 360;
            pgen.SpawnDeviationX = 0;
            pgen.SpawnDeviationY = 0;
            pgen.ParticleDuration = TimeSpan.FromSeconds(0.5);
            pgen.ParticleDurationDeviation = TimeSpan.FromSeconds(0);
            pgen.TweenAlgorithm = Tween.Delayed50SmoothEaseOut;
            pgen.Decceleration = 0.99f;
            pgen.Gravity = 0;
            pgen.Tint = JBJGame.color_mid_light;
            pgen_bullet_explosions = pgen;

            //Emitter test
            pgen = new ParticleEmitterState();

            // Same values as pgen_bullet_explosions, but built from its own new state, so editing
            // one preset leaves the other unchanged.
            pgen.Actor = JBJGame.Game.actor_particles_static_square_2;
            pgen.VelocityDeviation = 0;
            pgen.Velocity = ArcadeGame.GRID_SIZE / 20f;
            pgen.StartAngle = 0;
            pgen.StopAngle = 360;
            pgen.SpawnDeviationX = 0;
            pgen.SpawnDeviationY = 0;
            pgen.ParticleDuration = TimeSpan.FromSeconds(0.5);
            pgen.ParticleDurationDeviation = TimeSpan.FromSeconds(0);
            pgen.TweenAlgorithm = Tween.Delayed50SmoothEaseOut;
            pgen.Decceleration = 0.99f;
            pgen.Gravity = 0;
            pgen.Tint = JBJGame.color_mid_light;
            pgen_emitter_test = pgen;

            // Pixelated teleportation
            pgen = new ParticleEmitterState();

            // Motionless 6-pixel squares scattered 48 scale units on each axis that last only 0.1
            // s. This preset uses the light tint.
            pgen.Actor = JBJGame.Game.actor_particles_static_square_6;
            pgen.VelocityDeviation = 0;
            pgen.Velocity = 0;
            pgen.StartAngle = 0;
            pgen.StopAngle = 360;
            pgen.ParticleDuration = TimeSpan.FromSeconds(0.1);
            pgen.ParticleDurationDeviation = TimeSpan.FromSeconds(0);
            pgen.TweenAlgorithm = Tween.SmoothEaseOut;
            pgen.Decceleration = 0;
            pgen.SpawnDeviationX = JBJGame.SRC_GRAPHICS_SCALE * 48;
            pgen.SpawnDeviationY = JBJGame.SRC_GRAPHICS_SCALE * 48;
            pgen.Gravity = 0;
            pgen.Tint = JBJGame.color_light;
            pgen_teleport_in_pixels_light = pgen;

            pgen = new ParticleEmitterState();

            // Identical to the light preset except for the mid tint. The two exist as separate
            // presets so an effect can layer both tones.
            pgen.Actor = JBJGame.Game.actor_particles_static_square_6;
            pgen.VelocityDeviation = 0;
            pgen.Velocity = 0;
            pgen.StartAngle = 0;
            pgen.StopAngle = 360;
            pgen.ParticleDuration = TimeSpan.FromSeconds(0.1);
            pgen.ParticleDurationDeviation = TimeSpan.FromSeconds(0);
            pgen.TweenAlgorithm = Tween.SmoothEaseOut;
            pgen.Decceleration = 0;
            pgen.SpawnDeviationX = JBJGame.SRC_GRAPHICS_SCALE * 48;
            pgen.SpawnDeviationY = JBJGame.SRC_GRAPHICS_SCALE * 48;
            pgen.Gravity = 0;
            pgen.Tint = JBJGame.color_mid;
            pgen_teleport_in_pixels_mid = pgen;

            // Five entries from one helper, which sets no tint; each tint is assigned right after
            // the entry is built.
            pgen_teleport_in = new ParticleEmitterState[5];
            pgen_teleport_in[0] = TeleportParticleGeneratorIn(JBJGame.Game.actor_particles_static_square_6);
            pgen_teleport_in[0].Tint = JBJGame.color_light;

            pgen_teleport_in[1] = TeleportParticleGeneratorIn(JBJGame.Game.actor_particles_static_square_6);
            pgen_teleport_in[1].Tint = JBJGame.color_mid_light;

            pgen_teleport_in[2] = TeleportParticleGeneratorIn(JBJGame.Game.actor_particles_static_square_6);
            pgen_teleport_in[2].Tint = JBJGame.color_mid;

            // Entries 3 and 4 use the 4-pixel square actor instead of the 6-pixel one.
            pgen_teleport_in[3] = TeleportParticleGeneratorIn(JBJGame.Game.actor_particles_static_square_4);
            pgen_teleport_in[3].Tint = JBJGame.color_mid_light;

            pgen_teleport_in[4] = TeleportParticleGeneratorIn(JBJGame.Game.actor_particles_static_square_4);
            pgen_teleport_in[4].Tint = JBJGame.color_light;

            pgen = new ParticleEmitterState();

            // Spinner: one hollow box per particle that does not move.
            pgen.Actor = JBJGame.Game.actor_particles_static_hollowbox_14;
            pgen.VelocityDeviation = 0;
            pgen.Velocity = 0;
            pgen.StartAngle = 0;
            pgen.StopAngle = 360;
            pgen.ParticleDuration = TimeSpan.FromSeconds(0.5);
            pgen.ParticleDurationDeviation = TimeSpan.FromSeconds(0);
            pgen.TweenAlgorithm = Tween.SineEaseInOut;
            pgen.Decceleration = 0.95f;
            pgen.SpawnDeviationX = 0;
            pgen.SpawnDeviationY = 0;
            pgen.Gravity = 0;
            pgen.GravityY = 1;
            pgen.Tint = JBJGame.palette[7];

            // Scale goes from 0.5 with a tween of 10, a full 360-degree turn and an opacity tween
            // from 1 to 0, so the box spins and grows as it fades.
            pgen.Scale = 0.5f;
            pgen.ScaleDeviation = 0;
            pgen.ScaleTweenAmount = 10;
            pgen.Rotation = 0;
            pgen.RotationDeviation = 0;
            pgen.RotationTweenAmount = 360;
            pgen.Opacity = 1;
            pgen.OpacityDeviation = 0;
            pgen.OpacityTweenAmount = -1;
            pgen.AnimationMode = 1;

            pgen_mutation_spinner = pgen;

            pgen = new ParticleEmitterState();
            // Same settings as the board-hit debris except for a smaller 4 by 8 scatter and
            // GravityY -1.
            pgen.Actor = JBJGame.Game.actor_particles_static_square_2;
            pgen.VelocityDeviation = 0;
            pgen.Velocity = 0;
            pgen.Decceleration = 0.925f;
            pgen.StartAngle = 0;
            pgen.StopAngle = 360;
            pgen.SpawnDeviationX = JBJGame.SRC_GRAPHICS_SCALE * 4;
            pgen.SpawnDeviationY = JBJGame.SRC_GRAPHICS_SCALE * 8;
            pgen.ParticleDuration = TimeSpan.FromMilliseconds(350);
            pgen.ParticleDurationDeviation = TimeSpan.FromSeconds(0);
            pgen.TweenAlgorithm = Tween.Delayed50SmoothEaseOut;
            pgen.SpawnRadiusX = 0;
            pgen.SpawnRadiusY = 0;
            pgen.Gravity = 0.25f;
            pgen.GravityY = -1; // Spit flies up
            pgen.Tint = JBJGame.color_light;

            pgen_absorb_baby = pgen;

            // Mutation spawn 
            pgen = new ParticleEmitterState();

            // Uses the palette actor with a white tint. Launch speed is 8 with a deviation of 2,
            // from a ring of radius 12 scale units.
            pgen.Actor = JBJGame.Game.actor_particles_palette_2;
            pgen.VelocityDeviation = 2;
            pgen.Velocity = 8;
            pgen.StartAngle = 0;
            pgen.StopAngle = 360;

            pgen.ParticleDuration = TimeSpan.FromSeconds(0.5);
            pgen.ParticleDurationDeviation = TimeSpan.FromSeconds(0);
            pgen.TweenAlgorithm = Tween.SineEaseOut;
            pgen.Decceleration = 0.98f;
            pgen.SpawnRadiusX = JBJGame.SRC_GRAPHICS_SCALE * 12f;
            pgen.SpawnRadiusY = JBJGame.SRC_GRAPHICS_SCALE * 12f;
            pgen.SpawnDeviationX = 0;
            pgen.SpawnDeviationY = 0;
            // Gravity is assigned twice; the later 0.25 is the value the preset keeps.
            pgen.Gravity = 0;
            pgen.GravityY = 1;
            pgen.Gravity = 0.25f;
            pgen.Tint = MEATColor.White;

            // Both axes start at 1.5 with a deviation of 1 and a tween of -1. Opacity falls from 1
            // by 0.75, so particles finish at 0.25.
            pgen.ScaleX = 1.5f;
            pgen.ScaleXDeviation = 1;
            pgen.ScaleXTweenAmount = -1;
            pgen.ScaleY = 1.5f;
            pgen.ScaleYDeviation = 1;
            pgen.ScaleYTweenAmount = -1;

            pgen.Rotation = 0;
            pgen.RotationDeviation = 0;
            pgen.Opacity = 1;
            pgen.OpacityDeviation = 0;
            pgen.OpacityTweenAmount = -0.75f;
            pgen.AnimationMode = 1;

            pgen_mutation_spitter = pgen;

            pgen = new ParticleEmitterState();

            // Birth effect: hollow boxes of every size scattered one grid cell around the spawn
            // point. They drift out at one scale unit.
            pgen.Actor = JBJGame.Game.actor_particles_static_hollowbox_all;
            pgen.VelocityDeviation = 0;
            pgen.Velocity = JBJGame.SRC_GRAPHICS_SCALE;
            pgen.StartAngle = 0;
            pgen.StopAngle = 360;

            pgen.ParticleDuration = TimeSpan.FromSeconds(0.5);
            pgen.ParticleDurationDeviation = TimeSpan.FromSeconds(0.25);
            pgen.TweenAlgorithm = Tween.SineEaseOut;
            pgen.Decceleration = 0.98f;
            pgen.SpawnDeviationX = ArcadeGame.GRID_SIZE;
            pgen.SpawnDeviationY = ArcadeGame.GRID_SIZE;
            pgen.Gravity = 0;
            pgen.GravityY = 1;
            pgen.Tint = JBJGame.palette[7];

            // Scale 2 with a large deviation of 3.5 and a tween of +0.5, so boxes grow slightly.
            pgen.ScaleX = 2;
            pgen.ScaleXDeviation = 3.5f;
            pgen.ScaleXTweenAmount = 0.5f;
            pgen.ScaleY = 2;
            pgen.ScaleYDeviation = 3.5f;
            pgen.ScaleYTweenAmount = 0.5f;

            pgen.Rotation = 0;
            pgen.RotationDeviation = 0;
            pgen.RotationTweenAmount = 0;
            // Opacity starts at 0.75 with 0.5 deviation. No opacity tween is set in this block.
            pgen.Opacity = 0.75f;
            pgen.OpacityDeviation = 0.5f;
            pgen.AnimationMode = 1;

            pgen_birth = pgen;

            // Shotgun
            pgen = new ParticleEmitterState();

            // First and smallest blast ring: a 3-pixel hollow box with no motion that lasts 0.1 s.
            pgen.Actor = JBJGame.Game.actor_particles_static_hollowbox_3;
            pgen.VelocityDeviation = 0;
            pgen.Velocity = 0;
            pgen.StartAngle = 0;
            pgen.StopAngle = 0;

            pgen.ParticleDuration = TimeSpan.FromSeconds(0.1);
            pgen.ParticleDurationDeviation = TimeSpan.FromSeconds(0);

            pgen.Decceleration = 1f;
            pgen.SpawnDeviationX = JBJGame.SRC_GRAPHICS_SCALE;
            pgen.SpawnDeviationY = 0;
            pgen.Gravity = 0;
            pgen.GravityY = 0;
            pgen.Tint = JBJGame.palette[7];

            pgen.ScaleXDeviation = 0;
            // ScaleX is not assigned in this block, so the amount is taken from the fresh state's
            // default, giving 1 - ScaleX as the tween. If the default were 1, the amount would be
            // 0.
            pgen.ScaleXTweenAmount = 0 - (pgen.ScaleX - 1);
            pgen.ScaleYDeviation = 0;
            pgen.ScaleYTweenAmount = 0 - (pgen.ScaleY - 1);

            pgen.Rotation = 0;
            // Random starting rotation over a full circle, followed by one extra 360-degree turn.
            // Opacity fades from 0.33 to 0.
            pgen.RotationDeviation = 360;
            pgen.RotationTweenAmount = 360;
            pgen.Opacity = 0.33f;
            pgen.OpacityDeviation = 0;
            pgen.OpacityTweenAmount = -0.33f;

            pgen.TweenAlgorithm = Tween.SmoothEaseIn;

            emitter_shotgun_blast_1 = pgen;

            pgen = new ParticleEmitterState();

            // Second ring: a 6-pixel box lasting 0.2 s. Otherwise it matches the first, except the
            // -360 rotation tween spins it the other way.
            pgen.Actor = JBJGame.Game.actor_particles_static_hollowbox_6;
            pgen.VelocityDeviation = 0;
            pgen.Velocity = 0;
            pgen.StartAngle = 0;
            pgen.StopAngle = 0;

            pgen.ParticleDuration = TimeSpan.FromSeconds(0.2);
            pgen.ParticleDurationDeviation = TimeSpan.FromSeconds(0);

            pgen.Decceleration = 1f;
            pgen.SpawnDeviationX = JBJGame.SRC_GRAPHICS_SCALE;
            pgen.SpawnDeviationY = 0;
            pgen.Gravity = 0;
            pgen.GravityY = 0;
            pgen.Tint = JBJGame.palette[7];

            pgen.ScaleXDeviation = 0;
            pgen.ScaleXTweenAmount = 0 - (pgen.ScaleX - 1);
            pgen.ScaleYDeviation = 0;
            pgen.ScaleYTweenAmount = 0 - (pgen.ScaleY - 1);

            pgen.Rotation = 0;
            pgen.RotationDeviation = 360;
            pgen.RotationTweenAmount = -360;
            pgen.Opacity = 0.33f;
            pgen.OpacityDeviation = 0;
            pgen.OpacityTweenAmount = -0.33f;

            pgen.TweenAlgorithm = Tween.SmoothEaseIn;

            emitter_shotgun_blast_2 = pgen;

            pgen = new ParticleEmitterState();

            // Third ring: a 14-pixel box lasting 0.4 s, spinning the same way as the first. Each
            // ring doubles the lifetime of the one before.
            pgen.Actor = JBJGame.Game.actor_particles_static_hollowbox_14;
            pgen.VelocityDeviation = 0;
            pgen.Velocity = 0;
            pgen.StartAngle = 0;
            pgen.StopAngle = 0;

            pgen.ParticleDuration = TimeSpan.FromSeconds(0.4);
            pgen.ParticleDurationDeviation = TimeSpan.FromSeconds(0);

            pgen.Decceleration = 1f;
            pgen.SpawnDeviationX = JBJGame.SRC_GRAPHICS_SCALE;
            pgen.SpawnDeviationY = 0;
            pgen.Gravity = 0;
            pgen.GravityY = 0;
            pgen.Tint = JBJGame.palette[7];

            pgen.ScaleXDeviation = 0;
            pgen.ScaleXTweenAmount = 0 - (pgen.ScaleX - 1);
            pgen.ScaleYDeviation = 0;
            pgen.ScaleYTweenAmount = 0 - (pgen.ScaleY - 1);

            pgen.Rotation = 0;
            pgen.RotationDeviation = 360;
            pgen.RotationTweenAmount = 360;
            pgen.Opacity = 0.33f;
            pgen.OpacityDeviation = 0;
            pgen.OpacityTweenAmount = -0.33f;

            pgen.TweenAlgorithm = Tween.SmoothEaseIn;

            emitter_shotgun_blast_3 = pgen;

            pgen = new ParticleEmitterState();

            // Pellets: all fly at angle 0. Speed is 4 scale units with deviation 2, so speeds
            // range from about 2 to 6 units.
            pgen.Actor = JBJGame.Game.actor_particles_static_square_2;
            pgen.VelocityDeviation = JBJGame.SRC_GRAPHICS_SCALE * 2;
            pgen.Velocity = JBJGame.SRC_GRAPHICS_SCALE * 4;
            pgen.StartAngle = 0;
            pgen.StopAngle = 0;

            pgen.ParticleDuration = TimeSpan.FromSeconds(0.3);
            pgen.ParticleDurationDeviation = TimeSpan.FromSeconds(0.1);
            pgen.TweenAlgorithm = Tween.SineEaseOut;
            pgen.Decceleration = 0.99f;
            pgen.SpawnDeviationX = JBJGame.SRC_GRAPHICS_SCALE * 4;
            pgen.SpawnDeviationY = JBJGame.SRC_GRAPHICS_SCALE * 6;
            pgen.Gravity = 0;
            pgen.GravityY = 0;
            pgen.Tint = JBJGame.palette[7];
            // Opacity starts at 0.75 with 0.25 deviation and falls by 0.5 over the particle's
            // life.
            pgen.Opacity = 0.75f;
            pgen.OpacityDeviation = 0.25f;
            pgen.OpacityTweenAmount = -0.5f;

            emitter_shotgun_pellets = pgen;

            pgen = new ParticleEmitterState();

            // Smoke: 1-pixel squares that drift slowly in every direction under light gravity of
            // 0.05. Lifetime is 750 ms with 500 ms deviation.
            pgen.Actor = JBJGame.Game.actor_particles_static_square_1;
            pgen.VelocityDeviation = 0.5f;
            pgen.Velocity = 0.75f;
            pgen.Decceleration = 0.975f;
            pgen.StartAngle = 0;
            pgen.StopAngle = 360;

            pgen.SpawnDeviationX = JBJGame.SRC_GRAPHICS_SCALE * 3;
            pgen.SpawnDeviationY = JBJGame.SRC_GRAPHICS_SCALE * 3;
            pgen.ParticleDuration = TimeSpan.FromMilliseconds(750);
            pgen.ParticleDurationDeviation = TimeSpan.FromMilliseconds(500);
            pgen.TweenAlgorithm = Tween.SmoothEaseOut;
            pgen.SpawnRadiusX = 0;
            pgen.SpawnRadiusY = 0;
            pgen.Gravity = 0.05f;
            pgen.GravityY = -1; // Smoke flies up
            pgen.Tint = JBJGame.color_light;
            emitter_shotgun_smoke = pgen;

            // Explosion ash
            pgen = new ParticleEmitterState();

            // Ash: motionless particles scattered 32 scale units on each axis.
            pgen.Actor = JBJGame.Game.actor_particles_static_square_2;
            pgen.VelocityDeviation = 0;
            pgen.Velocity = 0;
            pgen.StartAngle = 0;
            pgen.StopAngle = 0;

            pgen.ParticleDuration = TimeSpan.FromSeconds(0.5);
            pgen.ParticleDurationDeviation = TimeSpan.FromSeconds(0.25);

            pgen.Decceleration = 1f;
            pgen.SpawnDeviationX = JBJGame.SRC_GRAPHICS_SCALE * 32;
            pgen.SpawnDeviationY = JBJGame.SRC_GRAPHICS_SCALE * 32;
            // Gravity 1.01 with GravityY -0.1, so the ash gets its motion from gravity rather than
            // from a launch speed.
            pgen.Gravity = 1.01f;
            pgen.GravityY = -0.1f;
            pgen.Tint = JBJGame.palette[0];

            // Both axes get a 0.5 scale deviation, a modulation call with (0.1, 1) and a positive
            // tween: 3 on X and 4 on Y. Each particle therefore grows and stretches more
            // vertically than horizontally.
            pgen.ScaleXDeviation = 0.5f;
            pgen.ScaleXTweenAmount = 3;
            pgen.ModulateScaleX(0.1f, 1);
            pgen.ScaleYDeviation = 0.5f;
            pgen.ModulateScaleY(0.1f, 1);
            pgen.ScaleYTweenAmount = 4;

            pgen.Rotation = 0;
            pgen.RotationDeviation = 0;
            // Opacity fades from 0.75 to 0.25 under a SmoothEaseIn tween.
            pgen.Opacity = 0.75f;
            pgen.OpacityDeviation = 0;
            pgen.OpacityTweenAmount = -0.5f;

            pgen.TweenAlgorithm = Tween.SmoothEaseIn;

            emitter_explosion_ash = pgen;
            #endregion
        }

        /// <summary>
        /// Returns a fresh state on each call, so the five teleport entries never share settings.
        /// Tint is left unset for callers to assign. Particles start on a ring four grid cells
        /// wide, and both velocity axes are reversed.
        /// </summary>
        static ParticleEmitterState TeleportParticleGeneratorIn(Actor actor)
        {
            return new ParticleEmitterState
            {
                Actor = actor,
                VelocityDeviation = 0,
                Velocity = JBJGame.SRC_GRAPHICS_SCALE,
                StartAngle = 0,
                StopAngle = 360,
                ParticleDuration = TimeSpan.FromSeconds(.6f),
                ParticleDurationDeviation = TimeSpan.FromSeconds(0.2),
                SpawnDeviationX = 0,
                SpawnDeviationY = 0,
                SpawnRadiusX = ArcadeGame.GRID_SIZE * 4,
                SpawnRadiusY = ArcadeGame.GRID_SIZE * 4,
                ReverseVelocityX = true,
                ReverseVelocityY = true,
                Gravity = 0,
                Decceleration = 1.05f
            };
        }
        #endregion
    }
}
