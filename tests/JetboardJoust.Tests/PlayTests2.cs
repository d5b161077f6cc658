using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using Xunit;
using com.alremex.generic;
using com.alremex.jbj;
using com.alremex.meat;
using com.galvetia.genericarcade;

namespace JetboardJoust.Tests
{
    /// <summary>
    /// Play jobs II: babies, pickups, level complete, the upgrade shop and saved progress, each
    /// played from the main menu with keys and frames and left back at the main menu.
    /// </summary>
    [Collection("Game")]
    public class PlayTests2 : IDisposable
    {
        static JBJGame G => JBJGame.Game;
        static World W => JBJGame.World;

        /// <summary>
        /// Every message line the game showed while Run was running frames.
        /// </summary>
        static readonly HashSet<string> seen = new HashSet<string>();

        /// <summary>
        /// A test that failed part-way leaves the game where it stopped; it is quit so the next
        /// test starts from the main menu.
        /// </summary>
        public void Dispose()
        {
            if (GameHost.Game == null || GameHost.Movie.State == MenuMovie.STATE_MAIN_MENU)
                return;
            try
            {
                GameHost.BackToMenu();
            }
            catch (Exception)
            {
            }
        }

        #region Helpers

        /// <summary>
        /// Runs frames until the condition holds, noting each message the game shows.
        /// </summary>
        static void Run(Func<bool> condition, int max)
        {
            bool done = Check(condition);
            for (int i = 0; i < max && !done; i++)
            {
                GameHost.Frames(1);
                done = Check(condition);
            }
            Assert.True(done, "condition not reached in " + max + " frames");
        }

        static bool Check(Func<bool> condition)
        {
            bool done = condition();
            if (G != null && G.Message != null)
                seen.Add(GameHost.MessageText(G));
            return done;
        }

        /// <summary>
        /// Main menu → start game → controls card → any key → play. With fairGame, one shot is fired
        /// so the enemies start coming.
        /// </summary>
        static void StartPlaying(bool fairGame)
        {
            seen.Clear();
            GameHost.NewGame();
            if (fairGame)
                GameHost.Press(Keys.X, 0);
        }

        /// <summary>
        /// Adds a pickup to the pickups layer, where the game keeps them, right under the player,
        /// and lets the game's collision take it.
        /// </summary>
        static void Collect(Sprite pickup)
        {
            W.Pickups.addSprite(pickup);
            pickup.loc[0] = G.player.loc[0];
            pickup.loc[1] = G.player.loc[1];
            pickup.ResetPreviousPosition();
            Run(() => !pickup.getFlag(Sprite.CHECK_COLLISIONS) || !pickup.getFlag(Sprite.ALIVE), 10);
        }

        static IsolatedStorageFile Store()
        {
            return IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
        }

        /// <summary>
        /// The stored playerstate file; Create replaces it. The shared game is started first,
        /// since its start clears the stored files.
        /// </summary>
        static Stream OpenPlayerState(FileMode mode)
        {
            GameHost.Start();
            return Store().OpenFile("playerstate", mode);
        }

        /// <summary>
        /// Starts the shared game first, since its start clears the stored files.
        /// </summary>
        static void DeletePlayerState()
        {
            GameHost.Start();
            if (Store().FileExists("playerstate"))
                Store().DeleteFile("playerstate");
        }

        /// <summary>
        /// Writes a playerstate record as SavePlayerState does: header, player level and cash,
        /// board level, then level and locked for pistol, shotgun and gatling gun.
        /// </summary>
        static void WritePlayerState(int player_level, int cash, int board_level, params (int level, bool locked)[] weapons)
        {
            using (var w = new BinaryWriter(OpenPlayerState(FileMode.Create)))
            {
                w.Write(1);
                w.Write(player_level);
                w.Write(cash);
                w.Write(board_level);
                foreach (var weapon in weapons)
                {
                    w.Write(weapon.level);
                    w.Write(weapon.locked);
                }
            }
        }

        /// <summary>
        /// Reads the stored playerstate back: player level, cash, board level, then level and
        /// locked (1/0) for each weapon.
        /// </summary>
        static int[] ReadPlayerState()
        {
            using (var r = new BinaryReader(OpenPlayerState(FileMode.Open)))
            {
                Assert.Equal(1, r.ReadInt32());
                var values = new List<int> { r.ReadInt32(), r.ReadInt32(), r.ReadInt32() };
                for (int i = 0; i < 3; i++)
                {
                    values.Add(r.ReadInt32());
                    values.Add(r.ReadBoolean() ? 1 : 0);
                }
                return values.ToArray();
            }
        }

