/*
 * Generates a sequence of values from start to stop over a fixed number of frames, one frame per
 * read of NextValue, using a pluggable easing function with the (t, b, c, d) signature that the
 * static methods below implement. NextValue steps current_frame by direction, and at an end it
 * applies the action: Reverse bounces back, Wrap jumps to the other end and Stop halts, with an
 * optional iteration limit and a per-cycle Acceleration. A stopping tween can hand over to
 * next_tween, and the chain head's proxy then points at the playing link so that reads on the head
 * are forwarded there. CurrentValue maps the frame through the easing function and caches the
 * result until the frame or a setting changes. Instances can also come from a static ObjectPool,
 * which InitializePool must create before FromPool is used.
 */
using System;
using com.alremex.util;
using com.alremex.meat.util;

namespace com.alremex.meat
{
    public class Tween : IPoolable
    {
        /// <summary>
        /// Endpoints of the tween; CurrentValue passes start as the base value and stop - start as
        /// the change to the algorithm.
        /// </summary>
        private double start;
        private double stop;

        /// <summary>
        /// When nonzero (set through AverageSpeed), the frame count is derived from the distance
        /// between start and stop. Duration's setter, which NextValue also calls at each end of a
        /// cycle, sets it back to 0.
        /// </summary>
        private double average_speed;

        /// <summary>
        /// Frame count, kept at 2 or more by the constructor, Duration and the speed calculation.
        /// Frames are 1-based, and current_frame is kept within 1..n_frames.
        /// </summary>
        private int n_frames;
        private int current_frame;
        /// <summary>
        /// int.MaxValue means unlimited, because NextValue only counts iterations when the limit is
        /// lower. Each arrival at an end under Reverse or Wrap counts as one.
        /// </summary>
        private int max_iterations;
        private int iterations;

        private TweenAlgorithm      tween;
        /// <summary>
        /// End behaviour used by NextValue: Reverse, Wrap or Stop.
        /// </summary>
        private Actions             action;
        /// <summary>
        /// Chain links. The head of a chain (the tween with no master) keeps in proxy the link that
        /// is currently playing, and NextValue and CurrentValue on the head forward to it. master
        /// points each later activated link back to that head.
        /// </summary>
        private Tween               proxy;
        private Tween               next_tween;
        private Tween               master;
        /// <summary>
        /// Called with Reverse, Wrap or Stop whenever NextValue reaches an end.
        /// </summary>
        private TweenActionsDelegate actions_delegate;

        /// <summary>
        /// +1 forward, -1 backward, 0 stopped; NextValue adds it to current_frame.
        /// </summary>
        private int    direction;
        private double cached_value;
        /// <summary>
        /// -1 and int.MinValue are never valid frames, so either value forces CurrentValue to
        /// recompute.
        /// </summary>
        private int    cached_frame = -1;
        /// <summary>
        /// False until the first read of NextValue, CurrentValue or Algorithm. While it is false,
        /// the first NextValue returns the current frame's value without advancing.
        /// </summary>
        private bool   started;

        public delegate double TweenAlgorithm(double current_frame, double start, double stop, double n_frames);
        public delegate void   TweenActionsDelegate(Actions action);

        private static ObjectPool<Tween> pool;
        private        bool              release_lock;

        public Tween() : this(0, 1, 60)
        {

        }

        public Tween(double start, double stop, int n_frames) : this(start, stop, n_frames, Linear)
        {

        }

        /// <summary>
        /// Rejects fewer than two frames. The tween starts on frame 1 moving forward with action
        /// Reverse, so an unlimited ping-pong is the default, and the no-op TweenAction is the
        /// delegate.
        /// </summary>
        public Tween(double start, double stop, int n_frames, TweenAlgorithm tween)
        {
            if (n_frames < 2) {
                throw new Exception("ERROR - can't have a Tween with less than two frames!");
            }

            this.start    = start;
            this.stop     = stop;
            this.n_frames = n_frames;
            this.tween    = tween;

            current_frame = 1;
            action        = Actions.Reverse;
            direction     = 1;

            average_speed = 0;

            iterations     = 0;
            max_iterations = int.MaxValue;

            actions_delegate = this.TweenAction;
        }

        /// <summary>
        /// Default no-op handler, so actions_delegate can be called at every end without a null
        /// check until ActionsDelegate replaces it.
        /// </summary>
        public void TweenAction(Actions action)
        {

        }

        /// <summary>
        /// Copies the endpoints, frame count, current frame, algorithm, action and iteration limit.
        /// The clone starts moving forward with no chain links, the default delegate, Acceleration
        /// 0, zero iterations and started false. Setting AverageSpeed last recomputes the same
        /// frame count from the copied endpoints.
        /// </summary>
        public Tween Clone()
        {
            Tween clone = new Tween(start, stop, Duration);

            clone.current_frame = current_frame;
            clone.Algorithm     = tween;
            clone.Action        = action;
            clone.MaxIterations = max_iterations;

            if (average_speed != 0) {
                clone.AverageSpeed = average_speed;
            }

            return clone;
        }

