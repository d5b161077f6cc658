/*
 * Keeps a table of highscores and player names for each game and builds two scenes on it: a list
 * view whose rows slide in on timed events, and a name-entry screen that inserts a pending score,
 * saves the table and tells the observer. The constructor loads the table from platform storage
 * and falls back to movie-supplied defaults if loading throws. Keys reach keyDown through
 * delegates that the two init methods assign on the movie and that leaving a scene removes.
 * Pointer presses, per-frame updates and timers arrive through the SpriteObserver methods, which
 * tell sprites apart by ID. Each game's scores are kept in descending order with names in a
 * parallel array, and a slot still holding the anonymous name counts as not set by the player.
 */
using System;
using System.Text;
using com.alremex.meat;
using System.IO;
using com.alremex.meat.gameutil;
using com.alremex.meat.motion;

namespace com.alremex.generic 
{
    public class HighscoreAgent : Sprite, SpriteObserver
    {
        #region Fields
        /// <summary>
        /// The state field holds one of these two values, set by initStateDisplay or
        /// initStateRegisterScore, and keyDown switches on it. Before either call state is 0, so
        /// keyDown ignores every key.
        /// </summary>
        private const short STATE_DISPLAY = 1;
        private const short STATE_REGISTER = 2;

        /// <summary>
        /// These IDs are put on the sprites and scenes this agent creates, so that update,
        /// timerEvent and pointerEvent can tell which sprite is calling them.
        /// </summary>
        private const short ID_DONE = 6021;
        private const short ID_CANCEL = 6022;
        private const short ID_REGISTER = 6023;
        private const short ID_HOTSPOT_LEFT = 6024;
        private const short ID_HOTSPOT_RIGHT = 6025;
        private const short ID_HOTSPOT_UP = 6026;
        private const short ID_HOTSPOT_DOWN = 6027;
        private const short ID_MENU_ICON = 6028;
        private const short ID_SCORE = 6029;

        /// <summary>
        /// Indexes of x and y in loc.
        /// </summary>
        private const int X = 0;
        private const int Y = 1;

        /// <summary>
        /// pointerEvent sets these from presses on the hotspots and clears all four at the start of
        /// every pointer event. update reads held_up and held_down to auto-repeat.
        /// </summary>
        private bool held_left;
        private bool held_right;
        private bool held_up;
        private bool held_down;

        /// <summary>
        /// Holds STATE_DISPLAY or STATE_REGISTER and decides what keyDown does.
        /// </summary>
        private int state;

        // User-settable
            public static int H_SPACING = MenuMovie.GridSize / 4 / MenuMovie.AdjustForGraphicsScaling(1);

        public const byte EVENT_MOVE_SCORE = 1;

        /// <summary>
        /// Time each score row takes to slide into place. timerEvent converts it to frames with
        /// ActualFrameRate, so at 60 fps the 800 ms set in the constructor gives 48 frames.
        /// </summary>
        public static TimeSpan TimeSpanScoresIn { get; set; }
        /// <summary>
        /// Delay between the start times of successive rows. At 60 fps the constructor's 128 ms
        /// gives (int)(0.128 * 60) = 7 frames per row. Both properties are static and are reset by
        /// every constructor call.
        /// </summary>
        public static TimeSpan TimeSpanScoresInInterval { get; set; }

        /// <summary>
        /// Event IDs sent to the observer's timerEvent when registration is cancelled or finished.
        /// </summary>
        public const int EVENT_CANCEL_REGISTER_SCORE = 12071201;
        public const int EVENT_REGISTER_SCORE = 12071202;

            /// <summary>
            /// Storage key used by both loadScores and saveScores.
            /// </summary>
            private const string FILENAME = "highscore_agent";
            /// <summary>
            /// Name length cap, applied by DefaultName, submitScore and the TextEntry, and used to
            /// build max_name.
            /// </summary>
            public const int MAX_LETTERS = 13;
            /// <summary>
            /// The last name entered. It is saved first in the score file and fills the text entry
            /// in advance.
            /// </summary>
            private static string default_name = "";
            /// <summary>
            /// The constructor writes this name into every slot. Slots that still hold it count as
            /// defaults in HighestScoreForUser, getHighestUserScore and isHighscore.
            /// </summary>
            public static string anonymous = "alremex";

