/*
 * Board explosion that sprays palette-tinted board particles, fewer of them on each update.
 */
namespace com.alremex.jbj
{
	using Sprite = com.alremex.meat.Sprite;
	using Tween = com.alremex.meat.Tween;

	public class BoardExplosion : Explosion
	{
		private int n_particles = 30;

		public BoardExplosion(float x, float y) : base(x, y)
		{
			decay(12);
		}

		public override bool update()
		{
			if (n_particles > 0)
			{
				for (int i = 0; i < n_particles; i++)
				{
					// i % 5 + 5 gives 5 to 9, clamped to 7, so tints cycle 5, 6, 7, 7, 7. The
					// shared generator's Tint is set before each single particle.
					int palette_index = ((i % 5) + 5);
					if (palette_index > 7)
						palette_index = 7;
					Explosions.pgen_explosions_board.Tint = JBJGame.palette[palette_index];
					Explosions.particles_optimised.AddParticles(Explosions.pgen_explosions_board, loc[0], loc[1], 1);
				}
				// Counts run 30, 28, ..., 2: fifteen updates and 240 particles in all.
				n_particles -= 2;
			}

			return base.update();
		}
	}
}
