/*
 * Builds a vertical menu of text-and-icon buttons inside a Scene and turns key presses, taps, held
 * hotspots and swipes into selection changes, value adjustments and activations reported through
 * two delegates. Each option's button is drawn into an offscreen image from a static pool shared
 * by every menu, and only the selected option's icon is shown as a live sprite on top of its
 * image. Selection either moves the highlight between fixed rows or, in cropped scroll mode,
 * tweens the newly selected button to the middle while positionButtons wraps the other rows around
 * it. Activation flashes the button and waits for a sprite timer, then calls the activation
 * delegate directly or after the whole menu slides off an edge. The mode field gates input and
 * tells the shared observer callbacks (update, motionEvent, timerEvent) which animation has just
 * ended.
 */
using System;
using com.alremex.meat;
using com.alremex.meat.gameutil;
using com.alremex.meat.java;
using Tween = com.alremex.meat.Tween;

namespace com.alremex.generic
{
    /// <summary>
    /// Acts both as the Scene that holds the button, arrow, hotspot and background sprites and as
    /// the SpriteObserver that receives their motion, timer and pointer callbacks; every callback
    /// arrives at this one instance, so mode decides how each is handled.
    /// </summary>
    public class StaticMenu: Scene, SpriteObserver
    {
        /// <summary>
        /// Receives the ID of the option that was activated; called from activateOption once the
        /// activation timer or the pop-out motion ends.
        /// </summary>
        public delegate void ActivateOptionDelegate(int id);
        /// <summary>
        /// Receives the ID of the selected adjustable option with -1 for left or +1 for right.
        /// </summary>
        public delegate void AdjustOptionDelegate(int id, int amount);

        /// <summary>
        /// The running movie cast to MenuMovie; the cast throws during construction if Movie.movie
        /// is of another type.
        /// </summary>
        private MenuMovie movie = (MenuMovie)Movie.movie;
        /// <summary>
        /// Reused by drawToScreen to save and restore the current clip without allocating a
        /// rectangle each frame.
        /// </summary>
        private MEATRectangle cached_clip = new MEATRectangle();
        private ActivateOptionDelegate activation_delegate;
        private AdjustOptionDelegate adjustment_delegate;
        /// <summary>
        /// ID of the option whose delegate call waits for the pop-out motion to finish; motionEvent
        /// reads it in MODE_POP_OUT.
        /// </summary>
        private int activated_option;
        /// <summary>
        /// Timer id that makes timerEvent call deactivate; timer id 0 is the activation timer set
        /// by optionActivated.
        /// </summary>
        public const byte EVENT_DEACTIVATE = 1;
        /// <summary>
        /// Screen edges passed to PopIn and PopOutWhenActivated.
        /// </summary>
        public const int EDGE_TOP = 0;
        public const int EDGE_LEFT = 1;
        public const int EDGE_BOTTOM = 2;
        public const int EDGE_RIGHT = 3;

        /// <summary>
        /// IDs of the four invisible hotspot sprites; update(Sprite) and pointerEvent(Sprite, ...)
        /// test for these before option IDs, so an option given one of these IDs is handled as a
        /// hotspot.
        /// </summary>
        public const short ID_HOTSPOT_LEFT = 0x2F00;
        public const short ID_HOTSPOT_RIGHT = 0x2F01;
        public const short ID_HOTSPOT_UP = 0x2F02;
        public const short ID_HOTSPOT_DOWN = 0x2F03;
        public const short ID_HOTSPOT_CATCHALL = 0x2F04;

        private MEATColor colour_background;
        private MEATColor colour_background_outline;

        /// <summary>
        /// Edge used by PopOut; popdown_location is the coordinate PopOut tweens the menu to.
        /// </summary>
        private int popdown_edge;

        private float popdown_location;

        /// <summary>
        /// Coordinate the menu was snapped to when PopIn started; sticky_edge and sticky_location
        /// hold the entry edge and the tween target.
        /// </summary>
        private float sticky_start;

        private int sticky_edge;

        private float sticky_location;

        /// <summary>
        /// Template button; its Bounds give the unscaled button size and it is drawn into every
        /// option image, with frame 1 for the selected option.
        /// </summary>
        private Actor actor_button;

        /// <summary>
        /// Font and paragraph format shared by every option's drawable text; format_text is created
        /// in updateFormatting.
        /// </summary>
        public GraphicalFont font_text;
        public ParagraphFormat format_text;
        /// <summary>
        /// Layout values: alignment picks the text x position in renderButton, baseline shift is
        /// subtracted from the button height to give the text baseline, margin pads the background
        /// and insets text, outline widens the outline rectangle, and the two spacings separate
        /// arrows from the button and rows from each other.
        /// </summary>
        private int format_alignment;
        private int format_spacing;
        private int format_baseline_shift;
        private int format_margin;
        private int format_outline;
        private int format_arrow_margin;
        private int format_button_spacing;
        /// <summary>
        /// Button size multiplier; at exactly 1 buttons render straight into the pooled images,
        /// otherwise through image_scratch.
        /// </summary>
        private float format_scale = 1f;

        /// <summary>
        /// Parallel lists indexed by option position: text, icon sprite, drawable text and button
        /// sprite for option i all sit at index i.
        /// </summary>
        private Vector options_text;
        private Vector options_icons;
        /// <summary>
        /// Offscreen images shared by every StaticMenu; option i of any menu renders into image i,
        /// and the pool only grows unless initOffscreenImages resets it.
        /// </summary>
        private static Vector options_images;
        private Vector options_gtext;
        private Vector options_sprites;
        /// <summary>
        /// Unscaled render target used when format_scale is not 1; created on first need and then
        /// reused.
        /// </summary>
        private Image image_scratch;
        private Sprite sprite_background;
        private Sprite sprite_background_outline;

        /// <summary>
        /// Fill and outline shapes behind the visible rows; updateBackground resizes them to the
        /// clip of scene_buttons.
        /// </summary>
        private DrawableRect rect_background;

        private DrawableRect rect_background_outline;
        private Scene arrows_horizontal;
        private Scene arrows_vertical;
        private Sprite arrow_left;
        private Sprite arrow_right;
        private Sprite arrow_up;
        private Sprite arrow_down;
        /// <summary>
        /// Holds the option buttons and icons; its clip shape sets which rows are visible and is
        /// the reference for the vertical arrows, hotspots and background.
        /// </summary>
        private Scene scene_buttons;
        /// <summary>
        /// Rebuilt by updateHotspots each time the arrows are repositioned.
        /// </summary>
        private Scene scene_hotspots;
        /// <summary>
        /// n_options counts the options; height is the sum of button_height plus the button spacing
        /// for each option, so it includes one trailing spacing.
        /// </summary>
        private int n_options;
        private int height;
        private int button_width;
        private int button_height;
        /// <summary>
        /// selected_option is the index of the highlighted option; pointer_down_index is the option
        /// index under the last press, or -1 when that press hit no option.
        /// </summary>
        private int selected_option;
        private int pointer_down_index;
        /// <summary>
        /// Only MODE_SELECT accepts keys, presses and autorepeat; the other modes mark which
        /// animation the next motion or timer callback completes.
        /// </summary>
        private const int MODE_SELECT = 0;
        private const int MODE_ACTIVATE = 1;
        private const int MODE_SCROLL = 2;
        private const int MODE_POP_IN = 3;
        private const int MODE_POP_OUT = 4;
        private int mode;
        /// <summary>
        /// Sprite flags: FLAG_ADJUSTABLE makes left and right call the adjustment delegate, and
        /// FLAG_REMOVE sends the activation timer down the disappear_mode branch instead of
        /// returning to selection.
        /// </summary>
        private static readonly int FLAG_ADJUSTABLE = 0x0200;
        /// <summary>
        /// Scroll mode bits: with CROPPED, up and down tween and wrap rows; without it the
        /// highlight moves between fixed rows; STATIC turns off swipe detection. The default is
        /// CROPPED.
        /// </summary>
        public const int SCROLLMODE_CROPPED = 1;
        public static readonly int SCROLLMODE_FADE = 2;
        public static readonly int SCROLLMODE_STATIC = 4;
        private int scrollmode = 1;
        private static readonly int FLAG_REMOVE = 0x00008000;
        public const int APPEARMODE_BASIC = 0;
        public const int APPEARMODE_POPUP = 1;
        private int appear_mode;
        public const int DISAPPEARMODE_BASIC = 0;
        public const int DISAPPEARMODE_POPDOWN = 1;
        private int disappear_mode;
        private bool initialised;