        /// <summary>
        /// The live enemies the level needs dead.
        /// </summary>
        static List<Character> MustKill()
        {
            var list = new List<Character>();
            for (Sprite s = W.Enemies.Root; s != null; s = s.next)
                if (s is IEnemy e && e.MustBeDestroyedToClearLevel && s is Character c && s.getFlag(Sprite.ALIVE))
                    list.Add(c);
            return list;
        }

        /// <summary>
        /// Hits an enemy through its own damage path, hard enough to destroy it.
        /// </summary>
        static void Kill(Character c)
        {
            c.TakeDamage(1000000);
        }

        /// <summary>
        /// Destroys the attack waves batch by batch as they come; the last enemy dies on its own,
        /// after the combos have run out, as a last kill in play does.
        /// </summary>
        static void ClearLevel()
        {
            Run(() =>
            {
                foreach (var c in MustKill())
                    Kill(c);
                return !W.AttackWave.HasMoreBatches;
            }, 900);
            Run(() => MustKill().Count > 0, 300);
            var rest = MustKill();
            foreach (var c in rest.Skip(1))
                Kill(c);
            GameHost.Frames(150);
            Kill(rest[0]);
            Run(() => W.AllEnemiesDestroyed, 10);
        }

        /// <summary>
        /// Baby-chasing surfers that are in play and free to take a baby.
        /// </summary>
        static List<EnemySurfer> Chasers()
        {
            var list = new List<EnemySurfer>();
            for (Sprite s = W.Enemies.Root; s != null; s = s.next)
                if (s is EnemySurfer e && e.ChasesBabies && s.getFlag(Sprite.ALIVE) && !e.IsTeleporting && !e.IsAbductingBaby && !e.IsMutating)
                    list.Add(e);
            return list;
        }

        /// <summary>
        /// A spot on the far side of the world from the player, out of his reach; k steps along.
        /// </summary>
        static float FarX(int k)
        {
            float x = G.player.loc[0] + W.HalfWidth - ArcadeGame.GRID_SIZE * (1 + 2 * k);
            return x > W.Width ? x - W.Width : x;
        }

        /// <summary>
        /// Brings a surfer's board to a baby at the given spot, where the game's collision lets
        /// it grab the baby.
        /// </summary>
        static void Meet(EnemySurfer surfer, AlienBaby baby, float x, float bottom)
        {
            baby.loc[0] = x;
            baby.CBottom = bottom;
            baby.ResetPreviousPosition();
            surfer.Board.loc[0] = x;
            surfer.Board.CBottom = bottom;
            surfer.Board.PositionRider();
        }

        static List<Warpgate> Gates()
        {
            var list = new List<Warpgate>();
            for (Sprite s = W.ScannerItems.Root; s != null; s = s.next)
                if (s is Warpgate w)
                    list.Add(w);
            return list;
        }

        /// <summary>
        /// Keeps the player's board hovering over the gate until the gate takes him.
        /// </summary>
        static void EnterGate(Warpgate gate)
        {
            Run(() =>
            {
                if (!G.player.IsTeleporting)
                {
                    G.player.Board.loc[0] = gate.loc[0];
                    G.player.Board.loc[1] = gate.loc[1] - ArcadeGame.GRID_SIZE * 2;
                    G.player.Board.PositionRider();
                }
                return G.State == JBJGame.STATE_LEVEL_COMPLETE_HUD;
            }, 900);
        }

        /// <summary>
        /// Clears the level, waits for the warp gates and takes the first one, up to the
        /// level-complete tally.
        /// </summary>
        static void CompleteLevel()
        {
            ClearLevel();
            Run(() => Gates().Count == 2, 400);
            EnterGate(Gates()[0]);
        }

        /// <summary>
        /// Waits until the tally has paid for every surviving baby and its buttons are up. At row
        /// 0 a baby is worth 50 score and 10 cash.
        /// </summary>
        static void WaitForTally(int babies, int score, int cash)
        {
            Run(() => G.Score == score + babies * 50 && G.Cash == cash + babies * 10, 150 + 30 * babies);
            GameHost.Frames(60);
        }

        #endregion

