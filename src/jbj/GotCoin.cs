/*
 * Coin-collected effect. A short 8-step cross of thin rectangles and two rings grow and fade.
 * Every update also sprays 5 coin particles whose horizontal spread narrows by equal steps. The
 * coin generator is shared, so its SpawnDeviationX is set right before each use.
 */
namespace com.alremex.jbj
{
	using Sprite = com.alremex.meat.Sprite;
	using Tween = com.alremex.meat.Tween;

	public class GotCoin : Explosion
	{
		private float sdx_reduction;
		private Sprite thinrect_1;
		private Sprite thinrect_2;
		private Sprite ring_1;
		private Sprite ring_2;
		private float spawn_deviation_x = JBJGame.SRC_GRAPHICS_SCALE * 14;

		public GotCoin(float x, float y) : base(x, y)
		{
			short duration = 8;

			// The spread loses 1/18 of its start each update. From 14S it goes to 14S·17/18, then
			// 14S·16/18, and reaches 0 after 18 updates (S is SRC_GRAPHICS_SCALE).
			sdx_reduction = spawn_deviation_x / 18.0f;

			Tween t;

			// These bars grow only from 0.5 to 3 over 8 steps, and they do not rotate.
			thinrect_1 = Sprite.FromPool(x, y, JBJGame.Game.actor_particles_static_square_4);
			t = Tween.FromPool(0.5, 3.0, duration, Tween.SmoothEaseIn); thinrect_1.TweenScaleX(t);
			thinrect_1.ScaleY = 172;
			JBJGame.World.Particles.addSprite(thinrect_1, 0);
			thinrect_1.decay(duration);
			thinrect_1.Tint = JBJGame.palette[6];
			t = Tween.FromPool(1, 0, duration, Tween.SmoothEaseInOut); thinrect_1.TweenOpacity(t);

			thinrect_2 = Sprite.FromPool(x, y, JBJGame.Game.actor_particles_static_square_4);
			t = Tween.FromPool(0.5, 3.0, duration, Tween.SmoothEaseIn); thinrect_2.TweenScaleY(t);
			thinrect_2.ScaleX = 172;
			JBJGame.World.Particles.addSprite(thinrect_2, 0);
			thinrect_2.decay(duration);
			thinrect_2.Tint = JBJGame.palette[6];
			t = Tween.FromPool(1, 0, duration, Tween.SmoothEaseInOut); thinrect_2.TweenOpacity(t);

			ring_1 = Sprite.FromPool(x, y, JBJGame.Game.actor_particles_circular_18);
			// Clone keeps the X and Y tweens separate. ring_2 below grows from 0.25 to 2.25.
			t = Tween.FromPool(0.5, 1.5, duration, Tween.SmoothEaseIn); ring_1.TweenScaleX(t); ring_1.TweenScaleY(t.Clone());
			JBJGame.World.Particles.addSprite(ring_1, 0);
			ring_1.decay(duration);
			ring_1.Tint = JBJGame.color_light;
			t = Tween.FromPool(1, 0, duration, Tween.SmoothEaseOut); ring_1.TweenOpacity(t);

			ring_2 = Sprite.FromPool(x, y, JBJGame.Game.actor_particles_outline_circular_36);
			t = Tween.FromPool(0.25, 2.25, duration, Tween.SmoothEaseIn); ring_2.TweenScaleX(t); ring_2.TweenScaleY(t.Clone());
			JBJGame.World.Particles.addSprite(ring_2, 0);
			ring_2.decay(duration);
			ring_2.Tint = JBJGame.color_light;
			t = Tween.FromPool(1, 0, duration, Tween.SmoothEaseOut); ring_2.TweenOpacity(t);

			decay(18);
		}

		public override bool update()
		{
			// Set on every call because GotMiniPickup and RemovePickup write the same generator
			// field.
			Explosions.pgen_got_coin.SpawnDeviationX = spawn_deviation_x;
			Explosions.particles_optimised.AddParticles(Explosions.pgen_got_coin, loc[0], loc[1], 5);

			spawn_deviation_x -= sdx_reduction;

			return base.update();
		}
	}
}