        /// <summary>
        /// Lowest score.
        /// </summary>
        public const int SCORE_LOW = 250;

        /// <summary>
        /// Number of scores.
        /// </summary>
        private int n_scores;

        /// <summary>
        /// Number of games.
        /// </summary>
        private int n_games;

        private MenuMovie movie;

        /// <summary>
        /// Scores sortede by games and map index. First index is the game, second index is the position.
        /// </summary>
        private int[][] scores;

        /// <summary>
        /// Names are sorted according to the scores.
        /// </summary>
        private String[][] names;

        /// <summary>
        /// MAX_LETTERS copies of "M", used to measure the widest possible name when laying out rows
        /// and the text entry.
        /// </summary>
        private String max_name;

        /// <summary>
        /// Increment per position starting from lowest position.
        /// </summary>
        public const int SCORE_INCREMENT = 250;

        /// <summary>
        /// Property target for positioning.
        /// </summary>
        public const int PROPERTY_TARGET = 0;

        /// <summary>
        /// Last score index;
        /// </summary>
        private int index_last_score;

        /// <summary>
        /// The ID of the registering game.
        /// </summary>
        private int r_game;
        /// <summary>
        /// The actual score of the registering.
        /// </summary>
        private int r_score;

        /// <summary>
        /// Kept so that validateDoneButton can hide or show it as the name becomes empty or
        /// non-empty.
        /// </summary>
        private Sprite sprite_done_button;

        public const short ID_HIGHSCORE_AGENT = 12071;
        #endregion

        #region Fonts
        
        /// <summary>
        /// The font to use for rendering scores.
        /// </summary>
        static com.alremex.meat.gameutil.GraphicalFont font;
        public static com.alremex.meat.gameutil.GraphicalFont FontDisplay
        {
            get
            {
                return font;
            }
            // Setting the display font rebuilds FormatScore and FormatName, so the font must be
            // set before those formats are used; the constructor does this first.
            set
            {
                font = value;
                InitDefaultParagraphFormat();
            }
        }

        public static com.alremex.meat.gameutil.GraphicalFont FontRegister
        {
            get;
            set;
        }

        /// <summary>
        /// Both formats take the display font's default spacing and the full movie width.
        /// </summary>
        private static void InitDefaultParagraphFormat()
        {
            FormatScore = new ParagraphFormat(FontDisplay.DefaultSpacing, 1, 32, Movie.width);
            FormatName = new ParagraphFormat(FontDisplay.DefaultSpacing, 1, 33, Movie.width);
        }

        public static ParagraphFormat FormatScore { get; private set; }
        public static ParagraphFormat FormatName { get; private set; }

        /// <summary>
        /// A new one is created by each initStateRegisterScore and disposed at the end of
        /// endStateRegisterScore.
        /// </summary>
        internal TextEntry text_entry;

        /// <summary>
        /// One image per row of the list view, with the title row at index 0. flushImages releases
        /// them.
        /// </summary>
        private Image[] images;

        #endregion

        /// <summary>
        /// The order matters here. The font is set before its formats, the arrays are allocated
        /// before names are filled, and the names are filled before loading so that any slot not
        /// overwritten keeps the anonymous name.
        /// </summary>
        public HighscoreAgent(MenuMovie movie, int n_games, int n_scores)
            : base()
        {
            this.n_scores = n_scores;
            this.n_games = n_games;
            this.movie = movie;
            this.index_last_score = -1;
            FontDisplay = movie.GraphicalFontDefault;
            HighscoreAgent.FontRegister = HighscoreAgent.FontDisplay;
            TimeSpanScoresIn = TimeSpan.FromMilliseconds(800);
            TimeSpanScoresInInterval = TimeSpan.FromMilliseconds(128);
            // Allocates n_games rows of n_scores entries each.
            scores = RectangularArrays.ReturnRectangularIntArray(n_games, n_scores);
            names = RectangularArrays.ReturnRectangularStringArray(n_games, n_scores);
            this.ID = ID_HIGHSCORE_AGENT;
            // Initialize player names
            for (int i = 0; i < n_games; i++)
            {
                for (int j = 0; j < n_scores; j++)
                {
                    names[i][j] = anonymous;
                }
            }
            // Builds the widest name used for measuring, for example "MMMMMMMMMMMMM" when
            // MAX_LETTERS is 13.
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < MAX_LETTERS; i++)
            {
                sb.Append("M");
            }
            max_name = sb.ToString();
            // If loading throws at any point, initScores replaces every score with defaults. Names
            // read before the failure stay as read, and the rest stay anonymous.
            try
            {
                loadScores();
            }
            catch (Exception)
            {
                // Initialize scores
                initScores();
            }
        }

