/*
 * Forces a game over with a chosen score and then drives the high-score screens by keys. It checks
 * what the table shows, what is written to the "highscore_agent" file, and what a freshly built
 * HighscoreAgent reads back. A score of 5000 opens name entry and 0 goes straight to the table.
 * Cancelling with keyboard A must leave the score out of all ten rows.
 */
using System.IO;
using Microsoft.Xna.Framework.Input;
using Xunit;
using com.alremex.generic;
using com.alremex.jbj;

namespace JetboardJoust.Tests
{
    [Collection("Game")]
    public class HighscoreTests
    {
        public HighscoreTests()
        {
            GameHost.Start();
        }

        [Fact]
        public void NewHighScoreNameIsEnteredSavedAndShownAlsoAfterRestart()
        {
            JBJMovie movie = MenuSteps.Movie;
            MenuSteps.GameOver(GameHost.NewGame(), 5000);
            GameHost.RunUntil(() => movie.State == MenuMovie.STATE_REGISTER_HIGHSCORE, 60);

            // Up/down cycle the letter under the cursor, left/right move the cursor: "bb".
            foreach (Keys k in new[] { Keys.Up, Keys.Up, Keys.Down, Keys.Right, Keys.Up, Keys.Up, Keys.Left, Keys.Up })
                GameHost.Press(k, 5);
            GameHost.Press(Keys.X);
            GameHost.RunUntil(() => movie.State == MenuMovie.STATE_DISPLAY_HIGHSCORES, 60);
            // One heading row plus ten score rows, each counted by MenuSteps.TableRows.
            Assert.Equal(1 + 10, MenuSteps.TableRows());
            Assert.Equal(5000, movie.HighscoreAgent.getScore(0, 0));

            string name;
            // The file starts with a name and then holds score and name pairs, so the leading name
            // and the first pair must both be the new entry.
            using (BinaryReader stored = MenuSteps.Stored("highscore_agent"))
            {
                name = stored.ReadString();
                Assert.Equal("bb", name.ToLowerInvariant());
                Assert.Equal(5000, stored.ReadInt32());
                Assert.Equal(name, stored.ReadString());
            }

            // A restart loads the table through the same constructor setup uses.
            HighscoreAgent restarted = new HighscoreAgent(movie, 1, 10);
            Assert.Equal(5000, restarted.getScore(0, 0));
            Assert.Equal(5000, restarted.HighestScoreForUser);
            // Entering a name also makes it the default offered for the next entry.
            Assert.Equal(name, HighscoreAgent.DefaultName);

            GameHost.Press(Keys.Enter);
            GameHost.BackToMenu();
        }

        [Fact]
        public void ScoreThatMissesTheTableShowsItThenAKeyReturnsToTheMenu()
        {
            JBJMovie movie = MenuSteps.Movie;
            MenuSteps.GameOver(GameHost.NewGame(), 0);
            GameHost.RunUntil(() => movie.State == MenuMovie.STATE_DISPLAY_HIGHSCORES, 60);
            Assert.Equal(1 + 10, MenuSteps.TableRows());

            GameHost.Press(Keys.Enter);
            GameHost.BackToMenu();
        }

        [Fact]
        public void KeyboardACancelsNameEntryAndNothingIsStored()
        {
            JBJMovie movie = MenuSteps.Movie;
            MenuSteps.GameOver(GameHost.NewGame(), 4000);
            GameHost.RunUntil(() => movie.State == MenuMovie.STATE_REGISTER_HIGHSCORE, 60);
            GameHost.Press(Keys.Up, 5);

            // Keyboard A leaves name entry without storing anything.
            GameHost.Press(Keys.A);
            GameHost.BackToMenu();
            // The cancelled 4000 must appear in none of the ten rows of table 0.
            for (int i = 0; i < 10; i++)
                Assert.NotEqual(4000, movie.HighscoreAgent.getScore(0, i));
        }
    }
}
