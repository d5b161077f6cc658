namespace com.alremex.meat
{
	using System;
	using System.Collections.Generic;
	using System.IO;

	using com.alremex.meat.java;
	using com.alremex.meat.util;
	/// <summary>
	/// Base class for a game. Subclasses supply setup, loop, pause, resume and cleanup. The shared
	/// statics (movie, width, height, current_clip) hold one Movie at a time, since each
	/// constructor overwrites them.
	/// </summary>
	public abstract class Movie
	{
			public delegate void KeyEventDelegate(int k);
			public KeyEventDelegate KeyDownDelegates { get; set; }
			public KeyEventDelegate KeyUpDelegates { get; set; }
		public const bool debug_code = false; //this allows us to kill some stuff, even in debug mode (like debugstrings)

		private const int THREADED = 0; //thread based timer
		private const int LINEAR = 1; //general timer
		 int delay_type = THREADED;

		 int delay;

		// Used to lock paint so that it only runs on iOS
		private bool paint_lock = true;

		// Used to know whether to show or hide the Movie (used to know when the app is OUT of focus or not, etc).
		private bool hide_notify = false;

		private bool show_notify = false;

		// Used on iOS only: For image cache
		private static System.Collections.Generic.Dictionary<Object,Object> image_cache = null;

		// Used on iOS only: Time for when to send this Movie object to the "resume" function.
		// It is ONLY to be used when iOS is attempting to resume a non-Movie ViewController (like a youtube player)
		public static long resume_time;

		/**
		 * Static debug Drawable
		 * This Drawable will remain on top of everything and reveal certain debug characters.
		 * F = Fullscreen mode (true / false)
		 * S = Screen coordinates
		 * L = Local coordinates
		 * G = Global coordinates
		 */
		private Drawable debug_drawable;

		public static bool debug_Renamed = false;

		private string meat_debug_string = "";
		public string debug_string = "";

		/**

		 * Boolean that caches an image path / image object pair in a HashTable
		 */
		public static bool CACHE_IMAGES = false;

		public static string image_path = "/";

		public int transition = TRANSITION_NONE;

		public const int TRANSITION_NONE = 0;
		public const int TRANSITION_SWIPE_LEFT = 1;
		public const int TRANSITION_SWIPE_RIGHT = 2;
		public const int TRANSITION_SWIPE_UP = 3;
		public const int TRANSITION_SWIPE_DOWN = 4;
		public const int TRANSITION_SHIFT_LEFT = 5;
		public const int TRANSITION_SHIFT_RIGHT = 6;

		public int transition_speed = 1;

		public MEATRectangle temp_clip;
		/**
		 * Int representing a controller button.
		 */

		public const int UP = 1;
		public const int DOWN = 6;
		public const int LEFT = 2;
		public const int RIGHT = 5;
		public const int FIRE = 8;
		public const int GAME_A = 9;
		public const int GAME_B = 10;
		public const int GAME_X = 11;
		public const int GAME_Y = 12;
		public const int THUMBSTICK_LEFT = 14;
		public const int THUMBSTICK_RIGHT = 15;
		public const int TRIGGER_LEFT = 16;
		public const int TRIGGER_RIGHT = 17;
		public const int SHOULDER_LEFT = 18;
		public const int SHOULDER_RIGHT = 19;
		public const int KEY_UP = UP;
		public const int KEY_DOWN = DOWN;
		public const int KEY_LEFT = LEFT;
		public const int KEY_RIGHT = RIGHT;

		/**
		 * Int representing a key button.
		 */
		public const int KEY_NUM0 = '\u0030';
		public const int KEY_NUM1 = '\u0031';
		public const int KEY_NUM2 = '\u0032';
		public const int KEY_NUM3 = '\u0033';
		public const int KEY_NUM4 = '\u0034';
		public const int KEY_NUM5 = '\u0035';
		public const int KEY_NUM6 = '\u0036';
		public const int KEY_NUM7 = '\u0037';
		public const int KEY_NUM8 = '\u0038';
		public const int KEY_NUM9 = '\u0039';
		public const int KEY_STAR = '\u002a';
		public const int KEY_POUND = '\u0023';
		public const int KEY_A = '\u0080';
		public const int KEY_Z = '\u009A';
		/**
		 * Called by the app that contains the movie when the movie should shut
		 * down.
		 */

		public abstract void pause();
		public abstract void resume();
		public abstract void setup();
		public abstract void loop();
		public abstract void cleanup();

		/**
		 * Creates a Movie with a screen width and height equal in size to the
		 * screen.
		 */
		public Movie() : this(-1, -1)
		{
		}

		public bool clip_set = false;
		public static MEATRectangle current_clip;
		/**
		 * Transparency setting variables.
		 */
		public const int X = 0;

		public const int Y = 1;
		public const int WIDTH = 2;
		public const int HEIGHT = 3;
		/**
		 * Int representing transparency sorting in the presenceof several key
		 * sending.
		 */
		public const int GAME = 612021;
		public const int COMMAND = 612022;
		/**
		 * Keyboard equivalents
		 */
		public const int COMMAND_LEFT = 15;
		public const int COMMAND_RIGHT = 17;
		public const int KEY_DELETE = 16;
		public const int KEY_MENU = 82;
		public const int KEY_TAB = 83;
		public const int KEY_BACK = 4;
		public static int key_precedence = COMMAND;
		public static int command_left = 0;
		public static int command_right = 0;
		public static int key_delete = 0;
		public static int quit_key = 0;
		public static int opt_image_size = 0;

		/**
		 * Transparent background rendering flag.
		 */
		internal static bool clip = true;
		/**
		 * Integers representing the location of color data in the transparency
		 * array.
		 */
		public const int red = 0;
		public const int green = 1;
		public const int blue = 2;
		/**
		 * Convenient holding area for commonly-used integer sets.
		 */
		public static readonly int[] BLACK = new int[]{0, 0, 0};
		public static readonly int[] WHITE = new int[] {255, 255, 255};
		public static readonly int[] RED = new int[]{255, 0, 0};
		public static readonly int[] GREEN = new int[]{0, 255, 0};
		public static readonly int[] BLUE = new int[]{0, 0, 255};
		public static readonly int[] CYAN = new int[]{0, 255, 255};
		public static readonly int[] MAGENTA = new int[]{255, 0, 255};
		public static readonly int[] YELLOW = new int[]{255, 255, 0};
		public static readonly int[] GREY = new int[]{128, 128, 128};
		public static int[] fg_color = WHITE;

		public static int version = 18;
		/**
		 * States whether and how often the screen will be updated. (1 = always)
		 * It is usually unnecessary to set this less than 1.
		 */
		internal int redraw_ratio = 1;
		internal byte timestamp = 1;
		internal static int update_counter = 1;
		public static bool hidden = false;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="_width">Width of this movie.</param>
		/// <param name="_height">Height of this movie.</param>
		public Movie(int _width, int _height)
		{
			// movie is set first so that static helpers such as CreateImage can reach this
			// instance while the constructor is still running.
			movie = this;

			/* set up screen */
			if (display_width == -1)
			{
				display_width = this.Width;
			}
			if (display_height == -1)
			{
				display_height = this.Height;
			}


			// -1 means "use the display size". The parameterless constructor passes it, and stop()
			// resets display_width, display_height, width and height to -1 so the next Movie reads
			// the display again.
			if ((_width == - 1) || (_height == - 1))
			{
				width = display_width;
				height = display_height;
			}
			else
			{
				width = _width;
				height = _height;
			}

			// current_clip starts as the whole movie; redraw clips to it whenever no transition
			// clip is set.
			current_clip = new MEATRectangle (0.0f, 0.0f, (float)width, (float)height);



			/* create a root scene and append it to our array */

			scene = new Scene();
			scene.root_scene = true;
			// update_counter is static, so it is reset here to give a new Movie a fresh redraw
			// countdown.
			update_counter = 1;
		}

		protected internal int frames = 0;
		int frames_per_second = 0;
		long last_frame_time;

		public static int randRange(int n)
		{
			if (rand == null)
			{
				// The generator is seeded from the clock on first use, unless Seed was set
				// earlier.
				rand = new System.Random((int)DateTimeHelperClass.CurrentUnixTimeMillis());
			}
			// Guards the modulo below, which would throw DivideByZeroException for n == 0. For
			// positive n the result is 0..n-1, e.g. n = 6 gives 0..5.
			if (n == 0)
			{
				return 0;
			}
			int c = rand.Next() % n;

			if (c < 0)
			c = c * - 1;

			return (c);
		}

		public static float randRangeFloat(float n)
		{
			if (rand == null)
			{
				rand = new System.Random((int)DateTimeHelperClass.CurrentUnixTimeMillis());
			}
			return (float)(rand.NextDouble() * n);
		}

		public static long randRangeLong(long n)
		{
			if (rand == null)
			{
				rand = new System.Random((int)DateTimeHelperClass.CurrentUnixTimeMillis());
			}
			if (n == 0)
			{
				return 0;
			}
			// The two Next() values are added as int and can wrap negative, so the sign flip below
			// keeps the result in 0..n-1 for positive n.
			long c = (rand.Next() + rand.Next()) % n;

			if (c < 0)
			c = c * - 1;

			return (c);
		}

		public static bool randPercent(int chance)
		{
			// randRange(100) gives 0..99, so chance 25 is true for 25 of 100 values. Chance 0 is
			// never true, and 100 or more always is.
			if (randRange(100) < chance)
			{
				return true;
			}
			return false;
		}

		/**
		 * Finds a bounding rectangle used to cover two specified
		 * rectangles/bounding boxes.
		 */
		public static int[] rectUnion(int[] rect_1, int[] rect_2)
		{
			//find furthest cornerstones from top-left
			int x = (System.Math.Min(rect_1[0], rect_2[0]));
			// Example: {0,0,10,10} and {5,5,10,10} give right 15 and bottom 15, so the union is
			// {0,0,15,15}.
			int r = (System.Math.Max(rect_1[0] + rect_1[2], rect_2[0] + rect_2[2]));
			int y = (System.Math.Min(rect_1[1], rect_2[1]));
			int b = (System.Math.Max(rect_1[1] + rect_1[3], rect_2[1] + rect_2[3]));

			//convert to width/height form
			return new int[] {x, y, r - x, b - y};
		}

		/**
		 * True/false based on the containment of point {@code (x,y)} within
		 * {@code x}, {@code y}, {@code width}, {@code height}.
		 */

		public static bool pointInsideRect(int x, int y, int[] rect)
		{
			// Edges count as inside: x = 10 lies in {0,0,10,10}.
			if ((x >= rect[0])
				&& (x <= rect[0] + rect[2])
				&& (y >= rect[1])
				&& (y <= rect[1] + rect[3]))
			{
				return true;
			}
			return false;
		}
		public static bool pointInsideRect(float x, float y, float[] rect)
		{
			if ((x >= rect[0])
				&& (x <= rect[0] + rect[2])
				&& (y >= rect[1])
				&& (y <= rect[1] + rect[3]))
			{
				return true;
			}
			return false;
		}
		public static bool pointInsideRect(float x, float y, MEATRectangle rect)
		{
			if ((x >= rect[0])
				&& (x <= rect[0] + rect[2])
				&& (y >= rect[1])
				&& (y <= rect[1] + rect[3]))
			{
				return true;
			}
			return false;
		}
		public static int Round(float f)
		{
			return (int)(Math.Round(f));
		}

		/**
		 * True/false based on the containment of {@code rect1} within {@code
		 * rect2} fully.
		 * Each integer array describes {@code x}, {@code y}, {@code width},
		 * {@code height}.
		 */
		public static bool rectInsideRect(int[] rect1, int[] rect2)
		{
			// All comparisons are strict, so a rectangle that touches an edge of rect2, or equals
			// it, is not inside.
			if ((rect1[0] > rect2[0])
				&& (rect1[1] > rect2[1])
				&& ((rect1[0] + rect1[2]) < (rect2[0] + rect2[2])))
			{
				if ((rect1[1] + rect1[3]) < (rect2[1] + rect2[3]))
				{
					return true;
				}
			}
			return false;
		}

		/**
		 * Tests whether two rectangles/bounding boxes intersect.
		 */
		public static bool rectIntersects(int[] rect_1, int[] rect_2)
		{
			// Strict comparisons: rectangles that only share an edge, like {0,0,10,10} and
			// {10,0,5,5}, do not intersect.
			return (rect_2[0] + rect_2[2] > rect_1[0]
				&& rect_2[1] + rect_2[3] > rect_1[1]
				&& rect_2[0] < rect_1[0] + rect_1[2]
				&& rect_2[1] < rect_1[1] + rect_1[3]);
		}

		/**
		 * Tests whether two rectangles/bounding boxes intersect.
		 */
		public static bool rectIntersects(float[] rect_1, float[] rect_2)
		{
			// Same rule as the int version, written as the negation of the four separating cases.
			return (!(rect_2[0] + rect_2[2] <= rect_1[0]
				|| rect_2[1] + rect_2[3] <= rect_1[1]
				|| rect_2[0] >= rect_1[0] + rect_1[2]
				|| rect_2[1] >= rect_1[1] + rect_1[3]));
		}

		/**
		 * Stores the sent parameters into an integer array.
		 */
		public static int[] createRect(int x, int y, int width, int height)
		{
			return new int[]{x, y, width, height};
		}

		public static float[] CreateRectFloat(float x, float y, float width, float height)
		{
			return new float[]{x, y, width, height};
		}

		/**
		 * Creates a randomly seeded number object.
		 */
		private static System.Random rand = null;

		public MEATColor BgColor {
			set 
			{
				// Resetting the clip shape to the full display keeps the background covering the
				// whole screen.
				scene.BgColor = value;
				scene.SetClipShape(0.0f, 0.0f, this.Width, this.Height);
			}
		}

		/**
		 * Converts an integer rectangle to a simple string description.
		 */
		public static String rectToString(int[] rect)
		{
			String result = "x=" + rect[0];
			result += ", y=" + rect[1];
			result += ", width=" + rect[2];
			result += ", height=" + rect[3];
			return result;
		}

		/**
		 * Converts an integer point to a simple string description.
		 */
		public static String pointToString(int[] point)
		{
			String result = "x=" + point[0];
			result += ", y=" + point[1];
			return result;
		}

		public void HandlePointerEvent(PointerEvent p)
		{
			// The scene gets the event first. The Movie's own pointerEvent runs only when the
			// scene reports the event unhandled.
			if (!scene.pointerEvent(p, p.EventType, p.X, p.Y))
				pointerEvent(p);
		}

		public virtual bool pointerEvent(PointerEvent p)
		{
			return false;
		}

		/// <summary>
		/// Thread (and the accompanying movie code) begin here. This
		/// </summary>
		public void start()
		{
			// running is set before setup so that redraw calls made from setup are not skipped.
			running = true;
			setup();

		}

		public void run()
		{
			last_frame_time = DateTimeHelperClass.CurrentUnixTimeMillis();

			resume_time = DateTimeHelperClass.CurrentUnixTimeMillis();

			// Used on iOS only: Set to false so that CheckResume() can handle its stuff.
			show_notify = false;
			hide_notify = false;

			// Blocks until running is cleared; cleanup runs once the loop ends.
			looping = true;
			while(running)
				update();
			looping = false;
			cleanup();
		}

		public void update()
		{
			if (!running)
			{
				return;
			}

			// Deal with Keyboard and Pointer stuff
			MEAT.Platform.UpdateKeyboardState(this);
			MEAT.Platform.UpdatePointerState(this);
			update_counter--;

			// Handles show/hide on the main thread to solve visibility glitches.
			if (hide_notify)
			{
				hideNotifyImpl();
				hide_notify = false;
			}
			if (show_notify)
			{
				showNotifyImpl();
				show_notify = false;
			}
			// Order matters: sprites move in scene.update, loop reacts, then collisions are
			// checked against the new positions. Paused frames do not advance frames, so on()
			// stalls while paused.
			if (!paused && Shown)
			{
				frames++;
				scene.update(timestamp);
				loop();
				scene.checkCollisions(timestamp);
			}

			// update_counter counts down once per call and reloads from redraw_ratio at zero; with
			// a ratio of 3 it reaches zero every third call.
			if (update_counter == 0)
			{
				update_counter = redraw_ratio;

			}

			// timestamp is a byte, so it wraps from 255 to 0.
			timestamp++;
		}

		/// <summary>
		/// Runs whenever the Movie stops.
		/// </summary>
		/// <returns>Indicates that the Movie has stopped.</returns>
		public bool stop()
		{
			//restore default screen shape
			display_width = -1;
			display_height = -1;
			width = -1;
			height = -1;
			frames_per_second = 0;
			running = false;
			if (!looping)
				cleanup();
			return true;
		}

		public virtual bool Running
		{
			get
			{
				return running;
			}
		}

		public virtual Scene Scene
		{
			get
			{
				return scene;
			}
			// The outgoing scene loses root_scene before the new one gains it, so only one scene
			// holds the flag. value must not be null.
			set
			{
				//let the current ROOT scene know that it's time is up
				scene.root_scene = false;
				//get the new scene ready
				scene = value;
				//see scene id
				scene.root_scene = true;
			}
		}

		public virtual int[] FgColor
		{
			set
			{
			}
		}

		public virtual void addSprite(Sprite sprite)
		{
			scene.addSprite(sprite);
		}

		public virtual void removeSprite(Sprite sprite)
		{
			scene.removeSprite(sprite);
		}

		public int RedrawRatio
		{
			set
			{
				// This is the reload value for update_counter and must be at least 1. With 0 or
				// less the countdown never returns to zero after a reload.
				redraw_ratio = value;
			}
		}

		private void executeTransition()
		{
			// A transition runs to completion inside this call, redrawing at every step, so the
			// frame loop is blocked until the clip covers the screen.
			transition_in_progress = true;

			// SWIPE_UP, SWIPE_DOWN and any unknown value fall through to the swipe-left default.
			switch(transition)
			{
			case TRANSITION_SHIFT_RIGHT:
				executeTransitionShiftRight();
				break;
			case TRANSITION_SHIFT_LEFT:
				executeTransitionShiftLeft();
				break;
			case TRANSITION_SWIPE_RIGHT:
				executeTransitionSwipeRight();
				break;
			case TRANSITION_SWIPE_LEFT:
			default:
				executeTransitionSwipeLeft();
				break;
			}

			transition_in_progress = false;

			// Resetting transition and the offsets makes each transition run only once.
			transition = TRANSITION_NONE;
			transition_offset_x = 0;
			transition_offset_y = 0;
		}

		public static bool transition_in_progress;
		int transition_offset_x = 0;
		int transition_offset_y = 0;

		private void executeTransitionShiftLeft()
		{
			// The clip starts as a zero-width strip at the right edge and grows leftwards by
			// transition_speed per step. transition_speed must be positive or the loop never ends.
			// With width 320 and speed 40 it takes 8 redraws.
			MEATRectangle transition_clip = new MEATRectangle (width, 0, 0, height);
			// The offset moves from width down towards 0 along with the clip, so the incoming
			// content slides in from the right.
			transition_offset_x = width;

			while(transition_clip[0] > 0)
			{
				transition_clip[0] -= transition_speed;
				transition_clip[2] += transition_speed;
				transition_offset_x -= transition_speed;

				if(transition_clip[0] < 0)
				{
					transition_clip[0] = 0;
				}

				temp_clip = transition_clip;

				redraw();
			}

		}

		private void executeTransitionShiftRight()
		{
			MEATRectangle transition_clip = new MEATRectangle (0, 0, 0, height);
			// The offset starts at -width and rises with the clip width, so content slides in from
			// the left.
			transition_offset_x = 0-width;

			while(transition_clip[2] < width)
			{
				transition_clip[2] += transition_speed;
				transition_offset_x += transition_speed;

				if(transition_clip[2] > width)
				{
					transition_clip[2] = width;
				}

				temp_clip = transition_clip;

				redraw();
			}
		}

		private void executeTransitionSwipeLeft()
		{
			MEATRectangle transition_clip = new MEATRectangle (width, 0, 0, height);

			while(transition_clip[0] > 0)
			{
				transition_clip[0] -= transition_speed;
				transition_clip[2] += transition_speed;

				if(transition_clip[0] < 0)
				{
					transition_clip[0] = 0;
				}

				temp_clip = transition_clip;

				redraw();
			}
			// One more redraw after the loop paints the final, fully uncovered frame.
			redraw();
		}

		private void executeTransitionSwipeRight()
		{
			MEATRectangle transition_clip = new MEATRectangle (0, 0, 0, height);

			while(transition_clip[2] < width)
			{
				transition_clip[2] += transition_speed;

				if(transition_clip[2] > width)
				{
					transition_clip[2] = width;
				}

				temp_clip = transition_clip;

				redraw();
			}
			redraw();
		}

		public virtual void paint()
		{
			// Do Actual painting
			Graphics graphics = MEAT.Platform.Graphics;
			// paint_in_progress is true only between BeginRendering and EndRendering.
			graphics.BeginRendering();
			paint_in_progress = true;
			scene.drawToScreen (0.0f, 0.0f, graphics);
			graphics.EndRendering();
			paint_in_progress = false;
		}

		internal static bool paint_in_progress = false;
		public static int repaint_count;

		/**
		 * Counts animation frame every n number of frames.
		 */
		public bool on(int n)
		{
			// n must be non-zero. on(30) is true at frames 0, 30, 60 and so on.
			if (frames % n == 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/**
		 * Returns the number of frames that have passed since the Movie began
		 * running.
		 */
		public virtual int Frame
		{
			get
			{
				return frames;
			}
		}

		/**
		 * Gets or sets the frame rate.
		 */
		private int framerate;
		public int FrameRate {
			get {
				return framerate;
			}
			set {
				// LinearFrameRate sets the platform rate without storing it, so FrameRate keeps
				// returning the last value set here.
				MEAT.Platform.SetFrameRate(value);
				framerate = value;
			}
		}

		public int LinearFrameRate 
		{
			set
			{
				MEAT.Platform.SetFrameRate(value);
			}
		}

	

		public virtual String ImagePath
		{
			get
			{
				return image_path;
			}
		}

		/**
		 * Sets a new starting value for the random noise generator.
		 */
		public static int Seed
		{
			set
			{
				// Replaces the generator, so the same seed gives the same sequence from randRange
				// and the other helpers.
				rand = new Random(value);
			}
		}

		/**
		 * Provides the absolute width of the Movie output frame.
		 */
		public virtual int MovieWidth
		{
			get
			{
				return width;
			}
		}

		/**
		 * Provides the absolute height of the Movie output frame.
		 */
		public virtual int MovieHeight
		{
			get
			{
				return height;
			}
		}

		/**
		 * Forces a single frame repaint.
		 */
		public virtual void redraw()
		{
			// Nothing is painted before start or after stop.
			if (!running)
			{
				return;
			}
				
			if (current_clip == null) 
			{
				current_clip = new MEATRectangle (0, 0, width, height);
			}

			//lock paint to force single synchronous instance.
			paint_lock = false;

			// While a transition clip is set, paint runs without applying current_clip to the
			// graphics.
			if (temp_clip != null) 
			{
				paint ();
			} 
			else 
			{
				MEAT.Platform.Graphics.SetClip (current_clip.IntX, current_clip.IntY, current_clip.IntWidth, current_clip.IntHeight);
				paint ();
			}

			paint_lock = true;
		}

		public bool PaintLock 
		{
			get 
			{
				return paint_lock;
			}
		}

		/**
		 * Prints a string to the graphical debugging field.
		 */
		public virtual void debug(String msg, long delay)
		{
		}

		/**
		 * Stores the given red, green and blue values in an int array.
		 */
		public static int[] createColor(int r, int g, int b)
		{
			return new int[]{r, g, b};
		}

		/**
		 * Stores the given X and Y values for a conceptual point.
		 */
		public static int[] createPoint(int x, int y)
		{
			return new int[]{x, y};
		}

		/**
		 * Downshades the given {@code 'color'} by subtracting {@code 'amount'}.
		 */
		public static int[] darken(int[] color, int[] amount)
		{
			int[] result = new int[3];
			System.Array.Copy(color, 0, result, 0, 3);
			// Each channel is floored at 0. The loop below also caps at 255, which matters only
			// when amount holds negative values.
			result[0] = (result[0] - amount[0] < 0) ? 0 : result[0] - amount[0];
			result[1] = (result[1] - amount[1] < 0) ? 0 : result[1] - amount[1];
			result[2] = (result[2] - amount[2] < 0) ? 0 : result[2] - amount[2];
			for (int n = 0; n < 3; n++)
			{
				if (result[n] > 255)
				{
					result[n] = 255;
				}
			}
			return result;
		}

		/**
		 * Forces removal of the given path name from the image cache.
		 */
		public static void flushImage(String path)
		{
			// Nothing is removed unless caching is on and the cache exists.
			if ((CACHE_IMAGES) && (image_cache != null))
			{
				image_cache.Remove((System.Object) path);
			}
		}

		/**
		 * Upshades the given {@code 'color'} by adding {@code 'amount'}.
		 */
		public static int[] lighten(int[] color, int[] amount)
		{
			int[] result = new int[3];
			System.Array.Copy(color, 0, result, 0, 3);
			result[0] = ((result[0] + amount[0] > 255)? 255 : result[0] + amount[0]);
			result[1] = ((result[1] + amount[1] > 255)? 255 : result[1] + amount[1]);
			result[2] = ((result[2] + amount[2] > 255)? 255 : result[2] + amount[2]);
			for (int n = 0; n < 3; n++)
			{
				if (result[n] < 0)
				{
					result[n] = 0;
				}
			}
			return result;
		}

		/**
		 * Creates an image, using a 24-bit palette, from the given path.
		 */
		public static Image CreateImage(String path)
		{
			// Defaults to prefixing DeviceSpecificResourcePath.
			return CreateImage(path, true);
		}

		public static Image CreateImage(String path, bool use_device_resource_path)
		{
			Image img = null; 

			try
			{
				// Any exception is written to the console and null is returned, so callers must
				// handle a null image. The prefixed path needs movie to be constructed.
				if (use_device_resource_path == false) {
					img = MEAT.Platform.CreateImage (path);
				} else {
					img = MEAT.Platform.CreateImage (movie.DeviceSpecificResourcePath + path);
				}
			}
			catch (Exception exc)
			{
				Console.Write (exc.StackTrace);
			}

			return img;
		}

		/**
		 * Returns buffer of unpacked field indexed by filename.
		 */
		public static byte[] unpack(Stream @in, String name)
		{
			DataInputStream @is = new DataInputStream(@in);
			while (true)
			{
				// Entry layout: a short name length, that many name bytes, then two ints. For the
				// matching entry, compLen bytes are skipped and the next unpackedLen bytes are
				// returned. Other entries skip only the 8 bytes of the two ints. The stream is
				// closed only when the name is found.
				byte[] buf = new byte[(int) @is.ReadShort()];
				loadDataBlock(@in, buf, buf.Length);
				String fn = StringHelperClass.NewString(buf);

				if (name.Equals(fn))
				{
					int compLen = @is.ReadInt();
					int unpackedLen = @is.ReadInt();

					@is.Skip(compLen);
					buf = new byte[unpackedLen];
					loadDataBlock(@in, buf, buf.Length);
					@in.Close();

					return buf;
				}
				else
				{
					@is.Skip(8);
				}
			}
		}

		public static int loadDataBlock(Stream mInputStream, byte[] mData, int blocksize)
		{
			int numBytes = 0;

			try
			{
				// Read may return fewer bytes than asked, so it loops. It stops early at end of
				// stream or on an exception and returns the count actually read, which can be less
				// than blocksize.
				while (numBytes < blocksize)
				{
					int rc = mInputStream.Read(mData, numBytes, blocksize - numBytes);
					if (rc > 0)
						numBytes += rc;
					else if (rc <= 0)
						break;
				}
				return numBytes;
			}
			catch (Exception)
			{
			}

			return numBytes;
		}

		/**
		 * Process notification of app coming back into focus.
		 */
		public virtual void showNotify()
		{
			// Only flags are set here; showNotifyImpl runs on the next update.
			show_notify = true;
			hidden = false;
		}

		/**
		 * Real call to show notify.
		 */
		private void showNotifyImpl()
		{
			if (paused)
			{
				paused = false;
				resume();
			}

		}

		/**
		 * Process notification of app being lost from focus.
		 */
		public virtual void hideNotify()
		{
			hidden = true;
			if (!paused)
			{
				// A Movie that is already paused gets no hide flag, so pause() is not called
				// again.
				hide_notify = true;
			}
		}

		/**
		 * Real call to hide notify.
		 */
		private void hideNotifyImpl()
		{
			if (!paused)
			{
				pause(); 
			}
			// paused is set after pause(), so pause() still runs with paused false.
			paused = true;
		}

		/**
		 * Construct the graphics, for when the app moves out of focus and is brought
		 * back in.
		 */
		public virtual void RefreshGraphicsContext()
		{
		}

		public int getGameAction(int k)
		{
			return MEAT.Platform.GetGameAction(this, k);
		}

		/**
		 * Called whenever a key is pressed. This can be
		 * overridden to increase
		 * functionality.
		 */
		public virtual void keyDown(int k)
		{
			// Subscribed delegates run only if an override calls this base method.
			if (KeyDownDelegates != null)
				KeyDownDelegates(k);
		}

		/**
		 * Called whenever a key is released. This can be
		 * overridden to increase
		 * functionality.
		 */
		public virtual void keyUp(int k)
		{
			if(KeyUpDelegates != null)
				KeyUpDelegates(k);
		}

		/**
		 * True/false is returned based on whether a specified key is pressed.
		 */
		public virtual bool keyHeld(int k)
		{
			return MEAT.Platform.KeyHeld(k);
		}

		/**
		 * Path prefix for device specific resources.
		 */
		public virtual string DeviceSpecificResourcePath
		{
			get
			{
				return "";
			}
		}

		/**
		 * Provides a value in pixels for the full width of the device display.
		 */
		public int Width
		{
			get
			{
				return MEAT.Platform.DisplayWidth;
			}
		}

		/**
		 * Provides a value in pixels for the full height of the device display.
		 */
		public int Height
		{
			get
			{
				return MEAT.Platform.DisplayHeight;
			}
		}

		/**
		 * Return whether the activity is shown.
		 */
		public bool Shown
		{
			get
			{
				return true;
			}
		}

		/**
		 * Provides access to the width of the Movie view.
		 */
		public static int width = 0;

		/**
		 * Provides access to the height of the Movie view.
		 */
		public static int height = 0;

		/**
		 * Reference to the top-level Movie.
		 */
		public static Movie movie;

		/**
		 * True or false, based on whether the Movie is running.
		 */
		private bool running;

		/**
		 * True while run() is looping; run() then calls cleanup itself.
		 */
		private bool looping;

		/**
		 * Provides access to this Movie's main scene.
		 */
		internal Scene scene;

		/**
		 * True or false, based on whether the screen is paused or not.
		 */
		public bool paused = false;

		/**
		 * Converts a 24-bit int into an RGB int array [r,g,b] using &, >>, and <<.
		 * B ^ G ^ R are also assumed to be different bit sized chunks.
		 */
		public static int[] rgbToColor(int rgb)
		{
			return new int[]{(rgb >> 16) & 0xff, (rgb >> 8) & 0xff, rgb & 0x0000ff};
		}

		/**
		 * Converts an RGB int array [r,g,b] to a 24-bit int = (R<<16) + (G<<8) +
		 * B.
		 */
		public static int colorToRGB(int[] color)
		{
			// Components must be 0..255; larger values spill into the next channel. {255,128,0}
			// gives 0xFF8000.
			return (color[0] << 16) + (color[1] << 8) + (color[2]);
		}

		public static int display_width = -1;
		public static int display_height = -1;

		private const int maxEvents = 10;

		public static float[] RectUnion(float[] rect_1, float[] rect_2)
		{
			//find furthest cornerstones from top-left
			float x = (System.Math.Min(rect_1[0], rect_2[0]));
			float r = (System.Math.Max(rect_1[0] + rect_1[2], rect_2[0] + rect_2[2]));
			float y = (System.Math.Min(rect_1[1], rect_2[1]));
			float b = (System.Math.Max(rect_1[1] + rect_1[3], rect_2[1] + rect_2[3]));

			//convert to width/height form
			return new float[] {x, y, r - x, b - y};
		}

		public virtual void DroppedFrame()
		{
		}

		public static Image createImmutableImage(Image image, int[] transparency)
		{
			int rgb = colorToRGB(transparency);
			return createImmutableImage(image, rgb);
		}

		public static Image createImmutableImage(Image image, int transparency)
		{
			return null;
		}

		/**
		 * Pads the given integer {@code 'n'} with zeros to {@code 'padding'}
		 * digits and returns it as a string.
		 */
		public static String intToString(int n, int padding)
		{
			// Examples: intToString(7, 3) gives "007", and intToString(12345, 3) is capped to
			// "999". intToString(-5, 3) gives "-005", because the minus sign gets its own extra
			// place.
			String num = Convert.ToString(n);
			if (n < 0)
			{
				padding++;
			}
			if (num.Length > padding)
			{
				num = Convert.ToString(pow(10, padding) - 1);
				//maxed
			}
			if (n >= 0)
			{
				while (num.Length < padding)
				{
					num = "0" + num;
				}
			}
			else
			{
				num = Convert.ToString(Math.Abs(n));
				while (num.Length < padding - 1)
				{
					num = "0" + num;
				}
				num = "-" + num;
			}
			return num;
		}

		/**
		 * Raise 'a' to the power of 'b' using simple exponentiation.
		 */
		public static long pow(int a, int b)
		{
			// b = 0 returns 1. Products beyond long range wrap without error.
			if (b < 0)
			{
				throw new System.ArgumentException("negative powers not supported");
			}
			long r = 1;
			while (b > 0)
			{
				r *= a;
				b--;
			}
			return r;
		}

		/**
		 * Perform an iterated Input Stream read call until the desired buffer has
		 * been filled.
		 */
		public static void readSafely(Stream @in, byte[] bytes, int offset, int length)
		{
			int stop = offset + length;
			int count = 0;

			// Stops at end of stream without reporting a short read, so the rest of the requested
			// range may stay unfilled.
			for (int start = offset; start != stop && count != - 1; start += count)
			{
				count = @in.Read(bytes, start, stop - start);
				if (count <= 0)
				{
					break;
				}
			}
		}

		public static Image CreateImage(int width, int height)
		{
			return CreateImage(width, height, 0);
		}

		/**
		 * Provides an image object from a "tiled" EEP image given a bit width
		 * specifier ("div").
		 * e.g. 8 = byte sized image cells
		 */
		public static Image CreateImage(int width, int height, int div)
		{
			Image retMe;
			// div 0 means no rounding. Otherwise both sides are rounded up to a multiple of div:
			// 100 x 50 with div 8 gives 104 x 56.
			if (div == 0)
			{
				//not tiled
				retMe = MEAT.Platform.CreateImage(width, height);
			}
			else
			{
				//"tiled"
				int new_width = width / div * div;
				if (new_width < width)
				{
					new_width += div;
				}
				int new_height = height / div * div;
				if (new_height < height)
				{
					new_height += div;
				}
				retMe = MEAT.Platform.CreateImage(new_width, new_height);
			}
			return retMe;
		}

		/**
		 * Splits a String into smaller pieces that are separated by a token.
		 */
		public static Vector tokenize(String @string, char token)
		{
			Vector retMe = new Vector();

			// null or empty input gives an empty Vector.
			if (@string == null || @string.Length == 0)
			{
				return retMe; 
			}

			int len = @string.Length;
			int begin = 0;
			int end = 0;
			do
			{
				end = @string.IndexOf(token, begin);
				if (end == - 1)
				{
					end = len;
				}
				// A token at index 0 adds no empty first piece, because end is 0 there. Later
				// empty pieces are kept, so "a,,b" gives "a", "", "b".
				if (end > 0)
				{
					retMe.Add(@string.Substring(begin, end - begin));
				}
				begin = end + 1;
			}
			while (end < len);
			return retMe;
		}
		}
		}