        /// <summary>
        /// The setter truncates to MAX_LETTERS, so a 15-character value keeps only its first 13
        /// characters. A null value throws on Length.
        /// </summary>
        public static string DefaultName
        {
            get { return default_name; }
            set
            {
                if (value.Length > MAX_LETTERS)
                {
                    value = value.Substring(0, MAX_LETTERS);
                }
                default_name = value;
            }
        }

        /// <summary>
        /// Uses a strict comparison and looks only at game 0. A score equal to the player's best
        /// returns false.
        /// </summary>
        public bool IsHighestScoreForUser(int score)
        {
            return score > HighestScoreForUser;
        }

        /// <summary>
        /// Scans game 0 from the top and returns the first score whose name is not anonymous.
        /// Because rows are sorted descending, that is the player's best. It returns 0 if every
        /// slot is anonymous.
        /// </summary>
        public int HighestScoreForUser
        {
            get 
            {
                for (int i = 0; i < scores[0].Length; i++)
                {
                    if (!(names[0][i]).Equals(anonymous))
                    {
                        return scores[0][i];
                    }
                }
                return 0;
            }
        }

        public virtual int getScore(int game, int index)
        {
            return scores[game][index];
        }
        /// <summary>
        /// Same scan as HighestScoreForUser, but for the given game.
        /// </summary>
        public virtual int getHighestUserScore(int game)
        {
            for (int i = 0; i < scores[game].Length; i++)
            {
                if (!(names[game][i]).Equals(anonymous))
                {
                    return scores[game][i];
                }
            }
            return 0;
        }

        /// <summary>
        /// Fills each game from the bottom up. The last slot gets the movie's lowest default, and
        /// each higher slot adds one increment. With a lowest of 250, an increment of 250 and five
        /// slots, the row becomes [1250, 1000, 750, 500, 250].
        /// </summary>
        private void initScores()
        {
            for (int i = 0; i < n_games; i++)
            {
                int sc = movie.DefaultHighscoreLowest();
                for (int j = n_scores - 1; j >= 0; --j)
                {
                    scores[i][j] = sc;
                    sc += movie.DefaultHighscoreIncrement();
                }
            }
        }

        /// <summary>
        /// Moves the movie to the UPDATE state and unsubscribes the key handlers, so later keys no
        /// longer reach this agent.
        /// </summary>
        private void ReturnToMainMenu()
        {
            movie.StateNext = UPDATE;
            movie.KeyDownDelegates -= keyDown;
            movie.KeyUpDelegates -= keyUp;
        }

        /// <summary>
        /// In the list view any key leaves. In name entry, the first group of game actions commits
        /// the name only if it is non-empty, the second group cancels, and every other key edits
        /// the text and then re-checks the done button.
        /// </summary>
        public override void keyDown(int k)
        {
            switch (state)
            {
                case STATE_DISPLAY:
                    ReturnToMainMenu();
                    break;
                case STATE_REGISTER:
                    // Done and cancel go by game action, as in Dialog, so keyboard X and A reach
                    // them as well as Enter and the gamepad.
                    switch (movie.getGameAction(k))
                    {
                        case 17:
                        case 35:
                        case 8:
                        case 9:
                            if (text_entry.Word.Length > 0)
                            {
                                endStateRegisterScore(text_entry.Word);
                            }
                            break;
                        case 15:
                        case 42:
                        case 11:
                            cancelRegisterScore();
                            break;
                        default:
                            text_entry.keyDown(k);
                            validateDoneButton();
                            break;
                    }
                    break;
            }
        }

        public override void keyUp(int k)
        {
        }

