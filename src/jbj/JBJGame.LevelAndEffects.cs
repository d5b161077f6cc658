/*
 * Runs the level exit and entry transitions, the shader-based render path used while they play,
 * music selection, impact feedback, floating score digits and the pickup indicators and edge
 * detectors. InitStateExitLevel and EnterLevel set the state and build three chained tweens:
 * tween_target, tween_sampler and tween_alpha. drawToScreen sends the transition states to
 * RenderWithLevelTransformEffect. That method draws the scene into the back buffer, reads one
 * value from each chain per frame and draws the buffer through shader_teleport before drawing the
 * HUDs on top. UpdatePickupIndicators fills the Closest* properties that UpdatePickupDetectors
 * reads, so it must run first in each update.
 */
using System;
using com.alremex.meat;
using com.alremex.meat.platform.xna;
using com.alremex.generic;
using com.alremex.meat.gameutil;
using com.alremex.meat.motion;
using com.galvetia.genericarcade;

namespace com.alremex.jbj
{
	/**
	*	JBJGame
	*/
	public partial class JBJGame : ArcadeGame
	{
		/**
		*	InitStateExitLevel
		*/
		public void InitStateExitLevel()
		{
			// PlaySongAsFX forces music on at FX volume, so this jingle plays even when the player
			// has turned music off.
			PlaySongAsFX ( SONG_EXIT_LEVEL, 1 );
			
			detector_closest_ammo.kill ();
			detector_closest_health.kill ();
			detector_closest_rocket.kill ();
			State = STATE_EXIT_LEVEL;
			level_transform_counter = 0;
			setTimedEvent ( 148, 5 );
			stored_weapon = board.Weapon;
			// Sequence
			tween_target = new Tween ( 0, 0.1f, 8, Tween.SmoothEaseInOut );
			// tween_target supplies the shader's target value, one step per drawn frame. The chain
			// runs 0 to 0.1 over 8, a flat 0 for 48, 0 to 0.5 over 48, 0.5 to 1.0 over 12, then
			// 1.0 to 0.9 over 12 with two iterations.
			tween_target.MaxIterations = 1;
			Tween t1 = new Tween ( 0, 0, 48, Tween.Linear );
			t1.MaxIterations = 1;
			// t1 and t2 are reused as cursors. Each new Tween is hooked onto the current tail
			// through NextTween, so the two variables alternate down the chain instead of naming
			// fixed segments.
			tween_target.NextTween = t1;
			Tween t2 = new Tween ( 0, 0.5f, 48, Tween.SmoothEaseInOut );
			t2.MaxIterations = 1;
			t1.NextTween = t2;
			t1 = new Tween ( 0.5, 1.0, 12, Tween.SmoothEaseIn );
			t1.MaxIterations = 1;
			t2.NextTween = t1;
			t2 = new Tween ( 1.0, 0.9f, 12, Tween.SmoothEaseInOut );
			t2.MaxIterations = 2;
			t1.NextTween = t2;
			// Sampling
			tween_sampler = new Tween ( MenuMovie.GameWidth/2, GRID_SIZE*2, 16, Tween.SmoothEaseInOut);
			// tween_sampler supplies sample_size. RenderWithLevelTransformEffect skips the shader
			// only when this value equals MenuMovie.GameWidth exactly, and this chain starts at
			// half that width.
			tween_sampler.MaxIterations = 1;
			t1 = new Tween ( GRID_SIZE, MenuMovie.GameWidth/2, 8, Tween.Linear );
			t1.MaxIterations = 1;
			tween_sampler.NextTween = t1;
			t2 = new Tween ( MenuMovie.GameWidth/2, GRID_SIZE, 22, Tween.SmoothEaseInOut );
			t2.MaxIterations = 2;
			t1.NextTween = t2;
			t1 = new Tween ( GRID_SIZE, GRID_SIZE/6f, 48, Tween.SmoothEaseIn );
			t1.MaxIterations = 1;
			t2.NextTween = t1;
			t2 = new Tween ( GRID_SIZE/6f, GRID_SIZE/3f, 32, Tween.BackEaseInOut );
			t1.NextTween = t2;
			// Alpha
			tween_alpha = new Tween ( 1, 1, 116, Tween.Linear );
			// Alpha holds at 1 for 116 steps and then moves through two segments whose length is
			// N_PICKUPS.
			tween_alpha.MaxIterations = 1;
			t1 = new Tween ( 1, 0.25, N_PICKUPS, Tween.SmoothEaseIn );
			t1.MaxIterations = 1;
			tween_alpha.NextTween = t1;
			t2 = new Tween ( 0.25, 0.5, N_PICKUPS, Tween.BackEaseInOut );
			t1.NextTween = t2;
		}
		
		/**
		*	RemoveLevel
		*/
		private void RemoveLevel()
		{
			// Kills the world and the three parallax layers: mountains, plants and floor.
			world.kill ();
			plax_mountains.kill ();
			plax_plants.kill ();
			plax_floor.kill ();
		}
		
