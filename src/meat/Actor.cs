using System;
using com.alremex.util;
using com.alremex.meat.util;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace com.alremex.meat
{
    /// <summary>
    /// <p>An <code>Actor</code> is a <code>Sprite</code> object with animation functionality.  It can play in
    /// <code>LOOP</code>, <code>BOUNCE</code>, <code>SEQUENCE</code>,
    /// <code>RANDOM_LOOPED</code>, or <code>RANDOM</code> mode. It can also have its own frame rate, animation bounds, and
    /// collision bounds.  An actor can also optionally be transparent for hit tests and hit events via the
    /// <code>transparent</code> variable, so other object can use the mouse event on this object as if it weren't there.
    /// The rendering can also be turned off (i.e. no <code>draw()</code> method called) via the <code>visible</code>
    /// variable, while still playing all sounds and recieving all mouse events if enabled and present. An actor can also
    /// be used with no frames as a basic clickable region by calling the empty constructor and not specifying
    /// <code>ImagePixelData</code> objects for the children <code>Drawable</code> objects.  Custom mouse, movement, and
    /// frame speeds can also be implemented easily be extending this class and override <code>draw()</code> and
    /// <code>upate()</code>.
    /// <hr>
    /// @see com.alremex.meat.Sprite
    /// @see com.alremex.meat.ImagePixelData 
    /// @see com.alremex.meat.Drawable 
    /// </summary>
    public class Actor : IPoolable
    {

        /// <summary>
        /// Should this sprite check collisions?  Could be used for same-level collisions only - varying amounts.
        /// </summary>
        internal MEATRectangle collision_buffer = new MEATRectangle();
        /// <summary>
        /// Collision checks are on by default; pooled actors get it back to true in Initialize.
        /// </summary>
        public bool check_collisions = true;

        /// <summary>
        /// A debug flag.
        /// </summary>
        public bool debug = false;

        /// <summary>
        /// Sequence modes.
        /// </summary>
        public const int LOOP = 0;
        public const int BOUNCE = 1;
        public const int SEQUENCE = 2;
        public const int RANDOM_LOOPED = 3;
        public const int RANDOM = 4;
        public const int ANIM_LINEAR = LOOP;
        public const int ANIM_CHOOSE_RANDOM_SEQUENCE = RANDOM;

        /// <summary>
        /// A special constant used to cause an actor to play its entire sequence once and completely stop.
        /// </summary>
        public const int FOREVER = 0xFFFF;

        /// <summary>
        /// Playing direction.
        /// </summary>
        public const int FORWARD = 3;
        public const int BACKWARD = 4;

        /// <summary>
        /// DEAD shares the value 0xFFFF with FOREVER and with the max_sequences sentinel. Any frame
        /// index equal to it means the actor has finished and will neither draw nor update.
        /// </summary>
        internal const int DEAD = 0xFFFF;
        internal static readonly MEATRectangle empty_bounds = new MEATRectangle();
        /// <summary>
        /// This one shared rectangle is the frame of every actor built with the empty constructor,
        /// so changing it changes all of them.
        /// </summary>
        public static Drawable empty_frame = new DrawableRect();
        /// <summary>
        /// Only one blank actor exists; clear() leaves it untouched so the shared empty frame is
        /// never nulled out.
        /// </summary>
        internal static Actor blank_actor = new Actor();

        /// <summary>
        /// The current frame number.
        /// </summary>
        private int frame;

        /// <summary>
        /// The index of the first frame of the actor animation.
        /// </summary>
        private int first_frame = 0;

        /// <summary>
        /// Point #1: For the current sequence index.
        /// Point #2: For animaion mode:
        /// the moving direction: DIRECTION_POSITIVE if moving forward,
        /// DIRECTION_NEGATIVE if moving backward.
        /// </summary>
        private int sequence = 0;
        /// <summary>
        /// Holds indices into picture_array. The setter leaves it alone when the animation mode
        /// changes.
        /// </summary>
        private int[] sequence_array;

        /// <summary>
        /// Stop updating the sprite if its crossed the animation threshold
        /// </summary>
        internal bool frozen = false;

        /// <summary>
        /// The number of times the actor has completed a looped animation sequence.
        /// </summary>
        private int bounce_count = 0;

        /// <summary>
        /// The animation mode.
        /// </summary>
        private int mode = LOOP;

        /// <summary>
        /// Number of updates aggregated this frame that don't count towards movement/animation. Non-drawn frames.
        /// </summary>
        private int updates = 0;

        /// <summary>
        /// Chained actor reference. It is copied by CloneInto and cleared by Initialize and
        /// Release, and nothing here plays it.
        /// </summary>
        internal Actor next_actor = null;

        private Drawable[] picture_array;

        /// <summary>
        /// One delay per frame, kept the same length as picture_array by addDrawable. A value of 0
        /// means that frame uses frame_rate instead.
        /// </summary>
        private int[] frame_delays;

        private Actions action = Actions.Continue;

        /// <summary>
        /// Time stamp of the last update that was actually processed. A second call with the same
        /// stamp returns the cached result without advancing.
        /// </summary>
        private int last_updated;
        private bool last_update_result = true;


        /// <summary>
        /// A value of -1 means the last frame is picture_array.Length - 1, which is worked out on
        /// each update.
        /// </summary>
        private int last_frame = -1;

        /// <summary>
        /// The number of update frames between actual actor animation periods.
        /// </summary>
        private int frame_rate = 1;

        /// <summary>
        /// 0xFFFF means play without limit. Any other value ends the animation after that many full
        /// passes.
        /// </summary>
        private int max_sequences = 0xFFFF;

        /// <summary>
        /// A variable use to hold the current bounce direction.
        /// </summary>
        private int direction = FORWARD;

        /// <summary>
        /// The visible flag.
        /// </summary>
        private bool visible = true;

        /// <summary>
        /// The scale flag
        /// </summary>
        private float scale = 1;

        /// <summary>
        /// Frames still unplayed in the current RANDOM_LOOPED pass. Indices are drawn from it
        /// without replacement and it is refilled once empty.
        /// </summary>
        private List<int> frames_random;

        /// <summary>
        /// The bounds that the actor occupies.
        /// </summary>
        private MEATRectangle bounds;

        #region CONSTRUCTORS

        /// <summary>
        /// Creates an actor with no drawables.  Caution - no animation methods will work unless more.
        /// than one <code>Drawable</code> object is added by the <code>addDrawable()</code> method.
        /// </summary>
        public Actor() : this(empty_frame)
        {

        }

        /// <summary>
        /// Creates an actor from a single image.
        /// </summary>
        public Actor(Image i) : this(new DrawableImage(i))
        {
        }

        /// <summary>
        /// Creates an actor from a single image.
        /// </summary>
        public Actor(Image image, int x, int y, int frame_width, int frame_height, int n_frames)
            : this(image, x, y, frame_width, frame_height, n_frames, Directions.Horizontal, int.MaxValue)
        {
        }

        /// <summary>
        /// Creates an actor from frames in an <code>Image</code> object.
        /// </summary>
        /// <param name="image_file"> The filename of the <code>Image</code> object. </param>
        /// <param name="x">            The x position of the top-left corner of the first frame. </param>
        /// <param name="y">            The y position of the top-left corner of the first frame. </param>
        /// <param name="frame_width">  The frame width. </param>
        /// <param name="frame_height"> The frame height. </param>
        /// <param name="n_frames">     The number of frames. </param>
        public Actor(Image image, int x, int y, int frame_width, int frame_height, int n_frames, Directions direction, int wrap) : this(image, x, y, frame_width, frame_height, n_frames, direction, wrap, 0)
        {
        }

        /// <summary>
        /// Cuts n_frames tiles from an image strip. After every wrap tiles it starts a new row
        /// (Horizontal) or a new column (Vertical). Example: wrap 4, 32x32 frames, padding 2, start
        /// (0,0): frame 4 sits at (0,34).
        /// </summary>
        public Actor(Image image, int x, int y, int frame_width, int frame_height, int n_frames, Directions direction, int wrap, int padding)
        {
            int original_x = x, original_y = y;
            MEATRectangle r;
            for (int i = 0; i < n_frames; i++)
            {
                // i > 0 stops the wrap from firing on the first tile. int.MaxValue means never
                // wrap.
                if (wrap != int.MaxValue && i > 0 && i % wrap == 0)
                {
                    switch (direction)
                    {
                        case Directions.Horizontal:
                            x = original_x;
                            y += frame_height + padding;
                            break;
                        case Directions.Vertical:
                            y = original_y;
                            x += frame_width + padding;
                            break;
                    }
                }

                r = new MEATRectangle(x, y, frame_width, frame_height);

                // Each addDrawable rebuilds the arrays and bounds, so cutting n frames costs
                // O(n²). This is acceptable for small sheets.
                addDrawable(new DrawableImage(image, r));

                switch (direction)
                {
                    case Directions.Horizontal:
                        x += frame_width + padding;
                        break;
                    case Directions.Vertical:
                        y += frame_height + padding;
                        break;
                }
            }
        }

        /// <summary>
        /// Creates an actor from frames in individual <code>Drawable</code> objects.
        /// </summary>
        public Actor(Drawable p)
        {
            addDrawable(p);
            // addDrawable has already called reset, which ran both of these. These repeat the
            // work.
            calculateBounds();
            calculateCollisionBounds();
        }

        public Actor(bool autoDrawable)
        {
            if (autoDrawable)
            {
                Drawable d = new DrawableRect();
                addDrawable(d);
            }

            calculateBounds();
        }

        #endregion

        #region USER_METHODS

        /// <summary>
        /// Shows/hides the actor.
        /// </summary>
        public virtual bool draw(Graphics g, float h, float v)
        {

            // A dead actor draws nothing and returns false so the caller can drop it.
            if (frame == DEAD)
            {
                return false;
            }

            // A hidden actor still counts as alive and keeps animating.
            if (!visible)
            {
                return true;
            }

            // The position is cut down to int here, so sub-pixel positions are lost.
            return picture_array[frame].draw(g, (int)h, (int)v);
        }

        /// <summary>
        /// Returns the number of sequences in the animation.
        /// </summary>
        public virtual int count()
        {
            return picture_array.Length;
        }

        /// <summary>
        /// Stops the animation on the current frame.
        /// </summary>
        public virtual void freeze()
        {
            frozen = true;
        }
        
        /// <summary>
        /// Get the drawable frame at specified index.
        /// </summary>
        public virtual Drawable getFrame(int frame)
        {
            return picture_array[frame];
        }

        /// <summary>
        /// Starts or resumes the animation.
        /// </summary>
        public virtual void thaw()
        {
            frozen = false;
        }

        /// <summary>
        /// Sets the animation mode.
        /// </summary>
        /// <param name="int mode">       The animation mode. </param>
        public virtual int Mode
        {
            set
            {
                this.mode = value;
            }
        }

        /// <summary>
        /// Gets the current frame.
        /// </summary>
        /// <returns> The <code>Drawable</code> object for the current frame. </returns>
        public virtual int Frame
        {
            get
            {
                return this.frame;
            }
            set
            {
                // Out-of-range values are silently ignored, but the delay counter is reset in any
                // case.
                if (value >= 0 && value <= picture_array.Length - 1)
                {
                    this.frame = value;
                }

                this.updates = 0;
            }
        }

        public Drawable Drawable
        {
            get
            {
                if (picture_array == null || frame >= picture_array.Length || frame < 0)
                {
                    return null;
                }

                return picture_array[frame];
            }
        }

        public Drawable getDrawable(int i)
        {
            if (picture_array == null || i >= picture_array.Length || i < 0)
            {
                return null;
            }

            return picture_array[i];
        }

        /// <summary>
        /// Increments the animation frame.  Does nothing if at last frame.
        /// </summary>
        public virtual void incFrame()
        {
            if (frame < picture_array.Length - 1)
            {
                frame++;
            }
        }

        /// <summary>
        /// Decrements the animation frame.  Does nothing if at first frame.
        /// </summary>
        public virtual void decFrame()
        {
            if (frame > 0)
            {
                frame--;
            }
        }

        /// <summary>
        /// Sets the final frame number.
        /// </summary>
        /// <param name="int la">         The last frame number to render before restarting the sequence. If <code>-1</code> is specified
        ///                  then the current value is used.
        /// <hr>
        /// @since MEAT 2.0 </param>
        public virtual int LastFrame
        {
            set
            {
                // Values at or beyond the frame count are ignored. The current frame is clamped
                // only when a last frame is set.
                if (value <= picture_array.Length - 1)
                {
                    last_frame = value;
                }
                if (last_frame >= 0 && frame > last_frame)
                {
                    frame = last_frame;
                }
            }
        }

        /// <summary>
        /// Sets the initial frame number.
        /// </summary>
        /// <param name="int la">         The frame number to start rendering.
        /// <hr>
        /// @since MEAT 2.0 </param>
        public virtual int FirstFrame
        {
            set
            {
                // The current frame is pulled forward if it is now before the first frame.
                if (value <= picture_array.Length - 1)
                {
                    first_frame = value;
                }
                if (frame < first_frame)
                {
                    frame = first_frame;
                }
            }
        }

        /// <summary>
        /// Adds a new drawable and reinitializes the animation sequence.
        /// </summary>
        /// <param name="p">              The <code>Drawable</image> object. </param>
        public virtual void addDrawable(Drawable p)
        {
            // frame_delays must grow in step with picture_array, because update indexes both by
            // frame.
            if (picture_array == null)
            {
                picture_array = new Drawable[1];
                picture_array[0] = p;
                frame_delays = new int[1];
                reset();
            }
            else
            {
                Drawable[] temp_array = new Drawable[picture_array.Length + 1];
                Array.Copy(picture_array, 0, temp_array, 0, picture_array.Length);
                temp_array[picture_array.Length] = p;
                picture_array = temp_array;

                int[] new_int_array = new int[frame_delays.Length + 1];
                Array.Copy(frame_delays, 0, new_int_array, 0, frame_delays.Length);
                // New frames start with delay 0, meaning they use frame_rate.
                new_int_array[frame_delays.Length] = 0;
                frame_delays = new_int_array;

                reset();
            }
        }

        /// <summary>
        /// Replaces the drawable at the given index.
        /// </summary>
        /// <param name="d">    The new drawable. </param>
        /// <param name="i">    The index of the frame to replace. </param>
        public virtual void setDrawable(Drawable d, int i)
        {
            picture_array[i] = d;
        }

        /// <summary>
        /// Bounds are rebuilt from the frames. The scale is then applied again, because
        /// calculateBounds produces unscaled values.
        /// </summary>
        private void reset()
        {
            calculateBounds();
            calculateCollisionBounds();
            if (scale != 1)
            {
                Scale = scale;
            }
        }

        /// <summary>
        /// Replays the animation from the begining.
        /// </summary>
        public void replay()
        {
            replay(false);
        }

        /// <summary>
        /// Replays the animation from the begining.
        /// </summary>
        /// <param name="restart">Also rewind to the first frame.</param>
        public void replay(bool restart)
        {
            // A dead actor must rewind, otherwise its frame would stay at DEAD and it would never
            // draw again.
            if (restart || frame == DEAD)
            {
                frame = 0;
            }

            sequence = 0;
            bounce_count = 0;
            thaw();
        }

        /// <summary>
        /// Shifts frames and their delays down and shrinks both arrays.
        /// </summary>
        public virtual void removeDrawable(int index)
        {
            for (int i = index; i < picture_array.Length - 1; i++)
            {
                picture_array[i] = picture_array[i + 1];
                frame_delays[i] = frame_delays[i + 1];
            }

            Drawable[] temp_array = new Drawable[picture_array.Length - 1];
            Array.Copy(picture_array, 0, temp_array, 0, picture_array.Length - 1);
            picture_array = temp_array;
            int[] temp_delays = new int[picture_array.Length];
            Array.Copy(frame_delays, 0, temp_delays, 0, picture_array.Length);
            frame_delays = temp_delays;
            if (frame != DEAD && frame > picture_array.Length - 1)
            {
                frame = picture_array.Length - 1;
            }
            reset();
        }

        public virtual Actor NextActor
        {
            get
            {
                return this.next_actor;
            }
            set
            {
                this.next_actor = value;
            }
        }

        #endregion

        #region INTERNAL_METHODS
        /// <summary>
        /// Forces the Actor to update to its next state, regardless of the
        /// global update counter.
        /// </summary>
        public virtual bool forceUpdate()
        {

            // Zeroing the global counter and passing a random stamp gets past both early-return
            // guards in update. The counter is put back afterward.
            int counter = Movie.update_counter;
            Movie.update_counter = 0;

            bool results = update(Movie.randRange(int.MaxValue));

            Movie.update_counter = counter;

            return results;
        }

        /// <summary>
        /// A frame_rate of zero or less is used as a step size. For example, a frame_rate of -2
        /// advances two frames per update.
        /// </summary>
        private void IncFrame()
        {
	        if(frame_rate > 0)
		        frame++;
	        else
		        frame += 0-frame_rate;
        }

        void DecFrame()
        {
	        if(frame_rate > 0)
		        frame--;
	        else
		        frame += frame_rate;
        }



        public void SetFrameDelay(int frame, int amount)
        {
        frame_delays[frame] = amount;
        }

        /// <summary>
        /// Advances the animation at most once per time_stamp. Returns false only when the actor
        /// has become DEAD.
        /// </summary>
        internal bool update(int time_stamp)
        {
            if (debug)
            {
                MEAT.Platform.Debug("Updating " + this + " bounces: " + bounce_count + " max: " + max_sequences);
            }

            if (Movie.update_counter != 0 || last_updated == time_stamp)
            {
                if (debug)
                {
                    MEAT.Platform.Debug("XXX");
                }
                return last_update_result;
            }

	
            last_updated = time_stamp;


            if (frame == DEAD)
            {
                if (debug)
                {
                    MEAT.Platform.Debug("XXX");
                }
                last_update_result = false;
                return false;
            }

            if (frozen)
            {
                last_update_result = true;
                return true;
            }

            // A positive per-frame delay overrides frame_rate. For example, a delay of 3 holds the
            // frame for 3 updates.
            if (frame_delays != null && frame_delays[frame] > 0)
            {
                if (++updates < frame_delays[frame])
                {
                    return true;
                }
            }
            else
            {
                // When frame_rate is 0 or less, the actor advances on every update.
                if (++updates < frame_rate && frame_rate > 0)
                {
                    last_update_result = true;
                    return true;
                }
            }

            updates = 0;

            // fl is the last playable frame: last_frame if it is set, otherwise the final index.
            int fl;
            if(last_frame >= 0)
            {
                fl = this.last_frame;
            }
            else
            {
                fl = picture_array.Length - 1;
            }
        
            switch (mode)
            {
	            case LOOP:
		            IncFrame();
        		
		            if (frame > fl) 
		            {
				        frame = first_frame;
				        // The pass count only rises when the animation wraps. With
				        // Actions.Continue the actor dies; otherwise it freezes on fl.
				        if(++bounce_count >= max_sequences && max_sequences != 0xFFFF)
				        {
					        if(action == Actions.Continue)
					        {
						        frame = DEAD;
                                if (debug)
                                {
                                    MEAT.Platform.Debug("XXX");
                                }
						        last_update_result = false;
						        return false;
					        }
					        else
					        {
						        freeze();
						        frame = fl;
					        }
				        }
		            }
            		
		            break;
            		
	            case BOUNCE:
		            switch(direction)
		            {
			            case FORWARD:
				            if(frame >= fl) 
				            {
					            // Turns around on fl - 1 so the end frame isn't shown twice. The
					            // value is clamped at 0 for single-frame actors.
					            frame = fl-1 >= 0 ? fl-1 : 0;
					            direction = BACKWARD;
				            }
				            else
				            {
    					
					            IncFrame();
				            }
				            break;
        				
			            case BACKWARD:
				            if (frame <= first_frame) 
				            {
				                // Starts the forward pass at first_frame + 1. Only the backward
				                // leg counts as a finished bounce.
				                frame = fl+1 >= first_frame+2 ? first_frame+1 : first_frame;
					            direction = FORWARD;
					            if(++bounce_count >= max_sequences && max_sequences != 0xFFFF)
					            {
					                if(action == Actions.Continue)
					                {
						                frame = DEAD;
                                        if (debug)
                                        {
                                            MEAT.Platform.Debug("XXX");
                                        }
						                last_update_result = false;
						                return false;
					                }
					                else
					                {
						                freeze();
						                frame = first_frame;
					                }
					            }
				            }
				            else
				            {
					            DecFrame();
				            }
				            break;
		            }
		            break;
            		
	            case SEQUENCE:
				            // The Sequence setter starts sequence at -1, so the first update shows
				            // element 0.
				            sequence++;
				            if (sequence >= sequence_array.Length) 
				            {
					            sequence = 0;
					
					            if(++bounce_count >= max_sequences && max_sequences != 0xFFFF)
					            {
					                if(action == Actions.Continue)
					                {
						                frame = DEAD;
                                        if (debug)
                                        {
                                            MEAT.Platform.Debug("XXX");
                                        }
						                last_update_result = false;
						                return false;
						            }
						            else
						            {
						                freeze();
						                // When frozen, the actor holds the final sequence element.
						                sequence = sequence_array.Length-1;
						            }
					            }
				            }
            		
				            frame = sequence_array[sequence];
				            break;
            		
	            case RANDOM_LOOPED:
        		
		            if(frames_random == null)
		            {
		                InitRandomFrames();
		            }
        		
				            // An empty bag marks the end of one random pass. A frozen actor stops
				            // here and keeps its last frame.
				            if(frames_random.Count == 0)
				            {
					            if(++bounce_count >= max_sequences && max_sequences != 0xFFFF)
					            {
					                if(action == Actions.Continue)
					                {
						                frame = DEAD;
                                        if (debug)
                                        {
                                            MEAT.Platform.Debug("XXX");
                                        }
						                last_update_result = false;
						                return false;
					                }
					                else
					                {
						                freeze();
						                last_update_result = true;
						                return true;
					                }
					            }
					            else
					            {
						            InitRandomFrames();
					            }
				            }
        				
				            // Drawing without replacement makes each frame appear exactly once per
				            // pass.
				            int index = Movie.randRange(frames_random.Count);
				            frame = frames_random[index];
				            frames_random.RemoveAt(index);
        				
        				
				            break;
            		
            		
	            case RANDOM: 
				            int old_frame = frame;
				            // Prevent,Random number generation and the skipping
				            // of frames
				            frame = (Movie.randRange(picture_array.Length-1)+old_frame+1)%picture_array.Length;
				            if(frame == old_frame)
				            {
					            frame = (old_frame+1) % picture_array.Length;
				            }
				            break;
            		
            		
            }
        	
        	last_update_result = true;
            // Ok to proceed in collision check.
            return true;
        }
        
      	/// <summary>
      	/// Appends every index. It is only called once the list is empty or missing, so there are
      	/// no duplicates.
      	/// </summary>
      	private void InitRandomFrames()
      	{
				            if(frames_random == null)
				            {
			            frames_random = new List<int>();
				            }
				            
				            for(int i = 0; i < picture_array.Length; i++)
				            {
					            frames_random.Add(i);
				            }
      	}

        /// <summary>
        /// Sets up a custom animation series.
        /// </summary>
        /// <param name="anim">           The array of images. </param>
        public virtual Drawable[] Anim
        {
            set
            {
                // Replacing the frame array resets the frame range. frame_delays is resized to
                // match, keeping the delays it already has.
                frame = 0;
                picture_array = value;
                if (value != null && (frame_delays == null || frame_delays.Length != value.Length))
                {
                    int[] new_delays = new int[value.Length];
                    if (frame_delays != null)
                    {
                        Array.Copy(frame_delays, 0, new_delays, 0, Math.Min(frame_delays.Length, value.Length));
                    }
                    frame_delays = new_delays;
                }
                first_frame = 0;
                last_frame = -1;
                reset();
            }
            get
            {
                return picture_array;
            }
        }

        /// <summary>
        /// Sets the maximum number of animation sequences per actor life.
        /// </summary>
        /// <param name="msq">The desired maximum number of sequences during the actors lifespan. The sequence
        ///               in this context refers to the entire animation sequence, not each individual change
        ///               in animation frame. E.g - playing through a list of 10 changing images once
        ///               counts as only 1 maximum sequence.
        ///      </param>
        public virtual int MaxSequences
        {
            set
            {
                max_sequences = value;
                bounce_count = 0;

                // A DEAD or out-of-range frame is rewound to 0 so that a new sequence limit can
                // play.
                if (frame > picture_array.Length - 1 || frame < 0)
                {
                    direction = FORWARD;
                    frame = 0;
                }

                if (picture_array.Length == 1)
                {
                    frozen = false;
                }
            }
        }

        /// <summary>
        /// Sets the animation sequence.
        /// </summary>
        /// <param name="seq">            An array of animation frames. This provides a way of using an <code>Actor</code> object
        ///                  as a lookup for constants to <code>Drawable</code> frames.
        /// <hr>
        /// @since MEAT 1.2
        /// </param>
        public virtual int[] Sequence
        {
            set
            {
                sequence_array = value;
                // Setting this switches mode to SEQUENCE and shows value[0] at once. An empty
                // array throws.
                sequence = -1;
                mode = SEQUENCE;
                frame = value[0];
            }
        }

        /// <summary>
        /// Sets the rate at which the actor is animated.
        /// </summary>
        /// <param name="rate">           The number of update cycles before the actor's animation will change. The default is
        ///                  1 update cycle.
        /// <hr>
        /// @since MEAT 1.2
        /// </param>
        public virtual int FrameRate
        {
            get { return frame_rate; }
            set
            {
                frame_rate = value;
            }
        }

        /// <summary>
        /// Sets the bounce starting direction.
        /// </summary>
        /// <param name="dir">            The direction. One of <code>FORWARD</code> or <code>BACKWARD</code>. </param>
        public virtual int Direction
        {
            set
            {
                direction = value;
            }
        }
        #endregion

        #region GET_VALUES_METHODS

        /// <summary>
        /// Checks freeze status.
        /// <para>
        /// Used in the <code>freeze()</code> method.
        /// </para>
        /// </summary>
        /// <returns> <code>true</code> if the animation sequence is frozen. </returns>
        public virtual bool Frozen
        {
            get
            {
                return frozen;
            }
        }

        public virtual MEATRectangle CollisionBounds
        {
            get
            {
                return collision_buffer;
            }
            set
            {
                // Copied by value, so the caller's rectangle stays its own.
                collision_buffer.CopyFrom(value);
            }
        }

        public virtual void setCollisionBounds()
        {
            clearBounds();
            calculateBounds();
            calculateCollisionBounds();
        }


        public void calculateCollisionBounds()
        {
            // Bounds are filled in only when width and height are both zero, so explicit collision
            // bounds survive a reset.
            if (collision_buffer[2] == 0 && collision_buffer[3] == 0)
            {
                MEATRectangle b = Bounds;
                collision_buffer.CopyFrom(b);
            }
        }

        /// <summary>
        /// Gets the overall size of the actor, combining the bounds of each of its drawables.
        /// </summary>
        public MEATRectangle Bounds
        {
            get
            {
                if (bounds == null)
                {
                    return null;
                }

                return bounds;
            }
            set
            {
                // Copies into the existing rectangle, which calculateBounds has already created.
                this.bounds.CopyFrom(value);
            }
        }

        /// <summary>
        /// Clears the cached <code>bounds()</code> value.
        /// </summary>
        public virtual void clearBounds()
        {
            calculateBounds();
        }

        /// <summary>
        /// Calculates the minimum enclosing bounding rectangle of all of the actors frames and returns it.
        /// </summary>
        /// <returns>     The bounding <code>Rectangle</code>. </returns>
        private void calculateBounds()
        {
            if (bounds == null)
            {
                bounds = new MEATRectangle();
            }

            if (picture_array == null || picture_array.Length == 0)
            {
                bounds[0] = 0;
                bounds[1] = 0;
                bounds[2] = 0;
                bounds[3] = 0;
                return;
            }

            //Calculate bounding box
            MEATRectangle bounds1 = picture_array[0].Bounds;
            // A first frame without bounds leaves the previous bounds in place.
            if (bounds1 == null)
            {
                return;
            }

            bounds.CopyFrom(bounds1);

            int j = 1;

            for (int i = 1; i < picture_array.Length; i++)
            {
                bounds1 = picture_array[i].Bounds;
                j++;

                // Grows the union box. A smaller x moves the left edge and keeps the right edge;
                // the next checks extend the right and bottom edges.
                if (bounds1[0] < bounds[0])
                {
                    bounds[2] += bounds[0] - bounds1[0];
                    bounds[0] = bounds1[0];
                }

                if (bounds1[1] < bounds[1])
                {
                    bounds[3] += bounds[1] - bounds1[1];
                    bounds[1] = bounds1[1];
                }

                if (bounds1[0] + bounds1[2] - bounds[0] > bounds[2])
                {
                    bounds[2] = bounds1[0] + bounds1[2] - bounds[0];
                }

                if (bounds1[1] + bounds1[3] - bounds[1] > bounds[3])
                {
                    bounds[3] = bounds1[1] + bounds1[3] - bounds[1];
                }
            }
        }
        /// <summary>
        /// Clears the object.
        /// </summary>
        public virtual void clear()
        {
            if(this == blank_actor)
            {
                return;
            }
            // Frames are nulled, but frame_delays and frame are kept.
            for (int i = 0; i < picture_array.Length; i++)
            {
                picture_array[i] = null;
            }
            picture_array = new Drawable[0];
            calculateBounds();
            reset();
        }

        /// <summary>
        /// Duplicates an actor in all respects.
        /// <para>
        /// Information on clone operator: <A href="http://www.javaworld.com/javaworld/jw-08-1998/jw-08-object.html">http://www.javaworld.com/javaworld/jw-08-1998/jw-08-object.html</A>
        /// </para>
        /// </summary>
        /// <returns>     A <code>Actor</code> object. </returns>
        public virtual Actor duplicate()
        {
            Actor new_copy = new Actor();
            this.CloneInto(new_copy);
            return new_copy;
        }

        private void CloneInto(Actor actor)
        {
            // frame_delays and the frame array are shared with the source, not copied, so editing
            // a frame changes both actors.
            actor.frame_delays = this.frame_delays;
            actor.Anim = this.picture_array;
            // Anim must be set before Frame and MaxSequences, because their setters check against
            // picture_array.
            actor.FrameRate = this.frame_rate;
            actor.Mode = this.mode;
            actor.MaxSequences = this.max_sequences;
            actor.NextActor = this.next_actor;
            actor.Frame = this.frame;
            actor.Scale = this.Scale;
            actor.CollisionBounds = this.CollisionBounds;
            actor.Action = this.action;
            actor.first_frame = this.first_frame;
            actor.last_frame = this.last_frame;
            actor.direction = this.direction;
            actor.visible = this.visible;
            actor.debug = this.debug;

            if (this.sequence_array != null)
            {
                // Sequence also sets mode and frame, overriding the values copied above.
                actor.Sequence = this.sequence_array;
            }

            if (this.frozen)
            {
                actor.freeze();
            }
            else
            {
                actor.thaw();
            }
        }

        /// <summary>
        /// Sets the scale of the actor, redefining the bounds.
        /// </summary>
        /// <param name="scale">      The new scale [1.0f = 100%] </param>
        public float Scale
        {
            get
            {
                return scale;
            }
            set
            {
                scale = value;
                // Bounds are rebuilt unscaled and the collision size is cleared so it is taken
                // again from the bounds. Both are then scaled once. Example: a 10x20 box at scale
                // 2 becomes 20x40. Explicit collision bounds are replaced.
                calculateBounds();
                collision_buffer[2] = 0;
                collision_buffer[3] = 0;
                calculateCollisionBounds();

                for (int i = 0; i < 4; i++)
                {
                    bounds[i] *= scale;
                    collision_buffer[i] *= scale;
                }
            }

        }

        public int Length
        {
            get
            {
                return Anim.Length;
            }
        }

        #endregion

        #region INTERFACE

        public static Actor Blank
        {
            get
            {
                return blank_actor;
            }
        }

        public Actions Action
        {
            get
            {
                return action;
            }
            set
            {
                action = value;
            }
        }

        #endregion

        /// <summary>
        /// Returns the pooled actor to its constructed defaults. picture_array becomes null, so
        /// frames must be set before drawing or updating.
        /// </summary>
        public void Initialize()
        {
            this.debug = false;
            this.collision_buffer[0] = 0;
            this.collision_buffer[1] = 0;
            this.collision_buffer[2] = 0;
            this.collision_buffer[3] = 0;
            this.check_collisions = true;
            this.frame = 0;
            this.last_frame = -1;
            this.first_frame = 0;
            this.sequence = 0;
            this.sequence_array = null;
            this.frozen = false;
            this.bounce_count = 0;
            this.frame_rate = 1;
            this.mode = LOOP;
            this.max_sequences = 0xFFFF;
            this.direction = FORWARD;
            this.updates = 0;
            this.visible = true;
            this.next_actor = null;
            this.scale = 1;
            this.picture_array = null;
            this.last_update_result = true;
            this.last_updated = 0;
            this.action = Actions.Continue;

            this.frames_random = null;
        }

        public void Release()
        {
            this.sequence_array = null;
            this.next_actor = null;
            this.picture_array = null;
            this.frames_random = null;
        }

        public bool PoolIsValid
        {
            get;
            set;
        }

        public bool PoolIsFree
        {
            get;
            set;
        }

        public bool PoolAutoRelease
        {
            get;
            set;
        }

        public void PoolRelease()
        {
            pool.Release(this);
        }

        private static ObjectPool<Actor> pool;
        public static void InitializePool(int capacity)
        {
            pool = new ObjectPool<Actor>("ACTOR", capacity);
        }

        /// <summary>
        /// Gets a pooled actor and clones the given actor into it. The frame arrays are shared with
        /// the source.
        /// </summary>
        public static Actor FromPool(Actor actor)
        {
            Actor result = pool.Get();
            result.PoolAutoRelease = true;
            actor.CloneInto(result);
            return result;
        }

        public static Actor FromPool()
        {
            Actor result = pool.Get();
            result.PoolAutoRelease = true;
            return result;
        }

        public static void PoolRelease(Actor actor)
        {
            // Release runs before auto-release is cleared. What the pool does with the flag is not
            // shown here.
            pool.Release(actor);
            actor.PoolAutoRelease = false;
        }
    }
}