        /// <summary>
        /// Assigns the key delegates with "=", which replaces any handlers already subscribed. The
        /// returned scene has ID_REGISTER and this agent as its observer, so update runs
        /// auto-repeat on it every frame.
        /// </summary>
        public Scene initStateRegisterScore(int game, int score)
        {
            movie.KeyUpDelegates = keyUp;
            movie.KeyDownDelegates = keyDown;
            r_game = game;
            r_score = score;
            state = STATE_REGISTER;
            Scene scene_main = new Scene(0, 0, Movie.width, Movie.height);
            scene_main.BgColor = movie.PadColor;
            // The entry's paragraph width is twice the widest name plus the column gap, which
            // matches the row width used by the list view.
            int width = new DrawableGraphicalText(FontRegister, FormatName, max_name).Bounds.IntWidth;
            ParagraphFormat pf = new ParagraphFormat(FontRegister.DefaultSpacing, 1, 34, width * 2 + H_SPACING);
            Sprite sprite_enter_name = movie.createTextMessage(scene_main, movie.GetProperty("G_ENTER_NAME", "enter your name"), 0, 0,
                new int[] { MenuMovie.GridSize / MenuMovie.AdjustForGraphicsScaling(1), MenuMovie.GridSize / MenuMovie.AdjustForGraphicsScaling(1), MenuMovie.GridSize / MenuMovie.AdjustForGraphicsScaling(1),
                    MenuMovie.GridSize*2 / MenuMovie.AdjustForGraphicsScaling(1) });
            text_entry = new TextEntry(this, FontRegister, pf, MEATColor.Transparent, MAX_LETTERS, null);
            // Fills the entry with the last used name, so the player can confirm it without
            // retyping.
            text_entry.Word = default_name;
            text_entry.BgColor = MEATColor.Transparent;
            text_entry.loc[0] = Movie.width / 2;
            text_entry.Bottom = sprite_enter_name.Bottom - MenuMovie.GridSize;
            text_entry.InputMode = 2;
            text_entry.Scale = MenuMovie.AdjustForGraphicsScaling(1);
            text_entry.getFocus();

            scene_main.addSprite(text_entry);
            
            sprite_done_button = movie.createTextMessage(scene_main, 
                (MenuMovie.LabelSoftkeys ? "} " + movie.GetProperty("G_DONE", "done") : movie.GetProperty("G_DONE", "done")), ID_DONE, 0);
            sprite_done_button.Bottom = Movie.height;
            sprite_done_button.Right = Movie.width;
            sprite_done_button.observer = this;
            // Must come after the observer is set just above, because it replaces the observer and
            // may hide the button when the name is empty.
            validateDoneButton();

            Sprite cancel_button = movie.createTextMessage(scene_main, (MenuMovie.LabelSoftkeys ? "{ " + movie.GetProperty("G_CANCEL", "cancel") : movie.GetProperty("G_CANCEL", "cancel")), ID_CANCEL, 0);
            cancel_button.Bottom = Movie.height;
            cancel_button.Left = 0;
            cancel_button.observer = this;
            
            scene_main.ID = ID_REGISTER;
            scene_main.observer = this;

            // Set up hotspots
            Scene scene_hotspots = new Scene();
            Scene scene_arrows = new Scene();
            float top = sprite_enter_name.Top;
            float bottom = sprite_enter_name.Bottom;
            float left = sprite_enter_name.Left;
            float right = sprite_enter_name.Right;
            Sprite hotspot = new Sprite(
                new Actor(
                    new DrawableRect(0, top, left, bottom - top)));
            hotspot.observer = this;
            hotspot.ID = ID_HOTSPOT_LEFT;
            scene_hotspots.addSprite(hotspot);
            addArrow(sprite_enter_name.Left - MenuMovie.GridSize, sprite_enter_name.loc[Y], MenuMovie.ArrowLeft, scene_main, scene_arrows);

            hotspot = new Sprite(
                new Actor(
                    new DrawableRect(right, top, Movie.width - right, bottom - top)));
            hotspot.observer = this;
            hotspot.ID = ID_HOTSPOT_RIGHT;
            scene_hotspots.addSprite(hotspot);
            addArrow(sprite_enter_name.Right + MenuMovie.GridSize, sprite_enter_name.loc[Y], MenuMovie.ArrowRight, scene_main, scene_arrows);

            hotspot = new Sprite(
                new Actor(
                    new DrawableRect(left, top - (cancel_button.Top - bottom), right - left, cancel_button.Top - bottom)));
            hotspot.observer = this;
            hotspot.ID = ID_HOTSPOT_UP;
            scene_hotspots.addSprite(hotspot);
            addArrow(sprite_enter_name.loc[X], sprite_enter_name.Top - MenuMovie.GridSize, MenuMovie.ArrowUp, scene_main, scene_arrows);
            hotspot = new Sprite(
                new Actor(
                    new DrawableRect(left, bottom, right - left, cancel_button.Top - bottom)));
            hotspot.observer = this;
            hotspot.ID = ID_HOTSPOT_DOWN;
            scene_hotspots.addSprite(hotspot);
            addArrow(sprite_enter_name.loc[X], sprite_enter_name.Bottom + MenuMovie.GridSize, MenuMovie.ArrowDown, scene_main, scene_arrows);

            scene_main.addSprite(scene_arrows);
            // The arrows flash to mark the hotspots, while the hotspot rectangles themselves are
            // hidden.
            scene_arrows.flash(MenuMovie.FlashFreq);
            scene_main.addSprite(scene_hotspots);
            scene_hotspots.hide();
            return scene_main;
        }

