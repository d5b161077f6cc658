/*
 * Shows the game-over banner as two stacked sprites, an animated three-frame one over a flat
 * single frame, plus two permanent particle emitters that produce stretched copies of a fourth
 * frame at the same spot. One interference value drives the glitch look: it starts at 30 and a
 * tween brings it to 0, after which update() now and then starts a short random burst. On each
 * tick, UpdateParams turns that value into matching scale and opacity for both sprites and both
 * particle states, and GameOverSprite switches to a shader draw while the value is above zero.
 */
using System;
using com.alremex.generic;
using com.alremex.meat;
using com.alremex.meat.particles;
using com.alremex.meat.platform.xna;
using Keys = Microsoft.Xna.Framework.Input.Keys;
using XnaEffect = Microsoft.Xna.Framework.Graphics.Effect;
namespace com.alremex.jbj
{
    public class HudGameOver : Scene
    {
        private GameOverSprite sprite_gameover_anim, sprite_gameover_flat;
        /// <summary>
        /// Current glitch strength, read from tween_interference on each tick; 0 means a plain
        /// draw.
        /// </summary>
        private float interference;
        private Tween tween_interference;
        /// <summary>
        /// Kept so that UpdateParams can go on resizing the states the emitters emit from.
        /// </summary>
        private ParticleEmitterState pes_h, pes_v;

        public HudGameOver()
        {
            Image spriteImage = Movie.CreateImage("18px/gameover.png", false);
            // Three frames stacked vertically at 15-pixel steps; the flat frame at y 45 and the
            // particle frame at y 60 follow directly below them in the same sheet.
            Actor gameover = new Actor(spriteImage, 0, 0, 93, 15, 3, Directions.Vertical, int.MaxValue);
            gameover.FrameRate = 4;
            gameover.Scale = JBJGame.SRC_GRAPHICS_SCALE;
            sprite_gameover_anim = new GameOverSprite(this,gameover);
            sprite_gameover_anim.loc[0] = JBJGame.World.CameraMidX;
            sprite_gameover_anim.loc[1] = MenuMovie.GameHeight / 5 * 2;
            sprite_gameover_anim.Opacity = 0.8f;
            // Depth 100 for the animated banner and 0 for the flat one; the opacities set here are
            // overwritten by UpdateParams at the end of the constructor.
            addSprite(sprite_gameover_anim, 100);

            gameover = new Actor(spriteImage, 0, 15*3, 93, 15, 1);
            gameover.Scale = JBJGame.SRC_GRAPHICS_SCALE;
            sprite_gameover_flat = new GameOverSprite(this,gameover);
            sprite_gameover_flat.loc[0] = JBJGame.World.CameraMidX;
            sprite_gameover_flat.loc[1] = MenuMovie.GameHeight / 5 * 2;
            sprite_gameover_flat.Opacity = 0.5f;
            addSprite(sprite_gameover_flat, 0);

            // Opening decay from 30 to 0 over 90 steps, played once and then stopped, so
            // interference stays at 0 afterwards until RandomInterference starts a burst.
            tween_interference = new Tween(30, 0, 90, Tween.BounceEaseInOut);
            tween_interference.MaxIterations = 1;
            tween_interference.Action = Actions.Stop;

            Actor particle = new Actor(spriteImage, 0, 15*4, 93, 15, 1);
            InitEmitters(particle); 
            // Set by hand because no tween value has been read yet, so the first UpdateParams
            // already shows the full-strength state.
            interference = 30;
            UpdateParams();

        }

