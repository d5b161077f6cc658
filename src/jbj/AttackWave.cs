using System;
using System.Collections.Generic;

using com.alremex.meat;

namespace com.alremex.jbj {
	/// <summary>
	/// AttackWave
	/// The AttackWave is a list containing a batch: a list of enemies
	/// that will be set free in timed intervals
	/// </summary>
	public class AttackWave {
		private static int enemy_bonus_freq = 50;    // add an ammo or health bonus every x enemies
		private static int batch_bonus_freq = 3;     // add an ammo or health bonus every x batches
		private List<List<List<IEnemy>>> batches;
		private TimeSpan timespan_baiter_interval;
		private TimeSpan timespan_baiter_frequency_increase;
		private DateTime time_last_spawn = DateTime.MinValue;
		private DateTime time_first_update = DateTime.MinValue;            // Used for time-elapsed measurement
		private DateTime time_last_baiter = DateTime.MinValue;
		private static int enemy_counter = 0;				// track #enemies spawned
		private static int batch_counter = 0;
		private int n_batches = 0;
		private int n_baiters = 0;
		private DateTime time_baiter_timer_stopped = DateTime.MinValue;

		public AttackWave ()
		{
			batches = new List<List<List<IEnemy>>>();
			MinSpawnInterval = TimeSpan.FromSeconds(22.55f);
			MaxSpawnInterval = TimeSpan.FromSeconds(30);
			MinBaiterInterval = TimeSpan.FromSeconds(10);
			MaxBaiterInterval = TimeSpan.FromSeconds(22);

			timespan_baiter_interval = MaxBaiterInterval;
			timespan_baiter_frequency_increase = TimeSpan.FromSeconds(0.5);
		}

		public void AddBatch (List<List<IEnemy>> enemies)
		{
			batches.Add(enemies);
			n_batches ++;
			// The baiter delay grows with each batch queued: with 3 batches it is 22.55s*3 + 22s =
			// 89.65s after the first update before the first baiter appears.
			timespan_baiter_interval = TimeSpan.FromMilliseconds(MinSpawnInterval.TotalMilliseconds * n_batches + MaxBaiterInterval.TotalMilliseconds);
		}

		public TimeSpan MinSpawnInterval { get; set; }
		public TimeSpan MaxSpawnInterval { get; set; }
		public TimeSpan MinBaiterInterval { get; set; }
		public TimeSpan MaxBaiterInterval { get; set; }

		public void BaiterDestroyed ()
		{
			n_baiters --;
		}

		public void Update ()
		{
			// Don't do anything if any of the following conditions are met
			if (JBJGame.Game.State == 7 || JBJGame.Game.State == 8 || JBJGame.Game.State == 9 || JBJGame.Game.player.IsTeleporting || JBJGame.Game.player.IsDead || !JBJGame.Game.player.IsFairGame || JBJGame.World.AllEnemiesDestroyed) {
				return;
			}
			// The first live update starts the clock that the first baiter delay is measured from.
			if (time_first_update == DateTime.MinValue) {
				time_first_update = DateTime.Now;
			}
			if (batches.Count > 0) {
				// Batches are only tried once MinSpawnInterval has passed since the last batch
				// finished; a partly released batch keeps the old timestamp and is retried every
				// update.
				if (DateTime.Now - time_last_spawn > MinSpawnInterval) {
					ReleaseNextBatch();
				}
			}
			else if (batches.Count == 0) {
				// Until the first baiter appears the delay counts from the first update;
				// afterwards it counts from the last baiter.
				if (time_last_baiter == DateTime.MinValue) {
					if (DateTime.Now - time_first_update > timespan_baiter_interval && !JBJGame.World.AllEnemiesDestroyed) {
						EnemyBastard.StartWarningTimer();
						AddBaiter();
						// Once baiters begin, the interval drops back to MaxBaiterInterval and
						// then shrinks by 0.5s per baiter down to MinBaiterInterval, e.g. 22s,
						// 21.5s, 21s and so on.
						timespan_baiter_interval = MaxBaiterInterval; // reset interval
						JBJGame.Game.Message.Display("Hurry Up!", 120, 20);
						JBJGame.Game.PlayBaiterTheme();
					}
				}
				else {
					// At most five baiters live at once; BaiterDestroyed must be called for each
					// one killed, or the count never falls and spawning stops.
					if (JBJGame.Game.player.IsFairGame && !JBJGame.World.AllEnemiesExceptBaitersDestroyed && n_baiters < 5
						&& DateTime.Now - time_last_baiter > timespan_baiter_interval) {
						AddBaiter();
						if (timespan_baiter_interval > MinBaiterInterval) {
							timespan_baiter_interval -= timespan_baiter_frequency_increase;
						}
					}
				}
			}
		}

