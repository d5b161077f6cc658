/*
 * Holds behaviour shared by enemy sprites: horizontal wrap-around, damped motion, contact damage
 * with timed immunity, death with a pickup and explosion, batch placement and per-level stats. The
 * constructor sets up motion and calls the virtual InitUpgrades to fill the stat tables. It then
 * sets Level, whose setter reads those tables to set health and difficulty, so subclasses override
 * InitUpgrades and AdjustStatsForLevel to change stats. Each update wraps the position and
 * advances both immunity timers before handing over to the base class. Damage arrives through
 * CollidedWithPlayer or CollidedWithProjectile, and when health runs out, OnHealthDepleted drops
 * booty, explodes and reports to the game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.alremex.meat;
using com.alremex.generic;
using com.alremex.meat.motion;
using com.galvetia.genericarcade;


namespace com.alremex.jbj
{
	public class EnemyGeneric : Character, IEntity, IEnemy
	{
		/// <summary>
		/// Each immunity counter is int.MaxValue while idle. A hit sets it to 0, and update counts
		/// it up to max_immunity, then re-enables that kind of collision.
		/// </summary>
		private int player_immunity_counter;
		protected int projectile_immunity_counter;
		protected int max_immunity;
		protected MoveBy moveby_hm;
		protected MoveBy moveby_vm;
		IProjectile last_projectile;
		private bool player_collisions_disabled;
		private bool projectile_collisions_disabled;


		public EnemyGeneric(Actor actor) : base(actor)
		{
			max_immunity = JBJGame.Game.ScaleDurationForFrameRate(64 * 512);
			player_immunity_counter = int.MaxValue;
			projectile_immunity_counter = int.MaxValue;
			InitialiseMotion();

			TrackPreviousCollisionBounds = true;
			ScannerIcon = Scanner.actor_enemy_generic;
			InitUpgrades();
			Level = 0;
		}
		private Pickup AddBooty()
		{
			var pickup = JBJGame.Game.MiniPickupGenerator.NextPickup();
			pickup.loc[1] = this.loc[1];
			pickup.loc[0] = this.loc[0];
			pickup.channel = 0;
			// Throws the pickup with a quarter of the maximum vertical speed, negated, and half of
			// the enemy's horizontal speed.
			pickup.VMotion.Velocity = -JBJGame.Game.BOARD_MAX_V_VELOCITY / 4;
			pickup.HMotion.Velocity = HMotion.Velocity / 2;
			JBJGame.World.Pickups.addSprite(pickup);
			JBJGame.PopIn(pickup);
			return pickup;
		}

		protected virtual void InitialiseMotion()
		{
			moveby_hm = MoveBy.FromPool();
			moveby_hm.Velocity = 0;
			// Resistance and Friction live on the MoveBy objects; the generic Pushback methods use
			// Friction to damp a bounce.
			moveby_hm.Resistance = .97f;
			moveby_hm.Friction = .75f;

			HMotion = moveby_hm;


			moveby_vm = MoveBy.FromPool();
			moveby_vm.Velocity = 0;
			moveby_vm.Resistance = .97f;
			moveby_vm.Friction = .75f;

			VMotion = moveby_vm;
		}


		public override bool update()
		{
			// Wraps across the world edge; for example, x = -5 in a width of 1000 becomes 995.
			// Resetting the previous horizontal position keeps it next to the new x rather than a
			// world-width away.
			if (loc[0] < 0)
			{
				loc[0] += JBJGame.World.Width;
				ResetPreviousPositionH();
			}
			else if (loc[0] > JBJGame.World.Width)
			{
				loc[0] -= JBJGame.World.Width;
				ResetPreviousPositionH();
			}

			if (player_immunity_counter < int.MaxValue)
			{
				++player_immunity_counter;
				if (player_immunity_counter == max_immunity)
				{
					PlayerCollisionsDisabled = false;
					player_immunity_counter = int.MaxValue;
				}
			}
			if (projectile_immunity_counter < int.MaxValue)
			{
				++projectile_immunity_counter;
				if (projectile_immunity_counter == max_immunity)
				{
					ProjectileCollisionsDisabled = false;
					projectile_immunity_counter = int.MaxValue;
				}
			}




			return base.update();
		}
		public override void OnHealthDepleted()
		{
			AddBooty();
			Explode();
			JBJGame.Game.GotEnemy(this);
		}
		public virtual void Explode()
		{
			kill();
			// The explosion is centred on the collision box.
			Explosions.BasicExplosion(CLeft + (CRight - CLeft) / 2, CTop + (CBottom - CTop) / 2);
			// A DeathFrame sprite is added to the enemy layer on the same channel in place of the
			// killed enemy.
			var df = new DeathFrame(this);
			df.channel = channel;
			JBJGame.World.Enemies.addSprite(df);
		}

		public virtual void CollidedWithPlayer(Player player)
		{
			// Contact damage goes both ways: the enemy loses the player's damage and the player
			// takes this enemy's. Player contact then stays off until the immunity counter runs
			// out.
			if (PlayerCollisionsDisabled) return;
			Health -= player.DamageInflicted;
			player.TakeDamage(DamageInflicted);
			PlayerCollisionsDisabled = true;
			player_immunity_counter = 0;
		}



		public virtual bool PushbackLeft(Block block)
		{
			if(moveby_hm != null)
			{
				// Bounces off the block: the velocity reverses and is scaled by Friction, so 4
				// becomes -3 with Friction .75. Anything under .1 snaps to 0 so the enemy stops
				// instead of jittering.
				moveby_hm.Velocity = -moveby_hm.Velocity;
				moveby_hm.Velocity *= moveby_hm.Friction;
				if(Math.Abs(moveby_hm.Velocity) < .1f) moveby_hm.Velocity = 0;
			}
			return true;
		}
		public virtual bool PushbackRight(Block block)
		{
			if (moveby_hm != null)
			{
				moveby_hm.Velocity = -moveby_hm.Velocity;
				moveby_hm.Velocity *= moveby_hm.Friction;
				if (Math.Abs(moveby_hm.Velocity) < .1f) moveby_hm.Velocity = 0;
			}
			return true;
		}
		public virtual bool PushbackUp(Block block)
		{
			if (moveby_vm != null)
			{
				moveby_vm.Velocity = -moveby_vm.Velocity;
				moveby_vm.Velocity *= moveby_vm.Friction;
				if (Math.Abs(moveby_vm.Velocity) < .1f) moveby_vm.Velocity = 0;
			}
			return true;
		}
		public virtual bool PushbackDown(Block block)
		{
			if (moveby_vm != null)
			{
				moveby_vm.Velocity = -moveby_vm.Velocity;
				moveby_vm.Velocity *= moveby_vm.Friction;
				if (Math.Abs(moveby_vm.Velocity) < .1f) moveby_vm.Velocity = 0;
			}
			return true;
		}
		public bool PlayerCollisionsDisabled
		{
			get
			{
				// A teleporting enemy can't be touched by the player or by projectiles, whatever
				// the stored flag says.
				if(IsTeleporting) return true;
				return player_collisions_disabled;
			}
			set { player_collisions_disabled = value; }
		}

		public bool ProjectileCollisionsDisabled
		{
			get
			{
				if(IsTeleporting) return true;
				return projectile_collisions_disabled;
			}
			set { projectile_collisions_disabled = value; }
		}
		public void CollidedWithProjectile(IProjectile p)
		{
			// Only a repeat hit from the same projectile during immunity is ignored. A different
			// projectile still does damage and restarts the immunity.
			if (ProjectileCollisionsDisabled && last_projectile == p) return;
			TakeDamage(p.DamageInflicted);
			p.OnCollidedWithEnemy(this);
			ProjectileCollisionsDisabled = true;
			projectile_immunity_counter = 0;
			last_projectile = p;
		}


		public override bool doCollisionDetection()
		{
			// Block collisions are checked only while some motion has a non-zero velocity; the
			// health bar is repositioned on every call.
			if ((HMotion != null && HMotion.Velocity != 0) ||
				((VMotion != null && VMotion.Velocity != 0)) ||
				(Motion != null && Motion.Velocity != 0))
			{
				Block.CheckCollisions(this);
			}


			PositionHealthBar();

			return base.doCollisionDetection();
		}





		public virtual int Score
		{
			get { return 25; }
		}
		public virtual int CashValue
		{
			get { return Difficulty; }
		}
		public override void TakeDamage(float amount)
		{
			base.TakeDamage(amount);
			// The damage sound plays only for a positive hit that the enemy survives.
			if(Health > 0 && amount > 0) JBJGame.audio_enemy_take_damage.Play();
		}

		public Actor ScannerIcon{get; set;}
		public EnemyDefinition Definition{get; set;}



		public virtual void PositionBatch(List<IEnemy> enemies)
		{
			// Spreads the batch evenly round the wrapping world from a random start. With width
			// 1000, 4 enemies and a start of 900, x is 900, 150, 400, 650. The list must not be
			// empty, and every entry must be an EnemyGeneric.
			var spawnDeviation = JBJGame.World.Width / enemies.Count;
			var spawnX = (float)Movie.randRange(JBJGame.World.Width);
			foreach (var iEnemy in enemies)
			{
				EnemyGeneric enemy = iEnemy as EnemyGeneric;
				enemy.loc[0] = spawnX;
				enemy.loc[1] = Movie.randRange(JBJGame.World.Height);
				JBJGame.Game.PositionOverTerrain(enemy);
				// After terrain placement, the enemy is clamped between the ceiling's bottom and
				// the ground's top.
				if (enemy.Top < JBJGame.World.Ceiling.Bottom) enemy.Top = JBJGame.World.Ceiling.Bottom;
				else if (enemy.Bottom > JBJGame.World.Ground.Top) enemy.Bottom = JBJGame.World.Ground.Top;
				spawnX += spawnDeviation;
				if (spawnX >= JBJGame.World.Width) spawnX -= JBJGame.World.Width;
				enemy.ResetPreviousPosition();
			}
		}
		public virtual int MinBatchSize
		{
			get { return 1; }
		}
		public virtual int MaxBatchSize
		{
			get { return 24; }
		}


		public int Difficulty { get; set; }


		protected List<string> stat_names;
		protected List<float[]> stat_values;
		int level;
		protected virtual void InitUpgrades()
		{
			AddStat("health", 5, 50);
			AddStat("difficulty", 1, 10);
			LevelUpRate = 2;
		}
		public void AddStat(string name, int min_value, int max_value)
		{
			if (stat_names == null)
			{
				stat_names = new List<string>();
				stat_values = new List<float[]>();
			}
			// Builds ten levels: nine linear steps from min, each truncated to int, then exactly
			// max. For health 5 to 50 the step is 5, giving 5, 10, ... 45, then 50. Adding a name
			// again replaces its table.
			var levels = new float[10];
			float value = min_value;
			float diff = ((float)(max_value - min_value)) / 9;
			for (int i = 0; i < 9; ++i)
			{
				levels[i] = (int)value;
				value += diff;
			}
			levels[9] = max_value;
			if (stat_names.Contains(name))
			{
				int index = stat_names.IndexOf(name);
				stat_values[index] = levels;
			}
			else
			{
				stat_names.Add(name);
				stat_values.Add(levels);
			}
		}
		public void AddStat(string name, float min_value, float max_value)
		{
			if (stat_names == null)
			{
				stat_names = new List<string>();
				stat_values = new List<float[]>();
			}
			// Builds the same ten-level table without truncation, so fractional steps are kept.
			var levels = new float[10];
			float value = min_value;
			float diff = (max_value - min_value) / 9;
			for (int i = 0; i < 9; ++i)
			{
				levels[i] = value;
				value += diff;
			}
			levels[9] = max_value;
			if (stat_names.Contains(name))
			{
				int index = stat_names.IndexOf(name);
				stat_values[index] = levels;
			}
			else
			{
				stat_names.Add(name);
				stat_values.Add(levels);
			}
		}




		public float StatValue(int index)
		{
			// Reads the entry for the current Level, which the setter caps at 9, the last table
			// slot.
			return stat_values[index][Level];
		}
		public int Level
		{
			get { return level; }
			set
			{
				// Only the upper bound is clamped. Setting a level also resets Health to the new
				// MaxHealth through AdjustStatsForLevel.
				level = value;
				if (level > 9) level = 9;
				AdjustStatsForLevel();
			}
		}
		protected virtual void AdjustStatsForLevel()
		{
			MaxHealth = (int)StatValue("health");
			Health = MaxHealth;
			Difficulty = (int)StatValue("difficulty");
		}
		public bool IsFullyUpgraded
		{
			get { return Level >= 9; }
		}
		public string StatName(int index)
		{
			return stat_names[index];
		}
		public float StatValue(string name)
		{
			// A name that was never added gives index -1, which the list indexer rejects.
			var index = stat_names.IndexOf(name);
			return StatValue(index);
		}
		public float StatNextValue(int index)
		{
			// At level 9 there is no next entry, so the current value is returned.
			if (!IsFullyUpgraded) return stat_values[index][Level + 1];
			else return StatValue(index);
		}

		public virtual EnemyTypes Type
		{
			get { return EnemyTypes.None; }
		}
		public int IntroLevel { get; protected set; }
		public int LevelUpRate { get; protected set; }


		public virtual bool MustBeDestroyedToClearLevel
		{
			get { return true; }
		}


		public int SkullIndex
		{
			get { return 0; }
		}

		public int NBones
		{
			get { return 2; }
		}
	}
}
