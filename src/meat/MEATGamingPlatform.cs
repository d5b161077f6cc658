namespace com.alremex.meat
{
    /// <summary>Class representing A connection to an external Gaming Service.  This class should not be used by end-user.</summary>
    public class MEATGamingPlatform
    {

        /// <summary>
        /// Only subclasses can set it; the base class leaves it 0.
        /// </summary>
        public int Highscore { get; protected set; }

        /// <summary>The unique String identifier for the leaderboard instance</summary>
        /// <param name="id">The game ID</param>
        public MEATGamingPlatform(string id)
        {
        }

        /// <summary>
        /// The base class never signs in, and SignedInName is null.
        /// </summary>
        public virtual bool SignIn()
        {
            return false;
        }

        public virtual bool IsSignedIn()
        {
            return false;
        }

        public virtual void SubmitScore(int score)
        {
        }

        public virtual void DisplayScores()
        {
        }

        public virtual string SignedInName
        {
            get
            {
                return null;
            }
        }
    }
}
