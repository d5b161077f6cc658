/*
 * Records the outcome of an overlap test between two shapes: how far they overlap and, for each
 * shape, the axis along which it can be pushed clear. Callers fetch the axis for one side, or move
 * sprites apart along those axes. Each fetch first resizes the stored axis to the overlap length.
 */
namespace com.alremex.meat
{
    public class Collision
    {
        private MEATVector axis_a;
        private MEATVector axis_b;
        internal object object_a, 
                        object_b;
        internal Sprite sprite_a, sprite_b;
        private float overlap;

        public Collision(float overlap, float axis_a_x, float axis_a_y, object a, float axis_b_x, float axis_b_y, object b)
        {
            this.overlap = overlap;
            this.axis_a = new MEATVector(axis_a_x, axis_a_y);
            this.axis_b = new MEATVector(axis_b_x, axis_b_y);
            this.object_a = a;
            this.object_b = b;
        }

        /// <summary>
        /// Matches by reference and returns null for an object that is on neither side. The
        /// returned vector is the stored field itself, so its Length has already been set to the
        /// overlap.
        /// </summary>
        public MEATVector GetAxisForObject(object o)
        {
            if (o == object_a)
            {
                axis_a.Length = overlap;
                return axis_a;
            }
            if (o == object_b)
            {
                axis_b.Length = overlap;
                return axis_b;
            }
            return null;
        }

        public MEATVector GetAxisForSprite(Sprite s)
        {
            if (s == sprite_a)
            {
                axis_a.Length = overlap;
                return axis_a;
            }
            if (s == sprite_b)
            {
                axis_b.Length = overlap;
                return axis_b;
            }
            return null;
        }

        public void PushBackSprite(Sprite sprite)
        {
            MEATVector axis = GetAxisForSprite(sprite);
            if (axis == null)
            {
                return;
            }

            // Moves the sprite by the whole overlap along its own axis; the other sprite stays
            // where it is.
            sprite.loc[0] += axis.Vector[0];
            sprite.loc[1] += axis.Vector[1];
        }

        /// <summary>
        /// Splits the correction between both sprites. For example, with an overlap of 6, each
        /// sprite moves 3 along its own axis. sprite_a and sprite_b must both be assigned first,
        /// which CollidesWith does only when the calling boundary has a sprite.
        /// </summary>
        public void PushBackSprites()
        {
            axis_a.Length = overlap;
            sprite_a.loc[0] += axis_a.Vector[0] / 2;
            sprite_a.loc[1] += axis_a.Vector[1] / 2;

            axis_b.Length = overlap;
            sprite_b.loc[0] += axis_b.Vector[0] / 2;
            sprite_b.loc[1] += axis_b.Vector[1] / 2;
        }

        public float OverlapDistance
        {
            get
            {
                return overlap;
            }
        }
    }
}