        [Fact]
        public void PickupsEachAddWhatTheyName()
        {
            DeletePlayerState();
            StartPlaying(false);
            Player player = G.player;
            Weapon pistol = player.Board.Weapon;

            int cash = G.Cash;
            foreach (var coin in new[] { (JBJGame.ID_COIN_1, 1), (JBJGame.ID_COIN_5, 5), (JBJGame.ID_COIN_10, 10), (JBJGame.ID_COIN_50, 50), (JBJGame.ID_COIN_100, 100) })
            {
                Collect(new Coin(coin.Item1));
                cash += coin.Item2;
                Assert.Equal(cash, G.Cash);
            }

            // A hit takes 30 of the 50 shields; mini health gives 10, a health bubble 50 up to the
            // maximum.
            player.TakeDamage(30);
            Assert.Equal(20, player.Health);
            Collect(new MiniHealth());
            Assert.Equal(30, player.Health);
            Collect(new HealthBubble());
            Assert.Equal(player.MaxHealth, player.Health);

            // With all lives left, an extra life is paid as 500 cash instead.
            Assert.Equal(G.PlayerState.MaxLives, G.Lives);
            Collect(new ExtraLifeBubble());
            Assert.Equal(G.PlayerState.MaxLives, G.Lives);
            Assert.Equal(cash + 500, G.Cash);
            Assert.Contains("cash bonus", seen);

            // A jump burns a rocket; a rocket pickup gives it back.
            GameHost.Press(Keys.S);
            Assert.Equal(G.MaxRockets - 1, G.Rockets);
            Run(() => player.State == Character.STATE_RIDING_BOARD, 300);
            Collect(new RocketPickup());
            Assert.Equal(G.MaxRockets, G.Rockets);

            // Fourteen shots leave 10 of 24 rounds; mini ammo gives a clip (12), an ammo bubble
            // three clips up to the maximum.
            for (int i = 0; i < 14; i++)
                GameHost.Press(Keys.X, 12);
            Assert.Equal(10, pistol.Ammo);
            Collect(new MiniAmmo());
            Assert.Equal(22, pistol.Ammo);
            Collect(new AmmoBubble());
            Assert.Equal(pistol.MaxAmmo, pistol.Ammo);

            GameHost.BackToMenu();
        }

        [Fact]
        public void BloodstainOfALostLifeGivesBackTheLostCash()
        {
            DeletePlayerState();
            StartPlaying(false);
            Collect(new Coin(JBJGame.ID_COIN_50));
            Assert.Equal(50, G.Cash);
            float death_x = G.player.loc[0];

            // The killing hit costs a life and the cash, which the save records.
            G.player.TakeDamage(1000);
            Assert.Equal(G.PlayerState.MaxLives - 1, G.Lives);
            Assert.Equal(0, G.Cash);
            Assert.Equal(50, G.player.LostCash);
            Assert.Equal(0, ReadPlayerState()[1]);

            // Once the body lies still the game waits for a key, then respawns half a world away
            // and leaves the bloodstain where the player fell.
            Run(() => G.State == JBJGame.STATE_LOST_LIFE, 1800);
            GameHost.Press(Keys.Enter);
            Run(() => G.State == JBJGame.STATE_PLAYING, 900);
            Sprite stain = G.sprite_bloodstain;
            Assert.Equal(death_x, stain.loc[0]);
            Assert.True(Math.Abs(G.player.loc[0] - death_x) > MenuMovie.GameWidth);

            G.player.Board.loc[0] = stain.loc[0];
            G.player.Board.PositionRider();
            Run(() => G.Cash == 50, 30);
            Assert.False(stain.getFlag(Sprite.ALIVE));
            Assert.Contains("cash recovered", seen);

            // Below the most lives, an extra life bubble gives the life back.
            Collect(new ExtraLifeBubble());
            Assert.Equal(G.PlayerState.MaxLives, G.Lives);
            Assert.Contains("extra life", seen);

            GameHost.BackToMenu();
        }

