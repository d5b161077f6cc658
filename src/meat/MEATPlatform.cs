/*
 * The services a host platform supplies to the engine. These cover keyboard, pointer and
 * thumbstick input; images from a path, a size or bytes; display size and density; and frame rate.
 * They also cover named storage streams, resources, media, app properties, browser and rating
 * calls, ads, the gaming service, touch input and quitting. TerrainScene reads the running
 * platform through a cast to XnaPlatform.
 */
using System;
using System.IO;

using com.alremex.meat.platform.xna;
using com.alremex.meat.media;
using com.alremex.meat.input;
using com.alremex.meat.util;

namespace com.alremex.meat
{
    public interface MEATPlatform
    {
        void UpdateKeyboardState(Movie movie);
        void UpdatePointerState(Movie movie);

        int GetGameAction(Movie movie, int k);
        void ToggleFullScreen();
        bool KeyHeld(int keycode);

        bool TrackMouseEvents { get; set; }

        void GenerateKeyEventsFromThumbstick(Directions thumbstick, Directions orientation, bool b);
        float ThumbstickState(Directions thumbstick, Directions orientation);

        float ThumbstickThresholdX { get; set; }
        float ThumbstickThresholdY { get; set; }

        Image CreateImage(String path);

        Image CreateImage(int width, int height);
        Image CreateImage(byte[] bytes, int offset, int length);

        Graphics Graphics { get; }

        int DisplayWidth { get; }
        int DisplayHeight { get; }
        int PixelsPerInch { get; }

        void SetFrameRate(int fps);

        Stream ReadFromStorage(String name);
        Stream WriteToStorage(String name);
        void EraseStorage(String name);

        Stream ResourceAsStream(String name);
        MediaInterface MediaInterface { get; }

        String AppProperty(String name);
        int OpenUrlInBrowser(String name);
        int RateApp(String id);
        
        String Version { get; }
        float VersionNumber { get; }

        void QuitApp();
        
        void Debug(String s);
        void Vibrate();

        /// <summary>
        /// Ads has a setter while Gaming does not, so an ad implementation can be assigned after
        /// the platform is built.
        /// </summary>
        MEATAdPlatform Ads { get; set; }
        MEATGamingPlatform Gaming { get; }

        TouchController TouchController { get; set; }

        void InitGamingPlatform(string id);

        bool ControllerActive { get; }
    }
}
