namespace com.alremex.jbj
{
    /// <summary>
    /// Layout values for cutting actors from sheets.
    /// </summary>
    public static class Anims
    {
        /// <summary>
        /// The wrap argument of Actor for sheets three tiles across: after every three tiles the
        /// cut moves down one row.
        /// </summary>
        public const int ONCE = 3;
    }
}
