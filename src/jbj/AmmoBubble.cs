/*
 * An ammo pickup that, once collected, stops colliding, bursts into three sizes of bubble
 * particles, switches to its collected animation with motion cleared, and spawns a GotPickup
 * sprite at its position.
 */
using com.alremex.meat;

namespace com.alremex.jbj
{
        public class AmmoBubble : Pickup
	{
		public AmmoBubble()
                        : base(JBJGame.Game.actor_ammo_pickup)
		{
                        ID = 1;
                        ScannerIcon = Scanner.actor_pickup_bubble;
		}

		public override void OnCollected()
		{

                        setFlag(CHECK_COLLISIONS, false);


                        Explosions.particles_optimised.AddParticles(pgen_bubbles7, loc[0], loc[1], 6);
                        Explosions.particles_optimised.AddParticles(pgen_bubbles4, loc[0], loc[1], 12);
                        Explosions.particles_optimised.AddParticles(pgen_bubbles3, loc[0], loc[1], 18);



			Actor = Actor.FromPool(JBJGame.Game.actor_got_ammo_pickup);
			HMotion = null;
			VMotion = null;

                        GotPickup gotp = new GotPickup(loc[0],loc[1],JBJGame.Game.actor_got_pickup);
                        // Added one channel below this pickup's own channel.
                        JBJGame.World.Pickups.addSprite(gotp, channel - 1);



		}

	}
}
