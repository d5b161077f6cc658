using System;

namespace com.alremex.meat
{
    /// <summary>
    /// Moves a value toward a target one step per call. The step is a fraction (Amount) of the
    /// distance left, so the value eases out as it nears the target; the step may grow by at most
    /// Acceleration from one call to the next, so it eases in; and it is never less than
    /// MinVelocity, so the value reaches the target exactly instead of creeping toward it.
    /// Example: Amount 0.1, Acceleration 2, MinVelocity 4, from 0 to 100 gives steps of 4, 6, 8,
    /// 8.2, 7.38, ... then 4 until a last step of 3.22 lands on 100.
    /// </summary>
    public class Lerper
    {
        /// <summary>
        /// The last step taken, signed. A step in the other direction starts again from zero.
        /// </summary>
        private float velocity;

        /// <summary>
        /// The most the step may grow from one call to the next.
        /// </summary>
        public float Acceleration { get; set; } = float.MaxValue;

        /// <summary>
        /// The fraction of the remaining distance covered by a step, e.g. 0.1 for a tenth.
        /// </summary>
        public float Amount { get; set; } = 1;

        /// <summary>
        /// The smallest step.
        /// </summary>
        public float MinVelocity { get; set; }

        /// <summary>
        /// Returns current moved one step toward target; target itself once the step would reach
        /// or pass it.
        /// </summary>
        public float Lerp(float current, float target)
        {
            float distance = target - current;
            float direction = Math.Sign(distance);
            float speed = Math.Abs(distance) * Amount;

            float last = velocity * direction;
            if (last < 0)
            {
                last = 0;
            }
            if (speed > last + Acceleration)
            {
                speed = last + Acceleration;
            }
            if (speed < MinVelocity)
            {
                speed = MinVelocity;
            }

            float next = current + speed * direction;
            // Also done when the step is too small to change a float, so the target is always
            // reached.
            if (speed >= Math.Abs(distance) || next == current)
            {
                velocity = distance;
                return target;
            }
            velocity = speed * direction;
            return next;
        }
    }
}