        /// <summary>
        /// Set while a hotspot is pressed and cleared on release or drag; update() autorepeats the
        /// held direction.
        /// </summary>
        private bool hotspot_up_held;
        private bool hotspot_down_held;
        private bool hotspot_left_held;
        private bool hotspot_right_held;
        /// <summary>
        /// Milliseconds before the first autorepeat after a press, and between later repeats.
        /// </summary>
        private readonly long AUTOREPEAT_DELAY = 250;
        private readonly long AUTOREPEATS = 100;
        /// <summary>
        /// Press time and last autorepeat time in Unix milliseconds; last_autorepeat 0 means no
        /// repeat has fired since the press.
        /// </summary>
        private long last_pointer_down;
        private long last_autorepeat;

        /// <summary>
        /// Pointer x and y relative to the menu origin, stored by pointerEvent after the children
        /// have handled each event and used by checkForSwipe as its reference point.
        /// </summary>
        private float[] last_pointer_action = new float[2];
        /// <summary>
        /// Set once a swipe is recognised during a press, so no second swipe fires and the release
        /// does not activate an option; the swipeheld flags then drive autorepeat.
        /// </summary>
        private bool swiped;
        private bool swipeheld_left;
        private bool swipeheld_right;
        private bool swipeheld_up;
        private bool swipeheld_down;

        /// <summary>
        /// Channel values passed when adding the hotspot layer and background, the button scene and
        /// the arrow scenes.
        /// </summary>
        private const int CHANNEL_HOTSPOTS = 0;
        private const int CHANNEL_BUTTONS = 50;
        private const int CHANNEL_ARROWS = 100;

        /// <summary>
        /// Sets default timings and audio ids of -1, builds the button scene, arrows and background
        /// sprites, and derives layout from the button actor and font. updateFormatting runs before
        /// the background rectangles exist, which is why updateBackground checks rect_background
        /// for null.
        /// </summary>
        public StaticMenu(ActivateOptionDelegate activation_delegate, AdjustOptionDelegate adjustment_delegate,
            Actor button, GraphicalFont font)
        {
            TimeSpanIn = TimeSpan.FromMilliseconds(750);
            TimeSpanOut = TimeSpan.FromMilliseconds(500);
            TimeSpanChange = TimeSpan.FromMilliseconds(400);
            AudioChangeOption = -1;
            AudioActivateOption = -1;
            AudioSelectOption = -1;
            AudioPopIn = -1;
            AudioPopOut = -1;
            AudioAdjustOption = -1;
            AudioVolume = 1.0f;

            initialised = true;
            this.activation_delegate = activation_delegate;
            this.adjustment_delegate = adjustment_delegate;
            this.actor_button = button;
            this.font_text = font;

            button_width = button.Bounds.IntWidth;
            button_height = button.Bounds.IntHeight;
            format_arrow_margin = 2;

            scene_buttons = new Scene();
            addSprite(scene_buttons, CHANNEL_BUTTONS);

            options_text = new Vector();
            options_icons = new Vector();
            options_gtext = new Vector();
            options_sprites = new Vector();
            // The pool is static, so only the first menu constructed creates it; later menus reuse
            // the images already in it.
            if (options_images == null)
            {
                options_images = new Vector();
            }

            format_alignment = 1;
            // Line spacing comes from the movie's default font, not from the font passed in.
            format_spacing = ((MenuMovie) Movie.movie).GraphicalFontDefault.DefaultSpacing;
            // Centres the glyphs vertically in the button: with a height of 40, ascent 20 and
            // descent 6 the shift is 6 + (40 - 26) / 2 = 13, so renderButton draws the baseline at
            // 40 - 13 = 27, leaving 7 pixels above the ascent and 7 below the descent.
            format_baseline_shift = font.Descent + (button.Bounds.IntHeight - (font.Ascent + font.Descent)) / 2;
            format_margin = 0;

            mode = MODE_SELECT;
            arrow_left = new Sprite(MenuMovie.ArrowLeft);
            arrow_right = new Sprite(MenuMovie.ArrowRight);
            arrow_up = new Sprite(MenuMovie.ArrowUp);
            arrow_down = new Sprite(MenuMovie.ArrowDown);
            arrows_vertical = new Scene();
            arrows_vertical.addSprite(arrow_up);
            arrows_vertical.addSprite(arrow_down);
            addSprite(arrows_vertical, CHANNEL_ARROWS);
            // Vertical arrows start flashing at once; horizontal ones stay hidden until an
            // adjustable option is selected.
            arrows_vertical.flash(MenuMovie.FlashFreq);
            arrows_horizontal = new Scene();
            arrows_horizontal.addSprite(arrow_left);
            arrows_horizontal.addSprite(arrow_right);
            addSprite(arrows_horizontal, CHANNEL_ARROWS);
            arrows_horizontal.hide();
            updateFormatting();
            // Both background rectangles are centred on x 0 like the buttons and, with height
            // still 0, cover no rows until addOption sets a clip and updateBackground resizes
            // them.
            format_outline = MenuMovie.AdjustForGraphicsScaling(1);
            rect_background_outline = new DrawableRect(0 - button_width / 2 - format_margin - format_outline,
                0 - format_margin - format_outline, button_width + format_margin * 2 + format_outline * 2,
                height + format_margin * 2 + format_outline * 2);
            rect_background_outline.Fill = true;
            sprite_background_outline = new Sprite(new Actor(rect_background_outline));
            sprite_background_outline.channel = CHANNEL_HOTSPOTS;
            addSprite(sprite_background_outline);
            sprite_background_outline.hide();
            rect_background = new DrawableRect(0 - button_width / 2 - format_margin, 0 - format_margin,
                button_width + format_margin * 2, height + format_margin * 2);
            sprite_background = new Sprite(new Actor(rect_background));
            sprite_background.channel = CHANNEL_HOTSPOTS + 1;
            addSprite(sprite_background);
            sprite_background.hide();
        }

        public bool Initialised => initialised;