        /// <summary>
        /// Sets up two emitters at the banner's spot with zero velocity, so particles stay where
        /// they spawn and only stretch and fade. pes_v stretches each particle vertically and
        /// spreads spawns up and down by 15 source pixels; pes_h stretches horizontally and spreads
        /// them sideways by 9.
        /// </summary>
        private void InitEmitters(Actor particle)
        {
            ParticleEmitter emitter = Explosions.particles.RetrieveEmitter();
            emitter.IsPermanent = true;
            ParticleEmitterState pes = new ParticleEmitterState();
            pes.Actor = particle;
            pes.VelocityDeviation = 0;
            pes.Velocity = 0;
            pes.StartAngle = 0;
            pes.StopAngle = 0;
            pes.ParticleDuration = TimeSpan.FromSeconds(1);
            pes.ParticleDurationDeviation = TimeSpan.FromSeconds(0.25);
            pes.TweenAlgorithm = Tween.SmoothEaseIn;
            pes.Decceleration = 1.0f;
            pes.SpawnDeviationX = 0;
            pes.SpawnDeviationY = 0;
            pes.Gravity = 0;
            pes.ScaleYTweenAmount = 4;
            pes.ScaleXTweenAmount = 0.5f;
            pes.SpawnDeviationY = JBJGame.SRC_GRAPHICS_SCALE * 15;
            pes.Tint = JBJGame.color_mid_light;
            pes.Opacity = 0.3f;
            pes.OpacityDeviation = -0.3f;
            this.pes_v = pes;
            emitter.LocationX = JBJGame.World.CameraMidX;
            emitter.LocationY = sprite_gameover_flat.loc[1];
            emitter.EmitParticles(pes, 1, 1, int.MaxValue, 1);

            ParticleEmitter emitter2 = Explosions.particles.RetrieveEmitter();
            emitter2.IsPermanent = true;
            pes = new ParticleEmitterState();
            pes.Actor = particle;
            pes.VelocityDeviation = 0;
            pes.Velocity = 0;
            pes.StartAngle = 0;
            pes.StopAngle = 0;
            pes.ParticleDuration = TimeSpan.FromSeconds(1);
            pes.ParticleDurationDeviation = TimeSpan.FromSeconds(0.25);
            pes.TweenAlgorithm = Tween.SmoothEaseIn;
            pes.Decceleration = 1.0f;
            pes.SpawnDeviationX = 0;
            pes.SpawnDeviationY = 0;
            pes.Gravity = 0;
            pes.ScaleXTweenAmount = 4;
            pes.ScaleYTweenAmount = 0.5f;
            pes.SpawnDeviationX = JBJGame.SRC_GRAPHICS_SCALE * 9;
            pes.Tint = JBJGame.color_mid_light;
            pes.Opacity = 0.3f;
            pes.OpacityDeviation = -0.3f;
            this.pes_h = pes;
            emitter2.LocationX = JBJGame.World.CameraMidX;
            emitter2.LocationY = sprite_gameover_flat.loc[1];
            emitter2.EmitParticles(pes, 1, 1, int.MaxValue, 1);
        }

        /// <summary>
        /// Starts a new burst: the tween rises from 0 to Stop and, being set to reverse over two
        /// iterations, falls back to 0. When randRange(4) returns 1, the peak is 11 plus
        /// randRange(10) over 36 steps; otherwise the peak is randRange(10) and the duration is 8
        /// more than it, so a peak of 5 lasts 13.
        /// </summary>
        private void RandomInterference()
        {
            if(Movie.randRange(4) == 1)
            {
                tween_interference.Stop = 10 + 1 + Movie.randRange(10);
                tween_interference.Duration = 30 + 6;
            }
            else
            {
                tween_interference.Stop = Movie.randRange(10);
                tween_interference.Duration = 8 + (int)tween_interference.Stop;
            }
            tween_interference.Start = 0;
            tween_interference.Reset();
            tween_interference.MaxIterations = 2;
            tween_interference.Action = Actions.Reverse;
        }

        /// <summary>
        /// Maps interference linearly: at 0 the banner has scale 1 and opacity 1, at 15 scale 2.5
        /// and opacity 0.5, and at 30 scale 4 and opacity 0. Both sprites and both particle states
        /// take the same values, so they stay in step.
        /// </summary>
        private void UpdateParams()
        {
            sprite_gameover_anim.ScaleX = 1 + Interference/10;
            sprite_gameover_anim.ScaleY = sprite_gameover_anim.ScaleX;
            sprite_gameover_anim.Opacity = 1 - Interference / 30;
            sprite_gameover_flat.ScaleX = sprite_gameover_anim.ScaleX;
            sprite_gameover_flat.ScaleY = sprite_gameover_anim.ScaleX;
            sprite_gameover_flat.Opacity = sprite_gameover_anim.Opacity;
            pes_h.ScaleX = sprite_gameover_anim.ScaleX;
            pes_h.ScaleY = sprite_gameover_anim.ScaleY;
            pes_v.ScaleX = sprite_gameover_anim.ScaleX;
            pes_v.ScaleY = sprite_gameover_anim.ScaleY;
        }

        /// <summary>
        /// Reads the tween first so the burst check sees this tick's value. A new burst can start
        /// only while interference is 0, and then only when randRange(20) returns 0.
        /// </summary>
        public override bool update()
        {
            interference = (float)tween_interference.NextValue;
            if( Interference == 0 && Movie.randRange(20) == 0)
            {
                RandomInterference();
            }
            UpdateParams();
            return base.update();
        }


