/*
 * Extra-life bubble pickup with ID 18. When collected it stops colliding, bursts three sizes of
 * bubble particles, switches to a collected animation that stays in place and adds a GotPickup
 * sprite.
 */
namespace com.alremex.jbj
{
	using Actor = com.alremex.meat.Actor;
	using Sprite = com.alremex.meat.Sprite;

	public class ExtraLifeBubble : Pickup
	{
		public ExtraLifeBubble() : base(JBJGame.Game.actor_extra_life_pickup)
		{
			ID = 18;
			ScannerIcon = Scanner.actor_pickup_bubble;
		}

		public override void OnCollected()
		{
			// Collision checks are switched off, so the collected bubble no longer takes part in
			// collisions.
			setFlag(CHECK_COLLISIONS, false);
			Explosions.particles_optimised.AddParticles(Pickup.pgen_bubbles7, loc[0], loc[1], 6);
			Explosions.particles_optimised.AddParticles(Pickup.pgen_bubbles4, loc[0], loc[1], 12);
			Explosions.particles_optimised.AddParticles(Pickup.pgen_bubbles3, loc[0], loc[1], 18);
			Actor = Actor.FromPool(JBJGame.Game.actor_got_extra_life_pickup);
			// Clearing both motions holds the sprite where it was collected.
			HMotion = null;
			VMotion = null;
			GotPickup gp = new GotPickup(loc[0], loc[1], JBJGame.Game.actor_got_pickup);
			// The GotPickup sprite goes into the Pickups scene one channel below this bubble's
			// own.
			JBJGame.World.Pickups.addSprite(gp, channel - 1);
		}
	}
}