        /// <summary>
        /// Advances one frame in the current direction and returns that frame's value. When the
        /// frame is already at the end in the travel direction, the action decides what happens.
        /// Under Reverse and Wrap each end also subtracts Acceleration from Duration and counts an
        /// iteration toward MaxIterations, and reaching the limit stops the tween the way Stop
        /// does.
        /// </summary>
        public double NextValue {
            get {
                // Once this tween is a chain head and a later link is playing, all stepping
                // happens on that link.
                if (proxy != null) {
                    return proxy.NextValue;
                }

                // Stopped: keeps returning the same frame's value until Direction or Reset changes
                // the direction.
                if (direction == 0) {
                    return CurrentValue;
                }

                // The first call yields the current frame itself, so a fresh 3-frame tween moving
                // forward returns frames 1, 2, 3 rather than starting at 2.
                if (!started) {
                    started = true;
                    return CurrentValue;
                }

                if (action == Actions.Reverse && direction < 0 && current_frame == 1) {
                    // Goes through Duration's setter, which throws if the result drops below 2,
                    // sets average_speed to 0 and clamps current_frame. Example: Duration 10 with
                    // Acceleration 3 gives 7, then 4, and the next end throws. With Acceleration 0
                    // the frame count stays the same, but speed mode is still switched off.
                    Duration -= Acceleration;

                    if (max_iterations < int.MaxValue) {
                        iterations++;

                        // Example: with MaxIterations 2 under Reverse, the tween stops on the
                        // second end it reaches, which is back at frame 1 after one forward and
                        // one backward pass.
                        if (iterations == max_iterations) {
                            direction = 0;
                            actions_delegate(Actions.Stop);

                            // ActivateNextTween resets the next link and routes the head's proxy
                            // to it, so that link's first value is returned on this same call.
                            if (ActivateNextTween() != null) {
                                return next_tween.NextValue;
                            }
                            else {
                                return CurrentValue;
                            }
                        }
                    }

                    // There is no return here: execution falls through to the step below, so from
                    // frame 1 this call returns frame 2 and frame 1 is not repeated.
                    direction = 1;

                    actions_delegate(Actions.Reverse);
                }
                else if (action == Actions.Reverse && direction > 0 && current_frame == n_frames) {
                    Duration -= Acceleration;

                    if (max_iterations < int.MaxValue) {
                        iterations++;

                        if (iterations == max_iterations) {
                            direction = 0;
                            actions_delegate(Actions.Stop);

                            if (ActivateNextTween() != null) {
                                return next_tween.NextValue;
                            }
                            else {
                                return CurrentValue;
                            }
                        }
                    }

                    direction = -1;

                    actions_delegate(Actions.Reverse);
                }
                else if (action == Actions.Stop) {
                    if    ((direction < 0 && current_frame == 1) ||
                            (direction > 0 && current_frame == n_frames)) {
                        direction = 0;

                        actions_delegate(Actions.Stop);

                        if (ActivateNextTween() != null) {
                            return next_tween.NextValue;
                        }
                        else {
                            return CurrentValue;
                        }
                    }
                }
                else if (action == Actions.Wrap && direction < 0 && current_frame == 1) {
                    Duration -= Acceleration;

                    if (max_iterations < int.MaxValue) {
                        iterations++;

                        if (iterations == max_iterations) {
                            direction = 0;
                            actions_delegate(Actions.Stop);

                            if (ActivateNextTween() != null) {
                                return next_tween.NextValue;
                            }
                            else {
                                return CurrentValue;
                            }
                        }
                    }

                    actions_delegate(Actions.Wrap);

                    // Frame 1's value is returned again and cached under frame 1, then the frame
                    // jumps to n_frames. The next call steps to n_frames - 1, so under Wrap the
                    // end frame's value appears twice per cycle and the opposite end's value is
                    // not returned.
                    cached_value = CurrentValue;

                    current_frame   = n_frames;
                    return cached_value;
                }
                else if (action == Actions.Wrap && direction > 0 && current_frame == n_frames) {
                    Duration -= Acceleration;

                    if (max_iterations < int.MaxValue) {
                        iterations++;

                        if (iterations == max_iterations) {
                            direction = 0;
                            actions_delegate(Actions.Stop);

                            if (ActivateNextTween() != null) {
                                return next_tween.NextValue;
                            }
                            else {
                                return CurrentValue;
                            }
                        }
                    }

                    actions_delegate(Actions.Wrap);


                    cached_value = CurrentValue;

                    current_frame   = 1;
                    return cached_value;
                }

                // Ordinary step. The clamp keeps current_frame within 1..n_frames for any action
                // value that the branches above do not handle at an end.
                current_frame += direction;

                if (current_frame < 1) {
                    current_frame = 1;
                }
                else if (current_frame > n_frames) {
                    current_frame = n_frames;
                }

                return CurrentValue;
            }
        }

