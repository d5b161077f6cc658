/*
 * Mini health pickup with ID 10, available for 30 seconds. On collection it stops colliding, hands
 * the burst to Explosions.GotMiniPickup and switches to a collected animation that stays in place.
 */
using System;

namespace com.alremex.jbj
{
	using Actor = com.alremex.meat.Actor;
	using Sprite = com.alremex.meat.Sprite;

	public class MiniHealth : Pickup
	{
		public MiniHealth() : base(Actor.FromPool(JBJGame.Game.actor_minihealth_pickup))
		{
			ID = 10;
			ScannerIcon = Scanner.actor_mini_pickup;
			time_available = TimeSpan.FromSeconds(30);
		}

		public override void OnCollected()
		{
			setFlag(CHECK_COLLISIONS, false);
			Explosions.GotMiniPickup(loc[0], loc[1]);
			Actor = Actor.FromPool(JBJGame.Game.actor_got_minihealth_pickup);
			HMotion = null;
			VMotion = null;
		}
	}
}
