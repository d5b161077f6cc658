/*
 * Defines a struct holding only an x and a y float.
 */
namespace com.alremex.meat.particles
{
    public struct TestParticle
    {
        public float x;
        public float y;
    }

}