        /// <summary>
        /// Resets next_tween to frame 1, moving forward, with zero iterations, then rewires
        /// forwarding so the chain head always points at the playing link. A head sets its own
        /// proxy, a later link sets the head's proxy, and a link whose next is the head clears the
        /// head's proxy so the head plays itself again, which closes a loop. Returns next_tween, or
        /// null when there is none.
        /// </summary>
        private Tween ActivateNextTween()
        {
            if (next_tween != null) {
                next_tween.Reset();

                if (master == null) {
                    proxy        = next_tween;
                    proxy.master = this;
                }
                else if (master == next_tween) {
                    master.proxy = null;
                }
                else {
                    master.proxy     = next_tween;
                    next_tween.master = master;
                }
            }

            return next_tween;
        }

        /// <summary>
        /// Frames = round(distance / speed) - 1, with a minimum of 2. Example: start 0, stop 10,
        /// speed 2 gives round(5) - 1 = 4 frames, while stop 3 gives round(1.5) - 1 = 1, which is
        /// raised to 2. Math.Round rounds halves to even by default, so 2.5 becomes 2. The field is
        /// set directly, so average_speed stays in effect.
        /// </summary>
        private void SetFrameCountBasedOnAverageSpeed()
        {
            double distance = Math.Abs(stop - start);

            n_frames = (int) Math.Round(distance / average_speed) - 1;

            if (n_frames < 2) {
                n_frames = 2;
            }

            if (Duration < 0) {
                MEAT.Platform.Debug(" ");
            }
        }

        /// <summary>
        /// True only on the last frame, whatever the direction; frame 1 reached on a backward pass
        /// is not reported.
        /// </summary>
        public bool IsOnLastFrame {
            get {
                return current_frame == n_frames;
            }
        }

        /// <summary>
        /// Reading this marks the tween started, so the next NextValue advances instead of first
        /// returning the current frame; setting it does not. A new algorithm takes effect at the
        /// next recompute, because the setter does not clear the cache.
        /// </summary>
        public TweenAlgorithm Algorithm {
            get {
                started = true;

                return tween;
            }
            set {
                tween = value;
            }
        }

        /// <summary>
        /// Returns the current frame's value, cached by frame number. A frame maps to algorithm
        /// time t = frame - 1 over d = n_frames - 1, with base start and change stop - start.
        /// Example: start 10, stop 20, 3 frames, Linear gives 10, 15 and 20 for frames 1, 2 and 3.
        /// With exactly 2 frames the algorithm is skipped and the endpoints are returned. Reading
        /// also marks the tween started.
        /// </summary>
        public double CurrentValue {
            get {
                started = true;

                // Diagnostic only: a non-positive frame is logged and evaluation continues.
                if (current_frame <= 0) {
                    MEAT.Platform.Debug("wtf?");
                }

                // A chain head reports the value of the link that is currently playing.
                if (proxy != null) {
                    return proxy.CurrentValue;
                }

                if (current_frame == cached_frame) {
                    return cached_value;
                }

                if (n_frames > 2) {
                    cached_value = tween(current_frame - 1, start, stop - start, n_frames - 1);
                }
                else if (current_frame == 1) {
                    cached_value = start;
                }
                else {
                    cached_value = stop;
                }

                cached_frame = current_frame;

                // A NaN is logged but still cached and returned; the Circ easings, for example,
                // produce NaN for some t outside 0..d.
                if (Double.IsNaN(cached_value)) {
                    MEAT.Platform.Debug("wtf?");
                }

                return cached_value;
            }
        }

        public double Start {
            get {
                return start;
            }
            // Changing an endpoint invalidates the cached value, and in speed mode the frame count
            // is recomputed from the new distance.
            set {
                start        = value;
                cached_frame = int.MinValue;

                if (average_speed != 0) {
                    SetFrameCountBasedOnAverageSpeed();
                }
            }
        }

        public double Stop {
            get {
                return stop;
            }
            set {
                stop         = value;
                cached_frame = int.MinValue;

                if (average_speed != 0) {
                    SetFrameCountBasedOnAverageSpeed();
                }
            }
        }

        /// <summary>
        /// Frames removed from Duration each time NextValue reaches an end under Reverse or Wrap; a
        /// negative value lengthens each cycle instead.
        /// </summary>
        public int Acceleration { get; set; }

        public int Duration {
            get {
                return n_frames;
            }
            // Rejects values below 2, leaves speed mode, invalidates the cache and pulls
            // current_frame back to the new last frame if it was beyond it.
            set {
                if (value < 2) {
                    throw new Exception("Can't have a Tween with less than two frames");
                }

                average_speed = 0;
                n_frames      = value;
                cached_frame = int.MinValue;

                if (current_frame > n_frames) {
                    current_frame = n_frames;
                }
            }
        }

