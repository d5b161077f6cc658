namespace com.alremex.jbj
{
    /// <summary>
    /// Values for ParticleEmitterState.AnimationMode. Static starts every particle on frame 0;
    /// the emitter treats 1 as a random start frame.
    /// </summary>
    public enum AnimationModes
    {
        Static = 0
    }
}
