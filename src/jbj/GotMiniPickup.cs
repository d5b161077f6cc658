/*
 * Mini-pickup collected effect. The constructor builds a 16-step rotating cross and two rings that
 * grow and fade, with bars growing from 0.5 to 4. Each update sprays 5 coin particles, and their
 * spread shrinks by 1/18 of its start every call.
 */
namespace com.alremex.jbj
{
	using Sprite = com.alremex.meat.Sprite;
	using Tween = com.alremex.meat.Tween;

	public class GotMiniPickup : Explosion
	{
		private float sdx_reduction;
		private Sprite thinrect_1;
		private Sprite thinrect_2;
		private Sprite ring_1;
		private Sprite ring_2;
		private int counter;
		private float spawn_deviation_x = JBJGame.SRC_GRAPHICS_SCALE * 14;

		public GotMiniPickup(float x, float y) : base(x, y)
		{
			// One duration for every tween and sprite decay, so the four sprites end together,
			// while the effect itself decays at 18.
			short duration = 16;
			Tween t;

			// This step brings the spread from 14 graphics-scale units down to 0 after 18 updates.
			sdx_reduction = spawn_deviation_x / 18.0f;

			thinrect_1 = Sprite.FromPool(x, y, JBJGame.Game.actor_particles_static_square_4);
			t = Tween.FromPool(0.5, 4.0, duration, Tween.SmoothEaseIn); thinrect_1.TweenScaleX(t);
			// A fixed length of 172 with a width growing from 0.5 to 4 gives a thin bar.
			// thinrect_2 swaps the axes.
			thinrect_1.ScaleY = 172;
			JBJGame.World.Particles.addSprite(thinrect_1, 0);
			thinrect_1.decay(duration);
			thinrect_1.Tint = JBJGame.palette[6];
			t = Tween.FromPool(1, 0, duration, Tween.SmoothEaseInOut); thinrect_1.TweenOpacity(t);
			// Both bars spin half a turn over the same duration.
			t = Tween.FromPool(0, 180, duration, Tween.SmoothEaseInOut); thinrect_1.TweenRotation(t);

			thinrect_2 = Sprite.FromPool(x, y, JBJGame.Game.actor_particles_static_square_4);
			t = Tween.FromPool(0.5, 4.0, duration, Tween.SmoothEaseIn); thinrect_2.TweenScaleY(t);
			thinrect_2.ScaleX = 172;
			JBJGame.World.Particles.addSprite(thinrect_2, 0);
			thinrect_2.decay(duration);
			thinrect_2.Tint = JBJGame.palette[6];
			t = Tween.FromPool(1, 0, duration, Tween.SmoothEaseInOut); thinrect_2.TweenOpacity(t);
			t = Tween.FromPool(0, 180, duration, Tween.SmoothEaseInOut); thinrect_2.TweenRotation(t);

			ring_1 = Sprite.FromPool(x, y, JBJGame.Game.actor_particles_circular_18);
			// Cloned so each axis owns its own tween.
			t = Tween.FromPool(0.5, 3, duration, Tween.SmoothEaseIn); ring_1.TweenScaleX(t); ring_1.TweenScaleY(t.Clone());
			JBJGame.World.Particles.addSprite(ring_1, 0);
			ring_1.decay(duration);
			ring_1.Tint = JBJGame.color_light;
			t = Tween.FromPool(1, 0, duration, Tween.SmoothEaseOut); ring_1.TweenOpacity(t);

			ring_2 = Sprite.FromPool(x, y, JBJGame.Game.actor_particles_outline_circular_36);
			t = Tween.FromPool(0.25, 4.5, duration, Tween.SmoothEaseIn); ring_2.TweenScaleX(t); ring_2.TweenScaleY(t.Clone());
			JBJGame.World.Particles.addSprite(ring_2, 0);
			ring_2.decay(duration);
			ring_2.Tint = JBJGame.color_light;
			t = Tween.FromPool(1, 0, duration, Tween.SmoothEaseOut); ring_2.TweenOpacity(t);

			decay(18);
		}

		public override bool update()
		{
			// The generator is shared, so the spread is written here on every call; other effects
			// change it too.
			Explosions.pgen_got_coin.SpawnDeviationX = spawn_deviation_x;
			Explosions.particles_optimised.AddParticles(Explosions.pgen_got_coin, loc[0], loc[1], 5);

			spawn_deviation_x -= sdx_reduction;

			return base.update();
		}
	}
}