        public float Interference { get { return interference; } }
    }

    public class GameOverSprite : Sprite
    {
        HudGameOver parent;
        Tween tween;
        Tween tween_fade;
        int countdown;

        public GameOverSprite(HudGameOver parent, Actor actor)
        {
            this.parent = parent;
            Actor = actor;
            Actor.Scale = JBJGame.SRC_GRAPHICS_SCALE;
            // Opacity pulse between 1.0 and 0.3 over 10 steps, reversing with no practical end.
            tween = new Tween(1.0, 0.3f, 10, Tween.Delayed10SmoothEaseOut);
            tween.Action = Actions.Reverse;
            tween.MaxIterations = int.MaxValue;
            TweenOpacity(tween);
            tween_fade = new Tween(1.0, 0.0, 30, Tween.SmoothEaseOut);
            tween_fade.Action = Actions.Stop;
            tween_fade.MaxIterations = 1;
        }



        public override bool update()
        {
            return base.update();
        }

        /// <summary>
        /// Any interference above zero takes the shader path, which also keeps the divisions in
        /// RenderWithImpactShader away from zero.
        /// </summary>
        public override bool drawToScreen(float h, float v, Graphics g)
        {
            if(parent.Interference <= 0)
                return base.drawToScreen(h, v, g);
            return RenderWithImpactShader(h, v, g);
        }

        /// <summary>
        /// Ends the platform's current batch so it can begin its own SpriteBatch with the impact
        /// effect, draws the sprite through it, then ends and restarts normal rendering so later
        /// sprites draw as usual. glitch is three times interference: at interference 10, glitch is
        /// 30, the sample size is a fifteenth of the sprite's width and height, brightness is 1.6
        /// and target is about 1.033.
        /// </summary>
        private bool RenderWithImpactShader(float fh, float fv, Graphics g)
        {
            XnaGraphics xg = g as XnaGraphics;
            XnaPlatform p = (XnaPlatform)MEAT.Platform;

            g.EndRendering();
            float glitch = parent.Interference * 3;
            
            float rx = this.Bounds.Width / (glitch/2);
            float ry = this.Bounds.Height / (glitch / 2);

            float randomness = 0;
            float brightness = 1.0f + glitch / 50;
            float target = 1.0f + (1.0f / glitch);

            // The effect object is shared with Scanner, so every parameter is set again on each
            // draw.
            XnaEffect effect = Scanner.shader_impact;
            effect.Parameters["sample_size_x"].SetValue(rx);
            effect.Parameters["sample_size_y"].SetValue(ry);
            effect.Parameters["ux"].SetValue(0f);
            effect.Parameters["uy"].SetValue(0f);
            effect.Parameters["uw"].SetValue(1f);
            effect.Parameters["uh"].SetValue(1f);
            effect.Parameters["tx"].SetValue(0f);
            effect.Parameters["ty"].SetValue(0f);
            effect.Parameters["tw"].SetValue(1f);
            effect.Parameters["th"].SetValue(1f);
            effect.Parameters["seed"].SetValue(Movie.randRangeFloat(512));
            effect.Parameters["alpha"].SetValue(Opacity);
            effect.Parameters["randomize"].SetValue(true);
            effect.Parameters["invert"].SetValue(false);
            effect.Parameters["brightness"].SetValue(brightness);
            effect.Parameters["noise"].SetValue(randomness);
            effect.Parameters["target"].SetValue(target);
            MEATColor rgb = Tint;
            effect.Parameters["tint_red"].SetValue(1.0f);
            effect.Parameters["tint_green"].SetValue(1.0f);
            effect.Parameters["tint_blue"].SetValue(1.0f);

            // Immediate mode makes the effect pass applied just below take hold for the draw that
            // follows; point sampling keeps the pixels hard-edged.
            xg.SpriteBatch.Begin(
                    Microsoft.Xna.Framework.Graphics.SpriteSortMode.Immediate,
                    Microsoft.Xna.Framework.Graphics.BlendState.AlphaBlend,
                    Microsoft.Xna.Framework.Graphics.SamplerState.PointClamp,
                    null,
                    xg.RasterizerStateClipped,
                    null);
            effect.CurrentTechnique.Passes[0].Apply();
            

            base.drawToScreen(fh, fv, g);

            xg.EndRendering();
            xg.BeginRendering();
            
            return true;
        }
    }
}