        /// <summary>
        /// Hides the done button and detaches this agent as its observer while the name is empty.
        /// It shows and reattaches it otherwise, and is re-run after each edit and each pointer
        /// event in name entry.
        /// </summary>
        private void validateDoneButton()
        {
            if (text_entry.Word.Length == 0)
            {
                sprite_done_button.hide();
                sprite_done_button.observer = null;
            }
            else
            {
                sprite_done_button.show();
                sprite_done_button.observer = this;
            }
        }

        /// <summary>
        /// Places the arrow in the arrow scene at (x, y). It also adds an empty text message to the
        /// main scene and centres it on the arrow, padded by half a grid cell plus half the default
        /// font's height.
        /// </summary>
        private void addArrow(float x, float y, Actor arrow_actor, Scene scene, Scene scene_arrows)
        {
            Sprite arrow = new Sprite(x, y, arrow_actor);
            scene_arrows.addSprite(arrow);
            int _h = MenuMovie.GridSize / 2 / MenuMovie.AdjustForGraphicsScaling(1);
            Sprite hotspot_help_left = movie.createTextMessage(scene, "",
                0, int.MaxValue, new int[] { _h + (movie.GraphicalFontDefault.Ascent + movie.GraphicalFontDefault.Descent) / 2, _h, _h + (movie.GraphicalFontDefault.Ascent + movie.GraphicalFontDefault.Descent) / 2, _h });
            hotspot_help_left.Left = (arrow.loc[X]) - hotspot_help_left.Bounds.Width / 2;
            hotspot_help_left.Top = (arrow.loc[Y]) - hotspot_help_left.Bounds.Height / 2;
        }

        /// <summary>
        /// Unsubscribes keys, remembers the name, kills the stage, then inserts and saves the
        /// score. Save errors are only logged, so the flow still reaches the state change or
        /// observer event. If insertScore returns -1, nothing is inserted but the table is saved
        /// anyway.
        /// </summary>
        internal void endStateRegisterScore(String name)
        {
            movie.KeyUpDelegates -= keyUp;
            movie.KeyDownDelegates -= keyDown;
            default_name = name;
            movie.Stage.kill();
            index_last_score = insertScore(name, r_game, r_score);
            try
            {
                saveScores();
            }
            catch (Exception e)
            {
                MEAT.Platform.Debug(e.ToString());
                System.Console.Write(e.StackTrace);
            }
            if (observer == null)
            {
                movie.StateNext = 1028;
                movie.AutoRemoveHighscores();
            }
            else
            {
                observer.timerEvent(this, EVENT_REGISTER_SCORE);
            }
            text_entry.Dispose();
        }

        /// <summary>
        /// Registers a score without the entry screen, always for game 0. The name is truncated the
        /// same way as in DefaultName.
        /// </summary>
        internal void submitScore(String name, int score)
        {
            if (name.Length > MAX_LETTERS)
            {
                name = name.Substring(0, MAX_LETTERS);
            }
            default_name = name;
            index_last_score = insertScore(name, 0, score);
            try
            {
                saveScores();
            }
            catch (Exception e)
            {
                MEAT.Platform.Debug(e.ToString());
                System.Console.Write(e.StackTrace);
            }
        }

