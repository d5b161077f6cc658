/*
 * Shows one HUD banner at a time. Display renders the text into a shared off-screen image and
 * shows it with a pulsing opacity tween, and update counts n_frames down, after which FadeOut
 * tweens the opacity to zero. Requests carry a priority where lower numbers win, and
 * current_priority is int.MaxValue whenever nothing holds the banner, so any request is then
 * accepted. Display switches updates on and TweenAction switches them off once the countdown has
 * ended. When the HUD scanner reports impact interference, drawing goes through the impact shader
 * instead of the plain sprite path.
 */
using System;
using System.Linq;
using com.alremex.meat;
using com.alremex.meat.gameutil;
using com.alremex.generic;
using com.galvetia.genericarcade;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace com.alremex.jbj
{
	public class Message : Sprite 
	{
		/// <summary>
		/// Index of x in loc.
		/// </summary>
		private const int HORIZONTAL = 0;

		/// <summary>
		/// Shared by all instances and replaced by each constructor; Clear and Render draw into it.
		/// </summary>
		public static Image image_message;
		
		/// <summary>
		/// Loaded once and reused by later instances.
		/// </summary>
		private static GraphicalFont font_messages;
		private Tween tween;
		private Tween tween_fade;
		private int countdown;
		private DrawableGraphicalText dtext_messages;
		private ParagraphFormat format_messages;
		private Sprite sprite_message;
		/// <summary>
		/// int.MaxValue means idle; Display rejects any priority that is numerically greater than
		/// this.
		/// </summary>
		private int current_priority = int.MaxValue;
		
		public Message ()
		{			
			// The tint cycles between the light and mid colours over 30 frames.
			ColorTween color_tween = new ColorTween (JBJGame.color_light, JBJGame.color_mid, 30, new Tween.TweenAlgorithm (Tween.SmoothEaseInOut));
			this.TweenColor (color_tween);
			// Sized at the game width divided by the graphics scale and 12 high; the actor below
			// is scaled back up by SRC_GRAPHICS_SCALE, so the banner spans the full game width.
			Message.image_message = Movie.CreateImage((MenuMovie.GameWidth / JBJGame.SRC_GRAPHICS_SCALE), 12);
			
			if (Message.font_messages == null) {
				Message.font_messages = new GraphicalFont ("/jbjmsg8px.gfnt");
			}
			this.format_messages = new ParagraphFormat (-2, 0, 2, int.MaxValue);
			this.dtext_messages = new DrawableGraphicalText (Message.font_messages, this.format_messages, "this is a test message", null);
			this.sprite_message = new Sprite ( new Actor (this.dtext_messages));
			// Centres the text horizontally within the image.
			this.sprite_message.loc [HORIZONTAL] = Message.image_message.Width / 2;
			this.sprite_message.Top = 0;
			
			this.Actor = new Actor (Message.image_message);
			this.Actor.Scale = JBJGame.SRC_GRAPHICS_SCALE;
			
			loc [HORIZONTAL] = MenuMovie.GameWidth / 2;
			// Sits one grid cell below the HUD.
			this.Top = JBJGame.Game.Hud.Bounds.Height + ArcadeGame.GRID_SIZE;			
			this.Hide ();
				
			// Pulse tween between opacity 1 and 0.3 over 10 frames that reverses indefinitely, and
			// TweenAction receives its actions.
			tween = new Tween (1, 0.3f, 10, new Tween.TweenAlgorithm (Tween.Delayed10SmoothEaseOut));
			tween.Action = Actions.Reverse;
			tween.MaxIterations = int.MaxValue;
			this.TweenOpacity (tween);
			tween.ActionsDelegate = TweenAction;
			
			// The fade tween runs once and stops; FadeOut sets its start to the current opacity.
			tween_fade = new Tween (1,0f, 30, new Tween.TweenAlgorithm (Tween.SmoothEaseOut));
			tween_fade.Action = Actions.Stop;
			tween_fade.MaxIterations = 1;

			// No updates until Display turns them on.
			this.setFlag (UPDATE, false);
			this.Render ();
		}
		
		public override bool update ()
		{
			// The countdown only runs for positive values below int.MaxValue, so n_frames of
			// int.MaxValue keeps a message until it is replaced, faded or hidden; reaching zero
			// starts the fade.
			if (countdown > 0 && countdown < int.MaxValue) {
				this.countdown--;
				if (this.countdown == 0) {
					this.FadeOut ();
				}
			}
			return base.update ();
		}
		
		public void FadeOut () {
			// Releases the priority, so a Display of any priority is accepted while the fade runs.
			this.current_priority = int.MaxValue;
			// Starting from the current opacity avoids a jump in brightness in the middle of a
			// pulse.
			this.tween_fade.Start = this.Opacity; 
			this.tween_fade.Reset ();
			this.tween_fade.MaxIterations = 1;
			this.TweenOpacity (this.tween_fade);
		}
		
		public void Display (string message, int n_frames, int priority)
		{
			// An equal priority replaces the current message and a higher number is dropped; with
			// priority 2 showing, requests at 1 and 2 replace it and one at 3 is ignored.
			if (priority > this.current_priority) {
				return;
			}
			this.current_priority = priority;
			//reset the tween back to full effect, resetting it to original starting point
			//subsequent text inputs retain the original tween
			this.TweenOpacity (this.tween);
			this.tween.CurrentFrame = this.tween.Duration - 1;
			this.tween.Reset ();		
			this.dtext_messages.Text = message;
			// The image is cleared to transparent before re-rendering, so old text does not show
			// through.
			this.Clear ();
			this.Render ();
			this.show ();
			this.tween.Reset ();
			this.countdown = n_frames;
			this.setFlag (UPDATE, true);
		}
		
		public void Hide ()
		{
			// A zero countdown means update will not start a fade.
			this.countdown = 0;
			this.current_priority = int.MaxValue;
			this.hide ();
		}
		
		private void Clear () 
		{
			Graphics g = Message.image_message.Graphics;
			g.Color = MEATColor.Transparent;
			g.Clear ();
		}
		
		private void Render ()
		{
			Graphics g = Message.image_message.Graphics;
			g.BeginRendering ();
			this.sprite_message.draw (0, 0, g);
			g.EndRendering ();
		}
		
		public void TweenAction (Actions action)
		{	
			//after fading in, then fading out completley, then hide this sprite from all updates and draw renders
			if (this.countdown <= 0 && action == Actions.Wrap) {
				this.hide ();
				this.setFlag (UPDATE, false);
			}
		}

		public override bool drawToScreen (float h, float v, Graphics g)
		{
			// Impact interference of zero or less uses the normal draw; positive values go through
			// the shader.
			if (JBJGame.Game.Hud.Scanner.ImpactInterference <= 0) {
				return base.drawToScreen (h, v, g);
			}
			return this.RenderWithImpactShader (h, v, g);
		}

		private bool RenderWithImpactShader (float fh, float fv, Graphics g)
		{
			com.alremex.meat.platform.xna.XnaGraphics gx = g as com.alremex.meat.platform.xna.XnaGraphics;
			com.alremex.meat.platform.xna.XnaPlatform platform = (com.alremex.meat.platform.xna.XnaPlatform) MEAT.Platform;

			// Ends the caller's batch so an immediate-mode batch with the effect can run, and the
			// normal batch is reopened before returning.
			g.EndRendering ();
			float speed = JBJGame.Game.Hud.Scanner.ImpactInterference;
			// Interference is positive here, so these divisions are by a nonzero value. With width
			// 200 and interference 10, sample_size_x is 200 / 5 = 40, brightness is 1 + 10/50 =
			// 1.2 and target is 1 + 1/10 = 1.1, so stronger interference shrinks the sample sizes
			// and raises brightness.
			float sample_size_x = (float) ((float) this.Bounds.Width / (speed / 2));
			float sample_size_y = (float) ((float) this.Bounds.Height / (speed / 2));
			
			float noise = 0;
			float brightness = 1f + speed / 50;
			float target = 1f + (1 / speed);
			
			Effect effect = Scanner.shader_impact;
			effect.Parameters ["sample_size_x"].SetValue (sample_size_x);
			effect.Parameters ["sample_size_y"].SetValue (sample_size_y);
			effect.Parameters ["ux"].SetValue (0f);
			effect.Parameters ["uy"].SetValue (0f);
			effect.Parameters ["uw"].SetValue (1f);
			effect.Parameters ["uh"].SetValue (1f);
			effect.Parameters ["tx"].SetValue (0f);
			effect.Parameters ["ty"].SetValue (0f);
			effect.Parameters ["tw"].SetValue (1f);
			effect.Parameters ["th"].SetValue (1f);
			// A fresh random seed on each draw.
			effect.Parameters ["seed"].SetValue (Movie.randRangeFloat (512));
			effect.Parameters ["alpha"].SetValue (this.Opacity);
			effect.Parameters ["randomize"].SetValue (true);
			effect.Parameters ["invert"].SetValue (false);
			effect.Parameters ["brightness"].SetValue (brightness);
			effect.Parameters ["noise"].SetValue (noise);
			effect.Parameters ["target"].SetValue (target);

			com.alremex.meat.MEATColor color = this.Tint;
			// Tint channels are passed as fractions from 0 to 1.
			effect.Parameters ["tint_red"].SetValue (color.RedValue / 255f);
			effect.Parameters ["tint_green"].SetValue (color.GreenValue / 255f);
			effect.Parameters ["tint_blue"].SetValue (color.BlueValue / 255f);
			
			// Immediate sort mode makes the applied pass affect the draw that follows.
			gx.SpriteBatch.Begin (SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, null, gx.RasterizerStateClipped, null);
			effect.CurrentTechnique.Passes [0].Apply ();
			
			base.drawToScreen (fh, fv, g);
			gx.EndRendering ();
			gx.BeginRendering ();
			return true;
		}
	}
}
