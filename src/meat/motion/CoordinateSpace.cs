namespace com.alremex.meat.motion
{
    /// <summary>
    /// Indexes of the axes in a position array such as <c>pos[]</c> or <c>loc[]</c>.
    /// </summary>
    public static class CoordinateSpace
    {
        public const int X = 0;
        public const int Y = 1;
    }
}
