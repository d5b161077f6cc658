/*
 * Sprite is a pooled, positioned game object that pairs a location with an Actor that draws it,
 * optional Motion objects that move it, tweens for opacity, rotation, scale and tint, and a lazily
 * built CollisionBoundary. A scene drives it each frame through update (timers, motion, observer
 * and subclass hooks, actor frame advance, motion limits, rotation from movement),
 * checkCollisions, draw, and postupdate, which advances the tweens. Most state lives in the bit
 * set `flags` and in small byte and short arrays indexed by private constants. Death always passes
 * through observerSpriteDied, which clears ALIVE and the observer before notifying it. Once ALIVE
 * is clear, update, checkCollisions and draw return false.
 */
using System;
using com.alremex.util;
using com.alremex.meat.util;
/*****************************************************************
**	com.alremex.meat.Sprite
******************************************************************/

namespace com.alremex.meat
{
    public class Sprite : IPoolable
    {
        /// <summary>
        /// Indices into byte_properties: COUNT counts draws for flashing, FLASH_FREQ is the flash
        /// period, LAST_COLLISION is written by hadCollision, UPDATE_ID holds the last update time
        /// stamp and TIMER_ID the id handed to timerEvent.
        /// </summary>
        private const int COUNT = 2;
        private const int FLASH_FREQ = 3;
        private const int LAST_COLLISION = 4;
        private const int UPDATE_ID = 5;
        private const int TIMER_ID = 6;
        /// <summary>
        /// Indices into short_properties, a separate array from byte_properties, so SPRITE_ID
        /// sharing the value 2 with COUNT does not clash. DECAY and TIMER count down once per
        /// update only while positive.
        /// </summary>
        private const int DECAY = 0;
        private const int TIMER = 1;
        private const int SPRITE_ID = 2;
        /// <summary>
        /// The ID of a sprite that was never given one.
        /// </summary>
        public const short NO_ID = 0;
        private const int CENTER = 1613857;
        private const int LIMITS = 1613858;
        private const int BOUNDS = 1613859;
        private const int COLLISION_RECT = 1613860;

        /// <summary>
        /// Neighbour links. Invalid treats a sprite with both links null as not linked.
        /// </summary>
        public Sprite next, last;

        internal Actor actor;

        /// <summary>
        /// Either hm and vm or the unified motion is active. The HMotion and VMotion setters drop
        /// the unified motion, and the Motion setter releases and clears both single-axis motions.
        /// </summary>
        private com.alremex.meat.motion.Motion hm;
        private com.alremex.meat.motion.Motion vm;
        private com.alremex.meat.motion.Motion motion;
        /// <summary>
        /// Holds left, top, right, bottom in that order. update kills the sprite once its Bounds
        /// lie wholly outside them, but only while CHECK_MOTION_LIMITS is set.
        /// </summary>
        private int[] motion_limits;
        /// <summary>
        /// Bit masks for `flags`. FLAG_ONE shares its bit with USER_1 and FLAG_TWO with USER_2, so
        /// setting either name of a pair sets both.
        /// </summary>
        public const int FLASH_STATE = 1;
        public const int SHOW_COLLISION_BOUNDS = 16;
        public const int SHOW_CENTRE = 4;
        public const int SHOW_BOUNDS = 8;
        public const int SHOW_COLLISION_RECT = 32;
        public const int ALIVE = 64;
        public const int DRAW_EXTRAS = 128;
        public const int CHECK_COLLISIONS = 256;
        public const int USER_1 = 512;
        public const int UPDATE = 1024;
        public const int ONSTAGE = 2048;
        public const int VISIBLE = 4096;
        public const int FLAG_SEVEN = 8192;
        public const int CHECK_MOTION_LIMITS = 16384;
        public const int USER_2 = 32768;
        public const int UPDATE_HMOTION = 65536;
        public const int UPDATE_VMOTION = 131072;
        public const int FLAG_ONE = 512;
        public const int FLAG_TWO = 32768;
        public const int FLAG_THREE = 262144;
        public const int FLAG_FOUR = 524288;
        public const int FLAG_FIVE = 1048576;
        public const int FLAG_SIX = 2097152;
        /// <summary>
        /// Grown on demand by setProperty. It is null until the first write.
        /// </summary>
        private int[] properties;
        public const int PROPERTY_ONE = 0;
        public const int PROPERTY_TWO = 1;
        public const int PROPERTY_THREE = 2;
        public Object partner;
        /// <summary>
        /// Receives timer, update, collision, pointer, actor-change and death callbacks. It is set
        /// to null as soon as the sprite dies.
        /// </summary>
        public SpriteObserver observer;

        internal Tween tween_opacity;
        public const int ROTATION_CLOCKFACE = 0;
        public const int ROTATION_LEFTRIGHT = 1;

        /// <summary>
        /// When true, update derives rotation from the last move, using rotation_type to pick the
        /// mapping.
        /// </summary>
        private bool set_rotation_by_movement;
        private int rotation_type;
        private float rotation;
        internal Tween tween_rotation;
        internal Tween tween_scale_x;
        internal Tween tween_scale_y;

        private bool flip_horizontal;
        private bool flip_vertical;

        private MEATColor tint;
        internal ColorTween tween_color;

        /// <summary>
        /// Built from the actor on first use unless assigned directly. collision_boundary_set marks
        /// an assigned boundary so that changing the actor does not overwrite it.
        /// </summary>
        protected CollisionBoundary collision_boundary;
        private bool collision_boundary_set;

        /// <summary>
        /// Drag state. The pointer offset is the pointer position minus the rounded location when
        /// the drag starts.
        /// </summary>
        private bool draggable;
        private int pointer_offset_x;
        private int pointer_offset_y;
        private bool being_dragged;

        /// <summary>
        /// Stores the offset negated. transform_offset_transformed holds it rotated and scaled, and
        /// calculate_transform_offset marks that copy as stale.
        /// </summary>
        private float[] transform_offset;
        private MEATVector transform_offset_transformed;
        private bool calculate_transform_offset;

        /// <summary>
        /// Collision edges as they were at the start of the last update. They are captured only
        /// while record_old_collision_bounds is true.
        /// </summary>
        private float old_c_left;
        private float old_c_right;
        private float old_c_top;
        private float old_c_bottom;

        private string stacktrace;
        private string log;

        /// <summary>
        /// When true, the next CollisionBoundary read reloads the boundary from the actor.
        /// </summary>
        private bool reset_collision_bounds;
        private bool record_old_collision_bounds;

        /// <summary>
        /// Grows the array to exactly index + 1, copying the old slots. For example, on a fresh
        /// sprite setProperty(5, 7) makes a 3-slot array, grows it to 6 slots and stores 7 at index
        /// 5. Slots 0 to 4 then read 0, not -1.
        /// </summary>
        public void setProperty(int index, int value)
        {
            if (properties == null) {
                properties = new int[3];
            }
            if (index >= properties.Length) {
                int[] newArray = new int[index + 1];
                Array.Copy(properties, 0, newArray, 0, properties.Length);
                properties = newArray;
            }
            properties[index] = value;
        }