        public double AverageSpeed {
            get {
                return average_speed;
            }
            // Zero is ignored, so the tween stays in its present mode, and a negative speed is
            // made positive. Setting a speed recomputes the frame count at once.
            set {
                if (value == 0) {
                    return;
                }

                value         = Math.Abs(value);
                average_speed = value;
                cached_frame = int.MinValue;

                SetFrameCountBasedOnAverageSpeed();
            }
        }

        /// <summary>
        /// Picks a frame through Movie.randRange; the CurrentFrame setter then clamps the result
        /// into 1..n_frames and invalidates the cache.
        /// </summary>
        public void RandomizeCurrentFrame()
        {
            int rframe = Movie.randRange(this.n_frames) + 1;

            this.CurrentFrame = rframe;
        }

        public int CurrentFrame {
            get {
                return current_frame;
            }
            // Clamps to 1..n_frames and leaves started, direction and iteration count unchanged.
            set{
                current_frame = value;

                if (current_frame < 1) {
                    current_frame = 1;
                }
                if (current_frame > n_frames) {
                    current_frame = n_frames;
                }

                cached_frame = int.MinValue;
            }
        }

        public int MaxIterations {
            get {
                return max_iterations;
            }
            // Values below 1 are never matched, because the counter starts at 0 and is checked
            // after it is incremented, so they behave like the unlimited default.
            set {
                max_iterations = value;
            }
        }

        public Tween NextTween {
            get {
                return next_tween;
            }

            // The link played after this tween stops. Links may loop back to the head, a case that
            // ActivateNextTween and PoolRelease both handle.
            set {
                next_tween = value;
            }
        }

        public Directions Direction {
            get {
                if (direction > 0) {
                    return Directions.Forward;
                }
                else if (direction < 0) {
                    return Directions.Backward;
                }
                else {
                    return Directions.None;
                }
            }
            set {
                if (value == Directions.Forward) {
                    direction = 1;
                }
                else if (value == Directions.Backward) {
                    direction = -1;
                }
                else {
                    direction = 0;
                }
            }
        }

        /// <summary>
        /// Rewinds to frame 1, moving forward, with the iteration count cleared. The action, frame
        /// count, cache, started flag and chain links are kept.
        /// </summary>
        public void Reset()
        {
            current_frame = 1;
            direction     = 1;
            iterations    = 0;
        }

        public Actions Action {
            get {
                return action;
            }
            set {
                action = value;
            }
        }

        public TweenActionsDelegate ActionsDelegate {
            // Replaces the handler that receives Reverse, Wrap or Stop when NextValue reaches an
            // end, before the frame changes or the next link starts.
            set {
                actions_delegate = value;
            }
        }

        /// <summary>
        /// Every algorithm takes t frames elapsed out of d, a base value b and a change c. Example:
        /// Linear(1, 10, 10, 2) = 15, and c == 0 returns b without dividing.
        /// </summary>
        public static double Linear(double t, double b, double c, double d)
        {
            if (c == 0) return b;

            return c * t / d + b;
        }

        /// <summary>
        /// These wrappers make one smoothing pass; the 2, 3 and 4 variants make more passes and so
        /// have a steeper middle.
        /// </summary>
        public static double SmoothEaseInOut(double t, double b, double c, double d)
        {
            return SmoothEaseInOut(1, t, b, c, d);
        }

        public static double SmoothEaseOutIn(double t, double b, double c, double d)
        {
            return SmoothEaseOutIn(1, t, b, c, d);
        }

        public static double SmoothEaseIn(double t, double b, double c, double d)
        {
            return SmoothEaseIn(1, t, b, c, d);
        }

        public static double SmoothEaseOut(double t, double b, double c, double d)
        {
            return SmoothEaseOut(1, t, b, c, d);
        }

        /// <summary>
        /// Holds b for the first 10% of d, then eases out over the remaining 90%. Example with d =
        /// 10: for t &lt; 1 the result is b, and t = 5 evaluates SmoothEaseOut at time 4 of 9.
        /// </summary>
        public static double Delayed10SmoothEaseOut(double t, double b, double c, double d)
        {
            double factor = d * 0.1;
            if (t < factor) return b;
            return SmoothEaseOut(1, t - factor, b, c, (d - factor));
        }

        public static double Delayed50SmoothEaseOut(double t, double b, double c, double d)
        {
            double factor = d * 0.5;
            if (t < factor) return b;
            // Passing factor is the same as passing d - factor here, because factor is half of d.
            return SmoothEaseOut(1, t - factor, b, c, factor);
        }

        public static double Delayed75SmoothEaseOut(double t, double b, double c, double d)
        {
            double factor = d * 0.75;
            if (t < factor) return b;
            return SmoothEaseOut(1, t - factor, b, c, (d - factor));
        }

        public static double Delayed90SmoothEaseOut(double t, double b, double c, double d)
        {
            double factor = d * 0.9;
            if (t < factor) return b;
            return SmoothEaseOut(1, t - factor, b, c, (d - factor));
        }

