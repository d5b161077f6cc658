/*
 * Shows an InAppDoc one page at a time as a full-screen scene and slides between pages on left and
 * right game actions. BuildPage stacks a page's sprites from top to bottom, and FramePage wraps
 * the result in a scene that is clipped when the page is tall; these become page_current and
 * frame_current. During a switch, a motion slides the old frame off screen while a timed event
 * starts the new frame sliding in. When the new frame's motion stops, motionEvent kills the old
 * frame, shows the arrows again and returns to waiting. AddedToScene has to create the arrows and
 * the first frame before any key handling can work.
 */
#region Using Statements
using System;

using com.alremex.meat;
using com.alremex.meat.gameutil;

using SR = System.Resources;
using com.alremex.meat.motion;
#endregion

namespace com.alremex.generic
{
    public class InAppDocViewer : Scene, SpriteObserver
    {
        private InAppDoc doc;

        #region STATES
        /// <summary>
        /// keyDown acts only in STATE_WAIT. STATE_SWITCH lasts from the start of a slide until
        /// motionEvent sees the incoming frame stop, so key presses during a slide do nothing here.
        /// </summary>
        private int state;
        private const int STATE_WAIT = 0;
        private const int STATE_SWITCH = 1;
        #endregion

        #region SCENES
        private Scene scene_arrows_vertical;
        private Scene scene_arrows_horizontal;

        private Sprite sprite_arrow_left;
        private Sprite sprite_arrow_right;
        private Sprite sprite_arrow_up;
        private Sprite sprite_arrow_down;
        #endregion

        #region CHANNELS
        private const int CHANNEL_ARROWS = 100;
        private const int CHANNEL_MENU_ICON = 100;
        private const int CHANNEL_DOC = 50;
        #endregion

        #region VALUES
        /// <summary>
        /// Timer ids passed to setTimedEvent and matched in timerEvent; LEFT is used when the new
        /// frame starts off the left edge, which happens when going to the previous page.
        /// </summary>
        private const byte EVENT_ENTER_STAGE_LEFT = 0;
        private const byte EVENT_ENTER_STAGE_RIGHT = 1;

        /// <summary>
        /// Tag given to the menu icon sprite so pointerEvent can recognise it.
        /// </summary>
        private const short ID_MENU_ICON = 1;

        /// <summary>
        /// Compared against the value returned by movie.getGameAction.
        /// </summary>
        private const int GAME_ACTION_LEFT = 2;
        private const int GAME_ACTION_RIGHT = 5;

        /// <summary>
        /// The event_type value in pointerEvent that counts as a release.
        /// </summary>
        private const int POINTER_RELEASED = 4;
        #endregion

        /// <summary>
        /// page_current and frame_current are what is on screen. The _last pair hold the outgoing
        /// page and frame until the incoming slide stops, and then motionEvent kills them.
        /// </summary>
        private Sprite page_current;
        private Sprite page_last;

        private Scene frame_current;
        private Sprite frame_last;

        /// <summary>
        /// Zero-based index into doc.Pages; SwitchNext and SwitchPrevious wrap it so it stays
        /// within 0..NPages-1.
        /// </summary>
        private int page_index;

        public int ArrowMargin { get; set; }

        public int DefaultParagraphSpacing { get; set; }
        /// <summary>
        /// Upper bound on text wrap width; BuildText clamps it to the space left between the side
        /// arrows.
        /// </summary>
        public int DefaultParagraphWidth { get; set; }
        public GraphicalFont DefaultFont { get; set; }

        /// <summary>
        /// Optional. It gets the first chance to build each element, and a null result falls back
        /// to the built-in handling.
        /// </summary>
        public IInAppDocRenderer Renderer { get; set; }

        /// <summary>
        /// When true, going next from the last page reaches the first page and the reverse. When
        /// false, switches stop at the ends and the arrow pointing past the end is hidden.
        /// </summary>
        public bool WrapPages { get; set; }

        private MenuMovie movie;

