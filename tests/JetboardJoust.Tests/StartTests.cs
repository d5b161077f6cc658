using System;
using Microsoft.Xna.Framework.Input;
using Xunit;
using com.alremex.generic;

namespace JetboardJoust.Tests
{
    /// <summary>
    /// Raised from the game's Exiting event so the test sees the exit without the process ending.
    /// </summary>
    public class GameExited : Exception
    {
    }

    [Collection("Exit")]
    public class StartTests
    {
        [Fact]
        public void StartsToTheMainMenuAndExitGameYesEndsTheGame()
        {
            GameHost.Start();
            Assert.Equal(MenuMovie.OPTION_START_GAME, GameHost.Movie.Menu.CurrentSelection.ID);

            // The list wraps: up from "start game" is "exit game".
            GameHost.Press(Keys.Up);
            Assert.Equal(MenuMovie.OPTION_QUIT, GameHost.Movie.Menu.CurrentSelection.ID);
            // Dialog still holds the last dialog shown (e.g. an earlier test's in-game quit).
            var old = GameHost.Movie.Dialog;
            GameHost.Press(Keys.Enter);
            GameHost.RunUntil(() => GameHost.Movie.Dialog != old, 300);

            GameHost.Game.Exiting += (sender, args) => throw new GameExited();
            Assert.Throws<GameExited>(() =>
            {
                GameHost.Press(Keys.Enter);
                GameHost.Frames(60);
            });
            Assert.False(GameHost.Movie.Running);
        }
    }
}