        [Fact]
        public void PickupIndicatorsAndDetectorsPointAtTheNearestPickups()
        {
            DeletePlayerState();
            StartPlaying(false);
            var indicator = GameHost.Field<PickupIndicator>(G, "indicator_closest_ammo");
            var detector = GameHost.Field<PickupDetector>(G, "detector_closest_ammo");

            // Two ammo bubbles off screen, the nearer one to the right. With a full gun neither
            // is pointed at.
            float x = G.player.loc[0];
            var near = new AmmoBubble();
            var far = new AmmoBubble();
            near.loc[0] = x + MenuMovie.GameWidth;
            far.loc[0] = x - MenuMovie.GameWidth * 2;
            W.Pickups.addSprite(near);
            W.Pickups.addSprite(far);
            GameHost.Frames(20);
            Assert.Same(near, G.ClosestAmmo);
            Assert.False(indicator.getFlag(Sprite.VISIBLE));
            Assert.False(detector.getFlag(Sprite.VISIBLE));

            // Down to a clip or less, the indicator stands over the nearest bubble and the
            // detector on the right edge points to it.
            for (int i = 0; i < 14; i++)
                GameHost.Press(Keys.X, 12);
            GameHost.Frames(20);
            Assert.Equal(near.loc[0], indicator.loc[0]);
            Assert.True(indicator.getFlag(Sprite.VISIBLE));
            Assert.True(detector.getFlag(Sprite.VISIBLE));
            Assert.Equal(Directions.Right, detector.Direction);

            // When the other bubble is nearer, both move to it, on the left.
            near.loc[0] = x + MenuMovie.GameWidth * 3;
            GameHost.Frames(30);
            Assert.Same(far, G.ClosestAmmo);
            Assert.Equal(far.loc[0], indicator.loc[0]);
            Assert.Equal(Directions.Left, detector.Direction);
            Assert.True(detector.getFlag(Sprite.VISIBLE));

            // The bubble comes on screen for a moment and goes again: the detector, hidden as it
            // came, points to it once more.
            float off = far.loc[0];
            far.loc[0] = x + MenuMovie.GameWidth / 4;
            GameHost.Frames(2);
            far.loc[0] = off;
            GameHost.Frames(30);
            Assert.True(detector.getFlag(Sprite.VISIBLE));

            GameHost.BackToMenu();
        }

        [Fact]
        public void ClearingALevelOpensWarpGatesToTheTallyAndTheNextLevel()
        {
            DeletePlayerState();
            StartPlaying(true);

            ClearLevel();
            Assert.Contains("all enemies destroyed!", seen);
            Assert.Equal(G.Cash, ReadPlayerState()[1]);

            // Two gates appear a quarter screen either side of the player.
            Run(() => Gates().Count == 2, 400);
            var gates = Gates();
            Assert.Equal(new[] { 0, 1 }, gates.Select(g => g.ColShift).OrderBy(c => c));
            Warpgate gate = gates.First(g => g.ColShift == 1);
            EnterGate(gate);
            Assert.Contains("^enter warp gate^", seen);
            Assert.Equal(1, G.LevelCol);

            // The tally pays each surviving baby, then "continue" leads on to the next row.
            int babies = W.BabiesRemaining;
            Assert.True(babies > 0);
            WaitForTally(babies, G.Score, G.Cash);
            World old = W;
            GameHost.Press(Keys.A);
            Run(() => W != old && G.State == JBJGame.STATE_PLAYING, 900);
            Assert.Equal(1, G.LevelRow);
            Assert.Equal(10, W.BabiesRemaining);

            GameHost.BackToMenu();
        }