		/**
		*	InitStateLevelCompleteHud
		*/
		private void InitStateLevelCompleteHud()
		{
			// The two numbers grow with LevelRow. For LevelRow 4 they are 50+25*4 = 150 and
			// 10+(5+2)*4 = 38.
			hud_lc = new HudLevelComplete ( world.BabiesRemaining, 50+25*LevelRow, 10+(5+LevelRow/2)*LevelRow );
			addSprite ( hud_lc );
			hud_lc.observer = this;
			// In this state drawToScreen keeps using the transform render path, and PlayMainTheme
			// picks ambience.
			state = STATE_LEVEL_COMPLETE_HUD;
		}
		
		/**
		*	EnterLevel
		*/
		public void EnterLevel()
		{
			PlaySongAsFX ( SONG_ENTER_LEVEL, 1 );
			State = STATE_ENTER_LEVEL;
			level_transform_counter = 0;
			setTimedEvent ( 178, 3 );
			// Sequence
			tween_target = new Tween ( 1, 0.8f, 12, Tween.SmoothEaseInOut );
			// The entry chain runs 1 to 0.8 twice, 1 to 0.5 twice over N_PICKUPS, 1 to 0 over 12,
			// 0 to 0.1 twice over 8, and ends on a flat 0 for 48.
			tween_target.MaxIterations = 2;
			Tween s2 = new Tween ( 1, 0.5, N_PICKUPS, Tween.SmoothEaseIn );
			s2.MaxIterations = 2;
			tween_target.NextTween = s2;
			Tween s3 = new Tween ( 1, 0, 12, Tween.SmoothEaseInOut );
			s3.MaxIterations = 1;
			s2.NextTween = s3;
			Tween s4 = new Tween ( 0, 0.1f, 8, Tween.SmoothEaseInOut );
			s4.MaxIterations = 2;
			s3.NextTween = s4;
			Tween s5 = new Tween ( 0, 0, 48, Tween.Linear );
			s5.MaxIterations = 1;
			s4.NextTween = s5;
			// Sampling
			tween_sampler = new Tween ( 2, GRID_SIZE, 12, Tween.SmoothEaseInOut );
			// The last segment ends at MenuMovie.GameWidth. Once NextValue returns exactly that
			// width, the transform render path draws plainly, without the shader.
			tween_sampler.MaxIterations = 2;
			Tween t2 = new Tween ( GRID_SIZE, GRID_SIZE*2, PRIORITY_SAVIOR, Tween.SmoothEaseIn );
			t2.MaxIterations = 1;
			tween_sampler.NextTween = t2;
			Tween t3 = new Tween ( GRID_SIZE*2, GRID_SIZE, N_PICKUPS, Tween.SmoothEaseInOut );
			t3.MaxIterations = 2;
			t2.NextTween = t3;
			Tween t4 = new Tween ( GRID_SIZE*2, MenuMovie.GameWidth/18f, N_PICKUPS, Tween.SmoothEaseInOut );
			t4.MaxIterations = 1;
			t3.NextTween = t4;
			Tween t5 = new Tween ( MenuMovie.GameWidth/18f, MenuMovie.GameWidth, 22, Tween.SmoothEaseInOut );
			t5.MaxIterations = 1;
			t4.NextTween = t5;
			// Alpha
			tween_alpha = new Tween ( 0, 1, N_PICKUPS, Tween.SmoothEaseOut );
			// The scene fades in from alpha 0 to 1 over N_PICKUPS, then holds at 1 for 124 steps.
			tween_alpha.MaxIterations = 1;
			Tween a2 = new Tween ( 1, 1, 124, Tween.Linear );
			a2.MaxIterations = 1;
			tween_alpha.NextTween = a2;
		}
		
		/**
		*	PlayMainTheme
		*/
		public void PlayMainTheme()
		{
			// Only the three listed states change the track; in any other state this call does
			// nothing.
			switch ( State )
			{
				case STATE_IN_GAME:
				if ( World.AllEnemiesDestroyed )
				{
					PlaySongAsFX ( SONG_AMBIENCE, 0 ); // Safe zone - stop music
					break;
				}
				// The main theme is played with loop 1, while the baiter theme is played with loop
				// 0.
				if ( ! World.AttackWave.BaitersActive )
				{
					PlaySong ( SONG_MAIN_THEME, 1 );
				}
				else
				{
					PlaySong ( SONG_BAITER_THEME, 0 );
				}
				break;
				
				case STATE_UPGRADE_EQUPMENT:
				PlaySong ( SONG_UPGRADE_THEME, 0 );
				break;
				
				case STATE_LEVEL_COMPLETE_HUD:
				PlaySongAsFX ( SONG_AMBIENCE, 0 ); // Safe zone - stop music
				break;
			}
		}
		
		/**
		*	PlayBaiterTheme
		*/
		public void PlayBaiterTheme()
		{
			// Returning here stops the baiter theme from replacing the ambience that PlayMainTheme
			// picks once all enemies are gone.
			if ( World.AllEnemiesDestroyed ) return;
			
			PlaySong ( SONG_BAITER_THEME, 0 );
		}
		
