/*
 * A surfing enemy that cruises at a random height and heads for the player, growing faster and
 * wider-ranging when aggroed. The constructor sets aggro ranges, reaction times and a randomised
 * safe vertical speed. Assigning a Board sets speed limits from the game's board constants and
 * ties the baby-chasing range to the board's weapon range. AggroOn and AggroOff switch between the
 * narrow range and the doubled one, and between a third and a sixth of the board's top horizontal
 * speed.
 */
using System;
using com.alremex.meat;
using com.alremex.generic;
using com.galvetia.genericarcade;


namespace com.alremex.jbj
{
	public class EnemyMinion : EnemySurfer
	{

		float aggro_min;
		float aggro_max;
		float cruising_height;


		public EnemyMinion() : base(JBJGame.Game.actor_enemy_minion_surf[0])
		{
			SurfActor = JBJGame.Game.actor_enemy_minion_surf;
			MaxHealth = 5;
			Health = 5;

			aggro_min = ArcadeGame.GRID_SIZE * 30;
			aggro_max = aggro_min * 2;

			AggroRangeChasingBaby = 0;
			AggroRangeH = aggro_min;
			// Only the horizontal range decides aggro; the vertical range is unlimited.
			AggroRangeV = float.MaxValue;
			ChasesBabies = true;

			SafeVVelocity = JBJGame.Game.BOARD_MAX_V_THRUST_VELOCITY;
			var deviation = Movie.randRangeFloat(.2f);
			SafeVVelocity *= .8f + deviation;

			ReactionTimeH = TimeSpan.FromSeconds(.25);
			ReactionTimeV = ReactionTimeH;
			ReactionTimeFire = TimeSpan.FromSeconds(.3);
			LevelUpRate = 2;
			Mass = 1;

			RandomizeCruisingHeight();
		}
		public override Board Board
		{
			set
			{
				base.Board = value;
				MaxHVelocity = JBJGame.Game.BOARD_MAX_H_VELOCITY / 6;
				var deviation = Movie.randRangeFloat(.2f);
				MaxHVelocity *= .9f + deviation;
				AccelerationV = JBJGame.Game.BOARD_THRUST * .4f;
				MaxVVelocity = JBJGame.Game.BOARD_MAX_V_THRUST_VELOCITY * .75f;
				// Setting a board overwrites SafeVVelocity with the full, unscaled thrust speed.
				SafeVVelocity = JBJGame.Game.BOARD_MAX_V_THRUST_VELOCITY;
				AggroRangeChasingBaby = Board.WeaponRange;
			}
		}
		private void RandomizeCruisingHeight()
		{
			// Cruising height is a quarter of GameHeight plus a random amount up to another
			// quarter.
			cruising_height = Movie.randRange(MenuMovie.GameHeight / 4) + MenuMovie.GameHeight / 4;
		}

		public override bool update()
		{
			return base.update();
		}
		protected override void AggroOff()
		{
			base.AggroOff();
			AggroRangeH = aggro_min;
			// Each de-aggro picks a new top speed: a sixth of the board maximum, times .9 plus a
			// random deviation.
			MaxHVelocity = JBJGame.Game.BOARD_MAX_H_VELOCITY / 6;
			var deviation = Movie.randRangeFloat(.2f);
			MaxHVelocity *= .9f + deviation;

			AggroRangeChasingBaby = Board.WeaponRange;
		}
		protected override void AggroOn()
		{
			base.AggroOn();
			AggroRangeH = aggro_max;
			AggroRangeChasingBaby = aggro_max; 
			MaxHVelocity = JBJGame.Game.BOARD_MAX_H_VELOCITY / 3;
		}

		protected override void IdleHorizontal()
		{
			var player = JBJGame.Game.player;
			if (!player.IsFairGame || player.IsDefinitelyDead)
			{
				base.IdleHorizontal();
				return;
			}
			// The sign of RealDistanceFromPlayer picks the side: a negative value thrusts right,
			// otherwise left.
			if (RealDistanceFromPlayer < 0)
			{
				HorizontalThrust = Directions.Right;
			}
			else
			{
				HorizontalThrust = Directions.Left;
			}
		}
		protected override void IdleVertical()
		{
			// Thrusts while blocked horizontally or while loc[1] is at or past cruising height.
			// Each such call has a 1 in 500 chance of picking a new cruising height.
			if (Board.PathObstructedH || loc[1] >= cruising_height)
			{
				VerticalThrust = true;
				if (Movie.randRange(500) == 0)
				{
					RandomizeCruisingHeight();
				}
			}
			else
			{
				base.IdleVertical();
			}
		}
		protected override void InitUpgrades()
		{
			AddStat("health", 3, 25);
			AddStat("difficulty", 1, 5);
		}

		public override int MinBatchSize
		{
			get { return 2; }
		}
		/// <summary>
		/// Overrides the base member, so EnemySurfer references see this value.
		/// </summary>
		public override int MaxBatchSize
		{
			get { return 24; }
		}
		public override EnemyTypes Type
		{
			get { return EnemyTypes.Minion; }
		}
	}
}