        public static double Smooth2EaseInOut(double t, double b, double c, double d)
        {
            return SmoothEaseInOut(2, t, b, c, d);
        }

        public static double Smooth2EaseOutIn(double t, double b, double c, double d)
        {
            return SmoothEaseOutIn(2, t, b, c, d);
        }

        public static double Smooth2EaseIn(double t, double b, double c, double d)
        {
            return SmoothEaseIn(2, t, b, c, d);
        }

        public static double Smooth2EaseOut(double t, double b, double c, double d)
        {
            return SmoothEaseOut(2, t, b, c, d);
        }

        public static double Smooth3EaseInOut(double t, double b, double c, double d)
        {
            return SmoothEaseInOut(3, t, b, c, d);
        }

        public static double Smooth3EaseOutIn(double t, double b, double c, double d)
        {
            return SmoothEaseOutIn(3, t, b, c, d);
        }

        public static double Smooth3EaseIn(double t, double b, double c, double d)
        {
            return SmoothEaseIn(3, t, b, c, d);
        }

        public static double Smooth3EaseOut(double t, double b, double c, double d)
        {
            return SmoothEaseOut(3, t, b, c, d);
        }

        public static double Smooth4EaseInOut(double t, double b, double c, double d)
        {
            return SmoothEaseInOut(4, t, b, c, d);
        }

        public static double Smooth4EaseOutIn(double t, double b, double c, double d)
        {
            return SmoothEaseOutIn(4, t, b, c, d);
        }

        public static double Smooth4EaseIn(double t, double b, double c, double d)
        {
            return SmoothEaseIn(4, t, b, c, d);
        }

        public static double Smooth4EaseOut(double t, double b, double c, double d)
        {
            return SmoothEaseOut(4, t, b, c, d);
        }

        /// <summary>
        /// Turns c into the end value b + c, maps t/d through SmoothStep once per iteration, and
        /// blends b toward the end. Each pass steepens the middle: 0.25 becomes 0.15625 after one
        /// pass, while 0.5 stays 0.5.
        /// </summary>
        private static double SmoothEaseInOut(int iterations, double t, double b, double c, double d)
        {
            if (c == 0) return b;

            c += b;

            double factor = t / d;

            for (int i = 0; i < iterations; ++i) {
                factor = SmoothStep(factor);
            }

            return (c * factor) + (b * (1.0 - factor));
        }

        /// <summary>
        /// The first half eases out from b to the midpoint b + c/2 over d/2, and the second half
        /// eases in from that midpoint to b + c.
        /// </summary>
        private static double SmoothEaseOutIn(int iterations, double t, double b, double c, double d)
        {
            if (c == 0) return b;

            if (t < (d / 2)) {
                return SmoothEaseOut(iterations, t, b, (c / 2), d / 2);
            }
            else {
                return SmoothEaseIn(iterations, t - (d / 2), (b + (c / 2)), (c / 2), (d / 2));
            }
        }

        /// <summary>
        /// Uses only the first half of a doubled S-curve: the end becomes b + 2c and d is doubled,
        /// so at t = d the factor is 0.5 and the result is (b + 2c)*0.5 + b*0.5 = b + c, with
        /// motion starting slowly.
        /// </summary>
        private static double SmoothEaseIn(int iterations, double t, double b, double c, double d)
        {
            if (c == 0) return b;

            c += b + c;
            d *= 2;

            double factor = t / d;

            for (int i = 0; i < iterations; ++i) {
                factor = SmoothStep(factor);
            }

            return (c * factor) + (b * (1.0 - factor));
        }

        /// <summary>
        /// Uses the second half of a doubled S-curve: the end is b + c, the virtual start moves
        /// back to b - c, and t is shifted by d over 2d. At t = 0 the factor is 0.5, giving (b +
        /// c)*0.5 + (b - c)*0.5 = b, and at t = d the factor is 1, giving b + c.
        /// </summary>
        private static double SmoothEaseOut(int iterations, double t, double b, double c, double d)
        {
            if (c == 0) return b;

            c += b;
            b -= (c - b);

            t += d;
            d *= 2;

            double factor = t / d;

            for (int i = 0; i < iterations; ++i) {
                factor = SmoothStep(factor);
            }

            return (c * factor) + (b * (1.0 - factor));
        }

        /// <summary>
        /// 3x² - 2x³ maps 0, 0.5 and 1 to themselves, with zero slope at 0 and 1.
        /// </summary>
        private static double SmoothStep(double x)
        {
            return x * x * (3.0 - 2.0 * x);
        }

        /// <summary>
        /// At t == d the exact end is returned, because the formula alone falls short of it by c *
        /// 2^-10.
        /// </summary>
        public static double ExpoEaseOut(double t, double b, double c, double d)
        {
            return (t == d) ? b + c : (c * (-Math.Pow(2, -10 * t / d) + 1) + b);
        }