        /// <summary>
        /// Makes options flagged for removal slide the menu off the given edge before the
        /// activation delegate runs; without this call timerEvent calls the delegate straight away.
        /// </summary>
        public void PopOutWhenActivated(int edge)
        {
            popdown_edge = edge;
            disappear_mode = DISAPPEARMODE_POPDOWN;
        }

        /// <summary>
        /// Tweens the whole menu on one axis with BackEaseIn over TimeSpanOut toward a coordinate
        /// past popdown_edge; when the motion stops, motionEvent in MODE_POP_OUT calls the delegate
        /// with activated_option. Top and left targets step back by the menu's height or half
        /// button width plus a grid cell, right adds the same beyond the movie width, and bottom
        /// uses the movie height.
        /// </summary>
        private void PopOut()
        {
            MEAT.Platform.MediaInterface.Play(AudioPopOut, 1, (float)AudioVolume);
            arrows_vertical.hide();
            arrows_horizontal.hide();
            Directions d = Directions.None;
            switch (popdown_edge)
            {
                case EDGE_TOP:
                    popdown_location = 0 - height - MenuMovie.GridSize;
                    d = Directions.Vertical;
                    break;

                case EDGE_LEFT:
                    popdown_location = 0 - button_width / 2 - MenuMovie.GridSize;
                    d = Directions.Horizontal;
                    break;

                case EDGE_BOTTOM:
                    popdown_location = Movie.height;
                    d = Directions.Vertical;
                    break;

                case EDGE_RIGHT:
                    popdown_location = Movie.width + button_width / 2 + MenuMovie.GridSize;
                    d = Directions.Horizontal;
                    break;
            }
            com.alremex.meat.motion.MoveTo motion = new com.alremex.meat.motion.MoveTo();
            motion.Action = Actions.Stop;
            motion.MaxIterations = 1;
            // Converts the duration to frames, truncating: 30 fps and 500 ms give 15 iterations.
            int iterations = (int) (MenuMovie.ActualFrameRate * ((TimeSpan) TimeSpanOut).TotalSeconds);
            // With an edge outside 0 to 3, d stays None and no motion is attached, though the
            // observer and mode are still set below.
            if (d == Directions.Horizontal)
            {
                HMotion = motion;
                motion.Move(popdown_location, loc[1],
                              iterations, new Tween.TweenAlgorithm(Tween.BackEaseIn));
            }
            else if (d == Directions.Vertical)
            {
                VMotion = motion;
                motion.Move(loc[0], popdown_location,
                              iterations, new Tween.TweenAlgorithm(Tween.BackEaseIn));
            }
            // Registers the menu as its own observer so motionEvent is called when the slide ends.
            observer = this;
            mode = MODE_POP_OUT;
        }

        /// <summary>
        /// Snaps the menu to the chosen edge (outside the screen for left, right and bottom, at the
        /// top for EDGE_TOP), then tweens one axis to location with BounceEaseOut over TimeSpanIn,
        /// keeping the other coordinate. When the motion ends motionEvent calls deactivate, which
        /// re-enables selection.
        /// </summary>
        public void PopIn(int edge, int location)
        {
            MEAT.Platform.MediaInterface.Play(AudioPopIn, 1, (float)AudioVolume);
            sticky_edge = edge;
            sticky_location = location;
            appear_mode = APPEARMODE_POPUP;
            arrows_vertical.hide();
            arrows_horizontal.hide();
            Directions d = Directions.None;
            switch (sticky_edge)
            {
                case EDGE_TOP:
                    Top = 0;
                    d = Directions.Vertical;
                    sticky_start = loc[1];
                    break;

                case EDGE_LEFT:
                    Right = 0;
                    d = Directions.Horizontal;
                    sticky_start = loc[0];
                    break;

                case EDGE_BOTTOM:
                    Top = Movie.height;
                    d = Directions.Vertical;
                    // Raises the target by the down arrow's bottom plus the row spacing, so the
                    // arrow below the last row ends at location rather than the menu origin.
                    sticky_location -= arrow_down.Bottom + format_button_spacing;
                    sticky_start = loc[1];
                    break;

                case EDGE_RIGHT:
                    Left = Movie.width;
                    d = Directions.Horizontal;
                    sticky_start = loc[0];
                    break;
            }
            com.alremex.meat.motion.MoveTo motion = new com.alremex.meat.motion.MoveTo();
            motion.Action = Actions.Stop;
            motion.MaxIterations = 1;
            int iterations = (int) (MenuMovie.ActualFrameRate * ((TimeSpan) TimeSpanIn).TotalSeconds);
            if (d == Directions.Horizontal)
            {
                HMotion = motion;
                motion.Move(sticky_location, loc[1],
                              iterations, new Tween.TweenAlgorithm(Tween.BounceEaseOut));
            }
            else if (d == Directions.Vertical)
            {
                VMotion = motion;
                motion.Move(loc[0], sticky_location,
                              iterations, new Tween.TweenAlgorithm(Tween.BounceEaseOut));
            }
            observer = this;
            mode = MODE_POP_IN;
        }

        /// <summary>
        /// Selects the first option whose sprite ID equals value; with no match the selection stays
        /// as it was.
        /// </summary>
        public int SelectedOptionByID
        {
            set
            {
                int i = 0;
                for (var e = options_sprites.Elements();
                    e.HasMoreElements();)
                {
                    if (((Sprite) e.NextElement()).ID == value)
                    {
                        SelectedOption = i;
                        break;
                    }

                    i++;
                }
            }
        }

        public Sprite CurrentSelection
        {
            // Returns the button sprite, whose ID is the option ID given to addOption.
            get { return (Sprite) options_sprites.ElementAt(selected_option); }
        }

        public bool CurrentSelectionIsAdjustable
        {
            get { return CurrentSelection.getFlag(FLAG_ADJUSTABLE); }
        }

        /// <summary>
        /// Clamps only from above: a value past the end selects the last option. Every button is
        /// re-rendered because the highlight frame and icon state depend on selected_option, and in
        /// cropped mode the selected row is placed at the vertical middle.
        /// </summary>
        public int SelectedOption
        {
            set
            {
                if (value >= n_options)
                {
                    value = n_options - 1;
                }
                selected_option = value;
                for (int i = 0; i < n_options; i++)
                {
                    renderButton(i);
                }
                if ((scrollmode & SCROLLMODE_CROPPED) > 0)
                {
                    positionButtons(height / 2);
                }
            }
        }

        /// <summary>
        /// Lays rows out cyclically starting with the selected option at pos; a row whose bottom
        /// passes height is moved up by height, and the running y with it. With 4 rows of 40, no
        /// spacing, height 160, selected 1 at 80: row 2 goes to 120, row 3 at 160 overflows and
        /// moves to 0, row 0 follows at 40.
        /// </summary>
        private void positionButtons(float pos)
        {
            int i = selected_option;
            float y = pos;
            for (int j = 0; j < n_options; j++)
            {
                Sprite s = (Sprite) options_sprites.ElementAt(i);
                s.loc[1] = y;
                if (s.Bottom > height)
                {
                    s.loc[1] -= height;
                    y -= height;
                }
                y += button_height + format_button_spacing;
                i++;
                if (i >= n_options)
                {
                    i = 0;
                }
            }
            positionIcons();
        }