		/// <summary>
		/// Both play methods write to the same MediaInterface, so each call overwrites the on flag
		/// and volume left by the other. This one forces music on and uses movie.FXVolume *
		/// SFX_VOLUME_GENERIC.
		/// </summary>
		public void PlaySongAsFX ( int i, int loop )
		{
			MEAT.Platform.MediaInterface.MusicOn = true;
			MEAT.Platform.MediaInterface.MusicVolume = movie.FXVolume * SFX_VOLUME_GENERIC;
			MEAT.Platform.MediaInterface.Play ( i, loop );
		}
		
		/// <summary>
		/// Follows the player's music on flag and music volume.
		/// </summary>
		public void PlaySong ( int i, int loop )
		{
			MEAT.Platform.MediaInterface.MusicOn = movie.MusicOn;
			MEAT.Platform.MediaInterface.MusicVolume = movie.MusicVolume;
			MEAT.Platform.MediaInterface.Play ( i, loop );
		}
		
		public override bool drawToScreen ( float h, float v, Graphics g_screen )
		{	
			// Every listed state, including the literal 12, is drawn entirely by
			// RenderWithLevelTransformEffect.
			switch ( state )
			{
				case STATE_ENTER_LEVEL:
				case STATE_EXIT_LEVEL:
				case STATE_LEVEL_COMPLETE_HUD:
				case 12:
				case STATE_UPGRADE_EQUPMENT:
				return RenderWithLevelTransformEffect ( h, v, g_screen );
			}
			
			// With BackBuffer set, the scene is drawn over a BgColor fill into graphics_backbuffer
			// and then copied to the screen in one DrawImage; otherwise it is drawn straight to
			// g_screen.
			if ( BackBuffer )
			{
				graphics_backbuffer.BeginRendering ();
				graphics_backbuffer.SetColor ( Game.BgColor );
				graphics_backbuffer.FillRect ( 0, 0, MenuMovie.GameWidth, MenuMovie.GameHeight );
				bool ret = base.drawToScreen ( h, v, graphics_backbuffer );
				graphics_backbuffer.EndRendering ();
				g_screen.DrawImage ( image_backbuffer, 0f, 0f, GameTIR.ORIGIN_LEFTTOP );
				return ret;
			}
			return base.drawToScreen ( h, v, g_screen );
		}
		
		/**
		*	RenderToBackBuffer
		*/
		private bool RenderToBackBuffer ( float h, float v )
		{
			// The BackBuffer flag is saved, forced on and restored at the end. The HUDs are hidden
			// while the scene is drawn, so they stay out of the buffer that the shader later
			// distorts. RenderWithLevelTransformEffect draws them afterwards, so hide and show
			// must bracket base.drawToScreen.
			bool flag_store = BackBuffer;
			BackBuffer = true;
			Hud.hide ();
			if ( hud_lc != null ) hud_lc.hide ();
			if ( upgrades != null ) upgrades.hide ();
			
			graphics_backbuffer.BeginRendering ();
			graphics_backbuffer.SetColor ( Game.BgColor );
			graphics_backbuffer.FillRect ( 0, 0, MenuMovie.GameWidth, MenuMovie.GameHeight );
			
			// Sets target to 0 and applies the pass before the scene is drawn into the buffer.
			shader_teleport.Parameters["target"].SetValue 
				( (float)0 );
			shader_teleport.CurrentTechnique.Passes[0].Apply();
			
			bool ret = base.drawToScreen ( h, v, graphics_backbuffer );
			graphics_backbuffer.EndRendering ();
			
			Hud.show ();
			if ( hud_lc != null ) hud_lc.show ();
			if ( upgrades != null ) upgrades.show ();
			
			BackBuffer = flag_store;
			return ret;
		}
		
