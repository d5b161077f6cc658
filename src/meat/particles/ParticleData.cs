/*
 * Holds one particle's state as a value-type struct: x and y scale, links to other particles,
 * tween position and step, flags for which properties tween, an actor, graphics, origin and
 * destination points, and a source rectangle and texture for drawing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using com.alremex.meat.platform.xna;



namespace com.alremex.meat.particles
{
    public struct ParticleData
    {
        public float scale_x;
        public float scale_y;

        /// <summary>
        /// The neighbouring Particle on each side, so particles can be chained as a doubly linked
        /// list.
        /// </summary>
        public Particle next;
        public Particle previous;

        private ParticleEmitterState state;

        public float tween_position;
        public float tween_increment;

        public bool tween_opacity;
        public bool tween_rotation;
        public bool tween_scalex;
        public bool tween_scaley;
        public bool update_tween;
        public Actor actor;

        public bool update_actor;

        public XnaGraphics xna_graphics;
        private Vector2 loc_origin;
        private Vector2 loc_dest;

        private Rectangle rect_src;
        private float rect_src_half_width;
        private float rect_src_half_height;
        private Texture2D texture;

    }
}
