/*
 * Plain mutable struct for one smoke particle. It is copied on assignment, so a changed element
 * taken from a List must be written back.
 */
namespace com.alremex.jbj
{
    public struct SmokeParticle
    {
        public float X;
        public float Y;
        public float VX;
        public float VY;
        public float Resistance;
        public float Buoyancy;
        public float Scale;
    }
}