        /// <summary>
        /// Without an observer it goes straight back to the menu; otherwise the observer is told
        /// through EVENT_CANCEL_REGISTER_SCORE.
        /// </summary>
        private void cancelRegisterScore()
        {
            if (observer == null)
            {
                this.ReturnToMainMenu();
            }
            else
            {
                observer.timerEvent(this, EVENT_CANCEL_REGISTER_SCORE);
            }
        }

        /// <summary>
        /// Finds the first slot whose score is at most the new one, so a tie places the new entry
        /// above the existing equal ones. It then shifts lower entries down one, dropping the last,
        /// and writes the new entry. For example, inserting 750 into [1000, 750, 500] gives index 1
        /// and the row [1000, 750, 750]. It returns -1, leaving the table unchanged, when the score
        /// is below every slot.
        /// </summary>
        private int insertScore(String name, int game, int score)
        {
            index_last_score = -1;
            for (int i = 0; i < n_scores; i++)
            {
                if (scores[game][i] <= score)
                {
                    this.index_last_score = i;
                    break;
                }
            }
            if (index_last_score == -1)
            {
                return -1;
            }

            for (int k = n_scores - 1; k > index_last_score; --k)
            {
                scores[game][k] = scores[game][k - 1];
                names[game][k] = names[game][k - 1];
            }
            scores[game][index_last_score] = score;
            names[game][index_last_score] = name;
            return index_last_score;
        }