        /// <summary>
        /// Icons are separate sprites, so each one is moved to its button's y whenever the buttons
        /// move.
        /// </summary>
        private void positionIcons()
        {
            for (int i = 0; i < n_options; i++)
            {
                Sprite s1 = (Sprite) options_sprites.ElementAt(i);
                Sprite s = (Sprite) options_icons.ElementAt(i);
                s.loc[1] = s1.loc[1];
            }
        }

        /// <summary>
        /// Takes the SCROLLMODE bit flags; existing rows are not repositioned until the selection
        /// next changes.
        /// </summary>
        public int Scrollmode
        {
            set { scrollmode = value; }
        }

        public int Alignment
        {
            set
            {
                format_alignment = value;
                updateFormatting();
            }
        }

        public int Spacing
        {
            set
            {
                format_spacing = value;
                updateFormatting();
            }
        }

        /// <summary>
        /// When GenericDrawableText.text_type is 0 the value is doubled before use.
        /// </summary>
        public int BaselineShift
        {
            set
            {
                if (GenericDrawableText.text_type == 0)
                {
                    format_baseline_shift = value * 2;
                }
                else
                {
                    format_baseline_shift = value;
                }
                updateFormatting();
            }
        }

        public float Scale
        {
            get { return format_scale; }
            set
            {
                format_scale = value;
                updateFormatting();
            }
        }

        /// <summary>
        /// Sets format_margin, which grows the background around the clip and insets left or right
        /// aligned text.
        /// </summary>
        public int BackgroundWidth
        {
            set
            {
                format_margin = value;
                updateFormatting();
            }
        }

        public int BackgroundOutlineWidth
        {
            set
            {
                format_outline = value;
                updateFormatting();
            }
        }

        public int ButtonSpacing
        {
            set
            {
                format_button_spacing = value;
                updateFormatting();
            }
        }

        /// <summary>
        /// Only repositions the arrows and rebuilds the hotspots; buttons are not re-rendered.
        /// </summary>
        public int ArrowSpacing
        {
            set
            {
                format_arrow_margin = value;
                updateArrowPositioning();
            }
        }

        /// <summary>
        /// Null hides the fill sprite; renderButton also paints each button image with this colour,
        /// but images already drawn keep their old fill until re-rendered.
        /// </summary>
        public MEATColor BackgroundColour
        {
            set
            {
                colour_background = value;
                if (value != null)
                {
                    rect_background.Color = colour_background;
                    sprite_background.show();
                }
                else
                {
                    sprite_background.hide();
                }
            }
        }

        public MEATColor BackgroundOutlineColour
        {
            set
            {
                colour_background_outline = value;
                if (value != null)
                {
                    rect_background_outline.Color = colour_background_outline;
                    sprite_background_outline.show();
                }
                else
                {
                    sprite_background_outline.hide();
                }
            }
        }

        /// <summary>
        /// Recomputes the scaled button size from the template actor, updates the paragraph format,
        /// refits the background and re-renders every option. The paragraph format is created once
        /// with the spacing and width of that moment; later calls change only its alignment.
        /// </summary>
        private void updateFormatting()
        {
            button_width = (int) (actor_button.Bounds.IntWidth * format_scale);
            button_height = (int) (actor_button.Bounds.IntHeight * format_scale);
            if (format_text == null)
            {
                format_text = new ParagraphFormat(format_spacing, 0,
                    format_alignment | 4 | 32, button_width);
            }
            else
            {
                format_text.alignment = format_alignment | 4 | 32;
            }
            updateBackground();
            renderButtons();
        }

        /// <summary>
        /// Fits the fill to the visible clip plus the margin on every side; the outline stays
        /// centred on x 0 at button width and takes the clip's top and height, both widened by
        /// margin and outline. Nothing changes while scene_buttons has no clip shape.
        /// </summary>
        private void updateBackground()
        {
            if (rect_background != null)
            {
                if (scene_buttons.ClipShape != null)
                {
                    MEATRectangle r = scene_buttons.ClipShape;
                    rect_background.setRect(r[0] - format_margin, r[1] - format_margin,
                        r[2] + format_margin * 2, r[3] + format_margin * 2);
                    rect_background_outline.setRect(0 - button_width / 2 - format_margin - format_outline,
                        r[1] - format_margin - format_outline, button_width + format_margin * 2 + format_outline * 2,
                        r[3] + format_margin * 2 + format_outline * 2);
                }
            }
        }

        /// <summary>
        /// Places the horizontal arrows beside the selected button at its y, and the vertical
        /// arrows just above and below the visible clip, each separated by format_arrow_margin,
        /// then rebuilds the hotspots to match.
        /// </summary>
        private void updateArrowPositioning()
        {
            if (options_sprites.Count == 0)
            {
                return;
            }
            Sprite s = (Sprite) options_sprites.ElementAt(selected_option);
            arrow_left.Right = s.Left - format_arrow_margin;
            arrow_right.Left = s.Right + format_arrow_margin;
            arrows_horizontal.loc[1] = s.loc[1];
            arrow_up.Bottom = scene_buttons.ClipShape[1] - format_arrow_margin;
            arrow_down.Top = scene_buttons.ClipShape[1] + scene_buttons.ClipShape[3] + format_arrow_margin;
            updateHotspots();
        }

        /// <summary>
        /// Replaces the hotspot scene with four rectangles around the selected button: left and
        /// right ones a button wide spanning the clip's height, an up one from three button heights
        /// above 0 down to the clip top, and a down one from the clip bottom to the movie height.
        /// Each reports to this menu through pointerEvent(Sprite, ...).
        /// </summary>
        private void updateHotspots()
        {
            if (scene_hotspots != null)
            {
                scene_hotspots.kill();
            }
            scene_hotspots = new Scene();
            Sprite s = (Sprite) options_sprites.ElementAt(selected_option);
            float t = scene_buttons.ClipShape[1];
            float b = scene_buttons.ClipShape[1] + scene_buttons.ClipShape[3];
            Sprite sp = new Sprite(new Actor(new DrawableRect(s.Left - s.Bounds[2], t, s.Bounds[2], b - t)));
            sp.observer = this;
            sp.ID = ID_HOTSPOT_LEFT;
            scene_hotspots.addSprite(sp);
            sp = new Sprite(new Actor(new DrawableRect(s.Right, t, s.Bounds[2], b - t)));
            sp.observer = this;
            sp.ID = ID_HOTSPOT_RIGHT;
            scene_hotspots.addSprite(sp);
            sp = new Sprite(new Actor(new DrawableRect(s.Left, 0 - button_height * 3, s.Right - s.Left,
                button_height * 3 + t)));
            sp.observer = this;
            sp.ID = ID_HOTSPOT_UP;
            scene_hotspots.addSprite(sp);
            sp = new Sprite(new Actor(new DrawableRect(s.Left, b, s.Right - s.Left, Movie.height - b)));
            sp.observer = this;
            sp.ID = ID_HOTSPOT_DOWN;
            scene_hotspots.addSprite(sp);
            addSprite(scene_hotspots, CHANNEL_HOTSPOTS);
            scene_hotspots.hide();
        }

        /// <summary>
        /// Adds a non-adjustable option that takes the removal path when activated.
        /// </summary>
        public virtual void addOption(string text, Actor icon, int id)
        {
            addOption(text, icon, id, false, true);
        }

