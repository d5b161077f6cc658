/*
 * Exercises the main menu through simulated keys and one tap: moving through options and
 * activating them with their sounds, music and effects switches and volumes and the stored
 * preferences, the instructions and about viewers, the high-score table, pausing and quitting a
 * game, a one-button dialog and the full-screen toggle. MenuSteps holds the steps the tests share.
 * Several of them read private fields by reflection to see state the game does not expose, such as
 * the media interface's sound list, HighscoreAgent's row ID and the viewer's page index. Every
 * test starts from the main menu and returns to it, and the "Game" collection keeps these tests
 * from running in parallel with each other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;
using com.alremex.generic;
using com.alremex.jbj;
using com.alremex.meat;

namespace JetboardJoust.Tests
{
    /// <summary>
    /// Steps the menu tests share: they drive the game by keys and read its state and stored files.
    /// </summary>
    static class MenuSteps
    {
        public static JBJMovie Movie
        {
            get { return GameHost.Movie; }
        }

        /// <summary>
        /// Moves down the menu to the option with this id.
        /// </summary>
        public static void Select(int id)
        {
            // The loop stops after eight presses, so an id that is never reached fails the assert
            // below instead of looping forever.
            for (int i = 0; i < 8 && Movie.Menu.CurrentSelection.ID != id; i++)
                GameHost.Press(Keys.Down);
            Assert.Equal(id, Movie.Menu.CurrentSelection.ID);
        }

        /// <summary>
        /// The playing instance of a loaded sound effect.
        /// </summary>
        public static SoundEffectInstance Sfx(int id)
        {
            object media = MEAT.Platform.MediaInterface;
            // The sound list is a private field of the media interface, indexed by effect id.
            IList sounds = (IList)media.GetType().GetField("sounds", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(media);
            // Each list entry is an array, and its first element holds the playing instance in a
            // private "soundeffect" field.
            object item = ((Array)sounds[id]).GetValue(0);
            return (SoundEffectInstance)item.GetType().GetField("soundeffect", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(item);
        }

        /// <summary>
        /// Presses a key and tells whether the sound effect is playing in the frame the key went
        /// down (it is stopped first, so an earlier play does not count).
        /// </summary>
        public static bool PressPlays(Keys k, int sfx)
        {
            Sfx(sfx).Stop();
            GameHost.Hold(k);
            // One frame lets the key-down be handled before the state is read.
            GameHost.Frames(1);
            bool playing = Sfx(sfx).State == SoundState.Playing;
            GameHost.Release(k);
            // The frames after release give the game time before the next input, so consecutive
            // calls do not overlap.
            GameHost.Frames(31);
            return playing;
        }

        /// <summary>
        /// A stored file, read as the game reads it, or null when none is stored.
        /// </summary>
        public static BinaryReader Stored(string name)
        {
            // The store uses User and Assembly scope. A missing file gives null, which lets the
            // ladder test fall back to default scores. Callers own and dispose the returned
            // reader.
            IsolatedStorageFile store = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
            return store.FileExists(name) ? new BinaryReader(MEAT.Platform.ReadFromStorage(name)) : null;
        }

        /// <summary>
        /// Ends the game as the game does when the last life is lost with this score, then takes
        /// the key that leaves the game-over screen.
        /// </summary>
        public static void GameOver(JBJGame game, int score)
        {
            game.Score = score;
            // Lives of -1 followed by InitStateLostLife must land in STATE_GAME_OVER, which the
            // next line checks.
            game.Lives = -1;
            game.InitStateLostLife();
            Assert.Equal(JBJGame.STATE_GAME_OVER, game.State);
            // Thirty frames pass on the game-over screen before Enter leaves it.
            GameHost.Frames(30);
            GameHost.Press(Keys.Enter);
        }

        /// <summary>
        /// The rows the high-score table shows: the heading and one per score.
        /// </summary>
        public static int TableRows()
        {
            // ID_SCORE is private and static. Every row sprite on the stage's linked list carries
            // it, so the count includes the heading: 1 + 10 for a full table.
            short id = (short)typeof(HighscoreAgent).GetField("ID_SCORE", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            int n = 0;
            for (Sprite s = Movie.Stage.Root; s != null; s = s.next)
                if (s.ID == id)
                    n++;
            return n;
        }
    }

    [Collection("Game")]
    public class MenuTests
    {
        public MenuTests()
        {
            GameHost.Start();
        }

        [Fact]
        public void UpDownMoveFireActivatesLeftRightAdjustWithMenuSounds()
        {
            JBJMovie movie = MenuSteps.Movie;
            // Down from the first option lands on instructions and plays the short swoosh.
            Assert.True(MenuSteps.PressPlays(Keys.Down, JBJGame.SFX_UI_SWOOSH_SHORT));
            Assert.Equal(MenuMovie.OPTION_INSTRUCTIONS, movie.Menu.CurrentSelection.ID);
            GameHost.Press(Keys.Down);
            Assert.Equal(MenuMovie.OPTION_TOGGLE_MUSIC, movie.Menu.CurrentSelection.ID);

            float volume = movie.MusicVolume;
            Assert.True(MenuSteps.PressPlays(Keys.Left, JBJGame.SFX_UI_FINGERCLICK));
            // Left lowers the music volume by 0.1, and MediaPlayer.Volume follows. Both are
            // compared to three decimal places, so 1.0 must become 0.9.
            Assert.Equal(volume - 0.1f, movie.MusicVolume, 3);
            Assert.Equal(movie.MusicVolume, MediaPlayer.Volume, 3);
            GameHost.Press(Keys.Right);
            // Right raises it by the same step back to where it started.
            Assert.Equal(volume, movie.MusicVolume, 3);

            GameHost.Press(Keys.Up);
            Assert.Equal(MenuMovie.OPTION_INSTRUCTIONS, movie.Menu.CurrentSelection.ID);
            // X activates the selected option with the activate sound, and the instructions screen
            // opens within the limit.
            Assert.True(MenuSteps.PressPlays(Keys.X, JBJGame.SFX_UI_ACTIVATE));
            GameHost.RunUntil(() => movie.State == MenuMovie.STATE_INSTRUCTIONS, 120);

            GameHost.Press(Keys.Enter);
            GameHost.BackToMenu();
        }

        [Fact]
        public void MusicAndEffectsOnOffAndVolumeAreStoredAndReadBack()
        {
            JBJMovie movie = MenuSteps.Movie;
            MenuSteps.Select(MenuMovie.OPTION_TOGGLE_MUSIC);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            // Enter on the music option switches music off, and playback stops.
            GameHost.Press(Keys.Enter);
            Assert.False(movie.MusicOn);
            Assert.NotEqual(MediaState.Playing, MediaPlayer.State);

            GameHost.Press(Keys.Down);
            GameHost.Press(Keys.Left);
            // The expected 0.9 assumes effects start at full volume, which this test restores at
            // its end.
            Assert.Equal(0.9f, movie.FXVolume);
            // Effects now play at the lower volume ...
            Assert.True(MenuSteps.PressPlays(Keys.Up, JBJGame.SFX_UI_SWOOSH_SHORT));
            // The short swoosh instance plays at the new effects volume.
            Assert.Equal(0.9f, MenuSteps.Sfx(JBJGame.SFX_UI_SWOOSH_SHORT).Volume, 3);
            GameHost.Press(Keys.Down);
            GameHost.Press(Keys.Enter);
            Assert.False(movie.FXOn);
            // ... and, once off, not at all.
            Assert.False(MenuSteps.PressPlays(Keys.Up, JBJGame.SFX_UI_SWOOSH_SHORT));

            // The preferences layout is music on, music volume, effects on, effects volume.
            using (BinaryReader prefs = MenuSteps.Stored("preferences"))
            {
                Assert.False(prefs.ReadBoolean());
                Assert.Equal(movie.MusicVolume, prefs.ReadSingle());
                Assert.False(prefs.ReadBoolean());
                Assert.Equal(0.9f, prefs.ReadSingle());
            }

            // The next start reads them back over whatever is in memory.
            movie.MusicOn = movie.FXOn = true;
            movie.FXVolume = 0.3f;
            movie.LoadPreferences();
            Assert.False(movie.MusicOn);
            Assert.False(movie.FXOn);
            // The platform media interface follows the loaded effects switch as well.
            Assert.False(MEAT.Platform.MediaInterface.FxOn);
            Assert.Equal(0.9f, movie.FXVolume);

            // Both back on, at full effects volume: the music plays again.
            GameHost.Press(Keys.Down);
            GameHost.Press(Keys.Enter);
            Assert.True(movie.FXOn);
            // Right raises the effects volume from 0.9 back to 1.0.
            GameHost.Press(Keys.Right);
            Assert.Equal(1.0f, movie.FXVolume);
            GameHost.Press(Keys.Up);
            GameHost.Press(Keys.Enter);
            Assert.True(movie.MusicOn);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            // Two Ups return to the start-game option, so the next test begins at the top of the
            // menu.
            GameHost.Press(Keys.Up);
            GameHost.Press(Keys.Up);
            Assert.Equal(MenuMovie.OPTION_START_GAME, movie.Menu.CurrentSelection.ID);
        }

        [Fact]
        public void MusicSwitchedOffStaysOffAfterAGameAndSwitchedOnPlaysAgain()
        {
            JBJMovie movie = MenuSteps.Movie;
            MenuSteps.Select(MenuMovie.OPTION_TOGGLE_MUSIC);
            GameHost.Press(Keys.Enter);
            GameHost.NewGame();

            // The game forces the music on for its effect songs; the pause menu and the main menu
            // after the game follow the player's setting again.
            GameHost.Press(Keys.Escape, 60);
            Assert.False(MEAT.Platform.MediaInterface.MusicOn);
            // Up selects quit. The test then waits for a new dialog to replace the one before, and
            // Enter confirms it.
            GameHost.Press(Keys.Up);
            Dialog before = movie.Dialog;
            GameHost.Press(Keys.Enter);
            GameHost.RunUntil(() => movie.Dialog != before, 120);
            GameHost.Press(Keys.Enter);
            GameHost.BackToMenu();
            // Back at the main menu the music is still off.
            Assert.False(MEAT.Platform.MediaInterface.MusicOn);
            Assert.NotEqual(MediaState.Playing, MediaPlayer.State);

            MenuSteps.Select(MenuMovie.OPTION_TOGGLE_MUSIC);
            GameHost.Press(Keys.Enter);
            Assert.True(movie.MusicOn);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            // Switching music on plays it again at the stored music volume.
            Assert.Equal(movie.MusicVolume, MediaPlayer.Volume, 3);
            GameHost.Press(Keys.Up);
            GameHost.Press(Keys.Up);
        }

        [Fact]
        public void InstructionsAndAboutTurnPagesAndAnotherKeyReturns()
        {
            JBJMovie movie = MenuSteps.Movie;
            MenuSteps.Select(MenuMovie.OPTION_INSTRUCTIONS);
            GameHost.Press(Keys.Enter);
            GameHost.RunUntil(() => movie.State == MenuMovie.STATE_INSTRUCTIONS, 120);
            // The instructions viewer is the stage itself, and its page number is the private
            // page_index.
            InAppDocViewer viewer = (InAppDocViewer)movie.Stage;
            FieldInfo page = typeof(InAppDocViewer).GetField("page_index", BindingFlags.NonPublic | BindingFlags.Instance);

            GameHost.Press(Keys.Right, 90);
            Assert.Equal(1, page.GetValue(viewer));
            GameHost.Press(Keys.Left, 90);
            Assert.Equal(0, page.GetValue(viewer));
            // Left from page 0 wraps to the last page, which is 10.
            GameHost.Press(Keys.Left, 90);
            Assert.Equal(10, page.GetValue(viewer));
            // A key other than left or right leaves the viewer.
            GameHost.Press(Keys.A);
            GameHost.BackToMenu();

            MenuSteps.Select(MenuMovie.OPTION_ABOUT);
            GameHost.Press(Keys.Enter);
            GameHost.RunUntil(() => movie.State == MenuMovie.STATE_ABOUT, 120);
            GameHost.Frames(60);
            // The viewer's menu icon is the way out by touch.
            Sprite icon = movie.Stage.Root;
            while (icon.ID != 1)
                icon = icon.next;
            GameHost.Tap(icon.loc[0], icon.loc[1]);
            GameHost.BackToMenu();
        }

        [Fact]
        public void HighscoreTableShowsTenRowsOfStoredScoresOrTheDefaultLadder()
        {
            JBJMovie movie = MenuSteps.Movie;
            List<int> expected = new List<int>();
            using (BinaryReader stored = MenuSteps.Stored("highscore_agent"))
            {
                // When nothing is stored, ?. skips every read and the expected ladder is 10 down
                // to 1. Otherwise the names are read and discarded, and only the ten scores are
                // kept.
                stored?.ReadString();
                for (int i = 0; i < 10; i++)
                {
                    expected.Add(stored == null ? 10 - i : stored.ReadInt32());
                    stored?.ReadString();
                }
            }

            MenuSteps.Select(MenuMovie.OPTION_HIGHSCORES);
            GameHost.Press(Keys.Enter);
            GameHost.RunUntil(() => movie.State == MenuMovie.STATE_DISPLAY_HIGHSCORES, 120);
            Assert.Equal(1 + 10, MenuSteps.TableRows());
            for (int i = 0; i < 10; i++)
                Assert.Equal(expected[i], movie.HighscoreAgent.getScore(0, i));

            // Left leaves the table for the menu.
            GameHost.Press(Keys.Left);
            GameHost.BackToMenu();
        }

        [Fact]
        public void EscPausesContinueResumesAndExitYesReturnsToTheMenu()
        {
            JBJMovie movie = MenuSteps.Movie;
            JBJGame game = GameHost.NewGame();

            GameHost.Press(Keys.Escape, 60);
            Assert.Equal(MenuMovie.STATE_PAUSE_GAME, movie.State);
            // Pausing keeps the running game in PausedGame, with continue preselected.
            Assert.Same(game, movie.PausedGame);
            Assert.Equal(MenuMovie.OPTION_CONTINUE_GAME, movie.Menu.CurrentSelection.ID);
            GameHost.Press(Keys.Enter);
            GameHost.RunUntil(() => movie.State == MenuMovie.STATE_PLAY_GAME, 120);
            Assert.Same(game, movie.Stage);
            // Resuming puts the same game back on the stage and clears PausedGame.
            Assert.Null(movie.PausedGame);
            Assert.Equal(JBJGame.STATE_PLAYING, game.State);

            GameHost.Press(Keys.Escape, 60);
            // From continue, Up reaches quit. Confirming the dialog that follows drops the paused
            // game and puts a different stage up.
            GameHost.Press(Keys.Up);
            Assert.Equal(MenuMovie.OPTION_QUIT, movie.Menu.CurrentSelection.ID);
            Dialog before = movie.Dialog;
            GameHost.Press(Keys.Enter);
            GameHost.RunUntil(() => movie.Dialog != before, 120);
            GameHost.Press(Keys.Enter);
            GameHost.BackToMenu();
            Assert.Null(movie.PausedGame);
            Assert.NotSame(game, movie.Stage);
        }

        [Fact]
        public void ADialogWithOnlyAnOkButtonIgnoresTheKeyOfTheMissingButton()
        {
            // Built as the update notice is: a message and "ok" on the right only.
            bool ok = false;
            Dialog dialog = new Dialog();
            dialog.Message = "one button";
            dialog.RightButton = "ok";
            dialog.ActionRight = () => ok = true;
            MenuSteps.Movie.addSprite(dialog);
            GameHost.Frames(10);

            // A would take the left button, which this dialog lacks. The action stays unrun and
            // the dialog stays alive.
            GameHost.Press(Keys.A);
            Assert.False(ok);
            Assert.True(dialog.getFlag(Sprite.ALIVE));
            // Killing the dialog leaves the menu state untouched for later tests.
            dialog.kill();
            Assert.Equal(MenuMovie.STATE_MAIN_MENU, MenuSteps.Movie.State);
        }

        [Fact]
        public void TabTogglesFullScreen()
        {
            bool full = GameHost.Game.GraphicsDeviceManager.IsFullScreen;
            GameHost.Press(Keys.Tab);
            Assert.Equal(!full, GameHost.Game.GraphicsDeviceManager.IsFullScreen);
            // A second Tab restores the starting mode, so the toggle leaves no trace for other
            // tests.
            GameHost.Press(Keys.Tab);
            Assert.Equal(full, GameHost.Game.GraphicsDeviceManager.IsFullScreen);
            Assert.Equal(MenuMovie.STATE_MAIN_MENU, MenuSteps.Movie.State);
        }
    }
}
