/*
 * Plays a generic explosion at a point. The constructor drops a SmokeFlash into the particle scene
 * and sets this effect's decay. Each update then emits generic particles and ash, and the first
 * update also builds a fading cross from two thin rectangles.
 */
namespace com.alremex.jbj
{
	using Sprite = com.alremex.meat.Sprite;
	using Tween = com.alremex.meat.Tween;

	public class BasicExplosion : Explosion
	{
		private Sprite thinrect_1;
		private Sprite thinrect_2;
		private Sprite ring_1;
		private Sprite ring_2;
		private int n_particles = 50;

		public BasicExplosion(float x, float y) : base(x, y)
		{
			SmokeFlash fl = new SmokeFlash(x, y);
			JBJGame.World.Particles.addSprite(fl, 0);
			decay(24);
		}

		public override bool update()
		{
			// This runs once, on the first update, because it assigns thinrect_1. The cross is
			// placed at loc.
			if (thinrect_1 == null)
			{
				float X = loc[0];
				float Y = loc[1];
				Tween t;

				thinrect_1 = Sprite.FromPool(X, Y, JBJGame.Game.actor_particles_static_square_4);
				// A bar 1.5 wide and 172 tall, and below it a twin with the axes swapped, both
				// shrink to nothing over 12 steps. Their decay is also 12.
				t = Tween.FromPool(1.5, 0, 12, Tween.SmoothEaseOut); thinrect_1.TweenScaleX(t);
				t = Tween.FromPool(172, 0, 12, Tween.SmoothEaseOut); thinrect_1.TweenScaleY(t);
				JBJGame.World.Particles.addSprite(thinrect_1, 0);
				thinrect_1.decay(12);

				thinrect_1.Tint = JBJGame.color_light;
				t = Tween.FromPool(1, 0, 12, Tween.SmoothEaseOut); thinrect_1.TweenOpacity(t);

				thinrect_2 = Sprite.FromPool(X, Y, JBJGame.Game.actor_particles_static_square_4);
				t = Tween.FromPool(1.5, 0, 12, Tween.SmoothEaseOut); thinrect_2.TweenScaleY(t);
				t = Tween.FromPool(172, 0, 12, Tween.SmoothEaseOut); thinrect_2.TweenScaleX(t);
				JBJGame.World.Particles.addSprite(thinrect_2, 0);
				thinrect_2.decay(12);

				thinrect_2.Tint = JBJGame.color_light;
				t = Tween.FromPool(1, 0, 12, Tween.SmoothEaseOut); thinrect_2.TweenOpacity(t);
			}

			if (n_particles > 0)
			{
				Explosions.particles_optimised.AddParticles(Explosions.pgen_explosions_enemies_generic, loc[0], loc[1], n_particles);
				// Bursts shrink by 8 each update: 50, 42, 34, 26, 18, 10, 2. Then n_particles
				// reaches -6 and the bursts stop, after 182 particles over seven updates.
				n_particles -= 8;
			}

			// Ash is added on every update, not only while the bursts last.
			Explosions.particles_front.AddParticles(Explosions.emitter_explosion_ash, loc[0], loc[1], 5);

			return base.update();
		}
	}
}