		/// <summary>
		/// Only the first stop is recorded, so repeated calls do not move the pause start forward.
		/// </summary>
		public void StopBaiterTimer ()
		{
			if (time_baiter_timer_stopped == DateTime.MinValue) {
				time_baiter_timer_stopped = DateTime.Now;
			}
		}

		public void StartBaiterTimer ()
		{
			// The paused time is added to whichever timer is active, so a pause does not count
			// toward the next baiter.
			if (time_baiter_timer_stopped > DateTime.MinValue) {
				TimeSpan timestamp = DateTime.Now - time_baiter_timer_stopped;
				if (time_last_baiter > DateTime.MinValue) {
					time_last_baiter = time_last_baiter + timestamp;
				}
				else if (time_first_update > DateTime.MinValue) {
					time_first_update = time_first_update + timestamp;
				}
				time_baiter_timer_stopped = DateTime.MinValue;
			}
		}

		private void AddBaiter ()
		{
			n_baiters ++;
			EnemyBastard enemy = new EnemyBastard();
			enemy.Level = JBJGame.Game.LevelRow / enemy.LevelUpRate;
			// X is random within half the world width centred on the player, then wrapped to an
			// onscreen location.
			enemy.loc[0] = Movie.randRange(JBJGame.World.Width / 2);
			enemy.loc[0] -= JBJGame.World.Width / 4;
			enemy.loc[0] += JBJGame.Game.player.loc[0];
			enemy.loc[0] = JBJGame.World.ToOnscreenLocation(enemy.loc[0]);
			enemy.loc[1] = Movie.randRange(JBJGame.World.Height / 2);
			JBJGame.Game.PositionOverTerrain(enemy);
			JBJGame.World.Enemies.addSprite(enemy);
			enemy.TeleportIn();
			time_last_baiter = DateTime.Now;
			MEAT.Platform.MediaInterface.Play(JBJGame.SFX_ATTACK_WAVE, 1, JBJGame.SFX_VOLUME_ATTACKWAVE);
		}
		
		public void FastForwardNextBatch ()
		{
			Player p = JBJGame.Game.player;
			// With full health and at least half ammo the batch goes at once; otherwise it is
			// scheduled 3 seconds from now.
			if (p.Health == p.MaxHealth && p.Board.Weapon.Ammo >= (p.Board.Weapon.MaxAmmo / 2)) {
				ReleaseNextBatch();
				return;
			}
			// slide back start time until min spawn time is elapsed
			time_last_spawn = DateTime.Now - MinSpawnInterval;
			// and release the next batch after a short delay
			time_last_spawn += TimeSpan.FromSeconds(3);
		}

		public void ReleaseAllBatches ()
		{
			// set start time to min so that all batches are released immediatly
			time_last_spawn = DateTime.MinValue;
			// Resetting the spawn time each pass makes MaxSpawnInterval count as elapsed, so every
			// minibatch skips the difficulty check and the loop always empties the list.
			while (batches.Count > 0) {
				ReleaseNextBatch();
				time_last_spawn = DateTime.MinValue;
			}
		}