        /// <summary>
        /// At t == 0 the exact b is returned, because the formula alone would give b + c * 2^-10.
        /// </summary>
        public static double ExpoEaseIn(double t, double b, double c, double d)
        {
            return (t == 0) ? b : (c * Math.Pow(2, 10 * (t / d - 1)) + b);
        }

        /// <summary>
        /// t is rescaled so that each half runs over 0..1: the first half is an exponential ease-in
        /// to b + c/2, and the second half an ease-out to b + c.
        /// </summary>
        public static double ExpoEaseInOut(double t, double b, double c, double d)
        {
            if (t == 0)
                return b;

            if (t == d)
                return b + c;

            if ((t /= d * 0.5) < 1)
                return c * 0.5 * Math.Pow(2, 10 * (t - 1)) + b;

            return c * 0.5 * (-Math.Pow(2, -10 * --t) + 2) + b;
        }

        /// <summary>
        /// This pattern is shared by every OutIn variant: the first half runs the Out curve at
        /// double speed over half the change, and the second half runs the In curve from the
        /// midpoint b + c/2. Example with d = 10 and t = 6: the In curve is evaluated at time 2 of
        /// 10.
        /// </summary>
        public static double ExpoEaseOutIn(double t, double b, double c, double d)
        {
            if (t * 2 < d)
                return ExpoEaseOut(t * 2, b, c * 0.5, d);

            return ExpoEaseIn(t * 2 - d, b + c * 0.5, c * 0.5, d);
        }

        /// <summary>
        /// Quarter circle. The square root's argument stays non-negative while t is within 0..d.
        /// </summary>
        public static double CircEaseOut(double t, double b, double c, double d)
        {
            return c * Math.Sqrt(1 - (t = t / d - 1) * t) + b;
        }

        public static double CircEaseIn(double t, double b, double c, double d)
        {
            return -c * (Math.Sqrt(1 - (t /= d) * t) - 1) + b;
        }

        /// <summary>
        /// The time is rescaled so each half runs over 0..1, and the second half is shifted by 2 so
        /// it ends at the circle's top.
        /// </summary>
        public static double CircEaseInOut(double t, double b, double c, double d)
        {
            if ((t /= d * 0.5) < 1) return -c * 0.5 * (Math.Sqrt(1 - t * t) - 1) + b;
            return c * 0.5 * (Math.Sqrt(1 - (t -= 2) * t) + 1) + b;
        }

        public static double CircEaseOutIn(double t, double b, double c, double d)
        {
            if (t * 2 < d)
                return CircEaseOut(t * 2, b, c * 0.5, d);

            return CircEaseIn(t * 2 - d, b + c * 0.5, c * 0.5, d);
        }

        public static double QuadEaseOut(double t, double b, double c, double d)
        {
            return -c * (t /= d) * (t - 2) + b;
        }

        public static double QuadEaseIn(double t, double b, double c, double d)
        {
            return c * (t /= d) * t + b;
        }

        public static double QuadEaseInOut(double t, double b, double c, double d)
        {
            if ((t /= d * 0.5) < 1) return c * 0.5 * t * t + b;
            return -c * 0.5 * ((--t) * (t - 2) - 1) + b;
        }

        public static double QuadEaseOutIn(double t, double b, double c, double d)
        {
            if (t * 2 < d)
                return QuadEaseOut(t * 2, b, c * 0.5, d);

            return QuadEaseIn(t * 2 - d, b + c * 0.5, c * 0.5, d);
        }

        public static double SineEaseOut(double t, double b, double c, double d)
        {
            return c * Math.Sin(t / d * (Math.PI * 0.5)) + b;
        }

        public static double SineEaseIn(double t, double b, double c, double d)
        {
            return -c * Math.Cos(t / d * (Math.PI * 0.5)) + c + b;
        }

        public static double SineEaseInOut(double t, double b, double c, double d)
        {
            if ((t /= d * 0.5) < 1) return c * 0.5 * (Math.Sin(Math.PI * t * 0.5)) + b;
            return -c * 0.5 * (Math.Cos(Math.PI * (--t) * 0.5) - 2) + b;
        }

        public static double SineEaseOutIn(double t, double b, double c, double d)
        {
            if (t * 2 < d)
                return SineEaseOut(t * 2, b, c * 0.5, d);

            return SineEaseIn(t * 2 - d, b + c * 0.5, c * 0.5, d);
        }

        public static double CubicEaseOut(double t, double b, double c, double d)
        {
            return c * ((t = t / d - 1) * t * t + 1) + b;
        }

        public static double CubicEaseIn(double t, double b, double c, double d)
        {
            return c * (t /= d) * t * t + b;
        }

        public static double CubicEaseInOut(double t, double b, double c, double d)
        {
            if ((t /= d * 0.5) < 1) return c * 0.5 * t * t * t + b;

            return c * 0.5 * ((t -= 2) * t * t + 2) + b;
        }

