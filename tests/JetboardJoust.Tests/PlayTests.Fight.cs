/*
 * Fight and game-state tests run inside InPlay.Run, which passes each one the running JBJGame.
 * They cover waves starting once the player acts, kills scored with combo doubling, extra-life
 * bubbles at score milestones, the HUD counters and scanner, losing a life with its bloodstain and
 * respawn, and losing the last life into high-score entry. ShootDown repositions the board beside
 * an enemy and fires until it dies. Cash adds coins lying in the world to the pocket, so a kill's
 * payout can be measured whether or not it has been picked up yet. Tests that shorten the static
 * ENEMY_AGGRESSION_TIMEOUT restore it in finally, so later tests see the real value.
 */
using System;
using Microsoft.Xna.Framework.Input;
using Xunit;
using com.alremex.generic;
using com.alremex.jbj;
using com.alremex.meat;
using com.alremex.meat.gameutil;
using com.galvetia.genericarcade;

namespace JetboardJoust.Tests
{
    /// <summary>
    /// Play: waves and score, the HUD and scanner, losing lives and game over.
    /// </summary>
    public partial class PlayTests
    {
        [Fact]
        public void WavesComeOnceThePlayerMovesAndShotEnemiesScoreByCombo()
        {
            InPlay.Run(game =>
            {
                World world = JBJGame.World;
                // Enemies wait until the player makes a move.
                GameHost.Frames(60);
                // After 60 frames with no input there must be no enemies.
                Assert.Equal(0, InPlay.Count<IEnemy>(world.Enemies));
                // A single X press counts as the player's first move, and enemies must appear
                // within the limit.
                GameHost.Press(Keys.X, 0);
                GameHost.RunUntil(() => InPlay.Count<IEnemy>(world.Enemies) > 0, 10);

                EnemySurfer first = null;
                GameHost.RunUntil(() => (first = FirstArrived<EnemySurfer>()) != null, 600);
                int cash = Cash(game);
                Assert.True(ShootDown(game, first));
                // A lone kill scores Difficulty × 10, so difficulty 3 gives 30. The cash total
                // rises by CashValue, whether it sits in coins or in the pocket.
                int score = first.Difficulty * 10;
                Assert.Equal(score, game.Score);
                Assert.Equal(first.CashValue, Cash(game) - cash);

                // A second kill within a second and a half doubles.
                EnemySurfer second = FirstArrived<EnemySurfer>();
                Assert.NotNull(second);
                cash = Cash(game);
                Assert.True(ShootDown(game, second));
                // The second kill doubles both score and cash. At difficulty 3 it adds 60 points,
                // and the message reads "combo x2".
                Assert.Equal(score + second.Difficulty * 10 * 2, game.Score);
                Assert.Equal(second.CashValue * 2, Cash(game) - cash);
                Assert.Equal("combo x2", GameHost.MessageText(game));
            });
        }

        [Fact]
        public void EachScoreMilestoneDropsOneExtraLifeBubble()
        {
            InPlay.Run(game =>
            {
                // The first comes at 10000, the next 15000 later, the one after 20000 later.
                int[] scores = { 9999, 10000, 24999, 25000, 44999, 45000 };
                int[] bubbles = { 0, 1, 1, 2, 2, 3 };
                for (int i = 0; i < scores.Length; i++)
                {
                    game.Score = scores[i];
                    Assert.Equal(bubbles[i], InPlay.Count<ExtraLifeBubble>(JBJGame.World.Pickups));
                }
            });
        }

