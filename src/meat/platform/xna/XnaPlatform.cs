/*
 * Turns XNA keyboard, gamepad, thumbstick, mouse, touch-panel and on-screen touch-controller input
 * into the engine's generic key codes and pointer events, and supplies content loading,
 * render-target images, display sizing, frame timing, versioning and isolated-storage files for
 * the engine. Each frame the host is expected to call UpdateKeyboardState, which polls the gamepad
 * (or touch controller), then the thumbsticks, then the keyboard, and UpdatePointerState, which
 * polls the mouse when enabled and then the touch panel. Every input path compares the current
 * poll with the previous one and calls keyDown or keyUp on the movie only on a change. Every press
 * and release is also recorded in one shared bit array that KeyHeld reads. The Game property must
 * be set before any member that touches the graphics device or content manager is used.
 */
namespace com.alremex.meat.platform.xna
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO.IsolatedStorage;
    using System.Reflection;
    using com.alremex.meat;
    using com.alremex.meat.input;
    using com.alremex.meat.media;
    using com.alremex.meat.platform;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Input.Touch;

    /// <summary>
    /// Engine platform implementation backed by XNA; constructing one makes it the global
    /// MEAT.Platform.
    /// </summary>
    public class XnaPlatform : MEATPlatform {

        protected MEATGame game;
        private XnaGraphics graphics;
        private MEATAdPlatform ads;
        protected MEATGamingPlatform gaming;
        private Buttons[] button_types;
        /// <summary>
        /// Set from elsewhere in the assembly; nothing in this class reads it.
        /// </summary>
        internal static bool CACHE_IMAGES;
        private KeyboardState keyboardstate_current;
        /// <summary>
        /// Null until the first keyboard poll, which the release loop in UpdateKeyboardState checks
        /// for.
        /// </summary>
        private Keys[] keys_pressed_previous;
        private KeyboardState keyboardstate_previous;
        private GamePadState gamepadstate_current;
        private GamePadState gamepadstate_previous;
        protected MediaInterface media;

        private float thumbstick_left_x;
        private float thumbstick_left_y;
        private float thumbstick_right_x;
        private float thumbstick_right_y;
        private bool thumbstick_keydown_h;
        private bool thumbstick_keydown_v;
        /// <summary>
        /// Per stick and axis switches for turning stick motion into direction key events; all
        /// start enabled and are changed through GenerateKeyEventsFromThumbstick.
        /// </summary>
        private bool thumbstick_left_h_ke = true;
        private bool thumbstick_left_v_ke = true;
        private bool thumbstick_right_h_ke = true;
        private bool thumbstick_right_v_ke = true;

        private MouseState mousestate_previous;
        private MouseState mousestate_current;

        /// <summary>
        /// Time of the last mouse press, release or move; UpdateMouseState hides the cursor once
        /// this is older than the visibility timeout.
        /// </summary>
        private DateTime time_last_mouse_action;

        private TouchController touch_controller;
        /// <summary>
        /// One slot per VirtualButtons value, indexed by the enum's integer value, holding the
        /// controller state seen on the previous frame.
        /// </summary>
        private int[] touch_controller_state_previous = new int[typeof(VirtualButtons).GetEnumValues().Length];

        /// <summary>
        /// Held state of every generic key code from all input sources, indexed by the code;
        /// KeyMap's largest result, 128 + 25 for Z, fits in the 256 bits.
        /// </summary>
        private BitArray keymap_generic = new BitArray(256);
        /// <summary>
        /// Pointers currently down, each found again by Id on move or release; the mouse always
        /// uses Id 0.
        /// </summary>
        private List<PointerEvent> pointer_events = new List<PointerEvent>();
        private TimeSpan time_mouse_visibility_timeout = TimeSpan.FromSeconds(5);

        public XnaPlatform() {
            // Registering here means a second instance replaces the first as the global platform,
            // and KeyMap logs through whichever instance is global.
            MEAT.Platform = this;
            // Stick values at or below 0.35 in magnitude count as centered; see
            // NormalizeThumbstickState for how the rest of the range is rescaled.
            ThumbstickThresholdX = 0.35f;
            ThumbstickThresholdY = 0.35f;
            // The Buttons values are copied once into a typed array so the per-frame gamepad loop
            // can walk them by index.
            Array button_types_array = typeof(Buttons).GetEnumValues();
            button_types = new Buttons[button_types_array.Length];
            int i = 0;
            foreach (Buttons b in button_types_array) {
                button_types[i] = b;
                i++;
            }
        }

        /// <summary>
        /// Maps an XNA key to a generic code: the fixed cases first, then letters A to Z to 128
        /// through 153 in order, and -1 for anything else, which callers skip. For example Keys.C
        /// gives 128 + 2 = 130. Several keys share one code, such as digit and keypad keys, and
        /// they then share one bit in the held-key map.
        /// </summary>
        public int KeyMap(Keys k) {
            // Logs through the global platform on every mapped press and release, not only on
            // unknown keys.
            MEAT.Platform.Debug("XnaPlatform key Event: " + k);
            switch(k) {
                case Keys.Escape:
                case Keys.Back:
                case Keys.Delete:
                    return 82;
                case Keys.Tab:
                    return 83;
                case Keys.Space:
                case Keys.Enter:
                case Keys.None:
                    return 8;
                case Keys.Up:
                    return Movie.UP;
                case Keys.Left:
                    return Movie.LEFT;
                case Keys.Right:
                    return Movie.RIGHT;
                case Keys.Down:
                    return Movie.DOWN;
                case Keys.D0:
                case Keys.NumPad0:
                    return Movie.KEY_NUM0;
                case Keys.D1:
                case Keys.NumPad1:
                    return Movie.KEY_NUM1;
                case Keys.D2:
                case Keys.NumPad2:
                    return Movie.KEY_NUM2;
                case Keys.D3:
                case Keys.NumPad3:
                    return Movie.KEY_NUM3;
                case Keys.D4:
                case Keys.NumPad4:
                    return Movie.KEY_NUM4;
                case Keys.D5:
                case Keys.NumPad5:
                    return Movie.KEY_NUM5;
                case Keys.D6:
                case Keys.NumPad6:
                    return Movie.KEY_NUM6;
                case Keys.D7:
                case Keys.NumPad7:
                    return Movie.KEY_NUM7;
                case Keys.D8:
                case Keys.NumPad8:
                    return Movie.KEY_NUM8;
                case Keys.D9:
                case Keys.NumPad9:
                    return Movie.KEY_NUM9;
            }
            if (k >= Keys.A && k <= Keys.Z) {
                return 128 + (k - Keys.A);
            }
            return -1;
        }

        /// <summary>
        /// Maps an on-screen controller button to a generic code, giving the same codes ButtonMap
        /// gives the matching gamepad buttons; -1 means the button sends no key events.
        /// </summary>
        public int VirtualButtonMap(VirtualButtons b) {
            switch (b) {
                case VirtualButtons.A:
                    return 9;
                case VirtualButtons.B:
                    return 10;
                case VirtualButtons.C:
                    return 11;
                case VirtualButtons.D:
                    return 12;
                case VirtualButtons.Left:
                    return Movie.LEFT;
                case VirtualButtons.Right:
                    return Movie.RIGHT;
                case VirtualButtons.Up:
                    return Movie.UP;
                case VirtualButtons.Down:
                    return Movie.DOWN;
                case VirtualButtons.ShoulderLeft:
                    return 18;
                case VirtualButtons.ShoulderRight:
                    return 19;
                case VirtualButtons.ThumbstickLeft:
                    return 14;
                case VirtualButtons.ThumbstickRight:
                    return 15;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Maps a gamepad button to a generic code. Two buttons share 18 and both triggers share 8;
        /// thumbstick direction buttons fall to -1 and never reach here because UpdateGamePadState
        /// skips them.
        /// </summary>
        public int ButtonMap(Buttons b) {
            switch (b) {
            case Buttons.A:
                return 9;
            case Buttons.B:
                return 10;
            case Buttons.X:
                return 11;
            case Buttons.Y:
                return 12;
            case Buttons.LeftShoulder:
            case Buttons.BigButton:
                return 18;
            case Buttons.RightShoulder:
                return 19;
            case Buttons.RightTrigger:
            case Buttons.LeftTrigger:
                return 8;
            case Buttons.DPadLeft:
                return Movie.LEFT;
            case Buttons.DPadRight:
                return Movie.RIGHT;
            case Buttons.DPadUp:
                return Movie.UP;
            case Buttons.DPadDown:
                return Movie.DOWN;
            case Buttons.Start:
                return 82;
            default:
                return -1;
            }
        }

        /**
        * Use this method to change the keycodes sent by the implementation into the more general
        * generic platform key codes or to run other per-keycode logic as needed for game triggers
        */
        public int GetGameAction(Movie movie, int k) {
            // The three Movie command checks come first, so a command code is translated even if
            // it also equals one of the pass-through codes below.
            if (k == Movie.command_left) {
                return 15;
            }
            if (k == Movie.command_right) {
                return 17;
            }
            if (k == Movie.key_delete) {
                return 16;
            }
            // Direction codes and the already-generic codes 8, 15 and 17 pass through unchanged
            // before the switch can remap them.
            if (k == Movie.LEFT || k == Movie.RIGHT || k == Movie.UP || k == Movie.DOWN || k == 8 || k == 15 || k == 17) {
                return k;
            }
            switch (k)
            {
                // Each pair accepts both a raw XNA key value and the code KeyMap gives that
                // letter: 151, 146, 128 and 153 are 128 plus the letter offsets of X, S, A and Z.
                case (int) Keys.X:
                case 151:
                    return 9;
                case (int) Keys.S:
                case 146:
                    return 10;
                case (int) Keys.A:
                case 128:
                    return 11;
                case (int) Keys.Z:
                case 153:
                    return 12;
                case (int) Keys.Enter:
                    return 8;
                case (int) Keys.Up:
                    return Movie.UP;
                case (int) Keys.Down:
                    return Movie.DOWN;
                case (int) Keys.Left:
                    return Movie.LEFT;
                case (int) Keys.Right:
                    return Movie.RIGHT;
                case (int) Keys.Space:
                    return 8;

                // Keys Laid out in a d-pad fashion.
                case 52: // left
                    return Movie.LEFT;
                case 54: // right
                    return Movie.RIGHT;
                case 50: // top
                    return Movie.UP;
                case 56: // bottom
                    return Movie.DOWN;
                case 53: // center
                    return 8;

                case 35:
                    return 35;
                case 42:
                    return 42;
            }
            // Any code not matched above is returned unchanged rather than rejected.
            return k;
        }

        /// <summary>
        /// Turns direction key generation from one stick on or off for one axis or both; stick
        /// values other than Left and Right, and orientations not listed, change nothing. Turning
        /// an axis off does not itself send keyUp for a direction that axis is holding.
        /// </summary>
        public void GenerateKeyEventsFromThumbstick(Directions thumbstick, Directions orientation, bool b) {

            switch (thumbstick) {

                case Directions.Left:
                    switch (orientation) {
                        case Directions.Horizontal:
                            thumbstick_left_h_ke = b;
                            break;
                        case Directions.Vertical:
                            thumbstick_left_v_ke = b;
                            break;
                        case Directions.Horizontal | Directions.Vertical:
                        case Directions.All:
                             thumbstick_left_h_ke = b;
                             thumbstick_left_v_ke = b;
                            break;
                    }
                    break;
                case Directions.Right:
                    switch (orientation) {
                        case Directions.Horizontal:
                            thumbstick_right_h_ke = b;
                            break;
                        case Directions.Vertical:
                            thumbstick_right_v_ke = b;
                            break;
                        case Directions.Horizontal | Directions.Vertical:
                        case Directions.All:
                            thumbstick_right_h_ke = b;
                            thumbstick_right_v_ke = b;
                            break;
                    }
                    break;
            }

        }

        public float ThumbstickThresholdX { get; set; }
        public float ThumbstickThresholdY { get; set; }
        /**
         * Returns the magnitude of the thumbstick certian orientation. If the mask is left or right, the
         * value will be positive.
         */
        public float ThumbstickState(Directions thumbstick, Directions orientation) {
            float x, y;
            switch (thumbstick) {
                case Directions.Left:
                    x = thumbstick_left_x;
                    y = thumbstick_left_y;
                    break;
                case Directions.Right:
                    x = thumbstick_right_x;
                    y = thumbstick_right_y;
                    break;
                default:
                    return 0;
            }
            switch (orientation) {
                case Directions.Horizontal:
                    return x;
                case Directions.Vertical:
                    return y;
                case Directions.Left:
                    return x < 0 ? -x : 0;
                case Directions.Right:
                    return x > 0 ? x : 0;
                case Directions.Down:
                    return y < 0 ? -y : 0;
                case Directions.Up:
                    return y > 0 ? y : 0;
            }
            return 0;
        }

        /// <summary>
        /// Removes the dead zone and rescales what remains to 0..1 with the sign kept. With a
        /// threshold of 0.35, a raw -0.675 gives (0.675 - 0.35) / 0.65 = 0.5 and is returned as
        /// -0.5, while a raw 0.3 gives 0. Only Horizontal picks the X threshold; any other
        /// direction uses Y.
        /// </summary>
        private float NormalizeThumbstickState(float state, Directions d) {
            float threshold = d == Directions.Horizontal ? ThumbstickThresholdX : ThumbstickThresholdY;
            float result = Math.Abs(state);
            if (result <= threshold) {
                return 0f;
            }
            result -= threshold;
            result /= (1 - threshold);
            if (state < 0) {
                return -result;
            }
            return result;
        }

        /// <summary>
        /// Stores normalized stick values for ThumbstickState but generates key events from the raw
        /// values held in x, y, rx and ry, which are compared with the threshold directly. Must run
        /// after UpdateGamePadState so the gamepad snapshot it reads is from this frame.
        /// </summary>
        private void UpdateThumbstickState(Movie movie) {
            float x;
            float y; 
            float rx; 
            float ry;
            // With a touch controller set, its virtual sticks replace the gamepad sticks
            // completely.
            if (TouchController != null) {
                x = thumbstick_left_x = TouchController.ThumbstickLeftX;
                y = thumbstick_left_y = TouchController.ThumbstickLeftY;
                rx = thumbstick_right_x = TouchController.ThumbstickRightX;
                ry = thumbstick_right_y = TouchController.ThumbstickRightY;
            } else {
                x = thumbstick_left_x = gamepadstate_current.ThumbSticks.Left.X;
                y = thumbstick_left_y = gamepadstate_current.ThumbSticks.Left.Y;
                rx = thumbstick_right_x = gamepadstate_current.ThumbSticks.Right.X;
                ry = thumbstick_right_y = gamepadstate_current.ThumbSticks.Right.Y;
            }
            thumbstick_left_x = NormalizeThumbstickState(thumbstick_left_x, Directions.Horizontal);
            thumbstick_left_y = NormalizeThumbstickState(thumbstick_left_y, Directions.Vertical);
            thumbstick_right_x = NormalizeThumbstickState(thumbstick_right_x, Directions.Horizontal);
            thumbstick_right_y = NormalizeThumbstickState(thumbstick_right_y, Directions.Vertical);
            
            // Both sticks drive the same generic direction keys and share one held flag per axis.
            // The right stick runs second, so it can override what the left stick set in the same
            // frame. A centered right stick does not release a direction the left stick holds.
            if (thumbstick_left_h_ke) {
                GenerateThumbstickKeyEventsH(x);
            }
            if (thumbstick_left_v_ke) {
                GenerateThumbstickKeyEventsV(y);
            }
            // The right stick acts when it is past the dead zone itself, when the left stick's
            // axis is switched off, or when the left stick sits inside the dead zone; otherwise a
            // centered right stick would release what the left stick just pressed.
            if (thumbstick_right_h_ke && (Math.Abs(rx) > ThumbstickThresholdX || !thumbstick_left_h_ke || Math.Abs(x) <= ThumbstickThresholdX)) {
                GenerateThumbstickKeyEventsH(rx);
            }
            if (thumbstick_right_v_ke && (Math.Abs(ry) > ThumbstickThresholdY || !thumbstick_left_v_ke || Math.Abs(y) <= ThumbstickThresholdY)) {
                GenerateThumbstickKeyEventsV(ry);
            }
        }

        /// <summary>
        /// Presses the direction the raw value points to and releases the opposite one, so left and
        /// right are never held together by the stick. The thumbstick_keydown_h flag records that a
        /// stick pressed a direction, so returning to center releases only after a stick press and
        /// leaves a direction pressed by another source alone.
        /// </summary>
        private void GenerateThumbstickKeyEventsH(float x) {
            Movie movie = Movie.movie;
            if (x < -ThumbstickThresholdX) {
                thumbstick_keydown_h = true;
                if (!keymap_generic[Movie.LEFT]) {
                    movie.keyDown(Movie.LEFT);
                    keymap_generic[Movie.LEFT] = true;
                }
                if (keymap_generic[Movie.RIGHT]) {
                    movie.keyUp(Movie.RIGHT);
                    keymap_generic[Movie.RIGHT] = false;
                }
            } else if (x > ThumbstickThresholdX) {
                thumbstick_keydown_h = true;
                if (!keymap_generic[Movie.RIGHT]) {
                    movie.keyDown(Movie.RIGHT);
                    keymap_generic[Movie.RIGHT] = true;
                }
                if (keymap_generic[Movie.LEFT]) {
                    movie.keyUp(Movie.LEFT);
                    keymap_generic[Movie.LEFT] = false;
                }
            } else {
                // Releasing one direction clears the flag, so the second check below cannot also
                // fire in the same call.
                if (keymap_generic[Movie.LEFT] && thumbstick_keydown_h) {
                    movie.keyUp(Movie.LEFT);
                    keymap_generic[Movie.LEFT] = false;
                    thumbstick_keydown_h = false;
                }
                if (keymap_generic[Movie.RIGHT] && thumbstick_keydown_h) {
                    movie.keyUp(Movie.RIGHT);
                    keymap_generic[Movie.RIGHT] = false;
                    thumbstick_keydown_h = false;
                }
            }
        }

        /// <summary>
        /// Same scheme as the horizontal version for up and down, using the vertical threshold and
        /// its own thumbstick_keydown_v flag.
        /// </summary>
        private void GenerateThumbstickKeyEventsV(float y) {
            Movie movie = Movie.movie;
            if (y < -ThumbstickThresholdY) {
                thumbstick_keydown_v = true;
                if (!keymap_generic[Movie.DOWN]) {
                    movie.keyDown(Movie.DOWN);
                    keymap_generic[Movie.DOWN] = true;
                }
                if (keymap_generic[Movie.UP]) {
                    movie.keyUp(Movie.UP);
                    keymap_generic[Movie.UP] = false;
                }
            } else if (y > ThumbstickThresholdY) {
                thumbstick_keydown_v = true;
                if (!keymap_generic[Movie.UP]) {
                    movie.keyDown(Movie.UP);
                    keymap_generic[Movie.UP] = true;
                }
                if (keymap_generic[Movie.DOWN]) {
                    movie.keyUp(Movie.DOWN);
                    keymap_generic[Movie.DOWN] = false;
                }
            } else {
                if (keymap_generic[Movie.DOWN] && thumbstick_keydown_v) {
                    movie.keyUp(Movie.DOWN);
                    keymap_generic[Movie.DOWN] = false;
                    thumbstick_keydown_v = false;
                }
                if (keymap_generic[Movie.UP] && thumbstick_keydown_v) {
                    movie.keyUp(Movie.UP);
                    keymap_generic[Movie.UP] = false;
                    thumbstick_keydown_v = false;
                }
            }
        }


        /// <summary>
        /// Polls the on-screen controller and compares each button with the previous frame: 1 after
        /// 0 sends keyDown, 0 after 1 sends keyUp. A value of 2 sends keyDown and keyUp together in
        /// one frame with no regard to the previous state, and is then set to 0 so the next
        /// comparison sees the button as released.
        /// </summary>
        private void UpdateTouchControllerState(Movie movie) {
            TouchController.UpdateState();
            int[] state = TouchController.ButtonMap;
            foreach (VirtualButtons b in typeof(VirtualButtons).GetEnumValues()) {
                if (state[(int) b] == 1) {
                    if (touch_controller_state_previous[(int) b] == 0) {
                        int i = VirtualButtonMap(b);
                        if (i >= 0) {
                            movie.keyDown(i);
                            keymap_generic[i] = true;
                        }
                    }
                } else if (state[(int) b] == 0) {
                    if (touch_controller_state_previous[(int) b] == 1) {
                        int i = VirtualButtonMap(b);
                        if (i >= 0) {
                            movie.keyUp(i);
                            keymap_generic[i] = false;                            
                        }
                    }
                } else if (state[(int) b] == 2) {
                    int i = VirtualButtonMap(b);
                    if (i >= 0) {
                        movie.keyDown(i);
                        movie.keyUp(i);
                        keymap_generic[i] = false;                        
                    }
                    // Writes 0 into the array returned by ButtonMap before it is copied below, so
                    // the stored previous state for a one-frame press is 0.
                    state[(int) b] = 0;
                }
            }
            // Requires the controller's array to be no longer than the number of VirtualButtons
            // values, the length of the previous-state array.
            Array.Copy(state, touch_controller_state_previous, state.Length);
        }

        /// <summary>
        /// With a touch controller present, the physical gamepad is not polled at all and
        /// gamepadstate_current keeps its last value. Otherwise every button is diffed against the
        /// previous snapshot for player one.
        /// </summary>
        private void UpdateGamePadState(Movie movie) {
            if (TouchController != null) {
                UpdateTouchControllerState(movie);
                return;
            }
            gamepadstate_current = GamePad.GetState(PlayerIndex.One);
            for (int i = 0; i < button_types.Length; i++) {
                Buttons b = button_types[i];
                if (gamepadstate_current.IsButtonDown(b)) {
                    // Any pressed button, including a stick direction, marks a controller as in
                    // use; nothing in this class sets it back to false.
                    ControllerActive = true;
                }
                switch (b) {
                    case Buttons.LeftThumbstickLeft:
                    case Buttons.RightThumbstickUp:
                    case Buttons.RightThumbstickDown:
                    case Buttons.RightThumbstickRight:
                    case Buttons.RightThumbstickLeft:
                    case Buttons.LeftThumbstickUp:
                    case Buttons.LeftThumbstickDown:
                    case Buttons.LeftThumbstickRight:
                        // Stick directions are skipped here because UpdateThumbstickState produces
                        // those key events from the analog values.
                        continue;
                }
                    
                if (gamepadstate_current.IsButtonDown(b)) {
                    if (!gamepadstate_previous.IsButtonDown(b)) {
                        int button = ButtonMap(b);
                        if (button >= 0) {
                            movie.keyDown(button);
                            keymap_generic[button] = true;
                        }
                    }
                } else if (gamepadstate_previous.IsButtonDown(b)) {
                    int button = ButtonMap(b);
                    if (button >= 0) {
                        movie.keyUp(button);
                        keymap_generic[button] = false;
                    }
                }
            }
            // The snapshot is kept only after all buttons are diffed, so every button is compared
            // with the same previous frame.
            gamepadstate_previous = gamepadstate_current;
        }

        /// <summary>
        /// Per-frame entry point for key input; the order matters because UpdateThumbstickState
        /// reads the gamepad snapshot taken just before it. Keyboard keys send keyDown only when
        /// newly pressed and keyUp only when a key from last frame's list is no longer down. Keys
        /// mapping to the same code share one bit, so releasing one of them clears the bit while
        /// another may still be down.
        /// </summary>
        public void UpdateKeyboardState(Movie movie) {
            UpdateGamePadState(movie);
            UpdateThumbstickState(movie);
            keyboardstate_current = Keyboard.GetState();
            Keys[] keys_now_pressed = keyboardstate_current.GetPressedKeys();
            foreach (Keys k in keys_now_pressed) {
                if (!keyboardstate_previous.IsKeyDown(k)) {
                    int index = KeyMap(k);
                    if (index >= 0) {
                        movie.keyDown(index);
                        keymap_generic[index] = true;
                    }
                }
            }
            // On the first poll there is no previous list, so no releases can be reported.
            if (keys_pressed_previous != null) {
                foreach (Keys k in keys_pressed_previous) {
                    if (!keyboardstate_current.IsKeyDown(k)) {
                        int index = KeyMap(k);
                        if (index >= 0) {
                            movie.keyUp(index);
                            keymap_generic[index] = false;
                        }
                    }
                }
            }
            keyboardstate_previous = keyboardstate_current;
            keys_pressed_previous = keys_now_pressed;
        }

        /// <summary>
        /// Answers from the combined held-key map of all sources; codes outside 0..255 report false
        /// instead of throwing.
        /// </summary>
        public bool KeyHeld(int k) {
            if (k >= keymap_generic.Length || k < 0) {
                return false;
            }
            return keymap_generic[k];
        }

        /// <summary>
        /// Linear search by Id; returns null when no pointer with that Id is down, and callers then
        /// drop the event.
        /// </summary>
        private PointerEvent GetPointerEvent(int id) {
            foreach (PointerEvent p in pointer_events) {
                if (p.Id == id) {
                    return p;
                }
            }
            return null;
        }

        /// <summary>
        /// Turns left-button changes of the mouse into pointer events with Id 0: type 4 with a new
        /// entry on press, type 1 with the entry removed on release, and type 2 on a move while the
        /// button is held. Each event goes to the touch controller, when one is set, before the
        /// movie. Any press, release or move shows the cursor; after more than five seconds with
        /// none of these it is hidden again.
        /// </summary>
        public void UpdateMouseState(Movie movie) {
            mousestate_current = Mouse.GetState();
            PointerEvent pointer_event;
            DateTime now = DateTime.Now;
            if (mousestate_current.LeftButton == ButtonState.Pressed && mousestate_previous.LeftButton == ButtonState.Released) {
                // Mouse Pressed event
                pointer_event = new PointerEvent();
                // Press position starts as current, press and last-drag position at once, so a
                // later drag has a valid previous point.
                pointer_event.X = pointer_event.PointerDownX = pointer_event.LastDragX = mousestate_current.X;
                pointer_event.Y = pointer_event.PointerDownY = pointer_event.LastDragY = mousestate_current.Y;
                pointer_event.Id = 0;
                pointer_event.EventType = 4;
                pointer_events.Add(pointer_event);
                // MinValue marks that this pointer has no earlier event.
                pointer_event.time_last_event = DateTime.MinValue;
                pointer_event.time = now;
                pointer_event.time_pointer_pressed = now;
                if (TouchController != null) {
                    TouchController.TouchEvent(pointer_event);
                }
                movie.HandlePointerEvent(pointer_event);
                time_last_mouse_action = now;
                Game.IsMouseVisible = true;
            } else if (mousestate_current.LeftButton == ButtonState.Released && mousestate_previous.LeftButton == ButtonState.Pressed) {
                // Mouse Released event
                pointer_event = GetPointerEvent(0);
                if (pointer_event != null) {
                    // LastDrag takes the previous position before X and Y are overwritten, so
                    // handlers see both ends of the last step.
                    pointer_event.LastDragX = pointer_event.X;
                    pointer_event.LastDragY = pointer_event.Y;
                    pointer_event.X = mousestate_current.X;
                    pointer_event.Y = mousestate_current.Y;
                    pointer_event.EventType = 1;
                    // Removed from the list before the handler runs, so a lookup during handling
                    // no longer finds it.
                    pointer_events.Remove(pointer_event);
                    pointer_event.time_last_event = pointer_event.time;
                    pointer_event.time = now;                        
                    if (TouchController != null) {
                        TouchController.TouchEvent(pointer_event);
                    }
                    movie.HandlePointerEvent(pointer_event);
                    time_last_mouse_action = now;
                    Game.IsMouseVisible = true;
                }
            } else if (mousestate_previous.X != mousestate_current.X || mousestate_previous.Y != mousestate_current.Y) {
                if (mousestate_current.LeftButton == ButtonState.Pressed) {
                    // Mouse Dragged event
                    pointer_event = GetPointerEvent(0);
                    if (pointer_event != null) {
                        pointer_event.LastDragX = pointer_event.X;
                        pointer_event.LastDragY = pointer_event.Y;
                        pointer_event.X = mousestate_current.X;
                        pointer_event.Y = mousestate_current.Y;
                        pointer_event.EventType = 2;
                        pointer_event.time_last_event = pointer_event.time;
                        pointer_event.time = now;                            
                        if (TouchController != null) {
                            TouchController.TouchEvent(pointer_event);
                        }
                        movie.HandlePointerEvent(pointer_event);
                    }
                }
                time_last_mouse_action = now;
                Game.IsMouseVisible = true;
            } else if (now - time_last_mouse_action > time_mouse_visibility_timeout) {
                Game.IsMouseVisible = false;
            }
            mousestate_previous = mousestate_current;
        }

        public bool TrackMouseEvents { get; set; }

        /// <summary>
        /// Per-frame entry point for pointer input: the mouse is polled only when TrackMouseEvents
        /// is true, then every touch-panel location is turned into the same press, drag and release
        /// events, using the touch Id to match moves and releases to the press that created them.
        /// Locations in any other state are ignored.
        /// </summary>
        public void UpdatePointerState(Movie movie) {
            if (TrackMouseEvents) {
                UpdateMouseState(movie);
            }
            TouchCollection touch_collection = Microsoft.Xna.Framework.Input.Touch.TouchPanel.GetState();            
            PointerEvent pointer_event;
            DateTime now = DateTime.Now;
            foreach (TouchLocation touch_location in touch_collection) {
                Vector2 pos = touch_location.Position;
                TouchLocationState state = touch_location.State;
                switch (state) {
                    case TouchLocationState.Moved:
                        // A move for an Id never seen as pressed finds nothing and is dropped.
                        pointer_event = GetPointerEvent(touch_location.Id);
                        if (pointer_event != null) {                            
                            pointer_event.LastDragX = pointer_event.X;
                            pointer_event.LastDragY = pointer_event.Y;
                            // Touch positions are floats and are truncated toward zero to whole
                            // pixels.
                            pointer_event.X = (int) pos.X;
                            pointer_event.Y = (int) pos.Y;
                            pointer_event.EventType = 2;
                            pointer_event.time_last_event = pointer_event.time;
                            pointer_event.time = now;
                            if (TouchController != null) {
                                TouchController.TouchEvent(pointer_event);
                            }
                            movie.HandlePointerEvent(pointer_event);
                        }
                        break;
                    case TouchLocationState.Pressed:
                        pointer_event = new PointerEvent();
                        pointer_event.X = pointer_event.PointerDownX = pointer_event.LastDragX = (int) pos.X;
                        pointer_event.Y = pointer_event.PointerDownY = pointer_event.LastDragY = (int) pos.Y;
                        pointer_event.Id = touch_location.Id;
                        pointer_event.EventType = 4;
                        pointer_events.Add(pointer_event);
                        pointer_event.time_last_event = DateTime.MinValue;
                        pointer_event.time = now;
                        pointer_event.time_pointer_pressed = now;
                        if (TouchController != null) {
                            TouchController.TouchEvent(pointer_event);
                        }
                        movie.HandlePointerEvent(pointer_event);
                        break;
                    case TouchLocationState.Released:
                        pointer_event = GetPointerEvent(touch_location.Id);
                        if (pointer_event != null) {
                            pointer_event.LastDragX = pointer_event.X;
                            pointer_event.LastDragY = pointer_event.Y;
                            pointer_event.X = (int) pos.X;
                            pointer_event.Y = (int) pos.Y;
                            pointer_event.EventType = 1;
                            pointer_events.Remove(pointer_event);
                            pointer_event.time_last_event = pointer_event.time;
                            pointer_event.time = now;
                            if (TouchController != null) {
                                TouchController.TouchEvent(pointer_event);
                            }
                            movie.HandlePointerEvent(pointer_event);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Maps engine paths to title-container paths: a leading slash is placed under Content, and
        /// a .dat suffix is replaced by .meat, so "/levels/a.dat" opens "Content/levels/a.meat".
        /// Any failure to open writes the stack trace to the console and returns null, so callers
        /// must check for null.
        /// </summary>
        public virtual Stream ResourceAsStream(String name) {
            Stream s = null;
            if (name.StartsWith("/")) {
                name = "Content" + name;
            }
            if (name.EndsWith(".dat")) {
                name = name.Substring(0, name.Length - 4);
                name += ".meat";
            }
            try {
                s = TitleContainer.OpenStream(name);
            } catch (Exception e) {
                Console.Write(e.StackTrace);
            }
            return s;
        }

        /// <summary>
        /// Loads a texture through the content manager. If that throws and the path has a dot after
        /// its first character, it retries without the extension, so "images/hero.png" becomes
        /// "images/hero". An exception from the retry is not caught and reaches the caller; a path
        /// with no usable dot gives null.
        /// </summary>
        public virtual Image CreateImage(String path) {
            MEAT.Platform.Debug("Loading Image From '" + path + "'");
            try {
                return new XnaImage(game.Content.Load<Texture2D>(path), path);
            } catch (Exception) {
                MEAT.Platform.Debug("There was an exception!");
                // We check to see if the image ends with any extension first, and if it does, we'll snag the
                // extensionless image
                if (path.LastIndexOf(".") > 0) {
                    path = path.Substring(0, path.LastIndexOf("."));
                    return new XnaImage(game.Content.Load<Texture2D>(path), path);
                }
                MEAT.Platform.Debug("Couldn't load '" + path + "'... tried everything!");
                return null;            
            }
        }

        /// <summary>
        /// Returns a blank transparent image that can be drawn into; a RenderTarget2D is a
        /// Texture2D, so the cast always succeeds.
        /// </summary>
        public Image CreateImage(int width, int height) {
            return new XnaImage((Texture2D) CreateRenderTarget2D(width, height));
        }

        /// <summary>
        /// PreserveContents keeps what is drawn into the target when another target is set
        /// afterwards. Clearing requires binding the target briefly; the device is then left
        /// drawing to the back buffer, whatever target was bound before the call.
        /// </summary>
        public RenderTarget2D CreateRenderTarget2D(int width, int height) {
            RenderTarget2D canvas = new RenderTarget2D(game.GraphicsDevice, width, height, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
            game.GraphicsDevice.SetRenderTarget(canvas);
            game.GraphicsDevice.Clear(Microsoft.Xna.Framework.Color.Transparent);
            game.GraphicsDevice.SetRenderTarget(null);
            return canvas;
        }

        /// <summary>
        /// Decodes image file bytes from the given slice of the buffer into a new texture and
        /// registers the result with XnaImage's offscreen image list.
        /// </summary>
        public Image CreateImage(byte[] bytes, int offset, int length) {
            Stream stream = new MemoryStream(bytes, offset, length);
            XnaImage image = new XnaImage(Texture2D.FromStream(game.GraphicsDevice, stream));
            XnaImage.AddToOffscreenImages(image);
            return image;
        }

        public Graphics Graphics {
            get {
                return graphics;
            }
        }

        /// <summary>
        /// Uses the preferred back-buffer size, or the display mode when either preferred dimension
        /// is 0. When portrait orientations are supported the shorter side is the width, otherwise
        /// the longer side; for an 800 by 480 buffer this gives 480 in portrait and 800 in
        /// landscape.
        /// </summary>
        public virtual int DisplayWidth {
            get {
                int width = game.GraphicsDeviceManager.PreferredBackBufferWidth;    
                int height = game.GraphicsDeviceManager.PreferredBackBufferHeight;    
                DisplayOrientation orientation = game.GraphicsDeviceManager.SupportedOrientations;
                if (width == 0 || height == 0) {
                    width = game.GraphicsDevice.DisplayMode.Width;  
                    height = game.GraphicsDevice.DisplayMode.Height;    
                }
                if( ((int) orientation & (int) DisplayOrientation.Portrait) > 0
                        || ((int) orientation & (int) DisplayOrientation.PortraitDown) > 0) {
                    if (width < height) {
                        return width;                        
                    } else {
                        return height;
                    }
                } else {
                    if (width > height) {
                        return width;                        
                    } else
                    {
                        return height;
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of DisplayWidth: in portrait the longer side is the height, otherwise the shorter
        /// side, so 800 by 480 gives 800 in portrait and 480 in landscape.
        /// </summary>
        public virtual int DisplayHeight {
            get {
                int width = game.GraphicsDeviceManager.PreferredBackBufferWidth;    
                int height = game.GraphicsDeviceManager.PreferredBackBufferHeight;    
                DisplayOrientation orientation = game.GraphicsDeviceManager.SupportedOrientations;
                if (width == 0 || height == 0) {
                    width = game.GraphicsDevice.DisplayMode.Width;  
                    height = game.GraphicsDevice.DisplayMode.Height;    
                }
                if( ((int) orientation & (int) DisplayOrientation.Portrait) > 0
                        || ((int) orientation & (int) DisplayOrientation.PortraitDown) > 0) {
                    if (height > width) {
                        return height;                        
                    } else {
                        return width;
                    }
                } else {
                    if (height < width) {
                        return height;                        
                    } else {
                        return width;
                    }
                }
            }
        }

        public virtual int PixelsPerInch {
            get {
                return 256;
            }
        }

        public virtual String Version {
            get {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        public virtual float VersionNumber {
            get {
                Version v = Assembly.GetExecutingAssembly().GetName().Version;
                String version_string = "" + v.Major;
                version_string += ".";
                version_string += v.Minor;
                version_string += v.Build;
                version_string += v.MajorRevision;
                version_string += v.MinorRevision;
                try {
                    return float.Parse(version_string, CultureInfo.InvariantCulture);
                } catch (Exception) {
                    return 0;
                }
            }
        }

        /// <summary>
        /// No application properties exist on this platform, so every name gives null.
        /// </summary>
        public String AppProperty(String name) {
            return null;
        }

        /// <summary>
        /// Opening links and rating are not available here; -1 is returned unless a subclass
        /// overrides these.
        /// </summary>
        public virtual int OpenUrlInBrowser(String name) {
            return -1;
        }

        public virtual int RateApp(String id) {
            return -1;
        }

        /// <summary>
        /// Uses integer milliseconds, so 60 gives 16 ms, about 62.5 frames per second; 0 throws
        /// DivideByZeroException, and values above 1000 give a zero time step.
        /// </summary>
        public void SetFrameRate(int fps) {
            game.IsFixedTimeStep = true;
            game.TargetElapsedTime = new TimeSpan(0, 0, 0, 0, 1000 / fps);
        }

        public virtual void QuitApp() {
        }

        /// <summary>
        /// Opens a file in user and assembly scoped isolated storage for reading, throwing if it
        /// does not exist. The caller owns the returned stream and must dispose it; FileShare.None
        /// keeps other opens out until then.
        /// </summary>
        public Stream ReadFromStorage(String name) {
            IsolatedStorageFile file = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
            MEAT.Platform.Debug("AppData is stored in:" + file.ToString());
            return new IsolatedStorageFileStream(name, FileMode.Open, FileAccess.Read, FileShare.None, 100, file);
        }

        /// <summary>
        /// Create truncates an existing file, so no bytes from the previous contents remain.
        /// </summary>
        public Stream WriteToStorage(String name) {
            IsolatedStorageFile file = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
            MEAT.Platform.Debug("AppData is stored in:" + file.ToString());
            return new IsolatedStorageFileStream(name, FileMode.Create, FileAccess.Write, FileShare.None, 100, file);
        }

        /// <summary>
        /// Deletes the named file from the same isolated store used by ReadFromStorage and
        /// WriteToStorage.
        /// </summary>
        public void EraseStorage(String name) {
            IsolatedStorageFile file = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
            file.DeleteFile(name);
        }

        public MEATGame Game {
            get {
                return game;
            }
            // Setting the game also creates the graphics wrapper from its device, so the device
            // must already exist when this is assigned.
            internal set {
                this.game = value;
                this.graphics = new XnaGraphics(game.GraphicsDevice);
            }
        }

        /// <summary>
        /// Created on first use; subclasses may override to supply another implementation.
        /// </summary>
        public virtual MediaInterface MediaInterface {
            get {
                if( this.media == null ){
                    this.media = new XnaMediaInterface();
                }
                return this.media;
            }
        }

        /// <summary>
        /// When set, the controller replaces the gamepad and sticks as an input source and also
        /// receives every pointer event.
        /// </summary>
        public TouchController TouchController {
            get {
                return touch_controller;
            }
            set {
                // The old controller is hidden only when it is being replaced or cleared;
                // assigning the same controller again skips the hide but still re-runs Initialize
                // and show below.
                if (value == null || touch_controller != value) {
                    if (touch_controller != null) { touch_controller.hide(); }
                }
                touch_controller = value;
                if (touch_controller != null) {
                    touch_controller.Initialize();
                    touch_controller.show();
                }
            }
        }

        /// <summary>
        /// Created on first read if none was assigned.
        /// </summary>
        public virtual MEATAdPlatform Ads {
            get {
                if (ads == null) {
                    ads = new MEATAdPlatform();
                }
                return ads;
            }
            set {
                ads = value;
            }
        }

        /// <summary>
        /// Has no lazy default: reading it before InitGamingPlatform throws.
        /// </summary>
        public virtual MEATGamingPlatform Gaming {
            get {
                if (gaming == null) {
                    throw new NullReferenceException("GamingPlatform not initialized. Call InitGamingPlatform(String id) first!");
                }
                return gaming;
            }
        }

        /// <summary>
        /// Each call replaces any gaming platform made earlier.
        /// </summary>
        public virtual void InitGamingPlatform(String id) {
            gaming = new MEATGamingPlatform(id);
        }

        /// <summary>
        /// Debug output and vibration do nothing here; subclasses may override them.
        /// </summary>
        public virtual void Debug(String s) {}

        public virtual void Vibrate() {}

        public bool ControllerActive { get; private set; }

        /// <summary>
        /// Flips the full-screen flag and applies it at once; ApplyChanges is needed for the change
        /// to take effect.
        /// </summary>
        public void ToggleFullScreen() {
            if (Game.GraphicsDeviceManager.IsFullScreen) {
                Game.GraphicsDeviceManager.IsFullScreen = false;
            } else {
                Game.GraphicsDeviceManager.IsFullScreen = true;
            }
            Game.GraphicsDeviceManager.ApplyChanges();
        }
    }
}
