/*
 * Bloodstain effect. The constructor fires six hollow-box streaks, three vertical and three
 * horizontal, and resets the bloodstain generator's spawn radius. Every fifth update then emits
 * 100 particles, and their spread doubles after each burst. Both generators are fields of
 * Explosions, so their settings carry over between instances and are set again before use.
 */
namespace com.alremex.jbj
{
	using Actor = com.alremex.meat.Actor;
	using Sprite = com.alremex.meat.Sprite;
	using Tween = com.alremex.meat.Tween;

	public class GotBloodstain : Explosion
	{
		private float sdx_reduction;
		private Sprite thinrect_1;
		private Sprite thinrect_2;
		private Sprite ring_1;
		private Sprite ring_2;
		private int counter;
		private float spawn_deviation_x = JBJGame.SRC_GRAPHICS_SCALE * 14;

		public GotBloodstain(float x, float y) : base(x, y)
		{
			// One shared generator is reconfigured before each single particle. Hollowbox 3, 5 and
			// 8 get Y scale tween amounts of 128, 96 and 64, with X at 0.
			Explosions.pgen_got_bloodstain_burst.Actor = JBJGame.Game.actor_particles_static_hollowbox_3;
			Explosions.pgen_got_bloodstain_burst.ScaleXTweenAmount = 0;
			Explosions.pgen_got_bloodstain_burst.ScaleYTweenAmount = 128;
			Explosions.particles.AddParticles(Explosions.pgen_got_bloodstain_burst, loc[0], loc[1], 1);

			Explosions.pgen_got_bloodstain_burst.Actor = JBJGame.Game.actor_particles_static_hollowbox_5;
			Explosions.pgen_got_bloodstain_burst.ScaleXTweenAmount = 0;
			Explosions.pgen_got_bloodstain_burst.ScaleYTweenAmount = 96;
			Explosions.particles.AddParticles(Explosions.pgen_got_bloodstain_burst, loc[0], loc[1], 1);

			Explosions.pgen_got_bloodstain_burst.Actor = JBJGame.Game.actor_particles_static_hollowbox_8;
			Explosions.pgen_got_bloodstain_burst.ScaleXTweenAmount = 0;
			Explosions.pgen_got_bloodstain_burst.ScaleYTweenAmount = 64;
			Explosions.particles.AddParticles(Explosions.pgen_got_bloodstain_burst, loc[0], loc[1], 1);

			// The same three boxes again, with the amounts moved to X, make the horizontal set.
			Explosions.pgen_got_bloodstain_burst.Actor = JBJGame.Game.actor_particles_static_hollowbox_3;
			Explosions.pgen_got_bloodstain_burst.ScaleXTweenAmount = 128;
			Explosions.pgen_got_bloodstain_burst.ScaleYTweenAmount = 0;
			Explosions.particles.AddParticles(Explosions.pgen_got_bloodstain_burst, loc[0], loc[1], 1);

			Explosions.pgen_got_bloodstain_burst.Actor = JBJGame.Game.actor_particles_static_hollowbox_5;
			Explosions.pgen_got_bloodstain_burst.ScaleXTweenAmount = 96;
			Explosions.pgen_got_bloodstain_burst.ScaleYTweenAmount = 0;
			Explosions.particles.AddParticles(Explosions.pgen_got_bloodstain_burst, loc[0], loc[1], 1);

			Explosions.pgen_got_bloodstain_burst.Actor = JBJGame.Game.actor_particles_static_hollowbox_8;
			Explosions.pgen_got_bloodstain_burst.ScaleXTweenAmount = 64;
			Explosions.pgen_got_bloodstain_burst.ScaleYTweenAmount = 0;
			Explosions.particles.AddParticles(Explosions.pgen_got_bloodstain_burst, loc[0], loc[1], 1);

			// The radius is reset to one graphics-scale unit. Update doubles it, so a previous
			// bloodstain would otherwise leave it enlarged.
			Explosions.pgen_got_bloodstain.SpawnRadiusY = JBJGame.SRC_GRAPHICS_SCALE;
			Explosions.pgen_got_bloodstain.SpawnRadiusX = JBJGame.SRC_GRAPHICS_SCALE;

			decay(25);
		}

		public override bool update()
		{
			// Bursts fall on counter 0, 5, 10 and so on. Counter starts at 0, so the first update
			// always emits.
			if (counter % 5 == 0)
			{
				Explosions.particles_optimised.AddParticles(Explosions.pgen_got_bloodstain, loc[0], loc[1], 100);
				// The radius doubles after each burst: S, then 2S, 4S, 8S for successive bursts,
				// where S is SRC_GRAPHICS_SCALE.
				Explosions.pgen_got_bloodstain.SpawnRadiusY *= 2;
				Explosions.pgen_got_bloodstain.SpawnRadiusX *= 2;
			}

			counter++;

			return base.update();
		}
	}
}