        /// <summary>
        /// Sets or clears FLAG_ADJUSTABLE on the option with that ID; if it is the selected option,
        /// the horizontal arrows are shown and flashed or hidden immediately. An unknown ID changes
        /// nothing.
        /// </summary>
        public void makeOptionAdjustable(int id, bool adjustable)
        {
            Enumeration e = options_sprites.Elements();
            int i = 0;
            while (e.HasMoreElements())
            {
                Sprite s = (Sprite) e.NextElement();
                if (s.ID == id)
                {
                    s.setFlag(FLAG_ADJUSTABLE, adjustable);
                    if (id == SelectedOptionID)
                    {
                        if (adjustable)
                        {
                            updateArrowPositioning();
                            arrows_horizontal.show();
                            arrows_horizontal.flash(MenuMovie.FlashFreq);
                        }
                        else
                        {
                            arrows_horizontal.hide();
                        }
                    }
                    break;
                }
                i++;
            }
        }

        /// <summary>
        /// Appends an option: a button sprite showing the pooled image at the option's index, and a
        /// hidden icon sprite placed inside its left margin. The running height and clip grow by
        /// one row, selection resets to the first option, and deactivate restores selection mode
        /// and observation of all buttons.
        /// </summary>
        public virtual void addOption(string text, Actor icon, int id, bool adjustable, bool remove)
        {
            if (icon == null)
            {
                icon = new Actor();
            }
            // Icons stay frozen while unselected; renderButton thaws only the selected one.
            icon.freeze();
            // Grows the shared pool by one image at the current scaled button size when this menu
            // has more options than images.
            if (n_options >= options_images.Size())
            {
                options_images.AddElement(Movie.CreateImage(button_width, button_height, 0));
            }
            options_gtext.AddElement(new GenericDrawableText(font_text, format_text, text, null));
            Sprite s1 = new Sprite(new Actor((Image) options_images.ElementAt(n_options)));
            s1.setFlag(FLAG_ADJUSTABLE, adjustable);
            s1.setFlag(FLAG_REMOVE, remove);
            // Stacks rows downward: with button height 40 and spacing 8 the third option (index 2)
            // starts at 96.
            s1.Top = n_options * (button_height + format_button_spacing);
            s1.ID = (short) id;
            scene_buttons.addSprite(s1);
            Sprite s2 = new Sprite(icon);
            s2.Left = s1.Left + format_margin;
            // Centres the icon vertically on the button, whose height is Bounds[3].
            s2.loc[1] = s1.Bounds[3] / 2f;
            s2.hide();
            scene_buttons.addSprite(s2);
            options_text.AddElement(text);
            options_icons.AddElement(s2);
            options_sprites.AddElement(s1);
            renderButton(n_options);
            n_options++;
            height += button_height + format_button_spacing;
            // Runs on every add, so the first option is always selected after addOption.
            SelectedOption = 0;
            scene_buttons.SetClipShape(0 - button_width / 2, 0, button_width, height);
            updateArrowPositioning();
            updateBackground();
            // Needs at least one option, since deactivate reads the selected sprite.
            deactivate();
        }

        /// <summary>
        /// Resets the static pool shared by every menu to exactly n images of the given size;
        /// images already in the pool are discarded.
        /// </summary>
        public static void initOffscreenImages(int n, int width, int height)
        {
            if (options_images != null)
            {
                options_images.RemoveAllElements();
            }
            else
            {
                options_images = new Vector();
            }
            while (options_images.Size() < n)
            {
                options_images.AddElement(Movie.CreateImage(width, height, 0));
            }
        }

        /// <summary>
        /// Crops the view to n rows centred in the full list. With 5 rows of 40 and spacing 8,
        /// height is 240; for n 3 the clip height is 3 * 40 + 2 * 8 = 136 and its top is 120 - 68 =
        /// 52.
        /// </summary>
        public virtual void limitVisibleOptions(int n)
        {
            int h2 = n * button_height + (n - 1) * format_button_spacing;
            int t2 = height / 2 - h2 / 2;
            scene_buttons.SetClipShape(0 - button_width / 2, t2, button_width, h2);
            updateArrowPositioning();
            updateBackground();
        }

        public void renderButtons()
        {
            for (int i = 0; i < n_options; i++)
            {
                renderButton(i);
            }
        }

        /// <summary>
        /// Redraws option n into its pooled image: background fill, template button, icon when not
        /// live, then text. At scale 1 it draws directly; otherwise it draws at the template's
        /// unscaled size into image_scratch and copies that scaled into the pooled image.
        /// </summary>
        private void renderButton(int n)
        {
            Graphics g;
            if (format_scale == 1f)
            {
                g = ((Image) options_images.ElementAt(n)).Graphics;
            }
            else
            {
                if (image_scratch == null)
                {
                    image_scratch = Movie.CreateImage(actor_button.Bounds.IntWidth, actor_button.Bounds.IntHeight,
                        0);
                }
                g = image_scratch.Graphics;
                g.TextureFiltering = false;
            }
            g.BeginRendering();
            GenericDrawableText t = (GenericDrawableText) options_gtext.ElementAt(n);
            Sprite s = (Sprite) options_icons.ElementAt(n);
            Actor a = (Actor) s.Actor;
            if (colour_background != null)
            {
                g.SetColor(colour_background);
                g.FillRect(0, 0, actor_button.Bounds.IntWidth, actor_button.Bounds.IntHeight);
            }
            // Selected rows use frame 1 of the shared template button and all others frame 0; the
            // frame is set on every render because the one actor draws every row.
            if (n == selected_option && actor_button.Anim.Length != 0)
            {
                actor_button.Frame = 1;
            }
            else
            {
                actor_button.Frame = 0;
            }
            actor_button.draw(g, actor_button.Bounds.IntWidth / 2, actor_button.Bounds.IntHeight / 2);
            // Only in MODE_SELECT does the selected icon run as a live sprite; in every other case
            // it is frozen at frame 0 and painted into the image, so it stays visible while the
            // sprite is hidden.
            if (n == selected_option && mode == MODE_SELECT)
            {
                s.show();
                a.thaw();
            }
            else
            {
                s.hide();
                a.freeze();
                a.Frame = 0;
                a.draw(g, s.loc[0] + actor_button.Bounds.IntWidth / 2, actor_button.Bounds.IntHeight / 2);
            }
            int x = actor_button.Bounds.IntWidth / 2;
            // Alignment 1 anchors text at the right edge minus the margin, 0 at the left margin, 2
            // and any other value at the centre.
            switch (format_alignment)
            {
                case 1:
                    x = actor_button.Bounds.IntWidth - format_margin;
                    break;
                case 0:
                    x = format_margin;
                    break;
                case 2:
                    x = actor_button.Bounds.IntWidth / 2;
                    break;
            }
            // The baseline is the button height minus format_baseline_shift.
            t.draw(g, x, actor_button.Bounds.IntHeight - format_baseline_shift);
            g.EndRendering();
            if (format_scale != 1f)
            {
                // synthesise button from pre-rendered image, rendering to ones
                // which have the right size
                g = ((Image) options_images.ElementAt(n)).Graphics;
                g.TextureFiltering = false;
                // Scales the unscaled scratch render by format_scale and draws it centred over a
                // black fill, with texture filtering off.
                Sprite buttonSprite = new Sprite(new Actor(image_scratch) { Scale = format_scale });
                g.BeginRendering();
                g.SetColor(MEATColor.Black);
                g.FillRect(0, 0, button_width, button_height);
                buttonSprite.draw(button_width / 2, button_height / 2, g);
                g.EndRendering();
            }
        }