		private bool RenderWithLevelTransformEffect ( float h, float v, Graphics g )
		{
			// The scene goes into image_backbuffer first; everything after this draws that image.
			// Each call reads NextValue once from each chain, so the tweens advance one step per
			// drawn frame.
			RenderToBackBuffer ( h, v );
			
			float sample_size = (float)tween_sampler.NextValue;
			float target = (float)tween_target.NextValue;
			float alpha = (float)tween_alpha.NextValue;
			
			// When this branch is taken, the frame is drawn without the shader and
			// level_transform_counter is left unchanged.
			if ( sample_size == MenuMovie.GameWidth )
			{
				return base.drawToScreen ( h, v, g );
			}
			
			// Only the counter's parity is used, below, so randomize flips every frame. On exit
			// the counter goes negative. In C#, -1 % 2 is -1, which is not 0, so the alternation
			// still holds.
			if ( state == STATE_ENTER_LEVEL )
			{
				++level_transform_counter;
			}
			else
			{
				--level_transform_counter;
			}
			
			// The cast truncates toward zero, so a sample_size of 37.8 reaches the shader as 37.
			float ss = (int)sample_size;
			shader_teleport.Parameters["sample_size"].SetValue 
				( ss );
			shader_teleport.Parameters["ux"].SetValue 
				( 0f );
			shader_teleport.Parameters["uy"].SetValue 
				( 0f );
			shader_teleport.Parameters["uw"].SetValue 
				( 1f );
			shader_teleport.Parameters["uh"].SetValue 
				( 1f );
			shader_teleport.Parameters["tx"].SetValue 
				( 0.25f );
			shader_teleport.Parameters["ty"].SetValue 
				( 0.5f );
			shader_teleport.Parameters["tw"].SetValue 
				( 0.5f );
			shader_teleport.Parameters["th"].SetValue 
				( 0.5f );
			// A fresh seed is drawn every frame from Movie.randRangeFloat(512).
			shader_teleport.Parameters["seed"].SetValue 
				( Movie.randRangeFloat(512) );
			shader_teleport.Parameters["alpha"].SetValue 
				( alpha );
			shader_teleport.Parameters["target"].SetValue 
				( target );
			shader_teleport.Parameters["invert"].SetValue 
				( false );
			if ( level_transform_counter % 2 == 0 )
			{
				shader_teleport.Parameters["randomize"].SetValue 
					( false );
			}
			else
			{
				shader_teleport.Parameters["randomize"].SetValue 
					( true );
			}
			
			// These casts assume the XNA platform; any other Graphics implementation throws
			// InvalidCastException.
			XnaGraphics xna_g = (XnaGraphics)g;
			XnaPlatform xna_p = (XnaPlatform)MEAT.Platform;
			// The current batch is ended so that SpriteBatch can restart in Immediate mode. In
			// Immediate mode the pass applied after Begin stays in force for the DrawImage below.
			// PointClamp samples without filtering.
			xna_g.EndRendering ();
			xna_g.SpriteBatch.Begin ( Microsoft.Xna.Framework.Graphics.SpriteSortMode.Immediate, 
				Microsoft.Xna.Framework.Graphics.BlendState.AlphaBlend, 
				Microsoft.Xna.Framework.Graphics.SamplerState.PointClamp, 
				null, 
				xna_g.RasterizerState, 
				null );
			shader_teleport.CurrentTechnique.Passes[0].Apply();
			xna_g.DrawImage ( image_backbuffer, 0f, 0f, GameTIR.ORIGIN_LEFTTOP );
			// The shader batch is closed before the HUD batch opens, so the HUDs are drawn with
			// ordinary rendering.
			xna_g.EndRendering ();
			
			// RENDER HUD //
			xna_g.BeginRendering ();
			// The HUDs are drawn at h,v plus their own loc, on top of the distorted image. This
			// path always returns true.
			Hud.drawToScreen ( (float)h+Hud.loc[0], (float)v+Hud.loc[1], xna_g );
			if ( hud_lc != null ) hud_lc.drawToScreen ( (float)h+hud_lc.loc[0], (float)v+hud_lc.loc[1], xna_g );
			if ( upgrades != null ) upgrades.drawToScreen ( (float)h+upgrades.loc[0], (float)v+upgrades.loc[1], xna_g );
			
			return true;
		}
		
		public void ImpactEffect ( float amount_x, float amount_y )
		{
			// This overload turns on both camera shake and the terrain impact shader and uses the
			// terrain collision audio.
			ImpactEffect ( amount_x, amount_y, true, true, audio_terrain_collision );
		}
		
		public void ImpactEffect ( float amount_x, float amount_y, bool shake_camera, bool impact_shader, RandomAudioPlayer audio )
		{
			// An impact of zero on both axes does nothing.
			if ( amount_x == 0 && amount_y == 0 ) return;
			
			/* AUDIO */
			
			amount_x /= SRC_GRAPHICS_SCALE;
			// Each axis is scaled by 5/SRC_GRAPHICS_SCALE and capped at 25. If SRC_GRAPHICS_SCALE
			// were 2, an amount_x of 6 would become 15. The sum of the two axes is capped at 25 as
			// well.
			amount_x *= 5;
			if ( amount_x > 25 ) amount_x = 25;
			
			amount_y /= SRC_GRAPHICS_SCALE;
			amount_y *= 5;
			if ( amount_y > 25 ) amount_y = 25;
			
			float impact = amount_x + amount_y;
			if ( impact > 25 ) impact = 25;
			
			if ( audio != null )
			{
				// Volume is the impact as a fraction of the cap, so an impact of 15 plays at 0.6.
				audio.Play ( (float)impact/25 );
			}
			
			// Interference is only ever raised here, never lowered, and the stored value is
			// truncated to an int.
			if ( Hud.Scanner.ImpactInterference < impact ) Hud.Scanner.ImpactInterference = (int)impact;
			
			// These convert back to graphics units and divide by 8, so the capped 25 gives
			// 3.125*SRC_GRAPHICS_SCALE.
			float camera_amount_x = ( amount_x / 8 )*SRC_GRAPHICS_SCALE;
			float camera_amount_y = ( amount_y / 8 )*SRC_GRAPHICS_SCALE;
			
			// Shake and the terrain effect need at least 1 on one of the scaled axes.
			if ( amount_x >= 1.0f || amount_y >= 1.0f )
			{
				if ( shake_camera )
				{
					// Start takes the larger of the new amount and the current shake, so a weak
					// hit never cuts short a stronger ongoing shake. Reset then restarts the shake
					// from that Start.
					camera_shake_x_tween.Start = (camera_amount_x > camera_shake_x_tween.CurrentValue ) ? camera_amount_x : camera_shake_x_tween.CurrentValue;
					camera_shake_x_tween.Reset ();
					camera_shake_y_tween.Start = (camera_amount_y > camera_shake_y_tween.CurrentValue ) ? camera_amount_y : camera_shake_y_tween.CurrentValue;
					camera_shake_y_tween.Reset ();
				}
				
				// fx and fy are the scaled amounts divided by 20 and capped at 1; an amount_x of
				// 10 gives 0.5. The terrain effect fires only when either reaches 0.2, which is a
				// scaled amount of 4.
				float fx = Math.Min ( 1.0f, amount_x/20 );
				float fy = Math.Min ( 1.0f, amount_y/20 );
				
				if ( impact_shader )
				{
					if ( fx >= 0.2f || fy >= 0.2f )
					{
						World.Terrain.ImpactEffect ( fx, fy );
					}
				}
			}
		}
		