        [Fact]
        public void UpgradeShopBuysWhatCashAffordsAndRefusesTheRest()
        {
            // Saved progress: 500 cash, a new pistol, a locked shotgun and a fully upgraded
            // gatling gun.
            WritePlayerState(0, 500, 0, (0, false), (0, true), (9, false));
            StartPlaying(true);
            Assert.Equal(500, G.Cash);
            CompleteLevel();
            WaitForTally(W.BabiesRemaining, G.Score, G.Cash);
            GameHost.Press(Keys.X);
            Run(() => G.State == JBJGame.STATE_UPGRADES, 120);
            var shop = GameHost.Field<Upgrades>(G, "upgrades");
            Func<IUpgradeable> item = () => GameHost.Field<IUpgradeable>(shop, "current_item");
            Func<string> text = () => GameHost.Field<DrawableGraphicalText>(shop, "dtext_dialog").Text;
            GameHost.Frames(30);
            int cash = G.Cash;

            // The jetsuit costs 1000.
            Assert.Same(G.PlayerState, item());
            GameHost.Press(Keys.X);
            Assert.Equal("not enough cash to upgrade", text());
            GameHost.Press(Keys.X);
            Assert.Equal(0, G.PlayerState.Level);
            Assert.Equal(cash, G.Cash);
            // Fire again while the shop still shakes cancels the notice before it shows.
            GameHost.Press(Keys.X, 5);
            GameHost.Press(Keys.X);
            Assert.Equal(0f, GameHost.Field<Sprite>(shop, "sprite_dialog_text").Opacity);

            // Right goes to the jetboard, then the pistol; fire and yes buy its next level.
            GameHost.Press(Keys.Right, 45);
            Assert.Same(G.JetBoardState, item());
            GameHost.Press(Keys.Right, 45);
            Weapon pistol = G.GetWeaponFromPlayerState(typeof(Pistol));
            Assert.Same(pistol, item());
            GameHost.Press(Keys.X);
            Assert.Equal("upgrade for $100 - are you sure?", text());
            GameHost.Press(Keys.X);
            Assert.Equal(1, pistol.Level);
            Assert.Equal(cash - 100, G.Cash);
            Assert.Equal(new[] { 0, cash - 100, 0, 1, 0, 0, 1, 9, 0 }, ReadPlayerState());

            // The locked shotgun is passed over; the gatling gun is full.
            GameHost.Press(Keys.Right, 45);
            Assert.Same(G.GetWeaponFromPlayerState(typeof(AutomaticPistol)), item());
            GameHost.Press(Keys.X);
            Assert.Equal("item is fully upgraded", text());
            GameHost.Press(Keys.X);
            Assert.Equal(cash - 100, G.Cash);

            // Left goes back; A leaves for the next level.
            GameHost.Press(Keys.Left, 45);
            Assert.Same(pistol, item());
            World old = W;
            GameHost.Press(Keys.A);
            Run(() => W != old && G.State == JBJGame.STATE_PLAYING, 900);
            Assert.Equal(1, G.LevelRow);

            GameHost.BackToMenu();
        }

        [Fact]
        public void SavedProgressIsReadBackByTheNextGame()
        {
            // A earlier session's save: jetsuit 3, 777 cash, jetboard 2, pistol 4, shotgun 1,
            // gatling gun still locked.
            WritePlayerState(3, 777, 2, (4, false), (1, false), (0, true));
            StartPlaying(true);
            Assert.Equal(3, G.PlayerState.Level);
            Assert.Equal(777, G.Cash);
            Assert.Equal(4, G.Lives);
            Assert.Equal(2, G.JetBoardState.Level);
            Weapon pistol = G.GetWeaponFromPlayerState(typeof(Pistol));
            Weapon shotgun = G.GetWeaponFromPlayerState(typeof(Shotgun));
            Weapon gatling = G.GetWeaponFromPlayerState(typeof(AutomaticPistol));
            Assert.Equal((4, false), (pistol.Level, pistol.Locked));
            Assert.Equal((1, false), (shotgun.Level, shotgun.Locked));
            Assert.Equal((0, true), (gatling.Level, gatling.Locked));
            // The new game saves straight away.
            Assert.Equal(new[] { 3, 777, 2, 4, 0, 1, 0, 0, 1 }, ReadPlayerState());

            // Cash won in play is saved when the level is cleared.
            Collect(new Coin(JBJGame.ID_COIN_50));
            ClearLevel();
            int cash = G.Cash;
            Assert.True(cash >= 827);
            Assert.Equal(new[] { 3, cash, 2, 4, 0, 1, 0, 0, 1 }, ReadPlayerState());
            GameHost.BackToMenu();

            // The next game, a new JBJGame, loads it.
            JBJGame first = G;
            StartPlaying(false);
            Assert.NotSame(first, G);
            Assert.Equal(cash, G.Cash);
            Assert.Equal(3, G.PlayerState.Level);
            Assert.Equal(4, G.GetWeaponFromPlayerState(typeof(Pistol)).Level);
            Assert.False(G.GetWeaponFromPlayerState(typeof(Shotgun)).Locked);
            GameHost.BackToMenu();
        }