        /// <summary>
        /// The cast throws if Movie.movie is not a MenuMovie.
        /// </summary>
        public InAppDocViewer(InAppDoc doc)
            : base(0, 0, Movie.width, Movie.height)
        {
            this.doc = doc;
            movie = (MenuMovie)Movie.movie;

            // Integer division, so a GridSize of 30 gives a margin of 7.
            ArrowMargin = MenuMovie.GridSize / 4;

            WrapPages = true;

            DefaultFont = movie.GraphicalFontDefault;
            ParagraphFormat pf = new ParagraphFormat(DefaultFont.DefaultSpacing, DefaultFont.DefaultLeading, 2, int.MaxValue);
            // Measures a fixed run of x characters with an unbounded width, so the string is never
            // wrapped during measurement.
            DefaultParagraphWidth = DefaultFont.stringWidth("xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx", pf);

            // For example, a leading of 4 gives 12; zero or negative leading falls back to 3.
            if (DefaultFont.DefaultLeading > 0) DefaultParagraphSpacing = DefaultFont.DefaultLeading * 3;
            else DefaultParagraphSpacing = 3;
        }

        public override void keyDown(int k)
        {
            base.keyDown(k);

            int gameAction = movie.getGameAction(k);

            // Only STATE_WAIT is handled; apart from the base call, keys are ignored during a
            // slide.
            switch (state)
            {
                case STATE_WAIT:
                    switch (gameAction)
                    {
                        case GAME_ACTION_LEFT:
                            // With no pages, left and right both leave the viewer, as any other
                            // key does.
                            if (doc.Pages.Count > 0)
                                SwitchPrevious();
                            else
                                ReturnToMainMenu();
                            break;
                        case GAME_ACTION_RIGHT:
                            if (doc.Pages.Count > 0)
                                SwitchNext();
                            else
                                ReturnToMainMenu();
                            break;
                        default:
                            ReturnToMainMenu();
                            break;
                    }
                    break;
            }
        }

        private void ReturnToMainMenu()
        {
            // Only sets the movie's next state; the viewer does not remove itself here.
            movie.StateNext = UPDATE;
        }

        private void SwitchNext()
        {
            // At the last page with wrapping off, this returns early, so the state stays
            // STATE_WAIT and the arrows stay visible.
            if (page_index == (doc.NPages - 1) && !WrapPages)
                return;

            state = STATE_SWITCH;

            HideArrows();

            // With 3 pages, index 2 becomes 3 and then wraps to 0.
            ++page_index;
            if (page_index == doc.NPages)
                page_index = 0;

            frame_last = frame_current;
            page_last = page_current;

            // Detached so that only the incoming frame's Stop reaches motionEvent. Otherwise the
            // outgoing slide, which finishes first, would kill frame_last and reset state before
            // the new page arrived.
            frame_last.observer = null;

            page_current = BuildPage(page_index);
            frame_current = FramePage(page_current);
            // Starts just past the right edge. The timed event fires after 30 scaled frames, while
            // the 36-frame slide-out is still running, so the two slides overlap.
            frame_current.Left = Movie.width;

            this.addSprite(frame_current);

            frame_current.setTimedEvent(MenuMovie.ScaleDurationForFramerate(30), EVENT_ENTER_STAGE_RIGHT);
            // Needed so timerEvent starts the slide in and its Stop ends the switch.
            frame_current.observer = this;

            MoveTo motion_out = new MoveTo();
            motion_out.MaxIterations = 1;
            motion_out.Action = Actions.Stop;
            frame_last.HMotion = motion_out;
            // Slides the old frame fully past the left edge.
            motion_out.Move(0 - Movie.width, 0, MenuMovie.ScaleDurationForFramerate(36), Tween.BackEaseIn);
        }

        private void SwitchPrevious()
        {
            if (page_index == 0 && !WrapPages)
                return;

            state = STATE_SWITCH;

            HideArrows();

            --page_index;
            // From index 0 this wraps to NPages-1.
            if (page_index < 0)
                page_index = doc.NPages - 1;

            frame_last = frame_current;
            page_last = page_current;

            frame_last.observer = null;

            page_current = BuildPage(page_index);
            frame_current = FramePage(page_current);
            // Starts just past the left edge, mirroring SwitchNext.
            frame_current.Left = 0 - Movie.width;

            this.addSprite(frame_current);

            frame_current.setTimedEvent(MenuMovie.ScaleDurationForFramerate(30), EVENT_ENTER_STAGE_LEFT);
            frame_current.observer = this;

            MoveTo motion_out = new MoveTo();
            motion_out.MaxIterations = 1;
            motion_out.Action = Actions.Stop;
            frame_last.HMotion = motion_out;
            // Slides the old frame fully past the right edge.
            motion_out.Move(Movie.width, 0, MenuMovie.ScaleDurationForFramerate(36), Tween.BackEaseIn);
        }

