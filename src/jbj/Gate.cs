/*
 * Plays the arrival and departure effects of the sprite that a Warpgate owns. Warpgate calls
 * TeleportIn once. That call emits particle bursts, hides the sprite and starts a timed-event
 * chain through timerEvent, which builds tweens, adds arrival particles and finally clears
 * IsAppearing. drawToScreen chooses its path from the flags: while appearing, the tweens drive the
 * static teleport effect, and while teleporting, the static collision effect blinks and fades the
 * sprite.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using com.alremex.meat;
using com.alremex.meat.platform.xna;
using com.alremex.meat.particles;
using com.galvetia.genericarcade;

namespace com.alremex.jbj
{
	public class Gate : Sprite
	{
		/// <summary>
		/// timerEvent acts only on ids 1, 3, 5 and 7; the other ids reach no case and do nothing.
		/// </summary>
		public const byte EVENT_TELEPORTED_IN = 1;
		public const byte EVENT_TELEPORTED_OUT = 2;

		public const byte EVENT_TELEPORT_IN = 3;
		public const byte EVENT_TELEPORT_OUT = 4;

		public const byte EVENT_TELEPORT_SHADER_IN = 5;
		public const byte EVENT_TELEPORT_PARTICLES_OUT = 6;
		public const byte EVENT_TELEPORT_PARTICLES_IN = 7;
		public const byte EVENT_TELEPORT_EXPLOSION_OUT = 8;

		/// <summary>
		/// Both effects are static, so every Gate shares them, and any parameter a draw leaves
		/// unset keeps the value the previous draw gave it.
		/// </summary>
		private static Effect shader_appear;
		private static Effect shader_active;

		/// <summary>
		/// Set by Warpgate when the player enters; cleared by RenderWithActiveShader once
		/// active_timer reaches active_timer_max.
		/// </summary>
		public bool IsTeleporting { get; set; }
		public bool IsAppearing { get; set; }
		public bool IsActivated { get; set; } // Runs once after first appearance

		private int active_timer;
		private int active_timer_max;

		/// <summary>
		/// Counts appear-shader draws; its parity and multiples of 4 select the randomize and
		/// invert flags.
		/// </summary>
		private int appear_counter; 

		private Tween tween_sampler;
		private Tween tween_target;
		private Tween tween_alpha;

		private Warpgate parent;

		/// <summary>
		/// Loads both effects through the XNA content manager on first use of Gate, so
		/// MEAT.Platform must already be an XnaPlatform.
		/// </summary>
		static Gate ()
		{
			XnaPlatform p = (XnaPlatform) MEAT.Platform;
			Gate.shader_active = p.Game.Content.Load<Effect> ("collision");
			Gate.shader_appear = p.Game.Content.Load<Effect> ("teleport");
		}

		/// <summary>
		/// The sprite starts hidden, and drawToScreen draws nothing until IsActivated is set.
		/// </summary>
		public Gate (Warpgate parent) : base (JBJGame.Game.actor_warpgate)
		{
			active_timer = 0;
			appear_counter = 0;
			active_timer_max = JBJGame.Game.ScaleDurationForFrameRate (160);
			this.parent = parent;

			hide();
		}

		/// <summary>
		/// The arrival chain runs as follows: TeleportIn schedules event 5 after 12, event 5 builds
		/// the tweens and schedules 7 after 24, and event 7 adds particles and schedules 1 after
		/// 92, which ends the appearance.
		/// </summary>
		public override void timerEvent (byte id)
		{
			switch (id) {
			case Gate.EVENT_TELEPORTED_IN:
				IsAppearing = false;
				JBJGame.Game.Message.Display ("^enter warp gate^",int.MaxValue,0);
				break;
			case Gate.EVENT_TELEPORT_IN:
				this.TeleportIn ();
				break;
			case Gate.EVENT_TELEPORT_SHADER_IN:
				this.TeleportShaderIn ();
				break;
			case Gate.EVENT_TELEPORT_PARTICLES_IN:
				this.TeleportParticlesIn ();
				setTimedEvent (92, Gate.EVENT_TELEPORTED_IN);
				break;
			}
		}

		///<summary>
		/// Renders the gate sprite.
		/// If no shader effect is running, draws the sprite in standard way.
		/// If dynamic shader effect is in progress, draws the sprite by using that shader.
		/// The dynamic shaders are:
		///  RenderWithAppearShader: A sprite that is gradually sampled bigger over the target colour until covering the whole thing.
		///  RenderWithActiveShader: Shader that makes sprite black and blinks between white.
		///</summary>
		///<returns>True if sprite is partially visible, false is completely invisible</returns>
		///<param name="h">The horizontal draw offset</param>
		///<param name="v">The vertical draw offset.</param>
		///<param name="g">the output Graphics interface.</param>
		public override bool drawToScreen (float h, float v, Graphics g) 
		{
			// The blink takes priority over the appear effect; before activation nothing is drawn,
			// but true is still returned.
			if (this.IsTeleporting) {
				return this.RenderWithActiveShader (h, v, g);
			} else if (this.IsAppearing) {
				return this.RenderWithAppearShader (h, v, g);
			} else if (!IsActivated) {
				return true;
			}

			return base.drawToScreen (h, v, g);
		}
			
		private bool RenderWithAppearShader (float h, float v, Graphics g)
		{
			float sample_size_hlsl_scale;
			float sample_size;

			// Each read steps its tween, so the three chains advance once per draw.
			sample_size_hlsl_scale = (float) tween_sampler.NextValue;
			float target_hlsl_scale = (float) tween_target.NextValue;
			float alpha_hlsl_scale = (float) tween_alpha.NextValue;

			appear_counter++;

			sample_size = (int) sample_size_hlsl_scale;

			XnaGraphics g2 = g as XnaGraphics;
			XnaPlatform xp = (XnaPlatform) MEAT.Platform;

			// The current batch is ended because the effect must be bound in a batch of its own.
			g.EndRendering ();

			float clip_x, clip_y, clip_w, clip_h;
			(Actor.Anim [Actor.Frame] as DrawableImage).HLSLClip (out clip_x, out clip_y, out clip_w, out clip_h);

			// ux to uh hold the clip rectangle that HLSLClip gives for the current animation
			// frame, limiting sampling to that frame.
			Gate.shader_appear.Parameters ["sample_size"].SetValue ((float) sample_size);
			Gate.shader_appear.Parameters ["ux"].SetValue (clip_x);
			Gate.shader_appear.Parameters ["uy"].SetValue (clip_y);
			Gate.shader_appear.Parameters ["uw"].SetValue (clip_w);
			Gate.shader_appear.Parameters ["uh"].SetValue (clip_h);
			Gate.shader_appear.Parameters ["tx"].SetValue (0.25f);
			Gate.shader_appear.Parameters ["ty"].SetValue (0.5f);
			Gate.shader_appear.Parameters ["tw"].SetValue (0.5f);
			Gate.shader_appear.Parameters ["th"].SetValue (0.5f);
			Gate.shader_appear.Parameters ["seed"].SetValue (Movie.randRangeFloat (512f));
			Gate.shader_appear.Parameters ["alpha"].SetValue (alpha_hlsl_scale);

			// Invert flashes on every fourth draw while the unrounded sampler value is at or below
			// 23: counter 8 at 22.4 inverts, counter 9 does not.
			if (sample_size_hlsl_scale <= 23 && 
				appear_counter % 4 == 0) {
				Gate.shader_appear.Parameters ["invert"].SetValue (true);
			} else {
				Gate.shader_appear.Parameters ["invert"].SetValue (false);
			}
			if (appear_counter % 2 == 0) {
				Gate.shader_appear.Parameters ["randomize"].SetValue (false);
			} else {
				Gate.shader_appear.Parameters ["randomize"].SetValue (true);
			}

			Gate.shader_appear.Parameters ["target"].SetValue (target_hlsl_scale);

			// Immediate sort mode makes the pass applied just below hold for the draw that
			// follows, instead of deferring drawing to End.
			g2.SpriteBatch.Begin (SpriteSortMode.Immediate, 
				BlendState.AlphaBlend, 
				SamplerState.PointClamp, 
				null, 
				g2.RasterizerState,
				null,
				null);

			Gate.shader_appear.CurrentTechnique.Passes[0].Apply ();

			bool ret = base.drawToScreen (h, v, g);

			g2.EndRendering ();
			g2.BeginRendering ();

			return ret;
		}

		private bool RenderWithActiveShader (float h, float v, Graphics g)
		{

			XnaGraphics g2 = g as XnaGraphics;
			XnaPlatform xp = (XnaPlatform) MEAT.Platform;

			g.EndRendering ();

			Gate.shader_active.Parameters ["alpha"].SetValue (1f);
			Gate.shader_active.Parameters ["deathframe"].SetValue (0f);

			// Draws 0 and 1 are full brightness and leave invert as the previous draw set it.
			// Before draw 80, draws where active_timer % 4 is 0 or 1 go black and inverted, so
			// draws 4 and 5 blink while 6 and 7 fade.
			switch (active_timer) {
			case 0:
			case 1:
				Gate.shader_active.Parameters ["brightness"].SetValue(1f);
				break;
			default:
				if (active_timer % 4 <= 1 && active_timer < 80) {
					Gate.shader_active.Parameters ["brightness"].SetValue (0f);
					Gate.shader_active.Parameters ["invert"].SetValue (1f);
				} else {
					Gate.shader_active.Parameters ["invert"].SetValue(0f);
					// Brightness falls from 1 by 1.1 times the elapsed fraction; with a maximum of
					// 160, draw 120 gives 1 - 0.75 * 1.1 = 0.175, and the value goes below zero
					// from draw 146.
					Gate.shader_active.Parameters ["brightness"].SetValue (1 - (((float) active_timer / active_timer_max) * 1.1f));
				}
				break;
			}

			g2.SpriteBatch.Begin (SpriteSortMode.Immediate, 
				BlendState.AlphaBlend, 
				SamplerState.PointClamp, 
				null, 
				g2.RasterizerState,
				null,
				null);

			Gate.shader_active.CurrentTechnique.Passes[0].Apply ();

			bool ret = base.drawToScreen (h, v, g);

			// The counter advances after drawing, and IsTeleporting clears only when the counter
			// equals active_timer_max exactly, so the last faded draw uses max - 1.
			active_timer++;
			if (active_timer == active_timer_max) {
				IsTeleporting = false;
			}

			g2.EndRendering ();
			g2.BeginRendering ();

			return ret;
		}
			
		/// <summary>
		/// Spawns five bursts at the parent Warpgate's location, mixing two particle actors and
		/// three tints. It then hides the sprite and flags it as appearing, so drawToScreen takes
		/// the appear path once the sprite is shown again.
		/// </summary>
		public void TeleportIn() {

			ParticleEmitterState pgs;

			pgs = TeleportParticleGeneratorIn (JBJGame.Game.actor_particles_static_square_6);
			pgs.Tint = JBJGame.color_light;
			Explosions.particles_optimised.EmitParticles (pgs, parent.loc [0], parent.loc [1], 2, 30);
			pgs = TeleportParticleGeneratorIn (JBJGame.Game.actor_particles_static_square_6);
			pgs.Tint = JBJGame.color_mid_light;
			Explosions.particles_optimised.EmitParticles (pgs, parent.loc [0], parent.loc [1], 2, 30);
			pgs = TeleportParticleGeneratorIn (JBJGame.Game.actor_particles_static_square_6);
			pgs.Tint = JBJGame.color_mid;
			Explosions.particles_optimised.EmitParticles (pgs, parent.loc [0], parent.loc [1], 2, 30);
			pgs = TeleportParticleGeneratorIn (JBJGame.Game.actor_particles_static_square_4);
			pgs.Tint = JBJGame.color_mid_light;
			Explosions.particles_optimised.EmitParticles (pgs, parent.loc [0], parent.loc [1], 2, 30);
			pgs = TeleportParticleGeneratorIn (JBJGame.Game.actor_particles_static_square_4);
			pgs.Tint = JBJGame.color_light;
			Explosions.particles_optimised.EmitParticles (pgs, parent.loc [0], parent.loc [1], 2, 30);

			hide ();
			setTimedEvent (12, Gate.EVENT_TELEPORT_SHADER_IN);
			IsAppearing = true;
		}

		/// <summary>
		/// Particles start within a radius of four grid cells of the emit point, with velocity
		/// reversal set on both axes.
		/// </summary>
		private ParticleEmitterState TeleportParticleGeneratorIn (Actor actor) {
			return new ParticleEmitterState () {
				Actor = actor,
				VelocityDeviation = 0,
				Velocity = JBJGame.SRC_GRAPHICS_SCALE,
				StartAngle = 0,
				StopAngle = 360,
				ParticleDuration = TimeSpan.FromSeconds (0.5),
				ParticleDurationDeviation = TimeSpan.FromSeconds (0.2),
				Decceleration = 1.05f,
				SpawnDeviationX = 0,
				SpawnDeviationY = 0,
				SpawnRadiusX = ArcadeGame.GRID_SIZE * 4,
				SpawnRadiusY = ArcadeGame.GRID_SIZE * 4,
				ReverseVelocityX = true,
				ReverseVelocityY = true,
				Gravity = 0,
			};
		}

		/// <summary>
		/// Adds two zero-velocity flashes lasting a tenth of a second, scattered up to 48
		/// source-scale units from the parent location, first in the light tint and then in the mid
		/// tint.
		/// </summary>
		public void TeleportParticlesIn () {
			ParticleEmitterState pgs;

			pgs = new ParticleEmitterState () {
				Actor = JBJGame.Game.actor_particles_static_square_6,
				VelocityDeviation = 0,
				Velocity = 0,
				StartAngle = 0,
				StopAngle = 360,
				ParticleDuration = TimeSpan.FromSeconds (0.1),
				ParticleDurationDeviation = TimeSpan.FromSeconds (0d),
				TweenAlgorithm = Tween.SmoothEaseOut,
				Decceleration = 0,
				SpawnDeviationX = JBJGame.SRC_GRAPHICS_SCALE * 48,
				SpawnDeviationY = JBJGame.SRC_GRAPHICS_SCALE * 48,
				Gravity = 0,
				Tint = JBJGame.color_light
			};
			Explosions.particles_optimised.EmitParticles (pgs, parent.loc [0], parent.loc [1], 2, 30);

			pgs = new ParticleEmitterState () {
				Actor = JBJGame.Game.actor_particles_static_square_6,
				VelocityDeviation = 0,
				Velocity = 0,
				StartAngle = 0,
				StopAngle = 360,
				ParticleDuration = TimeSpan.FromSeconds (0.1),
				ParticleDurationDeviation = TimeSpan.FromSeconds (0d),
				TweenAlgorithm = Tween.SmoothEaseOut,
				Decceleration = 0,
				SpawnDeviationX = JBJGame.SRC_GRAPHICS_SCALE * 48,
				SpawnDeviationY = JBJGame.SRC_GRAPHICS_SCALE * 48,
				Gravity = 0,
				Tint = JBJGame.color_mid
			};
			Explosions.particles_optimised.EmitParticles (pgs, parent.loc [0], parent.loc [1], 2, 30);

		}

		/// <summary>
		/// Builds the three chains that RenderWithAppearShader reads once per draw. The target goes
		/// from 1 through 0.8, 0.5 and 0, with a brief rise to 0.1, then holds 0. The sampler grows
		/// from 2 to 24, and alpha fades in over 24 steps and then holds 1.
		/// </summary>
		public void TeleportShaderIn ()
		{
			show ();

			tween_target = new Tween (1d, 0.8f, 12, Tween.SmoothEaseInOut);
			tween_target.MaxIterations = 2;

			Tween t2;
			t2 = new Tween (1d, 0.5d, 12, Tween.SmoothEaseOut);
			t2.MaxIterations = 1;
			tween_target.NextTween = t2;

			Tween t3;
			t3 = new Tween (0.5d, 0d, 48, Tween.SmoothEaseInOut);
			t3.MaxIterations = 1;
			t2.NextTween = t3;

			Tween t4;
			t4 = new Tween (0d, 0.1f, 8, Tween.SmoothEaseInOut);
			t4.MaxIterations = 2;
			t3.NextTween = t4;

			Tween t5;
			t5 = new Tween (0d, 0d, 48, Tween.Linear);
			t5.MaxIterations = 1;
			t4.NextTween = t5;

			tween_sampler = new Tween(2d, 4d, 12, Tween.SmoothEaseInOut);
			tween_sampler.MaxIterations = 2;

			Tween t1;
			t1 = new Tween (2d, 24d, 60, Tween.SmoothEaseOut);
			t1.MaxIterations = 1;
			tween_sampler.NextTween = t1;

			Tween t2_a;
			t2_a = new Tween (24d, 22d, 16, Tween.SmoothEaseInOut);
			t2_a.MaxIterations = 1;
			t1.NextTween = t2_a;

			Tween t3_a;
			t3_a = new Tween (24d, 24d, 8, Tween.Linear);
			t3_a.MaxIterations = 1;
			t2_a.NextTween = t3_a;

			// t3_a links back to t2_a, so the sampler chain never ends: it keeps dipping from 24
			// to 22 and snapping back to 24.
			t3_a.NextTween = t2_a;

			tween_alpha = new Tween (0d, 1d, 24, Tween.SmoothEaseOut);
			tween_alpha.MaxIterations = 1;
			Tween t4_a;
			t4_a = new Tween (1d, 1d, 124, Tween.Linear);
			t4_a.MaxIterations = 1;
			tween_alpha.NextTween = t4_a;

			setTimedEvent (24, Gate.EVENT_TELEPORT_PARTICLES_IN);
		}
	}
}