        [Fact]
        public void DamagedOrMissingPlayerStateGivesTheDefaults()
        {
            int[] defaults = { 0, 0, 0, 0, 0, 0, 1, 0, 1 };
            using (var w = new BinaryWriter(OpenPlayerState(FileMode.Create)))
            {
                // Cut short after the player record.
                w.Write(1);
                w.Write(5);
                w.Write(9999);
            }
            StartPlaying(false);
            Assert.Equal(0, G.PlayerState.Level);
            Assert.Equal(0, G.Cash);
            Assert.Equal(G.PlayerState.MaxLives, G.Lives);
            Assert.False(G.GetWeaponFromPlayerState(typeof(Pistol)).Locked);
            Assert.True(G.GetWeaponFromPlayerState(typeof(Shotgun)).Locked);
            Assert.Equal(defaults, ReadPlayerState());
            GameHost.BackToMenu();

            DeletePlayerState();
            StartPlaying(false);
            Assert.Equal(0, G.Cash);
            Assert.Equal(0, G.JetBoardState.Level);
            Assert.Equal(defaults, ReadPlayerState());
            GameHost.BackToMenu();
        }

        [Fact]
        public void AbductedBabiesMutateTheirAbductorAndAFreedOneShowsSavior()
        {
            DeletePlayerState();
            StartPlaying(true);
            List<EnemySurfer> chasers = null;
            Run(() => (chasers = Chasers()).Count >= 2, 600);
            EnemySurfer abductor = chasers[0], shot = chasers[1];
            // Nothing else is left to hurt the player, and the combo message of those kills runs
            // out.
            foreach (var c in MustKill().Except(new[] { abductor, shot }))
                Kill(c);
            GameHost.Frames(150);
            var babies = W.AllBabies.Where(b => b != null).Take(2).ToArray();

            // Two surfers each grab a baby on the ground, far from the player.
            Meet(abductor, babies[0], FarX(0), W.Ground.CTop);
            Meet(shot, babies[1], FarX(2), W.Ground.CTop);
            Run(() => abductor.IsAbductingBaby && shot.IsAbductingBaby, 10);
            Assert.True(babies[0].IsBeingAbducted);
            Assert.Contains("£abduction£", seen);

            // Shooting one down frees its baby.
            GameHost.Frames(100);
            Kill(shot);
            Run(() => !babies[1].IsBeingAbducted, 5);
            Assert.Contains("|savior|", seen);
            Assert.Contains(babies[1], W.AllBabies);

            // The other carries its baby up to the sky, where the baby is absorbed and the
            // abductor becomes a mutant.
            Run(() => !W.AllBabies.Contains(babies[0]), 1500);
            Assert.Contains("~mutation~", seen);
            Assert.Equal(9, W.BabiesRemaining);
            Run(() => !abductor.getFlag(Sprite.ALIVE), 30);
            Assert.Contains(MustKill(), e => e is EnemyMutant);
            Assert.False(W.HasMutated);

            GameHost.BackToMenu();
        }

        [Fact]
        public void CarryingOffTheLastBabyStartsTheMutantFrenzy()
        {
            DeletePlayerState();
            StartPlaying(true);
            var carriers = new List<EnemySurfer>();
            Run(() =>
            {
                if (W.HasMutated)
                    return true;
                carriers.RemoveAll(c => !c.getFlag(Sprite.ALIVE));
                var chasers = Chasers().Except(carriers).ToList();
                var free = W.AllBabies.Where(b => b != null && !b.IsBeingAbducted).ToList();
                // Babies are grabbed high up, to save climbing; the last one goes alone, once the
                // others are gone.
                int n = free.Count > 1 ? Math.Min(chasers.Count, free.Count - 1) : (carriers.Count == 0 && W.BabiesRemaining == 1 ? Math.Min(chasers.Count, 1) : 0);
                for (int k = 0; k < n; k++)
                {
                    Meet(chasers[k], free[k], FarX(k), W.Ceiling.CBottom + ArcadeGame.GRID_SIZE * 3);
                    carriers.Add(chasers[k]);
                }
                // Every other enemy in play is shot down, which also brings the next waves on.
                foreach (var c in MustKill().Except(carriers).Where(c => !c.IsTeleporting))
                    Kill(c);
                return false;
            }, 3600);

            Assert.Contains("~mutant frenzy~", seen);
            Assert.Equal(1, W.BabiesRemaining);
            // All waves come at once, and every surfer mutates.
            Assert.False(W.AttackWave.HasMoreBatches);
            var enemies = MustKill();
            Assert.Contains(enemies, e => e is EnemyMutant);
            Assert.All(enemies.OfType<EnemySurfer>(), e => Assert.True(e is EnemyMutant || e.IsMutating));

            GameHost.BackToMenu();
        }
    }
}
