using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace com.alremex.meat.platform.xna
{
	/// <summary>
	/// XnaMediaInterface
	/// Deals with MediaType, and the MediaInterface on the XNA platform.
	/// </summary>
	public class XNAMediaType
    {
		// Store this for each media type we use.
		// songs/music
		internal Song song;
		// fx/sfx
		internal SoundEffectInstance soundeffect;
		// when to play the song/sfx
		internal long playstamp;
		// play state of the song/sfx
		internal bool stopped;
		// song state
		internal bool playing = false;
		// Enforce looping behavior
		internal bool looping = false;

		internal XNAMediaType()
		{
			playstamp = 0;
			// Starting stopped makes Stop on a never-played item a no-op.
			stopped = true;
		}

		// Stores the whichever media is being played
		// Only one type per XNAMediaType. Nothing can be both.
		internal XNAMediaType(SoundEffectInstance soundeffect)
		{
			this.soundeffect = soundeffect;
			song = null;
			playstamp = 0;
			stopped = true;
		}
		
		internal XNAMediaType(Song song)
		{
			this.song = song;
			soundeffect = null;
			playstamp = 0;
			stopped = true;
		}
		
		/// <summary>
		/// Default Play method. Plays at default volume for MEAT/XNA (which is defaulted at 1.0f).
		/// </summary>
		/// <param name="loopcount">Loop Count: 0 infinite, anything else is played once.</param>
		internal virtual void Play(int loopcount)
		{
			Play(loopcount, 1f);
		}
		
		/// <summary>
		/// Play a song or SFX at a specified volume (0.0f - 1.0f), looped or non-looped.
		/// </summary>
		/// <param name='loopcount'>
		/// Loop Count. 0 denotes infinite loop. Any other number is one run of the file.
		/// </param>
		/// <param name='volume'>
		/// Volume between 0.0f and 1.0f.
		/// </param>
		internal virtual void Play(int loopcount, float volume)
		{
			// The stamp is taken even when the call returns early below.
			playstamp = DateTimeHelperClass.CurrentUnixTimeMillis();
			// Exactly zero returns before anything changes, so a song that is already playing
			// keeps its previous volume.
			if(volume == 0)
			{
				// Don't bother playing it if we're not hearing a thing.
				return;
			}
			if (song != null)
			{
				if (!MEAT.Platform.MediaInterface.MusicOn) {
					return;
				}
				// The final volume is the per-call factor times the global music volume, for
				// example 0.5 × 0.8 = 0.4. Only the per-call factor is stored.
				MediaPlayer.Volume = volume * XnaMediaInterface.music_volume;
				XnaMediaInterface.current_song_volume = volume;
				MEAT.Platform.Debug("PLAY, Volume is " + MediaPlayer.Volume);
				// Only looping plays set playing, so one-shot calls always go through this
				// player-state check.
				if (!playing)
				{
					MediaState state = MediaPlayer.State;
					if (state == MediaState.Paused && XnaMediaInterface.current_song == song)
					{
						// A paused player is resumed as is. The song and loop setting are not
						// changed on this path.
						MediaPlayer.Resume();
						stopped = false;
					}
					// If we're playing it already, don't start the song over from the top.
					else if (state != MediaState.Playing || XnaMediaInterface.current_song != song)
					{
						// Songs loop for any loopcount of 0 or less. Sound effects loop only on
						// exactly 0.
						if (loopcount <= 0)
						{
							MediaPlayer.IsRepeating = true;
							this.playing = true;
							this.looping = true;
						}
						else
						{
							MediaPlayer.IsRepeating = false;
							this.looping = false;
						}
						MediaPlayer.Play(song);
						XnaMediaInterface.current_song = song;
						stopped = false;
					}
				}
				else
				{
					if (loopcount <= 0)
					{
						MediaPlayer.IsRepeating = true;
						this.playing = true;
						this.looping = true;
					}
					else
					{
						MediaPlayer.IsRepeating = false;
						this.looping = false;
					}
					// IsRepeating is updated every time, but playback restarts only for a
					// different song.
					if (XnaMediaInterface.current_song != song) {
						MediaPlayer.Play(song);
					}
					XnaMediaInterface.current_song = song;
				}
			}
			else
			{
				if (!MEAT.Platform.MediaInterface.FxOn) {
					return;
				}
				try
				{
					soundeffect.Volume = XnaMediaInterface.fx_volume * volume;
					if (soundeffect.State != SoundState.Stopped) 
					{
						// Stopping first makes a replay start from the beginning.
						soundeffect.Stop();
					}
					if (loopcount == 0)
					{
						soundeffect.IsLooped = true;
					}
					else
					{
						soundeffect.IsLooped = false;
					}
					soundeffect.Play();
					stopped = false;
				}
				catch (Exception e)
				{
					// Failures are logged and swallowed, and stopped keeps its earlier value.
					MEAT.Platform.Debug("Exception Playing Sound " + e);
				}
			}			
		}
		
		public SoundState State
		{
			get {
				if (song == null)
				{
					// With no song this requires a sound effect; the parameterless constructor
					// leaves both null.
					return soundeffect.State;
				}
				else
				{
					// MediaPlayer is shared, so another current song means this one reports
					// Stopped whatever the player state.
					if (XnaMediaInterface.current_song != song) {
						return SoundState.Stopped;
					}

					if (MediaPlayer.State == MediaState.Stopped) {
						return SoundState.Stopped;
					} else if (MediaPlayer.State == MediaState.Paused) {
						return SoundState.Paused;
					}
					return SoundState.Playing;
				}
			}
		}
		
		internal virtual void Stop() {
			if (song != null)
			{
				if (!stopped) {
					// MediaPlayer.Stop stops whichever song is playing. The stopped flag only
					// reflects this item's own calls.
					if (XnaMediaInterface.current_song == song) {
						MediaPlayer.Stop();
					}
					playing = false;
					stopped = true;
				}
			}
			else
			{
				if (!stopped) {
					soundeffect.Stop();
					stopped = true;
				}
			}			
		}
	}
}