		/**
		*	AddComboDigits
		*/
		public void AddComboDigits ( float x, float y, int amount )
		{
			// A Scene groups a pooled combo sprite with a four-digit Digits. The digits start one
			// SRC_GRAPHICS_SCALE before the sprite's right edge and use negative spacing so the
			// glyphs overlap.
			Scene cd = new Scene();
			Sprite x2 = Sprite.FromPool ( actor_combo_x );
			cd.addSprite ( x2 );
			Digits dig = new Digits ( 4, actor_combo_digits );
			dig.DisplayMode = Digits.ShowDigits;
			dig.Display = amount;
			dig.Spacing = 0-SRC_GRAPHICS_SCALE;
			dig.Left = x2.Right-SRC_GRAPHICS_SCALE;
			cd.addSprite ( dig );
			// This centers the scene on x. For x 100 and a width of 40, Left is 80.
			cd.Left = (float)x-cd.Bounds.Width/2;
			cd.loc[1] = y;
			cd.ID = STATE_CONTROLLERS;
			// This game is the observer, so the EVENT_TIMER event set 96 steps ahead is delivered
			// here.
			cd.observer = this;
			cd.Tint = color_light;
			cd.setTimedEvent ( 96, EVENT_TIMER );
			world.Floaters.addSprite ( cd );
			// The scale pops from 0.25 to 2 over 8 steps, then settles to 1.33 and stops.
			Tween zoom_1 = new Tween ( 0.25, 2, 8, Tween.SmoothEaseIn );
			zoom_1.MaxIterations = 1;
			Tween zoom_2 = new Tween ( 2, 1.33f, 8, Tween.SmoothEaseOut );
			zoom_2.MaxIterations = 1;
			zoom_2.Action = Actions.Stop;
			zoom_1.NextTween = zoom_2;
			cd.TweenScaleX ( zoom_1 );
			// X and Y each get their own cloned tweens, relinked after cloning, so no tween
			// instance is driven by two properties.
			zoom_1 = zoom_1.Clone();
			zoom_2 = zoom_2.Clone();
			zoom_1.NextTween = zoom_2;
			cd.TweenScaleY ( zoom_1 );
			// The opacity fades in from 0 to 1 over 8 steps and then stops.
			zoom_1 = new Tween ( 0, 1, 8, Tween.Smooth2EaseOut );
			zoom_1.MaxIterations = 1;
			zoom_1.Action = Actions.Stop;
			cd.TweenOpacity ( zoom_1 );
			cd.show ();
		}
		
		
		public void AddFloatingDigits ( float x, float y, int amount )
		{
			// This overload uses Hud.Plus as the leading sprite.
			AddFloatingDigits ( x, y, amount, Hud.Plus );
		}
		
		public void AddFloatingDigits ( float x, float y, int amount, Actor multi )
		{
			Scene fp = new Scene();
			Sprite x2 = Sprite.FromPool ( multi );
			
			fp.addSprite ( x2 );
			// The layout matches AddComboDigits, but the glyphs come from Hud.FloatingDigits and
			// the prefix is the multi actor passed in.
			Digits dig = new Digits ( 4, Hud.FloatingDigits );
			dig.DisplayMode = Digits.ShowDigits;
			dig.Display = amount;
			dig.Spacing = 0-SRC_GRAPHICS_SCALE;
			dig.Left = x2.Right-SRC_GRAPHICS_SCALE;
			fp.addSprite ( dig );
			fp.Left = (float)x-fp.Bounds.Width/2;
			fp.loc[1] = y;
			fp.ID = STATE_CONTROLLERS;
			fp.observer = this;
			fp.setTimedEvent ( SRC_BG_TILE_SIZE, EVENT_TIMER );
			
			// The scene gets rising motion and the PopIn animation before it joins world.Floaters.
			FloatUp ( fp );
			PopIn ( fp );
			
			world.Floaters.addSprite ( fp );
			// The tint moves from color_light to color_mid_light over STATE_TRANSITION steps.
			ColorTween fix_color = new ColorTween ( color_light, color_mid_light, STATE_TRANSITION, Tween.SmoothEaseInOut );
			fp.TweenColor ( fix_color );
		}
		
