// Stand-in for XNA's GamerServices (Xbox LIVE sign-in and leaderboards), which MonoGame does not
// have. It holds only what meat/XnaGamingPlatform.cs uses and always answers "not signed in".
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A player who is never signed in to LIVE.
    /// </summary>
    public class SignedInGamer
    {
        public bool IsSignedInToLive
        {
            get { return false; }
        }

        public string Gamertag
        {
            get { return ""; }
        }

        /// <summary>
        /// Does nothing: there is no leaderboard service to send the score to.
        /// </summary>
        public void UpdateScore(string category_id, int score)
        {
        }
    }

    /// <summary>
    /// The system guide; there is no leaderboard to show.
    /// </summary>
    public static class Guide
    {
        public static void ShowLeaderboard()
        {
        }
    }
}
