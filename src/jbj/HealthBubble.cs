/*
 * Health bubble pickup with ID 2. Once collected it stops colliding, bursts three sizes of bubble
 * particles, switches to a collected animation that stays in place and adds a GotPickup sprite.
 */
namespace com.alremex.jbj
{
	using Actor = com.alremex.meat.Actor;
	using Sprite = com.alremex.meat.Sprite;

	public class HealthBubble : Pickup
	{
		public HealthBubble() : base(JBJGame.Game.actor_health_pickup)
		{
			ID = 2;
			ScannerIcon = Scanner.actor_pickup_bubble;
		}

		public override void OnCollected()
		{
			// Collision checks are turned off, so the collected bubble no longer collides.
			setFlag(CHECK_COLLISIONS, false);
			Explosions.particles_optimised.AddParticles(Pickup.pgen_bubbles7, loc[0], loc[1], 6);
			Explosions.particles_optimised.AddParticles(Pickup.pgen_bubbles4, loc[0], loc[1], 12);
			Explosions.particles_optimised.AddParticles(Pickup.pgen_bubbles3, loc[0], loc[1], 18);
			Actor = Actor.FromPool(JBJGame.Game.actor_got_health_pickup);
			// With both motions null, the sprite stays where it was collected.
			HMotion = null;
			VMotion = null;
			GotPickup gp = new GotPickup(loc[0], loc[1], JBJGame.Game.actor_got_pickup);
			// The GotPickup sprite is added to Pickups one channel below this sprite's own.
			JBJGame.World.Pickups.addSprite(gp, channel - 1);
		}
	}
}
