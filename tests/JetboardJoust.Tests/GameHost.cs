using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;
using com.alremex.generic;
using com.alremex.jbj;
using com.alremex.meat;
using com.alremex.meat.platform.windows;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("JetboardJoust.Tests.ExitLast", "JetboardJoust.Tests")]

namespace JetboardJoust.Tests
{
    /// <summary>
    /// The one game that every test drives, started as Program starts it. Keys reach it the way
    /// SDL's key events do: they are put in MonoGame's keyboard state, which XnaPlatform reads
    /// each frame.
    /// </summary>
    public static class GameHost
    {
        public static WindowsPlatform Platform;
        public static WindowsGame Game;
        static List<Keys> keys;

        public static JBJMovie Movie
        {
            get { return (JBJMovie)Game.Movie; }
        }

        /// <summary>
        /// Starts the game on first use, with the stored files of earlier runs removed, and runs
        /// it to the main menu.
        /// </summary>
        public static void Start()
        {
            if (Game != null)
                return;
            ClearStorage();
            Platform = new WindowsPlatform();
            MenuMovie.Orientation = Orientation.Landscape;
            Game = new WindowsGame(typeof(JetboardJoust.DesktopGL.Program).Assembly, "com.alremex.jbj.JBJMovie", Platform,
                                   DisplayOrientation.LandscapeLeft | DisplayOrientation.LandscapeRight);
            Game.RunOneFrame();
            keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            RunUntil(() => Movie.State == MenuMovie.STATE_MAIN_MENU && Movie.Menu != null, 600);
            // The menu pops in before it takes keys.
            Frames(90);
        }

        public static void ClearStorage()
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
            foreach (string name in new[] { "preferences", "highscore_agent", "playerstate" })
                if (store.FileExists(name))
                    store.DeleteFile(name);
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
                Game.RunOneFrame();
        }

        /// <summary>
        /// Runs frames until the condition holds; fails after max frames.
        /// </summary>
        public static void RunUntil(Func<bool> condition, int max)
        {
            for (int i = 0; i < max; i++)
            {
                if (condition())
                    return;
                Game.RunOneFrame();
            }
            Assert.True(condition(), "condition not reached in " + max + " frames");
        }

        public static void Hold(Keys k)
        {
            if (!keys.Contains(k))
                keys.Add(k);
        }

        public static void Release(Keys k)
        {
            keys.Remove(k);
        }

        /// <summary>
        /// Presses and releases a key, one frame each, then lets the game settle.
        /// </summary>
        public static void Press(Keys k, int settle = 30)
        {
            Hold(k);
            Frames(1);
            Release(k);
            Frames(1 + settle);
        }

        // Engine tests: a level to run the engine in, and the way back to the menu.

        /// <summary>
        /// From the main menu: "start game", a key on the controls card, then runs until play.
        /// </summary>
        public static void StartLevel()
        {
            for (int i = 0; i < 8 && Movie.Menu.CurrentSelection.ID != MenuMovie.OPTION_START_GAME; i++)
                Press(Keys.Down);
            Press(Keys.Enter);
            RunUntil(() => JBJGame.Game != null && JBJGame.Game.State == JBJGame.STATE_CONTROLLERS, 300);
            Frames(60);
            Press(Keys.Enter);
            RunUntil(() => JBJGame.Game.State == JBJGame.STATE_PLAYING, 900);
        }

        /// <summary>
        /// Pause, "exit game", yes: back at the main menu, ready for keys.
        /// </summary>
        public static void QuitToMenu()
        {
            Press(Keys.Escape, 90);
            Press(Keys.Up);
            Assert.Equal(MenuMovie.OPTION_QUIT, Movie.Menu.CurrentSelection.ID);
            // Movie.Dialog still holds the last dialog shown, so wait for a new one.
            Dialog last = Movie.Dialog;
            Press(Keys.Enter);
            RunUntil(() => Movie.Dialog != null && Movie.Dialog != last, 300);
            Press(Keys.Enter);
            RunUntil(() => Movie.State == MenuMovie.STATE_MAIN_MENU && Movie.Menu != null, 600);
            Frames(90);
        }
    }

    /// <summary>
    /// Runs the collection that quits the game after all the others.
    /// </summary>
    public class ExitLast : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
        {
            return collections.OrderBy(c => c.DisplayName.Contains("Exit") ? 1 : 0);
        }
    }
}
