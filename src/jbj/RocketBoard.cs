using com.alremex.meat;

namespace com.alremex.jbj
{
	public class RocketBoard : Weapon
	{
		/// <summary>
		/// Not a picture of the weapon itself, just the extra parts attached
		/// to a rider that has this weapon.
		/// </summary>
		private static Actor attachment;

		public RocketBoard() : base(0) 
		{
			Name = "jetboard";

			//Don't ever reload
			Ammo = int.MaxValue;
			
			// One static attachment image is shared, and each instance gets its own duplicate.
			if (attachment == null)
			{
				attachment = new Actor(Movie.CreateImage("18px/player.png"), 176, 0, 8, 8, 1);
				attachment.Scale = JBJGame.SRC_GRAPHICS_SCALE;
			}

			Attachment = attachment.duplicate();
		}

		protected override void Fire()
		{
		   ((JetBoard)Board).InitJump();
		}
	}
}