        /// <summary>
        /// Handles input only in MODE_SELECT: left and right call the adjustment delegate with -1
        /// or +1 when the selected option is adjustable, up and down move the selection by static
        /// or scrolling rules depending on the CROPPED bit, and fire or GAME_A activates.
        /// </summary>
        public override void keyDown(int k)
        {
            if (mode != MODE_SELECT)
            {
                return;
            }
            int action = Movie.movie.getGameAction(k);
            int new_selected_option = 0;
            switch (action)
            {
                case Movie.LEFT:
                    if (CurrentSelectionIsAdjustable)
                    {
                        adjustment_delegate(CurrentSelection.ID, -1);
                        MEAT.Platform.MediaInterface.Play(AudioAdjustOption, 1, (float)AudioVolume);
                    }
                    break;
                case Movie.UP:
                case Movie.DOWN:
                    new_selected_option = action == Movie.UP ? -1 : 1;
                    if ((scrollmode & SCROLLMODE_CROPPED) == 0)
                    {
                        changeSelectedOptionStatic(new_selected_option);
                    }
                    else
                    {
                        changeSelectedOptionScrolling(new_selected_option);
                    }
                    break;
                case Movie.RIGHT:
                    if (CurrentSelectionIsAdjustable)
                    {
                        adjustment_delegate(CurrentSelection.ID, 1);
                        MEAT.Platform.MediaInterface.Play(AudioAdjustOption, 1, (float)AudioVolume);
                    }
                    break;
                case Movie.FIRE:
                case Movie.GAME_A:
                    optionActivated(selected_option);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Starts activation: stops watching every button, hides the arrows and live icon, flashes
        /// the chosen button and sets timer 0 on it with the menu as its only observer, so
        /// timerEvent later decides what follows. Re-rendering after the switch to MODE_ACTIVATE
        /// paints the frozen icon into the image.
        /// </summary>
        private void optionActivated(int selected_option)
        {
            watchOptions(false);
            MEAT.Platform.MediaInterface.Play(AudioActivateOption, 1, (float)AudioVolume);
            arrows_vertical.hide();
            arrows_horizontal.hide();
            ((Sprite) options_icons.ElementAt(selected_option)).hide();
            ((Sprite) options_sprites.ElementAt(selected_option)).flash(1);
            ((Sprite) options_sprites.ElementAt(selected_option)).setTimedEvent(24, 0);
            ((Sprite) options_sprites.ElementAt(selected_option)).observer = this;
            mode = MODE_ACTIVATE;
            renderButton(selected_option);
        }

        /// <summary>
        /// Moves the highlight with wraparound: from index 0 going up it selects the last option,
        /// from the last going down it selects 0. The old row is re-rendered here and the new one
        /// by deactivate.
        /// </summary>
        private void changeSelectedOptionStatic(int n)
        {
            MEAT.Platform.MediaInterface.Play(AudioChangeOption, 1, (float)AudioVolume);
            arrows_horizontal.hide();
            int s = selected_option;
            selected_option += n;
            if (selected_option < 0)
            {
                selected_option = options_text.Size() - 1;
            }
            else if (selected_option >= options_text.Size())
            {
                selected_option = 0;
            }
            renderButton(s);
            deactivate();
        }

        /// <summary>
        /// Scrolls the list one row: the old row is re-rendered unselected, the index wraps, and
        /// the newly selected button tweens to where the old one sat while update(Sprite) keeps the
        /// other rows following it. motionEvent in MODE_SCROLL finishes the move.
        /// </summary>
        private void changeSelectedOptionScrolling(int n)
        {
            MEAT.Platform.MediaInterface.Play(AudioChangeOption, 1, (float)AudioVolume);
            arrows_horizontal.hide();
            arrows_vertical.hide();
            int s = selected_option;
            // Temporarily clearing the selection makes renderButton draw the old row as
            // unselected.
            selected_option = -1;
            renderButton(s);
            selected_option = s + n;
            if (selected_option < 0)
            {
                selected_option = options_text.Size() - 1;
            }
            else if (selected_option >= options_text.Size())
            {
                selected_option = 0;
            }
            // Only the moving sprite observes the menu, so motion callbacks arrive for that one
            // sprite.
            watchOptions(false);
            Sprite s2 = (Sprite) options_sprites.ElementAt(selected_option);
            float dest;
            // The new row sits one row above or below its destination: moving up, it is pushed
            // down by button height plus spacing; moving down, it is pulled up by the same amount.
            if (n < 0)
            {
                dest = s2.loc[1] + format_button_spacing + button_height;
            }
            else
            {
                dest = s2.loc[1] - format_button_spacing - button_height;
            }
            com.alremex.meat.motion.MoveTo motion = new com.alremex.meat.motion.MoveTo();
            motion.MaxIterations = 1;
            motion.Action = com.alremex.meat.Actions.Stop;
            int iterations = (int) (MenuMovie.ActualFrameRate * ((TimeSpan) TimeSpanChange).TotalSeconds);
            s2.VMotion = motion;
            motion.Move(0, dest, iterations,
                          new Tween.TweenAlgorithm(Tween.BounceEaseOut));
            s2.observer = this;
            mode = MODE_SCROLL;
        }

        /// <summary>
        /// Finds the first option with that ID and updates its text and optional icon; an unknown
        /// ID changes nothing.
        /// </summary>
        public void changeOptionByID(int id, Actor actor, string text)
        {
            Enumeration e = options_sprites.Elements();
            int i = 0;
            while (e.HasMoreElements())
            {
                if (((Sprite) e.NextElement()).ID == id)
                {
                    changeOptionByIndex(i, actor, text);
                    break;
                }
                i++;
            }
        }

        /// <summary>
        /// Replaces the option's text and, when actor is not null, its icon, then re-renders that
        /// row.
        /// </summary>
        public void changeOptionByIndex(int index, Actor actor, string text)
        {
            ((GenericDrawableText) options_gtext.ElementAt(index)).Text = text;
            if (actor != null)
            {
                ((Sprite) options_icons.ElementAt(index)).Actor = actor;
            }
            renderButton(index);
        }

        /// <summary>
        /// Kills the button sprites and empties every per-option list, resetting the count and
        /// height; pooled images stay for reuse.
        /// </summary>
        private void removeOptions()
        {
            for (var e = options_sprites.Elements(); e.HasMoreElements();)
            {
                ((Sprite) e.NextElement()).kill();
            }
            options_text.RemoveAllElements();
            options_icons.RemoveAllElements();
            options_gtext.RemoveAllElements();
            options_sprites.RemoveAllElements();
            arrows_horizontal.hide();
            arrows_vertical.hide();
            n_options = 0;
            height = 0;
        }

        /// <summary>
        /// Removes the options before the base kill.
        /// </summary>
        public override void kill()
        {
            removeOptions();
            base.kill();
        }

        /// <summary>
        /// Removes this menu's options; the shared image pool is kept for all menus.
        /// </summary>
        public override void clear()
        {
            removeOptions();
        }

        /// <summary>
        /// Draws the scene normally, then finds the first button whose top is above 0 and draws it
        /// again shifted down by height, clipped to the visible area, so a row wrapped across the
        /// top also shows at the bottom. The previous clip is restored afterwards.
        /// </summary>
        public override bool drawToScreen(float fh, float fv, Graphics g)
        {
            bool ret = base.drawToScreen(fh, fv, g);
            int h = Movie.Round(fh);
            int v = Movie.Round(fv);
            for (var e = options_sprites.Elements(); e.HasMoreElements();)
            {
                Sprite s = (Sprite) e.NextElement();
                if (s.Top < 0)
                {
                    cached_clip.CopyFrom(Movie.current_clip);
                    MEATRectangle c = scene_buttons.ClipShape;
                    g.SetClip(Movie.Round(c[0] + h + scene_buttons.loc[0]),
                        Movie.Round(c[1] + v + scene_buttons.loc[1]), c.IntWidth,
                        c.IntHeight);
                    s.draw(h, v + height, g);
                    g.SetClip(cached_clip.IntX, cached_clip.IntY, cached_clip.IntWidth,
                        cached_clip.IntHeight);
                    break;
                }
            }
            return ret;
        }

        public int SelectedOptionID
        {
            get { return ((Sprite) options_sprites.ElementAt(selected_option)).ID; }
        }

        /// <summary>
        /// Returns the index of the first option with that ID, or -1 when none matches.
        /// </summary>
        public int getOptionIndex(int id)
        {
            Enumeration e = options_sprites.Elements();
            int i = 0;
            while (e.HasMoreElements())
            {
                if (((Sprite) e.NextElement()).ID == id)
                {
                    return i;
                }
                i++;
            }
            return -1;
        }

        private void activateOption(int id)
        {
            activation_delegate(id);
        }

        /// <summary>
        /// Returns to selection: stops every button flashing, shows and flashes the vertical
        /// arrows, shows the horizontal arrows only for an adjustable selection, re-renders the
        /// selected row with its live icon and observes all buttons again. Requires at least one
        /// option.
        /// </summary>
        public void deactivate()
        {
            Enumeration e = options_sprites.Elements();
            while (e.HasMoreElements())
            {
                ((Sprite) e.NextElement()).flash(0);
            }
            Sprite s = (Sprite) options_sprites.ElementAt(selected_option);
            arrows_vertical.show();
            arrows_vertical.flash(MenuMovie.FlashFreq);
            if (s.getFlag(FLAG_ADJUSTABLE))
            {
                updateArrowPositioning();
                arrows_horizontal.show();
                arrows_horizontal.flash(MenuMovie.FlashFreq);
            }
            mode = MODE_SELECT;
            renderButton(selected_option);
            watchOptions(true);
        }

        /// <summary>
        /// Attaches or detaches this menu as observer of every button sprite, so button callbacks
        /// arrive only while watching is on.
        /// </summary>
        private void watchOptions(bool on)
        {
            for (var e = options_sprites.Elements();
                 e.HasMoreElements();)
            {
                Sprite s = (Sprite) e.NextElement();
                if (on)
                {
                    s.observer = this;
                }
                else
                {
                    s.observer = null;
                }
            }
        }

        /// <summary>
        /// These observer callbacks take no action here.
        /// </summary>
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
        /// Runs each frame: in MODE_SELECT a held up or down hotspot or swipe fires keyDown at the
        /// autorepeat rate, with up checked first and at most one repeat per call.
        /// </summary>
        public override bool update()
        {
            if (mode == MODE_SELECT)
            {
                if (this.hotspot_up_held || this.swipeheld_up)
                {
                    if (autorepeat())
                    {
                        this.keyDown(Movie.UP);
                        return(true);
                    }
                }
                if (this.hotspot_down_held || this.swipeheld_down)
                {
                    if (autorepeat())
                    {
                        this.keyDown(Movie.DOWN);
                        return(true);
                    }
                }
                // Held left and right only consume autorepeat ticks; no adjustment is made for
                // them here.
                if (this.hotspot_left_held || this.swipeheld_left)
                {
                    if (autorepeat())
                    {
                        return(true);
                    }
                }
                if (this.hotspot_right_held || this.swipeheld_right)
                {
                    if (autorepeat())
                    {
                        return(true);
                    }
                }
            }
            return(true);
        }

        /// <summary>
        /// Hotspot sprites are ignored; during MODE_SCROLL the moving button's y re-lays out every
        /// other row around it.
        /// </summary>
        public virtual bool update(Sprite sprite)
        {
            switch (sprite.ID)
            {
                case ID_HOTSPOT_LEFT:
                case ID_HOTSPOT_RIGHT:
                case ID_HOTSPOT_UP:
                case ID_HOTSPOT_DOWN:
                    return true;
            }
            switch (mode)
            {
                case MODE_SCROLL:
                    positionButtons(sprite.loc[1]);
                    break;
                case MODE_POP_IN:
                    break;
                case MODE_POP_OUT:
                    break;
            }
            return true;
        }

        public virtual bool doCollisionDetection(Sprite sprite)
        {
            return true;
        }

        /// <summary>
        /// Finishes the animation named by mode: after a pop-out the delegate receives the stored
        /// option, after a pop-in selection resumes, and after a scroll rows are placed at the
        /// final position, the select sound plays and selection resumes.
        /// </summary>
        public virtual bool motionEvent(Sprite sprite, com.alremex.meat.motion.Motion m, Actions action)
        {
            switch (mode)
            {
                case MODE_POP_OUT:
                    activateOption(activated_option);
                    observer = null;
                    break;
                case MODE_POP_IN:
                    deactivate();
                    observer = null;
                    break;
                case MODE_SCROLL:
                    positionButtons(sprite.loc[1]);
                    MEAT.Platform.MediaInterface.Play(AudioSelectOption, 1, (float)AudioVolume);
                    sprite.observer = null;
                    deactivate();
                    break;
            }
            return true;
        }

        /// <summary>
        /// Timer 0 ends an activation flash. An option without FLAG_REMOVE calls the delegate and
        /// returns to selection; one with it calls the delegate at once in basic mode, leaving the
        /// menu in MODE_ACTIVATE, or stores the ID and starts PopOut in popdown mode. Timer
        /// EVENT_DEACTIVATE returns to selection.
        /// </summary>
        public virtual void timerEvent(Sprite sprite, int id)
        {
            switch (id)
            {
                case 0:
                    if (!sprite.getFlag(FLAG_REMOVE))
                    {
                        sprite.observer = null;
                        activateOption(sprite.ID);
                        deactivate();
                    }
                    else
                    {
                        switch (disappear_mode)
                        {
                            case DISAPPEARMODE_BASIC:
                                activateOption(sprite.ID);
                                break;
                            case DISAPPEARMODE_POPDOWN:
                                sprite.flash(0);
                                activated_option = sprite.ID;
                                PopOut();
                                break;
                        }
                        sprite.observer = null;
                    }
                    break;
                case EVENT_DEACTIVATE:
                    deactivate();
                    break;
            }
        }

        /// <summary>
        /// Returns true when a child handled the event or the point falls inside the background
        /// rectangle, so touches on the menu's background are consumed even between buttons.
        /// </summary>
        public override bool pointerEvent(com.alremex.meat.PointerEvent pe, int event_type, int x, int y)
        {
            if (event_type == com.alremex.meat.PointerEvent.RELEASED)
            {
                CancelSwipesHeld();
            }
            if (event_type == com.alremex.meat.PointerEvent.PRESSED)
            {
                swiped = false;
                CancelSwipesHeld();
            }
            // Swipe state is reset before the children see the event, so a new press can
            // start a fresh swipe.
            if (base.pointerEvent(pe, event_type, x, y))
            {
                last_pointer_action[0] = x - loc[0];
                last_pointer_action[1] = y - loc[1];
                return true;
            } else {
                last_pointer_action[0] = x - loc[0];
                last_pointer_action[1] = y - loc[1];
                if (rect_background.Rect.ContainsPoint(x - loc[0], y - loc[1])) {
                    return true;
                }
                return false;    
            }
        }

        /// <summary>
        /// Clears only the swipe-held flags; hotspot-held flags are cleared in pointerEvent(Sprite,
        /// ...).
        /// </summary>
        public void CancelSwipesHeld()
        {
            swipeheld_left = false;
            swipeheld_right = false;
            swipeheld_up = false;
            swipeheld_down = false;
        }
        /// <summary>
        /// Per-sprite handler for buttons and hotspots: slides and drags test for swipes, a drag
        /// that is not a swipe cancels a held hotspot, a press starts a hold or records the option
        /// index, and a release activates an option only when it is the same option that was
        /// pressed and no swipe occurred.
        /// </summary>
        public virtual bool pointerEvent(Sprite sprite, com.alremex.meat.PointerEvent pe, int event_type, int x, int y)
        {
            switch (event_type)
            {
                case com.alremex.meat.PointerEvent.SLID:
                    checkForSwipe(x, y);
                    return false;
                case com.alremex.meat.PointerEvent.DRAGGED:
                    if (checkForSwipe(x, y))
                    {
                        return true;
                    }
                    switch (sprite.ID)
                    {
                        case ID_HOTSPOT_LEFT:
                            hotspot_left_held = false;
                            return true;
                        case ID_HOTSPOT_RIGHT:
                            hotspot_right_held = false;
                            return true;
                        case ID_HOTSPOT_UP:
                            hotspot_up_held = false;
                            return true;
                        case ID_HOTSPOT_DOWN:
                            hotspot_down_held = false;
                            return true;
                    }
                    return false;
                case com.alremex.meat.PointerEvent.RELEASED:
                    CancelSwipesHeld();
                    switch (sprite.ID)
                    {
                        case ID_HOTSPOT_LEFT:
                            hotspot_left_held = false;
                            return true;
                        case ID_HOTSPOT_RIGHT:
                            hotspot_right_held = false;
                            return true;
                        case ID_HOTSPOT_UP:
                            hotspot_up_held = false;
                            return true;
                        case ID_HOTSPOT_DOWN:
                            hotspot_down_held = false;
                            return true;
                    }
                    if (swiped)
                    {
                        return true;
                    }
                    // Compares against the index recorded on press, so pressing one option and
                    // releasing on another does nothing.
                    int id = getOptionIndex(sprite.ID);
                    if (pointer_down_index == id && id != -1)
                    {
                        optionActivated(id);
                        return true;
                    }
                    return false;
                // Presses outside MODE_SELECT are refused; otherwise the press time is recorded
                // and autorepeat restarts from zero.
                case com.alremex.meat.PointerEvent.PRESSED:
                    CancelSwipesHeld();
                    if (mode != MODE_SELECT)
                    {
                        return false;
                    }
                    this.last_pointer_down = DateTimeHelperClass.CurrentUnixTimeMillis();
                    last_autorepeat = 0;
                    switch (sprite.ID)
                    {
                        case ID_HOTSPOT_LEFT:
                            this.hotspot_left_held = true;
                            return true;
                        case ID_HOTSPOT_RIGHT:
                            this.hotspot_right_held = true;
                            return true;
                        // Up and down act immediately on press, then repeat through update() while
                        // held; left and right act only through the hold.
                        case ID_HOTSPOT_UP:
                            this.keyDown(Movie.UP);
                            hotspot_up_held = true;
                            return true;
                        case ID_HOTSPOT_DOWN:
                            this.keyDown(Movie.DOWN);
                            hotspot_down_held = true;
                            return true;
                    }
                    int i = getOptionIndex(sprite.ID);
                    pointer_down_index = i;
                    if (i != -1)
                    {
                        return true;
                    }
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Recognises at most one swipe per press, only in MODE_SELECT and only without
        /// SCROLLMODE_STATIC. Vertical movement is tested first: a downward drag selects the
        /// previous option and an upward one the next; horizontal swipes only set their held flags.
        /// </summary>
        private bool checkForSwipe(int x, int y)
        {
            if (swiped)
            {
                return false;
            }
            if ((scrollmode & SCROLLMODE_STATIC) > 0)
            {
                return false;
            }
            if (mode == MODE_SELECT)
            {
                float dx = x - last_pointer_action[0];
                float dy = y - last_pointer_action[1];
                // The threshold is half a grid cell, measured against last_pointer_action; with
                // GridSize 32 the pointer must move more than 16 pixels.
                if (System.Math.Abs(dy) > (MenuMovie.GridSize) / 2)
                {
                    if (dy > 0)
                    {
                        keyDown(Movie.UP);
                        swipeheld_up = true;
                    }
                    else
                    {
                        keyDown(Movie.DOWN);
                        swipeheld_down = true;
                    }
                    swiped = true;
                    return true;
                }
                if (System.Math.Abs(dx) > MenuMovie.GridSize / 2)
                {
                    if (dx > 0)
                    {
                        swipeheld_right = true;
                    }
                    else
                    {
                        swipeheld_left = true;
                    }
                    swiped = true;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns true once AUTOREPEAT_DELAY has passed since the press, then every AUTOREPEATS
        /// ms. Pressed at 1000: a call at 1200 returns false, 1260 returns true, 1300 false, 1360
        /// true.
        /// </summary>
        public virtual bool autorepeat()
        {
            long t = DateTimeHelperClass.CurrentUnixTimeMillis();
            if (last_autorepeat == 0
                && (t - last_pointer_down) >= AUTOREPEAT_DELAY)
            {
                last_autorepeat = t;
                return true;
            }
            else if (last_autorepeat > 0 && (t - last_autorepeat) >= AUTOREPEATS)
            {
                last_autorepeat = t;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Durations of the pop-in, pop-out and scroll tweens, converted to frame counts with
        /// MenuMovie.ActualFrameRate.
        /// </summary>
        public TimeSpan TimeSpanIn { get; set; }

        public TimeSpan TimeSpanOut { get; set; }

        public TimeSpan TimeSpanChange { get; set; }

        /// <summary>
        /// Sound ids passed to MediaInterface.Play for each menu event, played at AudioVolume; the
        /// constructor sets them all to -1.
        /// </summary>
        public int AudioChangeOption { get; set; }
        public static int AUDIO_CHANGE = -1;

        public int AudioActivateOption { get; set; }
        public static int AUDIO_SELECT = -1;

        public int AudioSelectOption { get; set; }
        public static int AUDIO_ACTION = -1;

        public int AudioAdjustOption { get; set; }

        public int AudioPopIn { get; set; }

        public int AudioPopOut { get; set; }

        public float AudioVolume { get; set; }
    }
}
