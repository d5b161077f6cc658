using com.alremex.generic;

namespace com.alremex.jbj
{
    /// <summary>
    /// Menu states the game hands to the movie.
    /// </summary>
    public static class CanvasJBJ
    {
        /// <summary>
        /// The state after a finished game: registering the score that EndStateGame recorded.
        /// </summary>
        public const int STATE_MASTHEAD_END = MenuMovie.STATE_REGISTER_HIGHSCORE;
    }
}