        public override void AddedToScene(Scene scene)
        {
            base.AddedToScene(scene);

            // The arrows must exist before FramePage runs, because FramePage reads
            // sprite_arrow_up. Init also adds the menu icon that a tap leaves by.
            Init();

            // The first page is always index 0, which matches page_index's default value.
            page_current = BuildPage(0);
            frame_current = FramePage(page_current);

            this.addSprite(frame_current);

            ShowArrows();

            state = STATE_WAIT;
        }

        private void HideArrows()
        {
            // Both arrow groups stay hidden for the whole slide; ShowArrows brings them back in
            // motionEvent.
            scene_arrows_horizontal.hide();
            scene_arrows_vertical.hide();
        }

        private void ShowArrows()
        {
            // Side arrows are shown only when there is more than one page.
            if (doc.NPages > 1)
            {
                scene_arrows_horizontal.flash(MenuMovie.FlashFreq);

                if (page_index == 0 && !WrapPages)
                {
                    sprite_arrow_left.hide();
                    sprite_arrow_right.show();
                }
                else if (page_index == (doc.NPages - 1) && !WrapPages)
                {
                    sprite_arrow_left.show();
                    sprite_arrow_right.hide();
                }
                else
                {
                    sprite_arrow_left.show();
                    sprite_arrow_right.show();
                }

                // The x positions come from frame_current.Left. After a slide, Left is 0, which
                // puts the left arrow at x 0 and the right arrow at Movie.width.
                sprite_arrow_left.loc[0] = frame_current.Left / 2f;
                sprite_arrow_right.loc[0] = (Movie.width - frame_current.Left / 2f);
            }
            else scene_arrows_horizontal.hide();

            // The up and down arrows are shown when the page is taller than the screen.
            if (page_current.Bounds.Height > Movie.height)
            {
                scene_arrows_vertical.flash(MenuMovie.FlashFreq);
            }
            else scene_arrows_vertical.hide();
        }

        /// <summary>
        /// If the page minus two margins is taller than the screen, it is placed below the up arrow
        /// and clipped to the band between the arrows. For example, with a screen height of 480,
        /// arrows 16 high and a margin of 8, the band is 480 - (16 + 16 + 32) = 416.
        /// </summary>
        private Scene FramePage(Sprite page)
        {
            Scene retval = new Scene();

            retval.addSprite(page);

            if ((page.Bounds.Height - ArrowMargin * 2) > Movie.height)
            {
                page.Top = sprite_arrow_up.Bottom + ArrowMargin;
                retval.SetClipShape(0, page.Top, Movie.width, Movie.height - (MenuMovie.ArrowUp.Bounds.Height +
                    MenuMovie.ArrowDown.Bounds.Height + ArrowMargin * 4));
            }
            else
                page.Top = ArrowMargin;

            return retval;
        }

