/*
 * A pooled pickup with a random starting frame that shows the mini pickup icon on the scanner for
 * 40 seconds. When collected it stops colliding, plays an effect, swaps to the collected actor and
 * drops its motions.
 */
using System;

using com.alremex.meat;
using com.alremex.meat.platform.xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using com.alremex.meat.util;
using Microsoft.Xna.Framework.Media;

namespace com.alremex.jbj
{
	public class RocketPickup : Pickup
	{

		public RocketPickup() : base(Actor.FromPool(JBJGame.Game.actor_rocket_pickup))
		{
			ID = 9;
			Actor.Frame = Movie.randRange(Actor.Anim.Length);
			
			ScannerIcon = Scanner.actor_mini_pickup;

			time_available = TimeSpan.FromSeconds(40);
		}

		public override void OnCollected()
		{
			setFlag(CHECK_COLLISIONS, false);
			Explosions.GotMiniPickup(loc[0], loc[1]);
			Actor = Actor.FromPool(JBJGame.Game.actor_got_rocket_pickup);
			HMotion = null;
			VMotion = null;
		}
	}
}
