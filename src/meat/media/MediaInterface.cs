/*
 * Declares an audio contract in which loading a sound or music by name yields an int id that Play
 * and Stop take back, while Pause, Resume and Silence need no id.
 */
using System;

namespace com.alremex.meat.media
{
    public interface MediaInterface
    {
        int LoadSound(String name);
        int LoadSound(String name, int n_instances);
        int LoadMusic(String name);
        void Play(int id, int loop_count);
        void Play(int id, int loop_count, float volume);
        void Stop(int id);
        void Pause();
        void Resume();
        void Silence();

        float MusicVolume { get; set; }
        bool MusicOn { get; set; }

        float FxVolume { get; set; }
        bool FxOn { get; set; }

    }

    public static class MediaInterface_Fields
    {
        public const int FORMAT_NOT_SUPPORTED = -1;
        public const int FORMAT_ERROR = -2;
    }
}