        public static double CubicEaseOutIn(double t, double b, double c, double d)
        {
            if (t * 2 < d)
                return CubicEaseOut(t * 2, b, c * 0.5, d);

            return CubicEaseIn(t * 2 - d, b + c * 0.5, c * 0.5, d);
        }

        public static double QuartEaseOut(double t, double b, double c, double d)
        {
            return -c * ((t = t / d - 1) * t * t * t - 1) + b;
        }

        public static double QuartEaseIn(double t, double b, double c, double d)
        {
            return c * (t /= d) * t * t * t + b;
        }

        public static double QuartEaseInOut(double t, double b, double c, double d)
        {
            if ((t /= d * 0.5) < 1) return c * 0.5 * t * t * t * t + b;

            return -c * 0.5 * ((t -= 2) * t * t * t - 2) + b;
        }

        public static double QuartEaseOutIn(double t, double b, double c, double d)
        {
            if (t * 2 < d)
                return QuartEaseOut(t * 2, b, c * 0.5, d);

            return QuartEaseIn(t * 2 - d, b + c * 0.5, c * 0.5, d);
        }

        public static double QuintEaseOut(double t, double b, double c, double d)
        {
            return c * ((t = t / d - 1) * t * t * t * t + 1) + b;
        }

        public static double QuintEaseIn(double t, double b, double c, double d)
        {
            return c * (t /= d) * t * t * t * t + b;
        }

        public static double QuintEaseInOut(double t, double b, double c, double d)
        {
            if ((t /= d * 0.5) < 1) return c * 0.5 * t * t * t * t * t + b;
            return c * 0.5 * ((t -= 2) * t * t * t * t + 2) + b;
        }

        public static double QuintEaseOutIn(double t, double b, double c, double d)
        {
            if (t * 2 < d)
                return QuintEaseOut(t * 2, b, c * 0.5, d);

            return QuintEaseIn(t * 2 - d, b + c * 0.5, c * 0.5, d);
        }

        /// <summary>
        /// Oscillates with period p = 0.3 of d, offset by a quarter period, around the end value
        /// while decaying by 2^-10t. t == d returns the exact end instead of the formula's nearby
        /// value.
        /// </summary>
        public static double ElasticEaseOut(double t, double b, double c, double d)
        {
            if ((t /= d) == 1) return b + c;

            double p = d * 0.3;
            double s = p / 4;

            return (c * Math.Pow(2, -10 * t) * Math.Sin((t * d - s) * (2 * Math.PI) / p) + c + b);
        }

        public static double ElasticEaseIn(double t, double b, double c, double d)
        {
            if ((t /= d) == 1) return b + c;

            double p = d * 0.3;
            double s = p / 4;

            return -(c * Math.Pow(2, 10 * (t -= 1)) * Math.Sin((t * d - s) * (2 * Math.PI) / p)) + b;
        }

        /// <summary>
        /// Uses a longer period (0.45 of d) and splits at the midpoint; t == 2 after rescaling
        /// means t == d and returns b + c.
        /// </summary>
        public static double ElasticEaseInOut(double t, double b, double c, double d)
        {
            if ((t /= d * 0.5) == 2) return b + c;

            double p = d * (0.3 * 1.5);
            double s = p / 4;

            if (t < 1) {
                return -0.5 * (c * Math.Pow(2, 10 * (t -= 1)) * Math.Sin((t * d - s) * (2 * Math.PI) / p)) + b;
            }
            return c * Math.Pow(2, -10 * (t -= 1)) * Math.Sin((t * d - s) * (2 * Math.PI) / p) * 0.5 + c + b;
        }

        public static double ElasticEaseOutIn(double t, double b, double c, double d)
        {
            if (t * 2 < d)
                return ElasticEaseOut(t * 2, b, c * 0.5, d);

            return ElasticEaseIn(t * 2 - d, b + c * 0.5, c * 0.5, d);
        }

        /// <summary>
        /// Four parabola arcs split at 1/2.75, 2/2.75 and 2.5/2.75 of d. The first arc reaches b +
        /// c at its end (7.5625 * (1/2.75)² = 1), and each later arc returns to b + c after dipping
        /// only to 0.75, 0.9375 and 0.984375 of c.
        /// </summary>
        public static double BounceEaseOut(double t, double b, double c, double d)
        {
            if ((t /= d) < (1 / 2.75))
                return c * (7.5625 * t * t) + b;
            if (t < (2 / 2.75))
                return c * (7.5625 * (t -= (1.5 / 2.75)) * t + 0.75) + b;
            if (t < (2.5 / 2.75))
                return c * (7.5625 * (t -= (2.25 / 2.75)) * t + 0.9375) + b;
            return c * (7.5625 * (t -= (2.625 / 2.75)) * t + 0.984375) + b;
        }

        /// <summary>
        /// Mirrors BounceEaseOut in time and value: it evaluates BounceEaseOut at d - t and
        /// subtracts the result from c.
        /// </summary>
        public static double BounceEaseIn(double t, double b, double c, double d)
        {
            return c - BounceEaseOut(d - t, 0, c, d) + b;
        }