		List<List<IEnemy>> to_remove = new List<List<IEnemy>>();
		/// <summary>
		/// Requires at least one batch; batches[0] throws on an empty list. Minibatches that would
		/// push the difficulty past the cap are kept for a later call, unless MaxSpawnInterval has
		/// passed.
		/// </summary>
		public void ReleaseNextBatch ()
		{
			to_remove.Clear();

			List<List<IEnemy>> batch = batches[0];
			bool released = false;
			for (int i=0; i<batch.Count; i++) {

				// Get total difficulty of this minibatch before comparing current difficulty with levelling difficulty
				int minibatch_difficulty = 0;
				for (int j=0; j<batch[i].Count; j++) {
					minibatch_difficulty += batch[i][j].Definition.Difficulty;
				}

				// If MaxSpawn interval has elapsed, then release regardless of difficulty
				if ((DateTime.Now - time_last_spawn) < MaxSpawnInterval) {
				
					// Don't release this miniwave until we have passed the levelling difficulty
					if ((JBJGame.Game.CurrentDifficulty + minibatch_difficulty) > Math.Max(JBJGame.World.MaxDifficulty, EnemyRandomizer.MIN_BATCH_DIFFICULTY_BABYCHASERS)) {
						// EnemyRandomizer.MIN_BATCH_DIFFICULTY_BABYCHASERS is here because we allow batches to have a min difficulty. If this
						// min difficulty is greater than the level max then use the batch min instead in order to ensure the level doesn't hang when changing levels.
						continue;
					}
				}
				ReleaseMiniBatch(batch[i]);
				to_remove.Add(batch[i]);
				released = true;
			}
			// remove released minibatches from current batch
			for (int i=0; i<to_remove.Count; i++) {
				batch.Remove(to_remove[i]);
			}
			// and if all minibatches have been released, move to next batch
			if (batch.Count == 0) {
				batches.Remove(batch);
				time_last_spawn = DateTime.Now;
				// add a bonus each batch_freq batches released
				batch_counter ++;
				// The counters are static, so bonus frequency carries across waves: every third
				// finished batch adds a bonus.
				if ((batch_counter % batch_bonus_freq) == 0) {
					AddBatchBonus();
				}
			}
			if (released) {
				MEAT.Platform.MediaInterface.Play(JBJGame.SFX_ATTACK_WAVE, 1, JBJGame.SFX_VOLUME_ATTACKWAVE);
			}
		}

		private void ReleaseMiniBatch (List<IEnemy> minibatch)
		{
			// The first enemy positions the whole minibatch, so the list must not be empty.
			minibatch[0].PositionBatch(minibatch);	// Position the entire minibatch using our own algorithms

			for (int i = 0; i < minibatch.Count; i++) {
				IEnemy enemy = minibatch[i];
				Sprite enemy_sprite = enemy as Sprite;
				// Enemies go two channels above the current foreground sprite, leaving the channel
				// below for a surfer's board.
				enemy_sprite.channel = JBJGame.World.Enemies.ForegroundSprite == null ? 1 : JBJGame.World.Enemies.ForegroundSprite.channel + 2;
				JBJGame.World.Enemies.addSprite(enemy as Sprite);

				// check if this enemy is a surfer. If so, we need to release
				// the board as well, positioning it directly below the surfer
				EnemySurfer surfer = enemy as EnemySurfer;
				if (surfer != null) {
					surfer.Board.channel = enemy_sprite.channel - 1;
					JBJGame.World.Enemies.addSprite(surfer.Board);
					if (JBJGame.World.HasMutated) {                                // Mutate (swap direction and mirroring)
						enemy = surfer.Mutate();
					}
				}
				// initiate enemy teleportation onscreen
				(enemy as Character).TeleportIn();
				enemy_counter ++;
				// After mutation, released enemies add no difficulty and earn no enemy bonuses.
				if (!JBJGame.World.HasMutated) {
					JBJGame.Game.CurrentDifficulty += enemy.Definition.Difficulty;
					// add a bonus every time enemy_bonus_freq enemies are release
					if ((enemy_counter % enemy_bonus_freq) == 0) {
						AddEnemyBonus();
					}
				}
			}
		}

		private void AddEnemyBonus ()
		{
			// The rarer pickup is added; on a tie the enemy bonus gives ammo while the batch bonus
			// gives health.
			if (JBJGame.Game.CountPickups(PickupType.HP50) < JBJGame.Game.CountPickups(PickupType.Ammo500)) {
				JBJGame.Game.AddHealthBubble();
			}
			else {
				JBJGame.Game.AddAmmoBubble();
			}
		}

		private void AddBatchBonus ()
		{
			if (JBJGame.Game.CountPickups(PickupType.HP50) <= JBJGame.Game.CountPickups(PickupType.Ammo500)) {
				JBJGame.Game.AddHealthBubble();
			}
			else {
				JBJGame.Game.AddAmmoBubble();
			}
		}

		public bool HasMoreBatches
		{
			get {
				return batches.Count > 0;
			}
		}

		public void ResetSpawnTimer ()
		{
			// Only resets once a batch has been released; before that, MinValue keeps the first
			// release immediate.
			if (time_last_spawn > DateTime.MinValue) {
				// this will require enemies to wait the full number of seconds from the first time the player emerges (they have a Block beneath them).
				time_last_spawn = DateTime.Now;
			}
		}

		public bool BaitersActive {
			get {
				return time_last_baiter > DateTime.MinValue;
			}
		}

	}
}