        public void Log(String s)
        {

        }

        public void Log(bool on)
        {

        }
        public String PrintLog {
            get {
                return log;
            }
        }

        /// <summary>
        /// Returns -1 only when the array is missing or the index is past its end. A slot inside
        /// the array that was never written reads 0.
        /// </summary>
        public int getProperty(int index)
        {
            if ((properties == null) || index >= properties.Length) {
                return -1;
            }
            return properties[index];
        }

        /// <summary>
        /// Each shorter constructor forwards to the three-argument one, defaulting to the origin
        /// and Actor.blank_actor.
        /// </summary>
        public Sprite()
            : this(0.0f, 0.0f, Actor.blank_actor)
        {
        }

        public Sprite(Actor actor)
            : this(0.0f, 0.0f, actor)
        {
        }

        public Sprite(float h, float v)
            : this(h, v, Actor.blank_actor)
        {
        }

        /// <summary>
        /// Fixed-size scratch arrays addressed by the index constants above. Some slots are not
        /// named by any constant.
        /// </summary>
        private byte[] byte_properties = new byte[7];
        private short[] short_properties = new short[3];
        public readonly float[] loc = new float[2];
        /// <summary>
        /// float.MinValue marks "no previous position yet". checkCollisions tests for it before the
        /// first real recording.
        /// </summary>
        public readonly float[] old_loc = new float[] { float.MinValue, float.MinValue };
        public int channel = int.MaxValue;
        /// <summary>
        /// New sprites start alive, shown, updating both motion axes, checking collisions and
        /// taking pointer events. Initialize restores this same mask.
        /// </summary>
        internal int flags = (FLASH_STATE | ALIVE | CHECK_COLLISIONS | UPDATE | VISIBLE | UPDATE_HMOTION | UPDATE_VMOTION | FLAG_DO_POINTER_EVENTS);
        private float opacity = 1;
        private float scale_x = 1;
        private float scale_y = 1;
        /// <summary>
        /// Reused by MovementVector and by rotation-from-movement, so a caller keeping the returned
        /// vector sees it change later.
        /// </summary>
        private MEATVector movement_vector = new MEATVector();
        private MEATColor scratch_color = new MEATColor();
        private int[] last_limits_calculated_at = new int[2];
        /// <summary>
        /// The single rectangle returned by Bounds. Its contents change on later reads, so copy it
        /// to keep a value.
        /// </summary>
        internal MEATRectangle scratch_bounds = new MEATRectangle(0, 0, 0, 0);
        /// <summary>
        /// Cache keys for Bounds. Starting at float.MinValue forces the first read to compute both
        /// axes.
        /// </summary>
        private float last_bounds_calculated_at_x = float.MinValue;
        private float last_bounds_calculated_at_y = float.MinValue;
        private float last_bounds_calculated_at_scalex = float.MinValue;
        private float last_bounds_calculated_at_scaley = float.MinValue;
        /// <summary>
        /// Pointer flags sit above the const masks, at bits 22 and 23, so they overlap none of
        /// them.
        /// </summary>
        public static readonly int FLAG_DO_POINTER_EVENTS = 4194304;
        public static readonly int FLAG_POINTER_OVER = 8388608;

        /// <summary>
        /// Marking the collision bounds for reset means the first CollisionBoundary read builds a
        /// boundary from the given actor.
        /// </summary>
        public Sprite(float h, float v, Actor a)
        {
            loc[0] = h;
            loc[1] = v;
            actor = a;
            hm = null;
            vm = null;
            AutoReleaseActor = true;
            AutoReleaseMotion = true;
            reset_collision_bounds = true;
        }

        /// <summary>
        /// The setter compares the old and new actors' collision rectangles and reloads the
        /// boundary only if they differ and it was not assigned directly. The previous actor is
        /// returned to its pool last, after its bounds have been read and the observer told of the
        /// change.
        /// </summary>
        virtual public Actor Actor {
            get {
                return actor;
            }
            set {
                Actor previous_actor = actor;
                actor = value;
                if (!collision_boundary_set) {
                    if ((previous_actor.CollisionBounds.X != actor.CollisionBounds.X) || (previous_actor.CollisionBounds.Y != actor.CollisionBounds.Y) || (previous_actor.CollisionBounds.Width != actor.CollisionBounds.Width) || (previous_actor.CollisionBounds.Height != actor.CollisionBounds.Height)) {
                        reset_collision_bounds = true;
                    }
                }
                if (observer != null) {
                    observer.spriteChangedActor(this, value);
                }
                if (previous_actor.PoolAutoRelease) {
                    Actor.PoolRelease(previous_actor);
                }
            }
        }
        
        /// <summary>
        /// Asks the actor to recompute its collision rectangle, then copies it into the existing
        /// boundary or creates one on first use. It then clears the reset mark.
        /// </summary>
        public void GetCollisionBoundsFromActor()
        {
            actor.calculateCollisionBounds();
            if (collision_boundary == null) {
                collision_boundary = CollisionBoundary.FromRect(actor.CollisionBounds);
            }
            else {
                collision_boundary.CopyFromRect(actor.CollisionBounds);
            }
            reset_collision_bounds = false;
        }

        /// <summary>
        /// flag may combine several bits. All of them are set or cleared together.
        /// </summary>
        virtual public void setFlag(int flag, bool state)
        {
            if (state) {
                flags |= flag;
            }
            else {
                flags &= ~flag;
            }
        }

        /// <summary>
        /// True if any bit of the mask is set, so passing a combined mask does not test that all of
        /// its bits are set.
        /// </summary>
        virtual public bool getFlag(int flag)
        {
            return ((flags & flag) > 0);
        }

        public bool IsAlive {
            get {
                return getFlag(ALIVE);
            }
        }
        
        /// <summary>
        /// Each NextValue read is made only for its effect on the tween. The value is discarded.
        /// Tweens therefore advance once per postupdate, not per draw.
        /// </summary>
        private void UpdateTweens()
        {
            if (tween_opacity != null) {
                double temp = tween_opacity.NextValue;
            }
            if (tween_rotation != null) {
                double temp = tween_rotation.NextValue;
            }
            if (tween_scale_x != null) {
                double temp = tween_scale_x.NextValue;
            }
            if (tween_scale_y != null) {
                double temp = tween_scale_y.NextValue;
            }
            if (tween_color != null) {
                tween_color.Update();
            }
        }