        /// <summary>
        /// Each half plays the In or Out bounce over doubled time at half height; the second half
        /// is raised by c/2.
        /// </summary>
        public static double BounceEaseInOut(double t, double b, double c, double d)
        {
            if (t < d * 0.5)
                return BounceEaseIn(t * 2, 0, c, d) * .5 + b;

            return BounceEaseOut(t * 2 - d, 0, c, d) * .5 + c * .5 + b;
        }

        public static double BounceEaseOutIn(double t, double b, double c, double d)
        {
            if (t * 2 < d)
                return BounceEaseOut(t * 2, b, c * 0.5, d);

            return BounceEaseIn(t * 2 - d, b + c * 0.5, c * 0.5, d);
        }

        /// <summary>
        /// s sets the overshoot size: BackEaseOut passes beyond b + c before settling, and
        /// BackEaseIn first moves below b.
        /// </summary>
        public static double BackEaseOut(double t, double b, double c, double d)
        {
            double s = 1.70158;
            return c * ((t = t / d - 1) * t * ((s + 1) * t + s) + 1) + b;
        }

        public static double BackEaseIn(double t, double b, double c, double d)
        {
            double s = 1.70158;
            return c * (t /= d) * t * ((s + 1) * t - s) + b;
        }

        public static double BackEaseInOut(double t, double b, double c, double d)
        {
            double s = 1.70158;
            // s is scaled in place, but only one branch runs per call, so it is scaled exactly
            // once.
            if ((t /= d * 0.5) < 1) return c * 0.5 * (t * t * (((s *= (1.525)) + 1) * t - s)) + b;
            return c * 0.5 * ((t -= 2) * t * (((s *= (1.525)) + 1) * t + s) + 2) + b;
        }

        public static double BackEaseOutIn(double t, double b, double c, double d)
        {
            if (t * 2 < d)
                return BackEaseOut(t * 2, b, c * 0.5, d);

            return BackEaseIn(t * 2 - d, b + c * 0.5, c * 0.5, d);
        }

        /// <summary>
        /// Puts the fields back to the values of a new Tween(): 0 to 1 over 60 frames, Linear,
        /// Reverse, moving forward, no links, an empty cache, not started and Acceleration 0.
        /// release_lock and the Pool flags are left unchanged.
        /// </summary>
        public void Initialize()
        {
            this.start           = 0;
            this.stop            = 1;
            this.average_speed   = 0;
            this.n_frames        = 60;
            this.current_frame   = 1;
            this.max_iterations  = int.MaxValue;
            this.iterations      = 0;
            this.tween           = Linear;
            this.action          = Actions.Reverse;
            this.proxy           = null;
            this.next_tween      = null;
            this.master          = null;
            this.actions_delegate= this.TweenAction;
            this.direction       = 1;
            this.cached_value    = 0;
            this.cached_frame    = -1;
            this.started         = false;
            this.Acceleration    = 0;
        }

        /// <summary>
        /// Must run before either FromPool overload, because pool is a static field shared by all
        /// tweens.
        /// </summary>
        public static void InitializePool(int capacity)
        {
            pool = new ObjectPool<Tween>("TWEEN", capacity);
        }

        public static Tween FromPool()
        {
            var value = pool.Get();

            value.PoolAutoRelease = true;

            return value;
        }

        /// <summary>
        /// The values go through the setters, so a frame count below 2 throws, and each setter
        /// invalidates the cache.
        /// </summary>
        public static Tween FromPool(double start, double stop, int n_frames, TweenAlgorithm tween)
        {
            var value = pool.Get();

            value.PoolAutoRelease = true;
            
            value.Start     = start;
            value.Stop      = stop;
            value.Duration  = n_frames;
            value.Algorithm = tween;

            return value;
        }

        /// <summary>
        /// Returns this tween to the pool and then walks its next_tween chain. release_lock stops
        /// the walk when the chain loops back to a tween that is already being released, and the
        /// link is read first so the walk does not depend on what the pool does to this tween's
        /// fields.
        /// </summary>
        public void PoolRelease()
        {
            if (this.release_lock)
                return;

            this.release_lock = true;

            var _next_tween = this.next_tween;

            pool.Release(this);

            if (_next_tween != null)
                _next_tween.PoolRelease();

            this.release_lock = false;
        }

        /// <summary>
        /// Clears only the chain links; frames, endpoints and action remain as they were.
        /// </summary>
        public void Release()
        {
            this.next_tween = null;
            this.proxy      = null;
            this.master     = null;
        }

        /// <summary>
        /// Flags read and written by the pool; within this class only FromPool sets
        /// PoolAutoRelease.
        /// </summary>
        public bool PoolIsValid { get; set; }
        public bool PoolIsFree { get; set; }
        public bool PoolAutoRelease { get; set; }
        public bool TrackPool { get; set; }
    }
}
