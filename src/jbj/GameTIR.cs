using com.alremex.meat;

namespace com.alremex.jbj
{
    /// <summary>
    /// Anchors for Graphics.DrawImage.
    /// </summary>
    public static class GameTIR
    {
        /// <summary>
        /// Places the image's top-left corner at the given point.
        /// </summary>
        public const int ORIGIN_LEFTTOP = Graphics.LEFT | Graphics.TOP;
    }
}