        /// <summary>
        /// Visibility here is governed by FLASH_STATE, which hide clears, and not by VISIBLE. Dead
        /// sprites draw nothing and return false.
        /// </summary>
        virtual public bool draw(float h, float v, Graphics g)
        {
            bool success = true;
            if ((flags & ALIVE) == 0) {
                return false;
            }
            // Flashing toggles FLASH_STATE every FLASH_FREQ draws. With a period of 3 starting
            // from a count of 0, draw 3 hides the sprite and draw 6 shows it again. COUNT is a
            // byte and wraps after 255.
            if (byte_properties[FLASH_FREQ] > 0) {
                byte_properties[COUNT]++;
                if (byte_properties[COUNT] % byte_properties[FLASH_FREQ] == 0) {
                    if ((flags & FLASH_STATE) > 0) {
                        flags = flags & ~(FLASH_STATE);
                    }
                    else {
                        flags |= (FLASH_STATE);
                    }
                }
            }
            if ((flags & FLASH_STATE) > 0) {
                g.Opacity = tween_opacity == null ? opacity : (float)tween_opacity.CurrentValue;
                g.Rotation = tween_rotation == null ? rotation : (float)tween_rotation.CurrentValue;
                // The final scale is the sprite scale, tweened or fixed, times the actor's own
                // scale. For example, scale_x 2 with actor scale 0.5 gives 1, and flipping forces
                // the result negative, giving -1.
                float x = tween_scale_x == null ? scale_x * actor.Scale : (float)tween_scale_x.CurrentValue * actor.Scale;
                float y = tween_scale_y == null ? scale_y * actor.Scale : (float)tween_scale_y.CurrentValue * actor.Scale;
                if (flip_horizontal) {
                    x = 0 - Math.Abs(x);
                }
                if (flip_vertical) {
                    y = 0 - Math.Abs(y);
                }
                g.ScaleX = x;
                g.ScaleY = y;
                // Any active tween can change rotation or scale every frame, so the transformed
                // offset is marked stale whenever one exists.
                if ((tween_opacity != null) || (tween_rotation != null) || (tween_scale_x != null) || (tween_scale_y != null)) {
                    calculate_transform_offset = true;
                }
                if (tween_color != null) {
                    scratch_color.RedValue = tween_color.CurrentRedValue;
                    scratch_color.GreenValue = tween_color.CurrentGreenValue;
                    scratch_color.BlueValue = tween_color.CurrentBlueValue;
                    g.Tint = scratch_color;
                }
                else {
                    g.Tint = tint;
                }
                // Graphics state is set just before drawing and restored to neutral values
                // afterwards, so the debug extras below draw untransformed.
                success = drawToScreen(loc[0] + h, loc[1] + v, g);
                if (!success) {
                    return false;
                }
                g.Opacity = 1;
                g.Rotation = 0;
                g.ScaleX = 1;
                g.ScaleY = 1;
                g.Tint = null;
                // Debug overlays need DRAW_EXTRAS plus their own flag. SHOW_CENTRE draws a 3×3 box
                // on the location and also outlines the bounds.
                if ((flags & DRAW_EXTRAS) > 0) {
                    if ((flags & SHOW_CENTRE) > 0) {
                        g.SetColor(MEATColor.Green);
                        g.DrawRect((int)Math.Round(loc[0] + h - 1), (int)Math.Round(loc[1] + v - 1), 3, 3);
                        g.DrawRect((int)Math.Round(Left + h), (int)Math.Round(Top + v), (int)Math.Round(Bounds[2]), (int)Math.Round(Bounds[3]));
                    }
                    if ((flags & SHOW_COLLISION_BOUNDS) > 0) {
                        g.SetColor(MEATColor.Yellow);
                        CollisionBoundary.Draw(g, Movie.Round(h), Movie.Round(v));
                    }
                    if ((flags & SHOW_COLLISION_RECT) > 0) {
                        g.SetColor(MEATColor.Magenta);
                        MEATRectangle b = CollisionBoundary.BoundingBox;
                        g.DrawRect((int)Math.Round(b[0] + h), (int)Math.Round(b[1] + v), (int)Math.Round(b[2]), (int)Math.Round(b[3]));
                    }
                    if ((flags & SHOW_BOUNDS) > 0) {
                        g.SetColor(MEATColor.Blue);
                        g.DrawRect((int)Math.Round(Bounds[0] + h), (int)Math.Round(Bounds[1] + v), (int)Math.Round(Bounds[2]), (int)Math.Round(Bounds[3]));
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Shifts the draw position by the rotated and scaled transform offset. If the actor fails
        /// to draw, die runs through the short-circuit, and because die returns false the result
        /// still reports failure.
        /// </summary>
        virtual public bool drawToScreen(float h, float v, Graphics g)
        {
            if (transform_offset != null) {
                h += TransformOffsetXTransformed;
                v += TransformOffsetYTransformed;
            }
            bool success = actor.draw(g, h, v);
            return (success || die());
        }

        public String StackTrace {
            get {
                return stacktrace;
            }
        }

        virtual public void debugStackTrace()
        {
            
        }

        /// <summary>
        /// Passes the given id to update, which stores it as the time stamp.
        /// </summary>
        virtual public bool forceUpdate(byte update_id)
        {
            return update(update_id);
        }

        /// <summary>
        /// Resets only the horizontal previous position, and the left and right edges if tracking
        /// is on. ResetPreviousPositionV is its vertical counterpart.
        /// </summary>
        public void ResetPreviousPositionH()
        {
            old_loc[0] = loc[0];
            if (record_old_collision_bounds) {
                old_c_left = CLeft;
                old_c_right = CRight;
            }
        }

        public void ResetPreviousPositionV()
        {
            old_loc[1] = loc[1];
            if (record_old_collision_bounds) {
                old_c_top = CTop;
                old_c_bottom = CBottom;
            }
        }

        public void ResetPreviousPosition()
        {
            RecordPreviousPosition();
            RecordPreviousCollisionBounds();
        }

        private void RecordPreviousCollisionBounds()
        {
            if (record_old_collision_bounds) {
                old_c_left = CLeft;
                old_c_right = CRight;
                old_c_top = CTop;
                old_c_bottom = CBottom;
            }
        }

        private void RecordPreviousPosition()
        {
            old_loc[0] = loc[0];
            old_loc[1] = loc[1];
        }
                
        /// <summary>
        /// The time stamp is stored even for a dead sprite. The previous position and edges are
        /// captured before any motion runs, so old_loc is the start-of-frame position used by
        /// MovementVector and the LastC* properties.
        /// </summary>
        virtual internal bool update(byte time_stamp)
        {
            byte_properties[UPDATE_ID] = time_stamp;
            if ((flags & ALIVE) == 0) {
                return false;
            }

            RecordPreviousCollisionBounds();
            RecordPreviousPosition();

            // Values of 0 or less mean no decay. decay(3) gives 2, 1, then 0 on the third update,
            // which kills the sprite.
            if (short_properties[DECAY] > 0) {
                if (--short_properties[DECAY] <= 0) {
                    return die();
                }
            }
            // Fires once when the count reaches 0, first to the subclass and then to the observer.
            // The count then stays at 0, so the timer does not repeat.
            if (short_properties[TIMER] > 0) {
                if (--short_properties[TIMER] <= 0) {
                    timerEvent(byte_properties[TIMER_ID]);
                    if (observer != null) {
                        observer.timerEvent(this, byte_properties[TIMER_ID]);
                    }
                }
            }
            // Each single-axis motion runs only while its UPDATE_*MOTION flag is set. The unified
            // motion is not gated by a flag.
            if ((hm != null) && ((flags & UPDATE_HMOTION) > 0)) {
                hm.Update();
            }
            if ((vm != null) && ((flags & UPDATE_VMOTION) > 0)) {
                vm.Update();
            }
            if (this.motion != null) {
                this.motion.Update();
            }
            // The observer and then the subclass update hook can each end the sprite by returning
            // false.
            if (observer != null) {
                if (!observer.update(this)) {
                    return die();
                }
            }
            if (!update()) {
                return die();
            }
            // When a non-frozen actor finishes, the sprite moves to the chained next actor through
            // the Actor property, so the usual release and notification apply. With no next actor,
            // the sprite dies.
            if (!actor.frozen) {
                if (!actor.update(time_stamp)) {
                    Actor next_frame = actor.next_actor;
                    if (next_frame != null) {
                        next_frame.replay();
                        this.Actor = next_frame;
                    }
                    else {
                        return die();
                    }
                }
            }
            // The sprite dies only when wholly outside the limits. With limits (0, 0, 640, 480),
            // bounds at x -50 and width 40 give Right -10, which is less than 0, so the sprite
            // dies.
            if (motion_limits != null) {
                if (getFlag(CHECK_MOTION_LIMITS)) {
                    if ((Right < motion_limits[0]) || (Left > motion_limits[2])) {
                        return die();
                    }
                    if ((Bottom < motion_limits[1]) || (Top > motion_limits[3])) {
                        return die();
                    }
                }
            }
            // LEFTRIGHT shifts the angle by -90. Results in [-90, 90] are used as they are. Others
            // flip the sprite horizontally and shift a further -180, so an angle of 270 becomes
            // 180, then 0 with the flip set. A rotation_type other than these two leaves rotation
            // unchanged.
            if (set_rotation_by_movement) {
                calculate_transform_offset = true;
                movement_vector.MoveOrigin(old_loc[0], old_loc[1]);
                movement_vector.MoveEndPoint(loc[0], loc[1]);
                switch (rotation_type) {
                case ROTATION_CLOCKFACE:
                    rotation = movement_vector.Angle;
                    break;
                case ROTATION_LEFTRIGHT:
                    float r = movement_vector.Angle;
                    r -= 90;
                    if ((r >= -90) && (r <= 90)) {
                        FlipHorizontal = false;
                        rotation = r;
                    }
                    else {
                        FlipHorizontal = true;
                        r -= 180;
                        rotation = r;
                    }
                    break;
                }
            }
            return true;
        }

        public int TimeStamp {
            get {
                return byte_properties[UPDATE_ID];
            }
        }

        /// <summary>
        /// Returning false in every case lets callers write `return die();` from methods where
        /// false means removed. The early exit stops a dead sprite from notifying twice.
        /// </summary>
        internal bool die()
        {
            if ((flags & ALIVE) == 0) {
                return false;
            }
            observerSpriteDied(observer);
            OnSpriteDied();
            return false;
        }

        /// <summary>
        /// Called after the observer has been notified of the death. It is not called by kill.
        /// </summary>
        virtual public void OnSpriteDied()
        {

        }

        /// <summary>
        /// Per-frame subclass hook. Returning false kills the sprite.
        /// </summary>
        virtual public bool update()
        {
            return true;
        }

        virtual public void postupdate()
        {
            UpdateTweens();
        }

        /// <summary>
        /// A null value only clears hm and releases nothing. An unsuitable motion throws before any
        /// state changes. Otherwise the unified motion is dropped, the new motion is bound to this
        /// sprite for the horizontal axis, and the replaced one is pooled if it auto-releases.
        /// </summary>
        public com.alremex.meat.motion.Motion HMotion {
            get {
                return hm;
            }
            set {
                com.alremex.meat.motion.Motion oldMotion = hm;
                if (value == null) {
                    hm = value;
                }
                else {
                    if ((value.SupportedDirections & Directions.Horizontal) == 0) {
                        throw new NotSupportedException(value + " does not support horizontal-only motion.");
                    }
                    this.motion = null;
                    hm = value;
                    hm.Initialize(this, Directions.Horizontal);
                    if (oldMotion != null) {
                        if (oldMotion.PoolAutoRelease) {
                            oldMotion.PoolRelease();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same steps as HMotion, for the vertical axis.
        /// </summary>
        virtual public com.alremex.meat.motion.Motion VMotion {
            get {
                return vm;
            }
            set {
                com.alremex.meat.motion.Motion oldMotion = vm;
                if (value == null) {
                    vm = value;
                }
                else {
                    if ((value.SupportedDirections & Directions.Vertical) == 0) {
                        throw new NotSupportedException(value + " does not support vertical-only motion.");
                    }
                    this.motion = null;
                    vm = value;
                    vm.Initialize(this, Directions.Vertical);
                    if (oldMotion != null) {
                        if (oldMotion.PoolAutoRelease) {
                            oldMotion.PoolRelease();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The value is rejected only when its supported directions share no bit with
        /// Directions.All. Installing it releases and clears both single-axis motions first, then
        /// binds it for all directions.
        /// </summary>
        virtual public com.alremex.meat.motion.Motion Motion {
            get {
                return this.motion;
            }
            set {
                com.alremex.meat.motion.Motion oldUnifiedMotion = this.motion;
                if (value == null) {
                    this.motion = value;
                }
                else {
                    if ((value.SupportedDirections & Directions.All) == 0) {
                        throw new NotSupportedException(value + " does not support unified horizontal/vertical motion.");
                    }
                    if (hm != null) {
                        if (hm.PoolAutoRelease) {
                            hm.PoolRelease();
                        }
                        hm = null;
                    }
                    if (vm != null) {
                        if (vm.PoolAutoRelease) {
                            vm.PoolRelease();
                        }
                        vm = null;
                    }
                    this.motion = value;
                    this.motion.Initialize(this, Directions.All);
                    if (oldUnifiedMotion != null) {
                        if (oldUnifiedMotion.PoolAutoRelease) {
                            oldUnifiedMotion.PoolRelease();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The collision edge setters keep the gap between the location and the edge. For example,
        /// with the box left at 90 and loc 100 the gap is -10, so setting CLeft to 50 moves loc to
        /// 60. Each read repositions the shared boundary through the CollisionBoundary getter.
        /// </summary>
        virtual public float CLeft {
            get {
                return CollisionBoundary.BoundingBox[0];
            }
            set {
                float diff = CollisionBoundary.BoundingBox[0] - loc[0];
                loc[0] = value - diff;
            }
        }

        virtual public float CRight {
            get {
                return CollisionBoundary.BoundingBox[0] + CollisionBoundary.BoundingBox[2];
            }
            set {
                float diff = CollisionBoundary.BoundingBox[0] + CollisionBoundary.BoundingBox[2] - loc[0];
                loc[0] = value - diff;
            }
        }

        virtual public float CTop {
            get {
                return CollisionBoundary.BoundingBox[1];
            }
            set {
                float diff = CollisionBoundary.BoundingBox[1] - loc[1];
                loc[1] = value - diff;
            }
        }

        virtual public float CBottom {
            get {
                return CollisionBoundary.BoundingBox[1] + CollisionBoundary.BoundingBox[3];
            }
            set {
                float diff = CollisionBoundary.BoundingBox[1] + CollisionBoundary.BoundingBox[3] - loc[1];
                loc[1] = value - diff;
            }
        }

        /// <summary>
        /// Visual edges from Bounds. The setters move loc the same way the collision edge setters
        /// do.
        /// </summary>
        virtual public float Left {
            get {
                return Bounds[0];
            }
            set {
                float diff = Bounds[0] - loc[0];
                loc[0] = value - diff;
            }
        }

        virtual public float Right {
            get {
                MEATRectangle b = Bounds;
                return b[0] + b[2];
            }
            set {
                MEATRectangle b = Bounds;
                float diff = b[0] + b[2] - loc[0];
                loc[0] = value - diff;
            }
        }

        virtual public float Top {
            get {
                return Bounds[1];
            }
            set {
                float diff = Bounds[1] - loc[1];
                loc[1] = value - diff;
            }
        }

        virtual public float Bottom {
            get {
                MEATRectangle b = Bounds;
                return b[1] + b[3];
            }
            set {
                MEATRectangle b = Bounds;
                float diff = b[1] + b[3] - loc[1];
                loc[1] = value - diff;
            }
        }

        /// <summary>
        /// Calling this also turns limit checking on. The argument order matches the indices update
        /// reads.
        /// </summary>
        virtual public void setMotionLimits(int left, int top, int right, int bottom)
        {
            if (motion_limits == null) {
                motion_limits = new int[4];
            }
            setFlag(CHECK_MOTION_LIMITS, true);
            motion_limits[0] = left;
            motion_limits[1] = top;
            motion_limits[2] = right;
            motion_limits[3] = bottom;
        }

        /// <summary>
        /// If no previous position was ever recorded, the current one is used, so the first
        /// movement is not measured from float.MinValue. The subclass check runs before the
        /// observer's, and false from either kills the sprite.
        /// </summary>
        virtual internal bool checkCollisions(byte timestamp)
        {
            if ((flags & ALIVE) == 0) {
                return false;
            }
            if (old_loc[0] == float.MinValue) {
                RecordPreviousPosition();
            }
            bool success = doCollisionDetection();
            if (success && observer != null) {
                success = observer.doCollisionDetection(this);
            }
            if (success) {
                return true;
            }
            return die();
        }

        virtual public bool doCollisionDetection()
        {
            return true;	/* return true to stay alive */
        }

        /// <summary>
        /// The observer reference and ALIVE are cleared before the callback. During spriteDied the
        /// sprite already reads as dead, and a nested die call returns at once.
        /// </summary>
        virtual internal void observerSpriteDied(SpriteObserver observer)
        {
            this.observer = null;
            flags &= ~ALIVE;
            if (observer != null) {
                observer.spriteDied(this);
            }
        }

        /// <summary>
        /// With no actor bounds, this falls back to the collision bounding box. Otherwise the
        /// actor's offsets are scaled by the absolute sprite scale and moved to loc. For example,
        /// actor bounds (-16, -16, 32, 32) at scale 2 and loc (100, 50) give (68, 18, 64, 64).
        /// </summary>
        virtual public MEATRectangle Bounds {
            get {
                MEATRectangle b = actor.Bounds;
                if (b == null) {
                    return CollisionBoundary.BoundingBox;
                }
                float sx = Math.Abs(ScaleX);
                float sy = Math.Abs(ScaleY);
                // An axis is recomputed only when these tests find its cache stale. Whenever a
                // transform offset exists, both axes are always rebuilt from the actor, because
                // the offset added below would otherwise pile up on each read.
                if ((loc[0] != last_bounds_calculated_at_x) || (sx != last_bounds_calculated_at_x) || (transform_offset != null)) {
                    scratch_bounds[0] = b[0];
                    scratch_bounds[2] = b[2];
                    if (sx != 1) {
                        scratch_bounds[0] *= Math.Abs(sx);
                        scratch_bounds[2] *= Math.Abs(sx);
                    }
                    scratch_bounds[0] += loc[0];
                    last_bounds_calculated_at_x = loc[0];
                    last_bounds_calculated_at_scalex = sx;
                }
                if ((loc[1] != last_bounds_calculated_at_y) || (sy != last_bounds_calculated_at_y) || (transform_offset != null)) {
                    scratch_bounds[1] = b[1];
                    scratch_bounds[3] = b[3];
                    if (sy != 1) {
                        scratch_bounds[1] *= Math.Abs(sy);
                        scratch_bounds[3] *= Math.Abs(sy);
                    }
                    scratch_bounds[1] += loc[1];
                    last_bounds_calculated_at_y = loc[1];
                    last_bounds_calculated_at_scaley = sy;
                }
                if (transform_offset != null) {
                    scratch_bounds[0] += TransformOffsetXTransformed;
                    scratch_bounds[1] += TransformOffsetYTransformed;
                }
                return scratch_bounds;
            }
            set {
            }
        }

        /// <summary>
        /// The first read turns tracking on and snapshots the current edges, so it returns the
        /// present edge. Later reads lag by one update. The other LastC* properties work the same
        /// way.
        /// </summary>
        public float LastCLeft {
            get {
                if (!record_old_collision_bounds) {
                    record_old_collision_bounds = true;
                    RecordPreviousCollisionBounds();
                }
                return old_c_left;
            }
        }

        public float LastCRight {
            get {
                if (!record_old_collision_bounds) {
                    record_old_collision_bounds = true;
                    RecordPreviousCollisionBounds();
                }
                return old_c_right;
            }
        }

        public float LastCTop {
            get {
                if (!record_old_collision_bounds) {
                    record_old_collision_bounds = true;
                    RecordPreviousCollisionBounds();
                }
                return old_c_top;
            }
        }

        public float LastCBottom {
            get {
                if (!record_old_collision_bounds) {
                    record_old_collision_bounds = true;
                    RecordPreviousCollisionBounds();
                }
                return old_c_bottom;
            }
        }

        /// <summary>
        /// Setting this also snapshots the edges, but only when turning tracking on, and always
        /// snapshots the position.
        /// </summary>
        public bool TrackPreviousCollisionBounds {
            get {
                return record_old_collision_bounds;
            }
            set {
                record_old_collision_bounds = value;
                RecordPreviousCollisionBounds();
                RecordPreviousPosition();
            }
        }

        /// <summary>
        /// Stores a caller-chosen byte tag for the last collision. This class never interprets it.
        /// </summary>
        public int lastCollision()
        {
            return byte_properties[LAST_COLLISION];
        }

        public void hadCollision(byte n)
        {
            byte_properties[LAST_COLLISION] = n;
        }

        /// <summary>
        /// Returns null unless both sprites are alive and checking collisions. Each boundary is
        /// given its owning sprite before the test. Reading CollisionBoundary also moves, rotates
        /// and scales each boundary to its sprite's current state.
        /// </summary>
        virtual public Collision CollidesWith(Sprite s)
        {
            if (((flags & ALIVE) == 0) || ((s.flags & ALIVE) == 0) || ((flags & CHECK_COLLISIONS) == 0) || ((s.flags & CHECK_COLLISIONS) == 0)) {
                return null;
            }
            CollisionBoundary.sprite = this;
            s.CollisionBoundary.sprite = s;
            return CollisionBoundary.CollidesWith(s.CollisionBoundary);
        }

        /// <summary>
        /// Same liveness and flag checks, but compares only the two bounding boxes.
        /// </summary>
        virtual public bool CollidesWithRect(Sprite s)
        {
            if (((flags & ALIVE) == 0) || ((s.flags & ALIVE) == 0) || ((flags & CHECK_COLLISIONS) == 0) || ((s.flags & CHECK_COLLISIONS) == 0)) {
                return false;
            }
            return CollisionBoundary.BoundingBox.Intersects(s.CollisionBoundary.BoundingBox);
        }

        /// <summary>
        /// Stops flashing and sets both the draw gate, FLASH_STATE, and VISIBLE.
        /// </summary>
        public void show()
        {
            flags |= FLASH_STATE;
            byte_properties[FLASH_FREQ] = 0;
            flags |= VISIBLE;
        }

        /// <summary>
        /// The period is cast to a byte, so flash(256) stores 0 and stops flashing instead.
        /// </summary>
        public void flash(int i)
        {
            byte_properties[COUNT] = 0;
            byte_properties[FLASH_FREQ] = (byte)i;
            flags |= FLASH_STATE;
        }

        virtual public int FlashFreq {
            get {
                return byte_properties[FLASH_FREQ];
            }
        }

        /// <summary>
        /// Clears FLASH_STATE, which stops draw, and VISIBLE, which only Invalid reads here.
        /// </summary>
        public void hide()
        {
            flags = flags & ~(FLASH_STATE);
            byte_properties[FLASH_FREQ] = 0;
            flags = flags & ~(VISIBLE);
        }

        /// <summary>
        /// Goes straight to observerSpriteDied, so OnSpriteDied is not called. It also sets UPDATE.
        /// </summary>
        virtual public void kill()
        {
            observerSpriteDied(observer);
            flags |= UPDATE;
        }

        /// <summary>
        /// Only sets ALIVE again. The observer cleared at death stays null.
        /// </summary>
        virtual public void resurrect()
        {
            flags |= ALIVE;
        }

        virtual public short ID {
            get {
                return short_properties[SPRITE_ID];
            }
            set {
                short_properties[SPRITE_ID] = value;
            }
        }

        virtual public int action(Sprite s)
        {
            return 0;
        }

        virtual public void keyDown(int k)
        {

        }

        virtual public void keyUp(int k)
        {

        }

        /// <summary>
        /// 0 is stored as 1, so decay(0) kills on the next update. Negative values never count
        /// down, so they disable decay.
        /// </summary>
        virtual public void decay(short frames)
        {
            if (frames == 0) {
                short_properties[DECAY] = 1;
            }
            else {
                short_properties[DECAY] = frames;
            }
        }

        virtual public int Decay {
            get {
                return short_properties[DECAY];
            }
        }

        /// <summary>
        /// The time is truncated to a short. A value of 0 or less means no timer.
        /// </summary>
        virtual public void setTimedEvent(int time, byte ID)
        {
            short_properties[TIMER] = (short)time;
            byte_properties[TIMER_ID] = ID;
        }

        /// <summary>
        /// The observer gets first refusal, and true from it consumes the event. Drag handling
        /// switches on pe.EventType, not on event_type. Type 4 starts a drag, types 2 and 16 move
        /// it, and type 1 moves and ends it. For example, with loc (100, 50) and the drag starting
        /// at (110, 60), a later pointer at (200, 100) puts loc at (190, 90).
        /// </summary>
        virtual public bool pointerEvent(PointerEvent pe, int event_type, int x, int y)
        {
            if (observer != null) {
                if (observer.pointerEvent(this, pe, event_type, x, y)) {
                    return true;
                }
            }
            if (draggable) {
                switch (pe.EventType) {
                    case 3:
                        break;
                    case 4:
                        being_dragged = true;
                        pointer_offset_x = x - Movie.Round(loc[0]);
                        pointer_offset_y = y - Movie.Round(loc[1]);
                        return true;
                    case 2:
                    case 16:
                        if (being_dragged) {
                            setFlag(FLAG_POINTER_OVER, true);
                            Drag(x, y);
                            return true;
                        }
                        break;
                    case 1:
                        if (being_dragged) {
                            Drag(x, y);
                            being_dragged = false;
                            return true;
                        }
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// Keeps the pointer at the same offset from the location it had when the drag began.
        /// </summary>
        private void Drag(int x, int y)
        {
            loc[0] = x - pointer_offset_x;
            loc[1] = y - pointer_offset_y;
        }

        /// <summary>
        /// Rotates the stored negated offset by the current rotation, then multiplies by the signed
        /// scales. Flips are not applied. Example: an offset set to 10 is stored as -10, and at
        /// rotation 0 with scale 2 becomes -20.
        /// </summary>
        private void CalculateTransformOffset()
        {
            transform_offset_transformed[0] = transform_offset[0];
            transform_offset_transformed[1] = transform_offset[1];
            transform_offset_transformed.Rotate(Rotation);
            transform_offset_transformed[0] *= ScaleX;
            transform_offset_transformed[1] *= ScaleY;
            calculate_transform_offset = false;
        }

        /// <summary>
        /// Stored negated, and negated again on read, so the getter returns the value that was set.
        /// The first write allocates both arrays, and the other axis starts at 0.
        /// </summary>
        public float TransformOffsetX {
            get {
                if (transform_offset == null) {
                    return 0;
                }
                return 0 - transform_offset[0];
            }
            set {
                if (transform_offset == null) {
                    transform_offset = new float[2];
                    transform_offset_transformed = new MEATVector();
                }
                transform_offset[0] = 0 - value;
                CalculateTransformOffset();
            }
        }

        public float TransformOffsetY {
            get {
                if (transform_offset == null) {
                    return 0;
                }
                return 0 - transform_offset[1];
            }
            set {
                if (transform_offset == null) {
                    transform_offset = new float[2];
                    transform_offset_transformed = new MEATVector();
                }
                transform_offset[1] = 0 - value;
                CalculateTransformOffset();
            }
        }

        /// <summary>
        /// Recomputes lazily when rotation, scale or tweens have marked the copy stale. Returns 0
        /// if no offset was ever set.
        /// </summary>
        public float TransformOffsetXTransformed {
            get {
                if (transform_offset == null) {
                    return 0;
                }
                if (calculate_transform_offset) {
                    CalculateTransformOffset();
                }
                return transform_offset_transformed[0];
            }
        }

        public float TransformOffsetYTransformed {
            get {
                if (transform_offset == null) {
                    return 0;
                }
                if (calculate_transform_offset) {
                    CalculateTransformOffset();
                }
                return transform_offset_transformed[1];
            }
        }

        /// <summary>
        /// Every read rebuilds the boundary from the actor if needed, then places it at loc plus
        /// any transformed offset. It copies in rotation and scale, negating a scale when that axis
        /// is flipped. All callers share and mutate this one object.
        /// </summary>
        virtual public CollisionBoundary CollisionBoundary {
            get {
                if (reset_collision_bounds) {
                    GetCollisionBoundsFromActor();
                }
                if (transform_offset == null) {
                    collision_boundary.SetLocation(loc[0], loc[1]);
                }
                else {
                    collision_boundary.SetLocation(loc[0] + TransformOffsetXTransformed, loc[1] + TransformOffsetYTransformed);
                }
                collision_boundary.Rotation = Rotation;
                collision_boundary.ScaleX = FlipHorizontal ? 0 - ScaleX : ScaleX;
                collision_boundary.ScaleY = FlipVertical ? 0 - ScaleY : ScaleY;
                return collision_boundary;
            }
            // An assigned boundary is kept when the actor changes, and it is not reloaded from the
            // actor.
            set {
                collision_boundary = value;
                collision_boundary_set = true;
                reset_collision_bounds = false;
            }
        }

        /// <summary>
        /// Write-only. True keeps the current boundary across actor changes. False lets the next
        /// actor with different collision bounds reload it.
        /// </summary>
        public bool MaintainCollisionBoundary {
            set {
                collision_boundary_set = value;
            }
        }

        public bool Draggable {
            get {
                return draggable;
            }
            set {
                draggable = value;
            }
        }

        /// <summary>
        /// Setting a fixed opacity cancels any tween, returning it to its pool if it auto-releases.
        /// The getter prefers the tween's current value.
        /// </summary>
        public float Opacity {
            get {
                if (tween_opacity != null) {
                    return (float)tween_opacity.CurrentValue;
                }
                return opacity;
            }
            set {
                if (tween_opacity != null) {
                    if (tween_opacity.PoolAutoRelease) {
                        tween_opacity.PoolRelease();
                    }
                }
                tween_opacity = null;
                opacity = value;
            }
        }

        /// <summary>
        /// The old tween is pooled only if it is a different instance. Passing null simply removes
        /// tweening.
        /// </summary>
        public void TweenOpacity(Tween tween)
        {
            if (tween_opacity != null) {
                if (tween_opacity != tween) {
                    if (tween_opacity.PoolAutoRelease) {
                        tween_opacity.PoolRelease();
                    }
                }
            }
            tween_opacity = tween;
        }

        /// <summary>
        /// A fixed rotation also switches off rotation-from-movement and marks the transform offset
        /// stale.
        /// </summary>
        public float Rotation {
            get {
                if (tween_rotation != null) {
                    return (float)tween_rotation.CurrentValue;
                }
                return rotation;
            }
            set {
                if (tween_rotation != null) {
                    if (tween_rotation.PoolAutoRelease) {
                        tween_rotation.PoolRelease();
                    }
                }
                tween_rotation = null;
                rotation = value;
                set_rotation_by_movement = false;
                calculate_transform_offset = true;
            }
        }

        /// <summary>
        /// Also switches off rotation-from-movement. The offset is marked stale by draw while any
        /// tween exists.
        /// </summary>
        public void TweenRotation(Tween tween)
        {
            if (tween_rotation != null) {
                if (tween_rotation != tween) {
                    if (tween_rotation.PoolAutoRelease) {
                        tween_rotation.PoolRelease();
                    }
                }
            }
            tween_rotation = tween;
            set_rotation_by_movement = false;
        }

        /// <summary>
        /// type should be ROTATION_CLOCKFACE or ROTATION_LEFTRIGHT. update ignores other values.
        /// Setting Rotation or calling TweenRotation turns this off again.
        /// </summary>
        public void SetRotationByMovement(int type)
        {
            set_rotation_by_movement = true;
            rotation_type = type;
        }

        /// <summary>
        /// The scale setters cancel and pool any tween, as Opacity does, and also mark the
        /// transform offset stale.
        /// </summary>
        public float ScaleX {
            get {
                if (tween_scale_x != null) {
                    return (float)tween_scale_x.CurrentValue;
                }
                return scale_x;
            }
            set {
                if (tween_scale_x != null) {
                    if (tween_scale_x.PoolAutoRelease) {
                        tween_scale_x.PoolRelease();
                    }
                }
                tween_scale_x = null;
                scale_x = value;
                calculate_transform_offset = true;
            }
        }

        public void TweenScaleX(Tween tween)
        {
            if (tween_scale_x != null) {
                if (tween_scale_x != tween) {
                    if (tween_scale_x.PoolAutoRelease) {
                        tween_scale_x.PoolRelease();
                    }
                }
            }
            tween_scale_x = tween;
        }

        public float ScaleY {
            get {
                if (tween_scale_y != null) {
                    return (float)tween_scale_y.CurrentValue;
                }
                return scale_y;
            }
            set {
                if (tween_scale_y != null) {
                    if (tween_scale_y.PoolAutoRelease) {
                        tween_scale_y.PoolRelease();
                    }
                }
                tween_scale_y = null;
                scale_y = value;
                calculate_transform_offset = true;
            }
        }

        public void TweenScaleY(Tween tween)
        {
            if (tween_scale_y != null) {
                if (tween_scale_y != tween) {
                    if (tween_scale_y.PoolAutoRelease) {
                        tween_scale_y.PoolRelease();
                    }
                }
            }
            tween_scale_y = tween;
        }

        public bool FlipHorizontal {
            get {
                return flip_horizontal;
            }
            set {
                flip_horizontal = value;
            }
        }

        public bool FlipVertical {
            get {
                return flip_vertical;
            }
            set {
                flip_vertical = value;
            }
        }

        /// <summary>
        /// While a colour tween runs, this returns the shared scratch_color filled with the tween's
        /// current channels. Its values change later.
        /// </summary>
        public MEATColor Tint {
            get {
                if (tween_color != null) {
                    scratch_color.RedValue = tween_color.CurrentRedValue;
                    scratch_color.GreenValue = tween_color.CurrentGreenValue;
                    scratch_color.BlueValue = tween_color.CurrentBlueValue;
                    return scratch_color;
                }
                return tint;
            }
            set {
                tint = value;
                tween_color = null;
            }
        }

        public void TweenColor(ColorTween tween)
        {
            tween_color = tween;
        }

        virtual public void timerEvent(byte id)
        {

        }

        virtual public void AddedToScene(Scene scene)
        {

        }

        /// <summary>
        /// Spans old_loc to loc in the shared vector. Before any position is recorded, its origin
        /// sits at float.MinValue.
        /// </summary>
        public MEATVector MovementVector {
            get {
                movement_vector.MoveOrigin(old_loc[0], old_loc[1]);
                movement_vector.MoveEndPoint(loc[0], loc[1]);
                return movement_vector;
            }
        }

        public void Release()
        {
            if (next != null || last != null) {
                MEAT.Platform.Debug("?");
            }
        }

        public bool AutoReleaseMotion { get; set; }

        public bool AutoReleaseActor { get; set; }

        /// <summary>
        /// Returns the actor, motions and tweens to their pools when they auto-release. The actor
        /// and motions are returned only when the matching AutoRelease switch is on. The
        /// single-axis motions are checked only if the unified motion was not released.
        /// </summary>
        public virtual void OnRemovedFromScene()
        {
            if (Actor.PoolAutoRelease && AutoReleaseActor) {
                Actor.PoolRelease(Actor);
            }
            if (Motion != null && Motion.PoolAutoRelease && AutoReleaseMotion) {
                Motion.PoolRelease();
            }
            else if (AutoReleaseMotion) {
                if (HMotion != null && HMotion.PoolAutoRelease) {
                    HMotion.PoolRelease();
                }
                if (VMotion != null && VMotion.PoolAutoRelease) {
                    VMotion.PoolRelease();
                }
            }
            if (tween_scale_x != null && tween_scale_x.PoolAutoRelease) {
                tween_scale_x.PoolRelease();
            }
            if (tween_scale_y != null && tween_scale_y.PoolAutoRelease) {
                tween_scale_y.PoolRelease();
            }            
            if (tween_opacity != null && tween_opacity.PoolAutoRelease) {
                tween_opacity.PoolRelease();
            }
            if (tween_rotation != null && tween_rotation.PoolAutoRelease) {
                tween_rotation.PoolRelease();
            }
        }

        /// <summary>
        /// True when drawing would show nothing or the sprite is unlinked. That covers being dead,
        /// flashed off, hidden, using the blank actor, fully transparent, or having no neighbours.
        /// </summary>
        public bool Invalid {
            get {
                if ((flags & ALIVE) == 0) {
                    return true;
                }
                if ((flags & FLASH_STATE) == 0) {
                    return true;
                }
                if ((flags & VISIBLE) == 0) {
                    return true;
                }
                if (actor == Actor.blank_actor) {
                    return true;
                }
                if (Opacity == 0) {
                    return true;
                }
                if (next == null && last == null) {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// DECAY and TIMER become -1, so both stay off. The limits array is kept but widened to the
        /// int extremes, and the flag reset also clears CHECK_MOTION_LIMITS. The boundary object is
        /// kept but marked for reload from the next actor.
        /// </summary>
        public void Initialize()
        {
            short_properties[SPRITE_ID] = 0;
            short_properties[DECAY] = -1;
            short_properties[TIMER] = -1;
            byte_properties[FLASH_FREQ] = 0;
            byte_properties[TIMER_ID] = 0;
            byte_properties[UPDATE_ID] = 0;
            next = null;
            last = null;
            actor = Actor.blank_actor;
            hm = null;
            vm = null;
            motion = null;
            if (motion_limits != null) {
                motion_limits[0] = int.MinValue;
                motion_limits[1] = int.MinValue;
                motion_limits[2] = int.MaxValue;
                motion_limits[3] = int.MaxValue;
            }
            loc[0] = 0;
            loc[1] = 0;
            old_loc[0] = float.MinValue;
            old_loc[1] = float.MinValue;
            channel = int.MaxValue;
            flags = (FLASH_STATE | ALIVE | CHECK_COLLISIONS | UPDATE | VISIBLE | UPDATE_HMOTION | UPDATE_VMOTION | FLAG_DO_POINTER_EVENTS);
            properties = null;
            partner = null;
            observer = null;
            opacity = 1;
            tween_opacity = null;
            set_rotation_by_movement = false;
            rotation_type = ROTATION_CLOCKFACE;
            rotation = 0;
            tween_rotation = null;
            scale_x = 1;
            tween_scale_x = null;
            scale_y = 1;
            tween_scale_y = null;
            flip_horizontal = false;
            flip_vertical = false;
            tint = null;
            tween_color = null;
            collision_boundary_set = false;
            draggable = false;
            pointer_offset_x = 0;
            pointer_offset_y = 0;
            being_dragged = false;
            movement_vector[0] = 0;
            movement_vector[1] = 0;
            transform_offset = null;
            transform_offset_transformed = null;
            calculate_transform_offset = false;
            old_c_left = float.MinValue;
            old_c_right = float.MinValue;
            old_c_top = float.MinValue;
            old_c_bottom = float.MinValue;
            stacktrace = null;
            reset_collision_bounds = true;
            record_old_collision_bounds = false;
        }

        #region IPoolable Members

        public bool PoolIsValid {
            get;set;
        }

        public bool PoolIsFree {
            get;set;
        }

        public bool PoolAutoRelease {
            get;set;
        }

        /// <summary>
        /// InitializePool must run before any FromPool call, since pool is null until then.
        /// </summary>
        static ObjectPool<Sprite> pool;
        public static void InitializePool(int capacity)
        {
            pool = new ObjectPool<Sprite>("SPRITE", capacity);
        }

        /// <summary>
        /// Both shorter overloads forward to FromPool(actor, x, y). Note the differing argument
        /// orders.
        /// </summary>
        public static Sprite FromPool(Actor actor)
        {
            return FromPool(actor, 0f, 0f);
        }

        public static Sprite FromPool(float x, float y, Actor actor)
        {
            return FromPool(actor, x, y);
        }

        /// <summary>
        /// Assigns the actor field directly, bypassing the Actor setter, so there is no observer
        /// callback, no pool release and no collision-bounds comparison. It marks the sprite for
        /// auto-release.
        /// </summary>
        public static Sprite FromPool(Actor actor, float x, float y)
        {
            Sprite p = pool.Get();
            p.actor = actor;
            p.loc[0] = x;
            p.loc[1] = y;
            p.PoolAutoRelease = true;
            return p;
        }

        public static void PoolRelease(Sprite sprite)
        {
            pool.Release(sprite);
        }

        #endregion

    }
}