        /// <summary>
        /// When equals are not accepted, a score equal to a slot held by a non-anonymous name is
        /// rejected. Otherwise it needs to beat some slot strictly. For [1000, 750, 500], a score
        /// of 600 gives true and 500 gives false even with accept_equals set, because the final
        /// test uses "&lt;".
        /// </summary>
        public virtual bool isHighscore(int game, int score, bool accept_equals)
        {
            if (!accept_equals)
            {
                for (int i = 0; i < n_scores; i++)
                {
                    if (scores[game][i] == score)
                    {
                        // Player score equals already set score
                        if (!(names[game][i]).Equals(anonymous))
                        {
                            // Player already has a high score
                            return false;
                        }
                    }
                }
            }
            for (int i = 0; i < n_scores; i++)
            {
                if (scores[game][i] < score)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Row 0 is the title and rows 1 to n_scores are the entries. Each row is rendered once
        /// into an image and starts just below the bottom of the screen. The target value stored on
        /// each row is read back in timerEvent to start that row's move, and the rows' timed events
        /// are staggered so they arrive one after another.
        /// </summary>
        public Scene initStateDisplay(int game)
        {
            state = 1;
            Scene scene = new Scene(0, 0, Movie.width, Movie.height);
            movie.KeyUpDelegates = keyUp;
            movie.KeyDownDelegates = keyDown;
            scene.BgColor = movie.PadColor;
            int _y = Movie.height;
            int _x = MenuMovie.GridSize;
            DrawableGraphicalText dt_score = new DrawableGraphicalText(font, FormatScore, "0000000");
            DrawableGraphicalText dt_name = new DrawableGraphicalText(font, FormatName, max_name);
            MEATRectangle r = dt_name.Bounds;
            int width = r.IntWidth * 2 + H_SPACING;
            int height = r.IntHeight;
            int v_space = MenuMovie.GridSize / 6 / MenuMovie.AdjustForGraphicsScaling(1);
            int interval = 1;
            images = new Image[n_scores + 1];
            for (int i = 0; i <= n_scores; i++)
            {
                if (i > 0)
                {
                    // Movie.intToString is given 7, the same width as the "0000000" used to
                    // measure the score column.
                    dt_score.Text = Movie.intToString(scores[game][i - 1], 7);
                    dt_name.Text = names[game][i - 1];
                }
                else
                {
                    dt_score.Text = movie.GetProperty("G_HIGHSCORES", "highscores");
                }
                Image image_score = Movie.CreateImage(width, height, 0);
                Graphics g = image_score.Graphics;
                images[i] = image_score;
                g.BeginRendering();
                if (i > 0)
                {
                    // The score starts just right of the row's centre line and the name is drawn
                    // at just left of it, leaving H_SPACING between them.
                    dt_score.draw(g, image_score.Width / 2 + H_SPACING / 2, 0);
                    dt_name.draw(g, image_score.Width / 2 - H_SPACING / 2, 0);
                }
                else
                {
                    dt_score.draw(g, image_score.Width / 2 - dt_score.Bounds.Width / 2, 0);
                }
                g.EndRendering();
                Sprite score_sprite = new Sprite(
                    new Actor(image_score));
                score_sprite.Actor.Scale = MenuMovie.AdjustForGraphicsScaling(1);
                score_sprite.loc[X] = Movie.width / 2;
                score_sprite.Top = _y;
                // Compares against i - 1 because row 0 is the title. Resetting to -1 stops the row
                // flashing again when the view is rebuilt.
                if (this.index_last_score >= 0 && i - 1 == index_last_score)
                {
                    // Flash newest score, but only once
                    score_sprite.flash(6);
                    index_last_score = -1;
                }
                score_sprite.ID = ID_SCORE;
                score_sprite.setProperty(PROPERTY_TARGET, _x);
                score_sprite.observer = this;
                scene.addSprite(score_sprite);
                score_sprite.setTimedEvent(interval, EVENT_MOVE_SCORE);
                // Each row fires later than the one before. At 60 fps the timers fall on frames 1,
                // 8, 15, and so on.
                interval += (int)(TimeSpanScoresInInterval.TotalSeconds * MenuMovie.ActualFrameRate);
                // Moves down by the row's scaled height plus a gap, with four gaps after the
                // title, and then a further third of a grid cell. _x grows by the same row step
                // and becomes the next row's target.
                _y += MenuMovie.AdjustForGraphicsScaling(image_score.Height) + (i == 0 ? v_space * 4 : v_space);
                _x += MenuMovie.AdjustForGraphicsScaling(image_score.Height) + (i == 0 ? v_space * 4 : v_space);
                _y += MenuMovie.GridSize / 3;
            }
            Sprite sv = movie.AddMenuIcon(scene);
            sv.observer = this;
            sv.ID = ID_MENU_ICON;
            return scene;
        }

        /// <summary>
        /// Only valid after initStateDisplay has filled images. Afterwards images is null, so a
        /// second call throws NullReferenceException.
        /// </summary>
        public void flushImages()
        {
            foreach (Image i in images)
            {
                i.Dispose();
            }
            images = null;
        }

        /// <summary>
        /// Reads the default name and then, for each game and position, an Int32 score followed by
        /// a name string, the same order saveScores writes them. On any error it closes the reader
        /// and rethrows, so the constructor can fall back to defaults.
        /// </summary>
        private void loadScores()
        {
            BinaryReader dis = null;
            try {
            dis = new BinaryReader(MEAT.Platform.ReadFromStorage(FILENAME));

            default_name = dis.ReadString();

            for (int i = 0; i < n_games; i++)
            {
                for (int j = 0; j < n_scores; j++)
                {
                    scores[i][j] = dis.ReadInt32();
                    names[i][j] = dis.ReadString();
                }
            }
            dis.Close();
            } catch (Exception) {
                if (dis != null) {
                    dis.Close();
                }
                throw;
            }
        }

        /// <summary>
        /// Writes to memory first and closes the writer so all data is flushed before ToArray. The
        /// layout and the n_games and n_scores sizes must match loadScores, otherwise a later load
        /// reads shifted fields or throws.
        /// </summary>
        private void saveScores()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter dos = new BinaryWriter(ms);
            dos.Write(default_name);
            for (int i = 0; i < n_games; i++)
            {
                for (int j = 0; j < n_scores; j++)
                {
                    dos.Write(scores[i][j]);
                    dos.Write(names[i][j]);
                }
            }
            dos.Close();
            MenuMovie.SaveData(FILENAME, ms.ToArray());
        }

        #region SpriteObserver Members

        public virtual void spriteDied(Sprite sprite)
        {
        }

        public virtual void spriteChangedActor(Sprite sprite, Actor actor)
        {
        }

        public virtual void addToWorld(Sprite sprite, object world)
        {
        }

        /// <summary>
        /// Counts frames while up or down is held. It is reset whenever neither is held.
        /// </summary>
        internal int auto_repeat;

        /// <summary>
        /// Only the name-entry scene acts here. While up or down is held on a key or hotspot, every
        /// eighth frame sends one key to the text entry, and up wins if both are held. It always
        /// returns true.
        /// </summary>
        public virtual bool update(Sprite sprite)
        {
            switch (sprite.ID)
            {
                case ID_REGISTER:
                    if (movie.keyHeld(Movie.KEY_UP) || held_up)
                    {
                        ++auto_repeat;
                        if (auto_repeat == 8)
                        {
                            text_entry.keyDown(Movie.KEY_UP);
                            auto_repeat = 0;
                        }
                    }
                    else if (movie.keyHeld(Movie.KEY_DOWN) || held_down)
                    {
                        ++auto_repeat;
                        if (auto_repeat == 8)
                        {
                            text_entry.keyDown(Movie.KEY_DOWN);
                            auto_repeat = 0;
                        }
                    }
                    else
                    {
                        auto_repeat = 0;
                    }
                    break;
                default:
                    break;
            }
            return true;
        }

        public virtual bool doCollisionDetection(Sprite sprite)
        {
            return true;
        }

        public virtual bool motionEvent(Sprite sprite, Motion motion, Actions action)
        {
            return true;
        }

        /// <summary>
        /// When a row's staggered timer fires, it attaches a one-iteration MoveTo that stops at the
        /// end. The move takes TimeSpanScoresIn converted to frames and heads for the value stored
        /// in PROPERTY_TARGET.
        /// </summary>
        public virtual void timerEvent(Sprite sprite, int id)
        {
            switch (sprite.ID)
            {
                case ID_SCORE:
                    switch (id)
                    {
                        case EVENT_MOVE_SCORE:
                            MoveTo move = new MoveTo();
                            move.Action = Actions.Stop;
                            move.MaxIterations = 1;
                            sprite.VMotion = move;
                            int Hz = (int)(TimeSpanScoresIn.TotalSeconds * MenuMovie.ActualFrameRate);
                            move.Move(0, sprite.getProperty(PROPERTY_TARGET), Hz, Tween.Smooth2EaseOut);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// All held flags are cleared first, so a hold lasts only until the next pointer event.
        /// Done, cancel and menu react only to event type R, and the hotspots also react to D. The
        /// method returns true on every path.
        /// </summary>
        public virtual bool pointerEvent(Sprite sprite, PointerEvent pe, int event_type, int x, int y)
        {
            held_left = held_right = held_up = held_down = false;
            if (state == STATE_REGISTER)
            {
                validateDoneButton();
            }
            switch (sprite.ID)
            {
                case ID_MENU_ICON:
                    if (event_type == PointerEvent.R)
                    {
                        ReturnToMainMenu();
                        return true;
                    }
                    break;
                case ID_DONE:
                    if (event_type == PointerEvent.R)
                    {
                        endStateRegisterScore(text_entry.Word);
                        return true;
                    }
                    break;
                case ID_CANCEL:
                    if (event_type == PointerEvent.R)
                    {
                        cancelRegisterScore();
                        return true;
                    }
                    break;
                case ID_HOTSPOT_LEFT:
                    if (event_type == PointerEvent.R)
                    {
                        text_entry.keyDown(Movie.KEY_LEFT);
                        held_left = true;
                        return true;
                    }
                    else if (event_type == PointerEvent.D)
                    {
                        held_left = true;
                        return true;
                    }
                    break;
                case ID_HOTSPOT_RIGHT:
                    if (event_type == PointerEvent.R)
                    {
                        text_entry.keyDown(Movie.KEY_RIGHT);
                        held_right = true;
                        return true;
                    }
                    else if (event_type == PointerEvent.D)
                    {
                        held_right = true;
                        return true;
                    }
                    break;
                case ID_HOTSPOT_UP:
                    if (event_type == PointerEvent.R)
                    {
                        text_entry.keyDown(Movie.KEY_UP);
                        held_up = false;
                        return true;
                    }
                    else if (event_type == PointerEvent.D)
                    {
                        held_up = true;
                        return true;
                    }
                    break;
                case ID_HOTSPOT_DOWN:
                    if (event_type == PointerEvent.R)
                    {
                        text_entry.keyDown(Movie.KEY_DOWN);
                        held_down = false;
                        return true;
                    }
                    else if (event_type == PointerEvent.D)
                    {
                        held_down = true;
                        return true;
                    }
                    break;
                default:
                    break;
            }
            return true;
        }

        #endregion
    }
}
