/*
 * An ammo pickup with a 20-second availability window; collecting it stops collisions, plays the
 * mini-pickup effect at its position and switches to the collected animation with all motion
 * cleared.
 */
using System;
using com.alremex.meat;

namespace com.alremex.jbj
{
        public class MiniAmmo:Pickup
        {

                public MiniAmmo()
                        : base(JBJGame.Game.actor_miniammo_pickup)
		{


                        ID = 8;
                        ScannerIcon = Scanner.actor_mini_pickup;
                               
                        time_available = TimeSpan.FromSeconds(20);
                }

		public override void OnCollected()
		{

                        setFlag(CHECK_COLLISIONS, false);

                        Explosions.GotMiniPickup(loc[0],loc[1]);


			Actor = Actor.FromPool(JBJGame.Game.actor_got_miniammo_pickup);
			HMotion = null;
			VMotion = null;


		}

        }
}
