/*
 * Health bar scene: a bar sprite chosen by animation frame, with four digits above or below it.
 * Setting Health only moves the target. Each update steps the shown value toward the target and
 * redraws both the bar and the digits.
 */
using System;

namespace com.alremex.jbj
{
	using Actor = com.alremex.meat.Actor;
	using Directions = com.alremex.meat.Directions;
	using Scene = com.alremex.meat.Scene;
	using Sprite = com.alremex.meat.Sprite;
	using Digits = com.alremex.meat.gameutil.Digits;

	public class HealthBar : Scene
	{
		private Digits digits;
		private Sprite bar;
		private int max;
		private int target_value;
		private int displayed_value;

		public HealthBar(int max, Directions positioning)
		{
			this.max = max;

			bar = new Sprite(Actor.FromPool(JBJGame.Game.actor_healthbar));
			digits = new Digits(4, JBJGame.Game.actor_healthbar_digits);
			digits.DisplayMode = 1;
			digits.Spacing = 0 - JBJGame.SRC_GRAPHICS_SCALE;
			digits.Alignment = 2;
			// Down puts the digits under the bar; any other direction puts them above it.
			if (positioning == Directions.Down)
				digits.Top = bar.Bottom;
			else
				digits.Bottom = bar.Top;

			addSprite(bar);
			addSprite(digits);

			// The bar starts full, with target and shown value equal, so update changes nothing
			// until Health is set.
			digits.Display = max;
			displayed_value = max;
			target_value = max;
			Display(max);
		}

		public override bool update()
		{
			bool alive = base.update();

			if (target_value != displayed_value)
			{
				int increment = 1;
				int difference = Math.Abs(target_value - displayed_value);

				// The step size depends on the gap. Going from 1000 to 0 it moves 100 at a time
				// down to 500, then 50 down to 150, 10 down to 50, 5 down to 15, then 1. No step
				// is larger than the gap, so it never overshoots.
				if (difference > 500)
					increment = 100;
				else if (difference > 150)
					increment = 50;
				else if (difference > 50)
					increment = 10;
				else if (difference > 15)
					increment = 5;

				if (target_value < displayed_value)
					displayed_value -= increment;
				else
					displayed_value += increment;

				Display(displayed_value);
			}

			return alive;
		}

		public int Health
		{
			get
			{
				return target_value;
			}
			set
			{
				target_value = value;
			}
		}

		private void Display(float value)
		{
			// The value is turned into a ratio clamped to 0..1, which picks the frame. With 10
			// frames, 35 of 100 gives frame 3, and full health gives 10, clamped to 9.
			float r_value = value / max;
			if (r_value > 1.0f)
				r_value = 1.0f;
			if (r_value < 0)
				r_value = 0;

			int frame = (int) (JBJGame.Game.actor_healthbar.Anim.Length * r_value);
			if (frame >= JBJGame.Game.actor_healthbar.Anim.Length)
				frame = JBJGame.Game.actor_healthbar.Anim.Length - 1;
			bar.Actor.Frame = frame;

			digits.Display = (int) value;
		}
	}
}
