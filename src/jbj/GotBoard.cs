/*
 * Board-collected effect, built in the constructor. Two thin rectangles form a cross that widens,
 * spins half a turn and fades. A filled ring and an outline ring grow and fade with it. All of
 * these last 16 steps, while the effect's own decay is 18. Update adds 100 board particles on
 * every fifth call.
 */
namespace com.alremex.jbj
{
	using Sprite = com.alremex.meat.Sprite;
	using Tween = com.alremex.meat.Tween;

	public class GotBoard : Explosion
	{
		private float sdx_reduction;
		private Sprite thinrect_1;
		private Sprite thinrect_2;
		private Sprite ring_1;
		private Sprite ring_2;
		private int counter;
		private float spawn_deviation_x = JBJGame.SRC_GRAPHICS_SCALE * 14;

		public GotBoard(float x, float y) : base(x, y)
		{
			// One length for every tween and sprite decay below, so all four sprites finish
			// together.
			short duration = 16;
			Tween t;

			sdx_reduction = spawn_deviation_x / 18.0f;

			thinrect_1 = Sprite.FromPool(x, y, JBJGame.Game.actor_particles_static_square_4);
			t = Tween.FromPool(1.0, 8.0, duration, Tween.SmoothEaseIn); thinrect_1.TweenScaleX(t);
			// This makes a thin tall bar: ScaleY is fixed at 172 while ScaleX grows from 1 to 8.
			// thinrect_2 swaps the axes to complete the cross.
			thinrect_1.ScaleY = 172;
			JBJGame.World.Particles.addSprite(thinrect_1, 0);
			thinrect_1.decay(duration);
			thinrect_1.Tint = JBJGame.palette[6];
			t = Tween.FromPool(1, 0, duration, Tween.SmoothEaseInOut); thinrect_1.TweenOpacity(t);
			// Both bars rotate from 0 to 180 with the same easing, so the cross turns as one.
			t = Tween.FromPool(0, 180, duration, Tween.SmoothEaseInOut); thinrect_1.TweenRotation(t);

			thinrect_2 = Sprite.FromPool(x, y, JBJGame.Game.actor_particles_static_square_4);
			t = Tween.FromPool(1.0, 8.0, duration, Tween.SmoothEaseIn); thinrect_2.TweenScaleY(t);
			thinrect_2.ScaleX = 172;
			JBJGame.World.Particles.addSprite(thinrect_2, 0);
			thinrect_2.decay(duration);
			thinrect_2.Tint = JBJGame.palette[6];
			t = Tween.FromPool(1, 0, duration, Tween.SmoothEaseInOut); thinrect_2.TweenOpacity(t);
			t = Tween.FromPool(0, 180, duration, Tween.SmoothEaseInOut); thinrect_2.TweenRotation(t);

			ring_1 = Sprite.FromPool(x, y, JBJGame.Game.actor_particles_circular_18);
			// Clone gives the Y axis its own tween object, separate from the one already handed to
			// TweenScaleX.
			t = Tween.FromPool(0.5, 3, duration, Tween.SmoothEaseIn); ring_1.TweenScaleX(t); ring_1.TweenScaleY(t.Clone());
			JBJGame.World.Particles.addSprite(ring_1, 0);
			ring_1.decay(duration);
			ring_1.Tint = JBJGame.color_light;
			t = Tween.FromPool(1, 0, duration, Tween.SmoothEaseOut); ring_1.TweenOpacity(t);

			ring_2 = Sprite.FromPool(x, y, JBJGame.Game.actor_particles_outline_circular_36);
			// The outline ring starts smaller (0.25) and ends larger (4.5) than the filled ring,
			// which goes from 0.5 to 3.
			t = Tween.FromPool(0.25, 4.5, duration, Tween.SmoothEaseIn); ring_2.TweenScaleX(t); ring_2.TweenScaleY(t.Clone());
			JBJGame.World.Particles.addSprite(ring_2, 0);
			ring_2.decay(duration);
			ring_2.Tint = JBJGame.color_light;
			t = Tween.FromPool(1, 0, duration, Tween.SmoothEaseOut); ring_2.TweenOpacity(t);

			decay(18);
		}

		public override bool update()
		{
			// With counter starting at 0, bursts fall on calls 0, 5, 10, 15 and so on.
			if (counter % 5 == 0)
				Explosions.particles_optimised.AddParticles(Explosions.pgen_got_board, loc[0], loc[1], 100);

			counter++;

			return base.update();
		}
	}
}