        [Fact]
        public void HudAndScannerFollowTheGame()
        {
            InPlay.Run(game =>
            {
                Hud hud = game.Hud;
                Func<string, int> shown = name => GameHost.Field<Digits>(hud, name).Display;
                Func<string, string> text = name => GameHost.Field<DrawableGraphicalText>(hud, name).Text;
                // The starting HUD shows level 01-01, pistol+1, 2 lives, 3 rockets, 24 ammo, and
                // zero score and cash.
                Assert.Equal("level:01-01", text("dtext_level"));
                Assert.Equal("pistol+1", text("dtext_weapon"));
                Assert.Equal(2, shown("digits_lives"));
                Assert.Equal(3, shown("digits_rocket"));
                Assert.Equal(24, shown("digits_ammo"));
                Assert.Equal(0, shown("digits_score"));
                Assert.Equal(0, shown("digits_cash"));

                GameHost.Hold(Keys.Up);
                GameHost.Frames(45);
                GameHost.Release(Keys.Up);
                // One shot from X and one rocket from S lower ammo to 23 and rockets to 2.
                GameHost.Press(Keys.X, 0);
                GameHost.Press(Keys.S, 0);
                Assert.Equal(23, shown("digits_ammo"));
                Assert.Equal(2, shown("digits_rocket"));
                // Score and cash roll to their new values.
                game.Score += 1230;
                game.Cash += 57;
                // The digits count up toward the new values rather than jumping, so the test waits
                // for both to match.
                GameHost.RunUntil(() => shown("digits_score") == game.Score && shown("digits_cash") == game.Cash, 150);
                Assert.True(game.Score >= 1230 && game.Cash >= 57);
                game.Cash = 0;
                GameHost.RunUntil(() => shown("digits_cash") == 0, 60);
                // A lives value of -1 shows as 0. Restoring 2 and waiting for STATE_ALIVE returns
                // the player to normal play for the scanner checks.
                game.Lives = -1;
                GameHost.Frames(1);
                Assert.Equal(0, shown("digits_lives"));
                game.Lives = 2;
                GameHost.RunUntil(() => game.player.State == Player.STATE_ALIVE, 300);

                // The scan is centred on the player, its copy filling the side the world wraps to.
                Scanner scanner = hud.Scanner;
                Sprite scan = GameHost.Field<Sprite>(scanner, "sprite_scan");
                Sprite copy = GameHost.Field<Sprite>(scanner, "sprite_scan2");
                World world = JBJGame.World;
                foreach (float x in new[] { world.Width * 0.1f, world.Width * 0.9f })
                {
                    // The board is placed at 10% and then 90% of the world width. The rider is
                    // positioned on it, and previous positions are reset, as ShootDown also does.
                    game.board.loc[0] = x;
                    game.board.ResetPreviousPosition();
                    game.board.PositionRider();
                    game.player.ResetPreviousPosition();
                    GameHost.Frames(2);
                    // The scan sits at half the scanner width plus the player's offset from the
                    // world centre, scaled to scanner units. With the player at 0.1 of the world
                    // width the offset is 0.4 scanner widths, so the scan lies at 0.9 of the
                    // scanner width.
                    Assert.Equal(scanner.Bounds.Width / 2, scan.loc[0] - (world.Width / 2 - game.player.loc[0]) * scanner.Bounds.Width / world.Width, 1);
                    // The copy sits on the scan's left when the player is in the left half, and on
                    // its right otherwise.
                    if (x < world.Width / 2)
                        Assert.Equal(scan.Left, copy.Right, 1);
                    else
                        Assert.Equal(scan.Right, copy.Left, 1);
                }
                // The test waits for scanner interference to fade before the game is handed back.
                GameHost.RunUntil(() => scanner.ImpactInterference <= 0, 60);
            });
        }

        [Fact]
        public void LosingALifeLeavesABloodstainAndRespawnsHalfAWorldAway()
        {
            InPlay.Run(game =>
            {
                TimeSpan timeout = JBJGame.ENEMY_AGGRESSION_TIMEOUT;
                // The knocked-out player lies still this long before the birds come; cut short.
                JBJGame.ENEMY_AGGRESSION_TIMEOUT = TimeSpan.FromSeconds(1);
                try
                {
                    Player player = game.player;
                    game.Cash = 120;
                    // Damage equal to full health kills the player. Lives fall from 2 to 1, and
                    // the pocketed 120 moves to LostCash.
                    player.TakeDamage(player.Health);
                    Assert.True(player.IsDead);
                    Assert.Equal(1, game.Lives);
                    Assert.Equal(0, game.Cash);
                    Assert.Equal(120, player.LostCash);
                    GameHost.RunUntil(() => game.State == JBJGame.STATE_GAME_START1, 600);
                    Assert.Equal(Player.STATE_STUNNED, player.State);

                    // Enter starts the next-life scroll. The bloodstain records the lost 120 at
                    // the x where the player died, and the new player starts half the world width
                    // away from it.
                    GameHost.Press(Keys.Enter, 0);
                    Assert.Equal(JBJGame.STATE_NEXTLIFE_SCROLL, game.State);
                    Sprite stain = game.sprite_bloodstain;
                    Assert.Equal(JBJGame.ID_BLOODSTAIN, stain.ID);
                    Assert.Equal(120, stain.getProperty(JBJGame.PROP_BLOODSTAIN_CASH));
                    Assert.Equal(player.loc[0], stain.loc[0]);
                    Assert.NotSame(player, game.player);
                    Assert.Equal(JBJGame.World.Width / 2, Math.Abs(game.player.loc[0] - stain.loc[0]), 1);

                    GameHost.RunUntil(() => game.State == JBJGame.STATE_PLAYING, 900);
                    Assert.False(game.player.IsDead);
                    Assert.True(game.board.CarryingRider);
                    // The same stain sprite is still in the game and still visible once play
                    // resumes.
                    Assert.Same(stain, game.sprite_bloodstain);
                    Assert.True(stain.getFlag(Sprite.VISIBLE));
                }
                finally
                {
                    JBJGame.ENEMY_AGGRESSION_TIMEOUT = timeout;
                }
            });
        }