        /// <summary>
        /// top is a running y cursor. Each sprite is centred horizontally, placed at top plus its
        /// top margin, and then top moves below it plus the spacing.
        /// </summary>
        private Sprite BuildPage(int number)
        {
            InAppDocPage page = doc.Pages[number];

            Scene page_scene = new Scene();

            float top = 0;

            if (doc.ShowTitle || doc.ShowPageNumbers)
            {
                string title_string = null;

                if (doc.ShowTitle)
                    title_string = doc.Title;

                // Gives "Help [2 of 5]" when there is a title, or "2 of 5" when there is not. A
                // null doc.Title with page numbers on also takes the second form.
                if (doc.ShowPageNumbers)
                    if (title_string != null)
                        title_string += " [" + (number + 1) + " of " + doc.Pages.Count + "]";
                    else
                        title_string = (number + 1) + " of " + doc.Pages.Count;

                Sprite title = BuildText(title_string);
                title.loc[0] = Movie.width / 2;
                title.Top = top;
                page_scene.addSprite(title);
                // The gap under the heading uses a scaling multiplier of 2; the page title below
                // it uses 1.
                top = title.Bottom + DefaultParagraphSpacing * MenuMovie.AdjustForGraphicsScaling(2);
            }

            if (page.Title != null && page.Title.Length > 0)
            {
                Sprite title = BuildText(page.Title);
                title.loc[0] = Movie.width / 2;
                title.Top = top;
                page_scene.addSprite(title);
                top = title.Bottom + DefaultParagraphSpacing * MenuMovie.AdjustForGraphicsScaling(1);
            }

            foreach (InAppDocElement element in page.Elements)
            {
                Sprite sprite = null;

                if (Renderer != null)
                    sprite = Renderer.BuildElement(element);

                if (sprite == null)
                {
                    // Sprite elements get nothing from the built-in handling, so they appear only
                    // if Renderer builds them; other types are skipped.
                    switch (element.Type)
                    {
                        case InAppDocElementType.Text:
                            sprite = BuildText(element.Content);
                            break;
                        case InAppDocElementType.Sprite:
                            break;
                    }
                }

                if (sprite != null)
                {
                    sprite.loc[0] = Movie.width / 2;
                    sprite.Top = top + MenuMovie.AdjustForGraphicsScaling(element.MarginTop);
                    page_scene.addSprite(sprite);
                    // int.MinValue marks a page with no spacing of its own, so
                    // DefaultParagraphSpacing is used instead.
                    if (page.Spacing == int.MinValue)
                        top = sprite.Bottom + MenuMovie.AdjustForGraphicsScaling(DefaultParagraphSpacing) + MenuMovie.AdjustForGraphicsScaling(element.MarginBottom);
                    else
                        top = sprite.Bottom + MenuMovie.AdjustForGraphicsScaling(page.Spacing) + MenuMovie.AdjustForGraphicsScaling(element.MarginBottom);
                }
            }

            return page_scene;
        }

        private Sprite BuildText(string text)
        {
            int paragraphWidth = DefaultParagraphWidth;

            // With several pages, room is reserved for both side arrows and four margins. For
            // example, 320 - 32 - 16 - 16 = 256, so a default width of 300 is clamped to 256.
            int width = (doc.NPages > 1 ?
                (Movie.width - (ArrowMargin * 4)) -
                MenuMovie.ArrowLeft.Bounds.IntWidth - MenuMovie.ArrowRight.Bounds.IntWidth :
                Movie.width);

            if (paragraphWidth > width)
                paragraphWidth = width;

            ParagraphFormat pf = new ParagraphFormat(DefaultFont.DefaultSpacing, DefaultFont.DefaultLeading,
                2, paragraphWidth);

            DrawableGraphicalText dgt = new DrawableGraphicalText(DefaultFont, pf, text, null);

            Sprite sprite = new Sprite(new Actor(dgt));

            // When scaling is active, the text is drawn once into an image sized to its bounds and
            // shown scaled by GraphicsScale. Setting Top to 0 and x to half the image width
            // centres the text before drawing at 0,0.
            if (MenuMovie.AdjustForGraphicsScaling(1) > 1)
            {
                Image text_img = Movie.CreateImage(dgt.Bounds.IntWidth, dgt.Bounds.IntHeight);
                Graphics g = text_img.Graphics;
                sprite.Top = 0;
                sprite.loc[0] = text_img.Width / 2;
                g.BeginRendering();
                sprite.draw(0, 0, g);
                g.EndRendering();
                sprite = new Sprite(new Actor(text_img));
                sprite.Actor.Scale = MenuMovie.GraphicsScale;
            }

            return sprite;
        }

        /// <summary>
        /// The arrows come first because FramePage reads sprite_arrow_up. The icon's observer and
        /// ID route its taps to pointerEvent.
        /// </summary>
        private void Init()
        {
            InitArrows();

            Sprite sprite = movie.AddMenuIcon(this);
            sprite.observer = this;
            sprite.ID = ID_MENU_ICON;
        }

