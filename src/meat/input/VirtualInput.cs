namespace com.alremex.meat.input
{
    /// <summary>
    /// Ways an on-screen analog stick can be positioned relative to the touch.
    /// </summary>
    public enum VirtualAnalogStickType
    {
        Fixed,
        Floating,
        Elastic,
        StickyElastic,
        /// <summary>
        /// The type a stick has until one is set.
        /// </summary>
        Default = Fixed
    }

    /// <summary>
    /// Buttons a virtual controller can report; None marks no button.
    /// </summary>
    public enum VirtualButtons
    {
        None,
        Left,
        Right,
        Up,
        Down,
        A,
        B,
        C,
        D,
        ShoulderLeft,
        ShoulderRight,
        ThumbstickLeft,
        ThumbstickRight
    }
}