        [Fact]
        public void LosingTheLastLifeShowsGameOverThenAKeyRegistersTheScore()
        {
            InPlay.Run(game =>
            {
                TimeSpan timeout = JBJGame.ENEMY_AGGRESSION_TIMEOUT;
                JBJGame.ENEMY_AGGRESSION_TIMEOUT = TimeSpan.FromSeconds(1);
                try
                {
                    GameHost.Press(Keys.X, 0);
                    EnemySurfer enemy = null;
                    GameHost.RunUntil(() => (enemy = FirstArrived<EnemySurfer>()) != null, 600);
                    Assert.True(ShootDown(game, enemy));
                    int score = game.Score;
                    Assert.True(score > 0);

                    // With lives at 0 a kill ends the game, and exactly one HudGameOver appears
                    // among the pickups.
                    game.Lives = 0;
                    game.player.TakeDamage(game.player.Health);
                    GameHost.RunUntil(() => game.State == JBJGame.STATE_GAME_OVER, 600);
                    Assert.Equal(1, InPlay.Count<HudGameOver>(JBJGame.World.Pickups));
                    GameHost.Frames(120);

                    GameHost.Press(Keys.Enter, 0);
                    GameHost.RunUntil(() => GameHost.Movie.State == MenuMovie.STATE_REGISTER_HIGHSCORE, 60);
                    // The private r_score holds the score waiting to be registered, which is the
                    // one earned by the kill.
                    Assert.Equal(score, GameHost.Field<int>(GameHost.Movie.HighscoreAgent, "r_score"));
                    // Gamepad X cancels the entry.
                    VirtualPad.Press(2);
                    GameHost.RunUntil(() => GameHost.Movie.State == MenuMovie.STATE_MAIN_MENU, 60);
                }
                finally
                {
                    JBJGame.ENEMY_AGGRESSION_TIMEOUT = timeout;
                }
            });
        }

        /// <summary>
        /// Puts the player a grid and a half to the right of the enemy, level with it, and fires
        /// left until it dies; false if it outlives five shots.
        /// </summary>
        static bool ShootDown(JBJGame game, Character enemy)
        {
            JetBoard board = game.board;
            Assert.False(board.FlipHorizontal);
            // The board is placed again before every shot, since the enemy moves in between. The
            // loop ends after five shots or once the enemy's health reaches 0.
            for (int shot = 0; shot < 5 && enemy.Health > 0; shot++)
            {
                board.loc[0] = enemy.loc[0] + ArcadeGame.GRID_SIZE * 1.5f;
                // The board is set level with the vertical centre of the enemy's collision box.
                board.loc[1] = (enemy.CTop + enemy.CBottom) / 2;
                board.ResetPreviousPosition();
                board.PositionRider();
                game.player.ResetPreviousPosition();
                GameHost.Press(Keys.X, 8);
            }
            return enemy.Health <= 0;
        }

        /// <summary>
        /// The cash lying in the world as coins, and in the player's pocket.
        /// </summary>
        static int Cash(JBJGame game)
        {
            int cash = game.Cash;
            // Only Coin sprites in the pickups list are counted.
            for (Sprite s = JBJGame.World.Pickups.Root; s != null; s = s.next)
                if (s is Coin)
                    cash += ((Coin)s).Value;
            return cash;
        }
    }
}