        /// <summary>
        /// The side arrows sit at mid-height; the left one uses Movie.height and the right one uses
        /// MenuMovie.GameHeight. The up and down arrows sit one margin in from the top and bottom
        /// edges, and both groups go on CHANNEL_ARROWS.
        /// </summary>
        private void InitArrows()
        {
            scene_arrows_horizontal = new Scene();

            sprite_arrow_left = new Sprite(MenuMovie.ArrowLeft);
            sprite_arrow_left.Left = ArrowMargin;
            sprite_arrow_left.loc[1] = Movie.height / 2;
            scene_arrows_horizontal.addSprite(sprite_arrow_left);

            sprite_arrow_right = new Sprite(MenuMovie.ArrowRight);
            sprite_arrow_right.Right = Movie.width - ArrowMargin;
            sprite_arrow_right.loc[1] = MenuMovie.GameHeight / 2;
            scene_arrows_horizontal.addSprite(sprite_arrow_right);

            scene_arrows_vertical = new Scene();

            sprite_arrow_up = new Sprite(MenuMovie.ArrowUp);
            sprite_arrow_up.loc[0] = Movie.width / 2;
            sprite_arrow_up.Top = ArrowMargin;
            scene_arrows_vertical.addSprite(sprite_arrow_up);

            sprite_arrow_down = new Sprite(MenuMovie.ArrowDown);
            sprite_arrow_down.loc[0] = Movie.width / 2;
            sprite_arrow_down.Bottom = Movie.height - ArrowMargin;
            scene_arrows_vertical.addSprite(sprite_arrow_down);

            this.addSprite(scene_arrows_horizontal, CHANNEL_ARROWS);
            this.addSprite(scene_arrows_vertical, CHANNEL_ARROWS);
        }

        #region SpriteObserver Members

        public void spriteDied(Sprite sprite)
        {
        }

        public void spriteChangedActor(Sprite sprite, Actor actor) { }
        
        public bool update(Sprite sprite) { return true; }
        
        public bool doCollisionDetection(Sprite sprite) { return true; }

        /// <summary>
        /// A Stop from the incoming frame completes a switch. The null check skips cleanup when
        /// frame_last has already been killed, and arrows and state are reset either way.
        /// </summary>
        public bool motionEvent(Sprite sprite, Motion motion, Actions action)
        {
            if (action == Actions.Stop)
            {
                if (frame_last != null)
                {
                    frame_last.kill();
                    frame_last = null;
                    page_last.kill();
                    page_last = null;
                }

                ShowArrows();

                state = STATE_WAIT;
            }

            return true;
        }

        public void timerEvent(Sprite sprite, int id)
        {
            // Both cases start the same bounce slide to x 0 over 40 scaled frames; the left case
            // also sets the observer again.
            switch (id)
            {
                case EVENT_ENTER_STAGE_LEFT:
                    MoveTo motion_in = new MoveTo();
                    motion_in.MaxIterations = 1;
                    motion_in.Action = Actions.Stop;
                    frame_current.HMotion = motion_in;

                    motion_in.Move(0, 0, MenuMovie.ScaleDurationForFramerate(40), Tween.BounceEaseOut);
                    frame_current.observer = this;
                    break;
                case EVENT_ENTER_STAGE_RIGHT:
                    MoveTo motion_in2 = new MoveTo();
                    motion_in2.MaxIterations = 1;
                    motion_in2.Action = Actions.Stop;
                    frame_current.HMotion = motion_in2;

                    motion_in2.Move(0, 0, MenuMovie.ScaleDurationForFramerate(40), Tween.BounceEaseOut);
                    break;
            }
        }

        /// <summary>
        /// Only a release on the menu icon is handled and returns true; every other event returns
        /// false.
        /// </summary>
        public bool pointerEvent(Sprite sprite, PointerEvent pe, int event_type, int x, int y)
        {
            switch (sprite.ID)
            {
                case ID_MENU_ICON:
                    if (event_type == POINTER_RELEASED)
                    {
                        ReturnToMainMenu();

                        return true;
                    }
                    break;
            }

            return false;
        }

        #endregion
    }
}
