/*
 * Keeps a registry of loaded sound effects and songs in two parallel lists, where each name's
 * index in one list matches its slot of player objects in the other. That index is the id that
 * LoadSound and LoadMusic return and that Play and Stop take. Assets are loaded through the game's
 * content manager. A failed load is logged through the platform debug output and returns -1, which
 * Play and Stop then ignore as out of range. An effect can hold several instances, so overlapping
 * plays reuse a stopped instance or restart the one with the smallest playstamp, while the music
 * and fx switches act on entries according to whether they hold a song.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using com.alremex.meat.media;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using com.alremex.meat;

namespace com.alremex.meat.platform.xna
{
    public class XnaMediaInterface : MediaInterface
    {
        /// <summary>
        /// One array per id; effects hold n_instances elements and songs hold exactly one, always
        /// at the same index as the matching entry in names.
        /// </summary>
        protected List<XNAMediaType[]>  sounds;
        /// <summary>
        /// Shared by sounds and songs, so a name already loaded as one kind returns that existing
        /// id when requested as the other kind.
        /// </summary>
        protected List<String> names;

        /// <summary>
        /// Static fields like this one are shared by every instance of the class; the MusicVolume
        /// setter multiplies music_volume by current_song_volume.
        /// </summary>
        internal static float music_volume =1;
        internal static float fx_volume =1;
        internal static float current_song_volume = 1;
        /// <summary>
        /// RestartMusic compares each entry's song to this value by reference to decide which entry
        /// to resume.
        /// </summary>
        internal static Song current_song = null;

        private bool music_on = true;
        private bool fx_on = true;
        
        public XnaMediaInterface()
            : base()
        {
            sounds = new List<XNAMediaType[]>();
            names = new List<String>();
            // The player starts at full volume until MusicVolume scales it.
            MediaPlayer.Volume = 1;
        }

        public void Pause()
        {
            MediaPlayer.Pause();
        }

        public void Resume()
        {
            MediaPlayer.Resume();
        }

        
        /// <summary>
        /// Loads the specified sound by name
        /// </summary>
        /// <param name="name">The assets/sound/filename to be loaded</param>
        public int LoadSound(String name)
        {
            return LoadSound(name, 1);
        }

        /// <summary>
        /// Loads the specified sound by name with the given clone count
        /// </summary>
        /// <param name="name">assets/sound/filename with no extension</param>
        public int LoadSound(String name, int n_instances)
        {
            // A count of zero fails before the cache check. A negative count makes the array
            // allocation throw, which the general catch turns into -1.
            if (n_instances == 0)
                return -1;

            //if it's already cached, don't load it twice

            int i = this.names.IndexOf(name);

            // A cache hit returns the stored id even if n_instances differs from the count used at
            // the first load.
            if (i >= 0)
                return i;
           
            
            try
            {
                // If the platform is not an XnaPlatform, the cast throws and the general handler
                // returns -1.
                SoundEffect se = ((XnaPlatform)MEAT.Platform).Game.Content.Load<SoundEffect>(name);


                // Every instance comes from the same SoundEffect; for example, 3 lets up to three
                // copies of the sound play at once.
                XNAMediaType[] t_array = new XNAMediaType[n_instances];
                for (int i_clone = 0; i_clone < n_instances; ++i_clone)
                {
                    SoundEffectInstance se_i = se.CreateInstance();
                    t_array[i_clone] = new XNAMediaType(se_i);
                }

                // Both lists grow together so their indices stay aligned, which makes the new id
                // the last index.
                this.sounds.Add(t_array);
                this.names.Add(name);
                return sounds.Count - 1;

            }
            catch (ContentLoadException e)
            {
                // Content-pipeline failures are logged between banner lines, and the caller gets
                // -1.
                MEAT.Platform.Debug("==");
                MEAT.Platform.Debug("Could not load <SoundEffect> '" + name + "'");
                MEAT.Platform.Debug(e.Message);
                MEAT.Platform.Debug(e.StackTrace);
                MEAT.Platform.Debug("==");
                return -1;
            }
            catch (Exception e)
            {
                MEAT.Platform.Debug("==");
                MEAT.Platform.Debug("Could not load <SoundEffect> '" + name + "'");
                MEAT.Platform.Debug(e.Message);
                MEAT.Platform.Debug(e.StackTrace);
                MEAT.Platform.Debug("==");
                return -1;
            }
        }

        public void Play(int id, int loop_count)
        {
            this.Play(id, loop_count, 1);
        }

        public void Play(int id, int loop_count, float volume)
        {
            
            // Ids from failed loads (-1) and unknown ids are ignored silently.
            if (id < 0 || id >= sounds.Count)
                return;

            // Only the upper bound is clamped; values below 1, including negatives, pass through
            // unchanged.
            if (volume > 1)
                volume = 1;

            XNAMediaType[] mediaArray = sounds[id];

            // With a single instance, a sound that is already playing is stopped so that it starts
            // again from the beginning.
            if (mediaArray.Length == 1)
            {
                if (mediaArray[0].State == SoundState.Playing)
                {
                    mediaArray[0].Stop();
                }

                mediaArray[0].Play(loop_count, volume);
                return;


            }
            else
            {
                // Picks the first stopped instance; otherwise it keeps the playing one with the
                // lowest playstamp. With stamps 50, 20 and 35 all playing, the instance stamped 20
                // is restarted.
                long t_stamp = long.MaxValue;
                XNAMediaType lowest_stamp = null;

                foreach (XNAMediaType xma in mediaArray)
                {
                    if (xma.State == SoundState.Stopped)
                    {
                        xma.Play(loop_count, volume);
                        return;
                    }
                    else
                        if (xma.playstamp < t_stamp)
                        {
                            lowest_stamp = xma;
                            t_stamp = xma.playstamp;
                        }
                }
                // Reached only when no instance was stopped, so the oldest one is cut off and
                // replayed.
                lowest_stamp.Stop();
                lowest_stamp.Play(loop_count, volume);
                return;
            }
        }


        //loads the specified song for playback. returns the key for queueing it... 
        public virtual int LoadMusic(String name)
        {
            // Uses the same name cache as LoadSound, so repeated loads return the first id.
            int i = this.names.IndexOf(name);

            if (i >= 0)
                return i;
            
            try
            {
                // The song is wrapped in a one-element array so it fits the same id scheme as
                // effects.
                XNAMediaType xma = new XNAMediaType(((XnaPlatform)MEAT.Platform).Game.Content.Load<Song>(name));
                this.sounds.Add(new XNAMediaType[] { xma });
                this.names.Add(name);
                return sounds.Count - 1;

            }
            catch (Exception e)
            {
            	// Logs the full exception text and returns -1, which callers treat as a failed
            	// load.
            	MEAT.Platform.Debug("Could not load <Song> '" + name + "'");
                MEAT.Platform.Debug(e.ToString());
                
                return -1;

            }
            

        }



        public void Silence()
        {
            // Stops songs and effects alike, without changing the music_on or fx_on flags.
            foreach (XNAMediaType[] array in sounds)
            {

                foreach (XNAMediaType xma in array)
                {
                    xma.Stop();
                }
            }

        }

        private void StopMusic() //stop all looping sounds
        {
            foreach (XNAMediaType[] array in sounds)
            {

                foreach (XNAMediaType xma in array)
                {
                    // Entries that hold a song count as music here.
                    if (xma.song != null)
                        xma.Stop();
                }
            }
        }

        private void RestartMusic()
        {
            foreach (XNAMediaType[] array in sounds) //looping sounds, restart sounds.
            {

                foreach (XNAMediaType xma in array)
                {
                    // Only the first looping entry whose song matches current_song is resumed,
                    // with infinite looping and current_song_volume.
                    if (xma.song != null && xma.looping && xma.song == current_song)
                    {
                        xma.Play(-1, current_song_volume);
                        return;
                    }
                }
            }
        }

        private void StopFx() //stop all non looping sounds
        {
            foreach (XNAMediaType[] array in sounds)
            {

                foreach (XNAMediaType xma in array)
                {
                    // Entries without a song count as effects.
                    if (xma.song == null)
                        xma.Stop();
                }
            }
        }

        public void Stop(int id)
        {
            if (id < 0 || id >= sounds.Count)
                return;

            XNAMediaType[] array = sounds[id];


            // Every instance of the id is stopped, including overlapping copies.
            foreach (XNAMediaType xma in array)
            {
                xma.Stop();
            }

        }


        public virtual float MusicVolume
        {
            get { return music_volume; }
            set
            {
                MEAT.Platform.Debug("Set Music Volume To " + value);
                music_volume = value;
                MediaState MS = MediaPlayer.State;

                // For example, music_volume 0.5 and current_song_volume 0.8 give a player volume
                // of 0.4.
                MediaPlayer.Volume = music_volume * current_song_volume;
               

            }
          }
        public float FxVolume
        {
            get { return fx_volume; }
            set { fx_volume = value;}
         }
        
        public bool MusicOn
        {
            get { return music_on; }
            set {
                // Music restarts only on an off-to-on change, so setting true while already on
                // does nothing, and setting false always stops music.
                bool was_on = music_on;
                music_on = value;
                if (music_on && !was_on)
                {
                    this.RestartMusic();
                }
                else
                    if (!music_on)
                        this.StopMusic();
            }
        }
        public bool FxOn
        {
            get { return fx_on; }
            set
            {
                // Turning effects back on does not restart the effects that were stopped.
                fx_on = value;
                if (!fx_on)
                    StopFx();
            }
        }
    }
}
