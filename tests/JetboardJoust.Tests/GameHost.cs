using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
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

        /// <summary>
        /// A tap at a point of the screen, as SDL's touch events give it to MonoGame's touch panel.
        /// </summary>
        public static void Tap(float x, float y)
        {
            MethodInfo add = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.NonPublic | BindingFlags.Static, null,
                                                          new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) }, null);
            add.Invoke(null, new object[] { 1, TouchLocationState.Pressed, new Vector2(x, y) });
            Frames(1);
            add.Invoke(null, new object[] { 1, TouchLocationState.Released, new Vector2(x, y) });
            Frames(30);
        }

        /// <summary>
        /// From the main menu: "start game", a key on the controls card, then runs until play.
        /// </summary>
        public static JBJGame NewGame()
        {
            Start();
            JBJGame old = Movie.Stage as JBJGame;
            for (int i = 0; i < 8 && Movie.Menu.CurrentSelection.ID != MenuMovie.OPTION_START_GAME; i++)
                Press(Keys.Down);
            Press(Keys.Enter);
            RunUntil(() => Movie.Stage is JBJGame g && g != old && g.State == JBJGame.STATE_CONTROLLERS, 300);
            JBJGame game = (JBJGame)Movie.Stage;
            Press(Keys.Enter);
            RunUntil(() => game.State == JBJGame.STATE_PLAYING, 900);
            return game;
        }

        /// <summary>
        /// From a game: Esc, "exit game" (up from the top wraps to it), yes. Then, from wherever
        /// the game went, waits for the main menu to pop in, ready for keys.
        /// </summary>
        public static void BackToMenu()
        {
            keys.Clear();
            if (Movie.State == MenuMovie.STATE_PLAY_GAME)
            {
                Press(Keys.Escape);
                RunUntil(() => Movie.State == MenuMovie.STATE_PAUSE_GAME && Movie.Menu != null, 120);
                Frames(60);
                for (int i = 0; i < 10 && Movie.Menu.CurrentSelection.ID != MenuMovie.OPTION_QUIT; i++)
                    Press(Keys.Up, 60);
                // Movie.Dialog still holds the last dialog shown, so wait for a new one.
                Dialog earlier = Movie.Dialog;
                Press(Keys.Enter);
                RunUntil(() => Movie.Dialog != earlier, 120);
                Press(Keys.Enter);
            }
            RunUntil(() => Movie.State == MenuMovie.STATE_MAIN_MENU && Movie.Menu != null, 600);
            Frames(90);
        }

        /// <summary>
        /// A private field, for what the game shows but keeps no public member for.
        /// </summary>
        public static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>
        /// The line the game's message bar shows.
        /// </summary>
        public static string MessageText(JBJGame game)
        {
            return Field<DrawableGraphicalText>(game.Message, "dtext_messages").Text;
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