		public void AddFloatingSprite ( Sprite sprite, float x, float y, int delay )
		{
			// Unlike the digit helpers, the sprite is placed at exactly x,y rather than centered,
			// and the caller chooses the timer delay.
			sprite.loc[0] = x;
			sprite.loc[1] = y;
			FloatUp ( sprite );
			PopIn ( sprite );
			world.Floaters.addSprite ( sprite );
			
			sprite.ID = STATE_CONTROLLERS;
			sprite.observer = this;
			sprite.setTimedEvent ( delay, EVENT_TIMER );
		}
		
		public static void FloatUp(Sprite sprite)
		{
			// A pooled MoveBy becomes the sprite's vertical motion. It starts at velocity -0.01,
			// accelerates by half of BOARD_GRAVITY and is capped at GRID_SIZE/6.
			MoveBy move_up = MoveBy.FromPool ();
			move_up.Velocity = -0.01f;
			move_up.MaxVelocity = GRID_SIZE/6;
			move_up.Acceleration = Game.BOARD_GRAVITY/2;
			sprite.VMotion = move_up;
		}
		
		public Sprite ClosestJetsuit { private set; get; }
		
		/**
		*	horizontal distance from the player, taking the screen wrap into account
		*/
		public float RealDistanceFromPlayer ( Sprite sprite )
		{
			// The world wraps horizontally. With a Width of 1000 and HalfWidth of 500, a sprite at
			// 950 and the player at 50 give 900, which becomes -100: 100 to the left across the
			// seam.
			float ret = sprite.loc[0] - player.loc[0];
			if ( ret < 0-World.HalfWidth )
			{
				ret += World.Width;
			}
			else if ( ret > World.HalfWidth )
			{
				ret -= World.Width;
			}
			return ret;
		}
		
		/**
		*	Pickup Indicators - Update indicator positions based on player position
		*/
		public void UpdatePickupIndicators ()
		{
			// The early return leaves the Closest* properties as they were on the last live call.
			// UpdatePickupDetectors also returns on death before reading them.
			if ( player.IsDead )
			{
				indicator_closest_health.Hide();
				indicator_closest_ammo.Hide();
				indicator_closest_rocket.Hide();
				indicator_closest_jetsuit.Hide();
				indicator_closest_extralife.Hide();
				return;
			}
			
			// Distances and Closest* are reset on every call, so a pickup no longer in the list is
			// not kept.
			float closest_ammo = float.MaxValue;
			float closest_health = float.MaxValue;
			float closest_rocket = float.MaxValue;
			float closest_jetsuit = float.MaxValue;
			float closest_extralife = float.MaxValue;
			ClosestAmmo = null;
			ClosestHealth = null;
			ClosestRocket = null;
			ClosestJetsuit = null;
			ClosestExtralife = null;
			
			// This walks the World.Pickups linked list once, folding paired IDs into one category
			// each. Because the comparison is strict, the earlier pickup in the list wins a tie.
			for ( Sprite s = World.Pickups.Root; s != null; s = s.next )
			{
				switch ( s.ID )
				{
					case PICKUP_ROCKET_1:
					case PICKUP_ROCKET_5:
					float r = Math.Abs ( RealDistanceFromPlayer ( s ) );
					if ( r < closest_rocket )
					{
						closest_rocket = r;
						ClosestRocket = s;
					}
					break;
					
					case PICKUP_AMMO_SMALL:
					case PICKUP_AMMO_LARGE:
					r = Math.Abs ( RealDistanceFromPlayer ( s ) );
					if ( r < closest_ammo )
					{
						closest_ammo = r;
						ClosestAmmo = s;
					}
					break;
					
					case PICKUP_HEALTH_SMALL:
					case PICKUP_HEALTH_LARGE:
					r = Math.Abs ( RealDistanceFromPlayer ( s ) );
					if ( r < closest_health )
					{
						closest_health = r;
						ClosestHealth = s;
					}
					break;
					
					case PICKUP_JETSUIT_1:
					r = Math.Abs ( RealDistanceFromPlayer ( s ) );
					if ( r < closest_jetsuit )
					{
						closest_jetsuit = r;
						ClosestJetsuit = s;
					}
					break;
					
					case PICKUP_EXTRALIFE:
					r = Math.Abs ( RealDistanceFromPlayer ( s ) );
					if ( r < closest_extralife )
					{
						closest_extralife = r;
						ClosestExtralife = s;
					}
					break;
				}
			}
			
			// Ammo, health and rocket indicators are also hidden when the player is already full.
			// The jetsuit and extralife indicators show whenever such a pickup exists.
			if ( ClosestAmmo == null || player.Board.Weapon.Ammo >= player.Board.Weapon.MaxAmmo )
			{
				indicator_closest_ammo.Hide ();
			}
			else
			{
				indicator_closest_ammo.MoveTo ( ClosestAmmo );
			}
			
			if ( ClosestHealth == null || player.Health >= player.MaxHealth )
			{
				indicator_closest_health.Hide ();
			}
			else
			{
				indicator_closest_health.MoveTo ( ClosestHealth );
			}
			
			if ( ClosestRocket == null || Rockets >= MaxRockets )
			{
				indicator_closest_rocket.Hide ();
			}
			else
			{
				indicator_closest_rocket.MoveTo ( ClosestRocket );
			}
			
			if ( ClosestJetsuit == null )
			{
				indicator_closest_jetsuit.Hide ();
			}
			else
			{
				indicator_closest_jetsuit.MoveTo ( ClosestJetsuit );
			}
			
			if ( ClosestExtralife == null )
			{
				indicator_closest_extralife.Hide ();
			}
			else
			{
				indicator_closest_extralife.MoveTo ( ClosestExtralife );
			}
			
		}
		
