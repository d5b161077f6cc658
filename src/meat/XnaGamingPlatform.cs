/*
 * Adapts the platform's gaming API to XNA gamer services, holding one signed-in gamer and the
 * leaderboard id passed to the constructor.
 */
using Microsoft.Xna.Framework.GamerServices;

namespace com.alremex.meat
{
	public class XnaGamingPlatform : MEATGamingPlatform
	{
		SignedInGamer gamer;
		string category_id;

		public XnaGamingPlatform(string id) : base(id)
		{
			category_id = id;
		}

		public override bool SignIn ()
		{
			// Each call replaces any earlier gamer object.
			gamer = new SignedInGamer();
			return gamer.IsSignedInToLive;
		}

		public override bool IsSignedIn()
		{
			if (gamer == null)
				return false;
			return gamer.IsSignedInToLive;
		}

		public override void SubmitScore(int score)
		{
			MEAT.Platform.Debug ("Submitting a score of " + score + " to the gaming platform.");
			// gamer is assigned only in SignIn, so SignIn must run before this.
			gamer.UpdateScore(category_id, score);
		}

		public override void DisplayScores()
		{
			Guide.ShowLeaderboard();
		}

		public override string SignedInName
		{
			get
			{
				if (gamer != null)
					return gamer.Gamertag;
				// An empty name means SignIn has not run yet.
				return "";
			}
		}
	}
}
