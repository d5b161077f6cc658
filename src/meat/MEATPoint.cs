namespace com.alremex.meat
{
    /// <summary>
    /// A point in 2D space.
    /// </summary>
    public class MEATPoint
    {
        public float X { get; set; }

        public float Y { get; set; }
    }
}