		/**
		*	UpdatePickupDetectors
		*/
		public void UpdatePickupDetectors ()
		{
			if ( player.IsDead )
			{
				detector_closest_health.Hide();
				detector_closest_ammo.Hide();
				detector_closest_rocket.Hide();
				detector_closest_jetsuit.Hide();
				detector_closest_extralife.Hide();
				return;
			}
			
			
			// && binds tighter than ||, so this hides when no pickup exists or when health is
			// above both a quarter of MaxHealth and 25. With MaxHealth 200, health 40 can show the
			// detector, while health 60 hides it.
			if ( ClosestHealth == null || player.Health > player.MaxHealth/4 && player.Health > 25.0f )
			{
				detector_closest_health.Hide ();
			}
			else
			{
				// The pickup's screen x is its onscreen location minus CameraX. If it falls within
				// [0, GameWidth], the pickup is visible and no detector is needed. Otherwise the
				// sign of the wrapped distance picks the side.
				float dx = World.ToOnscreenLocation ( ClosestHealth.loc[0] );
				dx -= World.CameraX;
				if ( dx >= 0 && dx <= MenuMovie.GameWidth )
				{
					detector_closest_health.Hide ();
				}
				else
				{
					dx = RealDistanceFromPlayer ( ClosestHealth );
					if ( dx < 0 )
					{
						detector_closest_health.MoveToPosition ( Directions.Left );
					}
					else
					{
						detector_closest_health.MoveToPosition ( Directions.Right );
					}
				}
			}
			
			// The ammo detector appears only once ammo drops to ClipSize or below, which is
			// stricter than the MaxAmmo check on the indicator.
			if ( ClosestAmmo == null || player.Board.Weapon.Ammo > player.Board.Weapon.ClipSize )
			{
				detector_closest_ammo.Hide ();
			}
			else
			{
				float dx = World.ToOnscreenLocation ( ClosestAmmo.loc[0] );
				dx -= World.CameraX;
				if ( dx >= 0 && dx <= MenuMovie.GameWidth )
				{
					detector_closest_ammo.Hide ();
				}
				else
				{
					dx = RealDistanceFromPlayer ( ClosestAmmo );
					if ( dx < 0 )
					{
						detector_closest_ammo.MoveToPosition ( Directions.Left );
					}
					else
					{
						detector_closest_ammo.MoveToPosition ( Directions.Right );
					}
				}
			}
			
			if ( ClosestRocket == null || Rockets >= MaxRockets )
			{
				detector_closest_rocket.Hide ();
			}
			else
			{
				float dx = World.ToOnscreenLocation ( ClosestRocket.loc[0] );
				dx -= World.CameraX;
				if ( dx >= 0 && dx <= MenuMovie.GameWidth )
				{
					detector_closest_rocket.Hide ();
				}
				else
				{
					dx = RealDistanceFromPlayer ( ClosestRocket );
					if ( dx < 0 )
					{
						detector_closest_rocket.MoveToPosition ( Directions.Left );
					}
					else
					{
						detector_closest_rocket.MoveToPosition ( Directions.Right );
					}
				}
			}
			
			if ( ClosestJetsuit == null )
			{
				detector_closest_jetsuit.Hide ();
			}
			else
			{
				float dx = World.ToOnscreenLocation ( ClosestJetsuit.loc[0] );
				dx -= World.CameraX;
				if ( dx >= 0 && dx <= MenuMovie.GameWidth )
				{
					detector_closest_jetsuit.Hide ();
				}
				else
				{
					dx = RealDistanceFromPlayer ( ClosestJetsuit );
					if ( dx < 0 )
					{
						detector_closest_jetsuit.MoveToPosition ( Directions.Left );
					}
					else
					{
						detector_closest_jetsuit.MoveToPosition ( Directions.Right );
					}
				}
			}
			
			if ( ClosestExtralife == null )
			{
				detector_closest_extralife.Hide ();
			}
			else
			{
				float dx = World.ToOnscreenLocation ( ClosestExtralife.loc[0] );
				dx -= World.CameraX;
				if ( dx >= 0 && dx <= MenuMovie.GameWidth )
				{
					detector_closest_extralife.Hide ();
				}
				else
				{
					dx = RealDistanceFromPlayer ( ClosestExtralife );
					if ( dx < 0 )
					{
						detector_closest_extralife.MoveToPosition ( Directions.Left );
					}
					else
					{
						detector_closest_extralife.MoveToPosition ( Directions.Right );
					}
				}
			}
			
			// This must run after the visibility and side of every detector is set, because
			// stacking reads both.
			PositionPickupDetectors ();
		}
		
