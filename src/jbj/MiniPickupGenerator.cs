/*
 * Chooses the next small pickup from the player's state, rationing rockets and health by how many
 * calls have passed since each was last handed out and otherwise favouring ammo.
 */
using com.alremex.meat;
using com.alremex.jbj;

namespace com.alremex.jbj
{
	public class MiniPickupGenerator
	{
		/// <summary>
		/// Incremented once per NextPickup call; each last_* field stores its value when that
		/// pickup type was issued.
		/// </summary>
		private int count;
		/// <summary>
		/// Starting far below zero lets the first frequency check for each type pass.
		/// </summary>
		private int last_ammo = -1024;
		private int last_health = -1024;
		private int last_rocket = -1024;
		private int max_health_frequency = 2;
		private int max_rocket_frequency = 8;
		
		public MiniPickupGenerator ()
		{
			
		}
		
		public  Pickup NextPickup ()
		{
			this.count++;
			Player player = JBJGame.Game.player;
			// Rockets are checked first and only come when the player has none and at least 8
			// calls have passed since the last rocket.
			if (JBJGame.Game.Rockets == 0 && this.count - this.last_rocket >= this.max_rocket_frequency) {
				this.last_rocket = this.count;
				return new RocketPickup ();
			}
			// Health comes when it is below 20 or at most a quarter of the maximum, and at least 2
			// calls have passed since the last health pickup; with a maximum of 200, health 45
			// qualifies and 60 does not.
			if (player.Health < 20 || player.Health <= player.MaxHealth / 4) {
				if (this.count - this.last_health >= this.max_health_frequency) {
					this.last_health = this.count;
					return new MiniHealth ();	
				}
			}
			// A clip below ClipSize always gets ammo.
			if (player.Board.Weapon.Ammo < player.Board.Weapon.ClipSize) {
				this.last_ammo = this.count;
				return new MiniAmmo ();	
			} else {
				return RandomPickup ();
			}
		}
		
		private Pickup RandomPickup ()
		{
			Pickup pickup;
			// Health or rockets come only when randRange(15) returns 0, and rockets only when
			// randRange(5) then also returns 0.
			if (Movie.randRange (15) > 0) {
				pickup = new MiniAmmo ();
				this.last_ammo = this.count;
			} else {
				if (Movie.randRange (5) > 0) {
					pickup = new MiniHealth ();
					this.last_health = this.count;
				} else {
					pickup = new RocketPickup ();
					this.last_rocket = this.count;
				}
			}
			return pickup;
		}
	}
}
