/*
 * Particle-only effect: each update sprays 5 coin particles with a narrowing spread, and no
 * sprites are built.
 */
namespace com.alremex.jbj
{
	public class RemovePickup : Explosion
	{
		private float sdx_reduction;
		private float spawn_deviation_x = JBJGame.SRC_GRAPHICS_SCALE * 14;

		public RemovePickup(float x, float y) : base(x, y)
		{
			// The spread falls from 14S by 14S/18 per update and reaches 0 at the 18th update.
			sdx_reduction = spawn_deviation_x / 18.0f;
			decay(18);
		}

		public override bool update()
		{
			Explosions.pgen_got_coin.SpawnDeviationX = spawn_deviation_x;
			Explosions.particles_optimised.AddParticles(Explosions.pgen_got_coin, loc[0], loc[1], 5);

			spawn_deviation_x -= sdx_reduction;

			return base.update();
		}
	}
}