		/**
		*	PositionPickupDetectors
		*/
		private void PositionPickupDetectors ()
		{
			// Visible detectors on the left side are stacked in the order ammo, health, rocket,
			// jetsuit, extralife, h apart starting from mid-screen. The whole stack is then
			// shifted by (count-1)*h/2 to center it. For a count of 3, the positions mid, mid+h
			// and mid+2h become mid-h, mid and mid+h. With a count of 0 nothing is flagged, so
			// nothing moves.
			float fy = MenuMovie.GameHeight/2;
			float h = SRC_GRAPHICS_SCALE*12;
			bool b_ammo = false;
			bool b_health = false;
			bool b_rocket = false;
			bool b_jetsuit = false;
			bool b_extralife = false;
			int count = 0;
			
			if ( detector_closest_ammo.Direction == Directions.Left && detector_closest_ammo.getFlag ( VISIBLE ) )
			{
				b_ammo = true;
				detector_closest_ammo.loc[1] = fy;
				fy += h;
				++count;
			}
			if ( detector_closest_health.Direction == Directions.Left && detector_closest_health.getFlag ( VISIBLE ) )
			{
				b_health = true;
				detector_closest_health.loc[1] = fy;
				fy += h;
				++count;
			}
			if ( detector_closest_rocket.Direction == Directions.Left && detector_closest_rocket.getFlag ( VISIBLE ) )
			{
				b_rocket = true;
				detector_closest_rocket.loc[1] = fy;
				fy += h;
				++count;
			}
			
			if ( detector_closest_jetsuit.Direction == Directions.Left && detector_closest_jetsuit.getFlag ( VISIBLE ) )
			{
				b_jetsuit = true;
				detector_closest_jetsuit.loc[1] = fy;
				fy += h;
				++count;
			}
			
			if ( detector_closest_extralife.Direction == Directions.Left && detector_closest_extralife.getFlag ( VISIBLE ) )
			{
				b_extralife = true;
				detector_closest_extralife.loc[1] = fy;
				fy += h;
				++count;
			}
			
			float offset = ( (((float)count)-1) *h)/2;
			
			if ( b_ammo ) detector_closest_ammo.loc[1] -= offset;
			if ( b_health ) detector_closest_health.loc[1] -= offset;
			if ( b_rocket ) detector_closest_rocket.loc[1] -= offset;
			if ( b_jetsuit ) detector_closest_jetsuit.loc[1] -= offset;
			if ( b_extralife ) detector_closest_extralife.loc[1] -= offset;
			
			// The same stacking is repeated for the right side from a fresh origin and count.
			fy = MenuMovie.GameHeight/2;
			b_ammo = false;
			b_health = false;
			b_rocket = false;
			b_jetsuit = false;
			b_extralife = false;
			count = 0;
			
			if ( detector_closest_ammo.Direction == Directions.Right && detector_closest_ammo.getFlag ( VISIBLE ) )
			{
				b_ammo = true;
				detector_closest_ammo.loc[1] = fy;
				fy += h;
				++count;
			}
			if ( detector_closest_health.Direction == Directions.Right && detector_closest_health.getFlag ( VISIBLE ) )
			{
				b_health = true;
				detector_closest_health.loc[1] = fy;
				fy += h;
				++count;
			}
			if ( detector_closest_rocket.Direction == Directions.Right && detector_closest_rocket.getFlag ( VISIBLE ) )
			{
				b_rocket = true;
				detector_closest_rocket.loc[1] = fy;
				fy += h;
				++count;
			}
			
			if ( detector_closest_jetsuit.Direction == Directions.Right && detector_closest_jetsuit.getFlag ( VISIBLE ) )
			{
				b_jetsuit = true;
				detector_closest_jetsuit.loc[1] = fy;
				fy += h;
				++count;
			}
			
			if ( detector_closest_extralife.Direction == Directions.Right && detector_closest_extralife.getFlag ( VISIBLE ) )
			{
				b_extralife = true;
				detector_closest_extralife.loc[1] = fy;
				fy += h;
				++count;
			}
			
			offset = ( (((float)count)-1) *h)/2;
			
			if ( b_ammo ) detector_closest_ammo.loc[1] -= offset;
			if ( b_health ) detector_closest_health.loc[1] -= offset;
			if ( b_rocket ) detector_closest_rocket.loc[1] -= offset;
			if ( b_jetsuit ) detector_closest_jetsuit.loc[1] -= offset;
			if ( b_extralife ) detector_closest_extralife.loc[1] -= offset;
		}
		
	}
}
