using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Input;
using Xunit;
using com.alremex.generic;
using com.alremex.jbj;
using com.alremex.meat;
using com.galvetia.genericarcade;

namespace JetboardJoust.Tests
{
    /// <summary>
    /// Play from the main menu: a new game, then out through pause, "exit game", yes.
    /// </summary>
    public static class InPlay
    {
        public static JBJGame Game
        {
            get { return GameHost.Movie.Stage as JBJGame; }
        }

        /// <summary>
        /// Runs a test on a new game and leaves the game at the main menu, whatever happens.
        /// </summary>
        public static void Run(Action<JBJGame> test)
        {
            // These jobs are played on a fresh save, whatever earlier tests stored.
            GameHost.Start();
            GameHost.ClearStorage();
            JBJGame game = GameHost.NewGame();
            bool passed = false;
            try
            {
                test(game);
                passed = true;
            }
            finally
            {
                VirtualPad.Reset();
                try
                {
                    GameHost.BackToMenu();
                }
                catch (Exception) when (!passed)
                {
                }
            }
        }

        public static int Count<T>(Scene scene)
        {
            int n = 0;
            for (Sprite s = scene.Root; s != null; s = s.next)
                if (s is T)
                    n++;
            return n;
        }
    }

    /// <summary>
    /// A virtual SDL game controller that MonoGame's GamePad reads as player one; it is plugged in
    /// on first use and stays for the run. Buttons: 0 A, 1 B, 2 X, 3 Y; axes: 0 left x, 1 left y.
    /// </summary>
    public static class VirtualPad
    {
        delegate int AttachVirtual(int type, int naxes, int nbuttons, int nhats);
        delegate IntPtr GetJoystick(IntPtr controller);
        delegate int SetAxis(IntPtr joystick, int axis, short value);
        delegate int SetButton(IntPtr joystick, int button, byte value);
        delegate void Update();

        static IntPtr joystick;

        static T Sdl<T>(string name) where T : Delegate
        {
            IntPtr lib = (IntPtr)typeof(GamePad).Assembly.GetType("Sdl").GetField("NativeLibrary", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).GetValue(null);
            return Marshal.GetDelegateForFunctionPointer<T>(NativeLibrary.GetExport(lib, name));
        }

        static void Plug()
        {
            if (joystick != IntPtr.Zero)
                return;
            int index = Sdl<AttachVirtual>("SDL_JoystickAttachVirtual")(1, 6, 15, 0);
            typeof(GamePad).GetMethod("AddDevice", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { index });
            var pads = (System.Collections.IDictionary)typeof(GamePad).GetField("Gamepads", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            object info = pads[0];
            joystick = Sdl<GetJoystick>("SDL_GameControllerGetJoystick")((IntPtr)info.GetType().GetField("Device").GetValue(info));
        }

        /// <summary>
        /// Tilts the left stick; x and y run from -1 to 1, up is negative y as SDL has it.
        /// </summary>
        public static void Stick(float x, float y)
        {
            Plug();
            Sdl<SetAxis>("SDL_JoystickSetVirtualAxis")(joystick, 0, (short)(x * 32767));
            Sdl<SetAxis>("SDL_JoystickSetVirtualAxis")(joystick, 1, (short)(y * 32767));
            Sdl<Update>("SDL_JoystickUpdate")();
        }

        public static void Button(int button, bool down)
        {
            Plug();
            Sdl<SetButton>("SDL_JoystickSetVirtualButton")(joystick, button, (byte)(down ? 1 : 0));
            Sdl<Update>("SDL_JoystickUpdate")();
        }

        /// <summary>
        /// Presses and releases a button, a frame each, then lets the game settle.
        /// </summary>
        public static void Press(int button, int settle = 30)
        {
            Button(button, true);
            GameHost.Frames(1);
            Button(button, false);
            GameHost.Frames(1 + settle);
        }

        public static void Reset()
        {
            if (joystick == IntPtr.Zero)
                return;
            Stick(0, 0);
            for (int b = 0; b < 4; b++)
                Button(b, false);
        }
    }

    [Collection("Game")]
    public partial class PlayTests
    {
        /// <summary>
        /// Runs frames with Up held whenever the board sinks below mid-screen, as a player keeps
        /// it clear of the terrain.
        /// </summary>
        static void Aloft(JetBoard board, int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                if (board.loc[1] > MenuMovie.GameHeight / 2)
                    GameHost.Hold(Keys.Up);
                else
                    GameHost.Release(Keys.Up);
                GameHost.Frames(1);
            }
            GameHost.Release(Keys.Up);
        }

        [Fact]
        public void StartGameShowsTheControlsCardThenAKeyStartsLevelZero()
        {
            GameHost.Start();
            GameHost.ClearStorage();
            World earlier = JBJGame.World;
            GameHost.Press(Keys.Enter);
            try
            {
                GameHost.RunUntil(() => InPlay.Game != null, 60);
                JBJGame game = InPlay.Game;
                // The card waits for a key.
                GameHost.Frames(120);
                Assert.Equal(JBJGame.STATE_CONTROLLERS, game.State);
                Assert.NotNull(Card(game));
                Assert.Null(game.player);

                GameHost.Press(Keys.Enter);
                GameHost.RunUntil(() => game.State == JBJGame.STATE_ENTER_LEVEL, 120);
                Assert.Null(Card(game));
                Assert.Equal(0, game.LevelRow);
                Assert.Equal(0, game.LevelCol);
                World world = JBJGame.World;
                Assert.NotSame(earlier, world);
                Assert.NotNull(world.Terrain.Root);
                Assert.True(world.AttackWave.HasMoreBatches);
                Assert.Equal(10, world.BabiesRemaining);
                // A fresh save has only the pistol, which no crate offers.
                Assert.Equal(0, InPlay.Count<WeaponCrate>(world.Pickups));
                Assert.NotNull(game.Hud.Scanner);
                Assert.Equal(2, game.Lives);
                Assert.Equal(3, game.Rockets);
                Assert.Equal(0, game.Score);
                Assert.Equal(0, game.Cash);
                Assert.Equal("pistol", game.Hud.Weapon.Name);

                GameHost.RunUntil(() => game.State == JBJGame.STATE_PLAYING, 900);
                Assert.False(game.player.IsDead);
                Assert.False(game.player.IsTeleporting);
                Assert.True(game.board.CarryingRider);
            }
            finally
            {
                GameHost.BackToMenu();
            }
        }

        /// <summary>
        /// The controls card on the game's stage, or null.
        /// </summary>
        static Sprite Card(JBJGame game)
        {
            for (Sprite s = game.Root; s != null; s = s.next)
                if (s.ID == JBJGame.ID_CONTROLLERS)
                    return s;
            return null;
        }

        [Fact]
        public void ArrowKeysAndTheStickFlyTheBoardRoundTheWrappedWorld()
        {
            InPlay.Run(game =>
            {
                JetBoard board = game.board;
                World world = JBJGame.World;
                float y = board.loc[1];
                GameHost.Hold(Keys.Up);
                GameHost.Frames(30);
                Assert.True(board.VMotion.Velocity < 0);
                Assert.True(board.loc[1] < y - 100);
                GameHost.Release(Keys.Up);

                GameHost.Hold(Keys.Right);
                Aloft(board, 20);
                Assert.True(board.HVelocity > 0);
                Assert.True(board.FlipHorizontal);
                GameHost.Release(Keys.Right);
                GameHost.Hold(Keys.Left);
                Aloft(board, 40);
                Assert.True(board.HVelocity < 0);
                Assert.False(board.FlipHorizontal);

                // Down brakes: sideways speed falls away while the board is pushed down.
                float speed = board.HVelocity;
                GameHost.Hold(Keys.Down);
                GameHost.Frames(8);
                Assert.True(board.DownThrust);
                Assert.True(board.HVelocity > speed / 2 && board.HVelocity <= 0);
                GameHost.Release(Keys.Down);
                GameHost.Release(Keys.Left);

                // The stick: up, then right, then fully down to brake.
                y = board.loc[1];
                VirtualPad.Stick(0, -1);
                GameHost.Frames(15);
                Assert.True(board.VMotion.Velocity < 0);
                Assert.True(board.loc[1] < y);
                VirtualPad.Stick(1, 0);
                Aloft(board, 30);
                Assert.True(board.HVelocity > 0);
                speed = board.HVelocity;
                VirtualPad.Stick(0, 1);
                GameHost.Frames(8);
                Assert.True(board.DownThrust);
                Assert.True(board.HVelocity < speed / 2 && board.HVelocity >= 0);
                VirtualPad.Stick(0, 0);

                // Placed just short of the world's right end, the board flies on round to its start.
                board.loc[0] = world.Width - 100;
                board.loc[1] = MenuMovie.GameHeight / 3;
                board.ResetPreviousPosition();
                board.PositionRider();
                game.player.ResetPreviousPosition();
                game.Camera.Reset();
                GameHost.Hold(Keys.Right);
                Aloft(board, 30);
                Assert.InRange(board.loc[0], 0, 400);
                Assert.InRange(world.CameraX, -MenuMovie.GameWidth, board.loc[0]);
                Assert.True(board.CarryingRider);
            });
        }
    
        [Fact]
        public void XAndPadAFireThePistolDownToOutOfAmmo()
        {
            InPlay.Run(game =>
            {
                Weapon pistol = game.board.Weapon;
                Assert.Same(JetBoard.DefaultWeapon, pistol);
                Assert.Equal(24, pistol.Ammo);
                GameHost.Press(Keys.X, 0);
                Assert.Equal(23, pistol.Ammo);
                Assert.Single(Bullets());
                GameHost.Frames(10);
                VirtualPad.Press(0, 6);
                Assert.Equal(22, pistol.Ammo);

                // A clip is 12 shots and reloads when the trigger rests.
                for (int i = 0; i < 60 && pistol.Ammo > 0; i++)
                    GameHost.Press(Keys.X, 6);
                Assert.Equal(0, pistol.Ammo);
                Assert.Equal("out of ammo", GameHost.MessageText(game));

                // Fire on an empty pistol shoots nothing and tells of it again.
                GameHost.Frames(20);
                var before = Bullets();
                Assert.True(GameHost.Field<int>(game.Message, "countdown") <= 100);
                GameHost.Press(Keys.X, 0);
                Assert.Equal(0, pistol.Ammo);
                Assert.Empty(Bullets().Except(before));
                Assert.True(GameHost.Field<int>(game.Message, "countdown") > 100);
                Assert.Equal("out of ammo", GameHost.MessageText(game));
                Assert.Equal(0, game.Hud.Ammo);

                // An automatic weapon held down stops at zero too (the ammo bubble that an empty
                // pistol brings is taken away first).
                for (Sprite s = JBJGame.World.Pickups.Root; s != null; s = s.next)
                    if (s is AmmoBubble)
                        s.kill();
                AutomaticPistol automatic = game.GetWeaponFromPlayerState<AutomaticPistol>();
                game.board.Weapon = automatic;
                automatic.Ammo = 3;
                GameHost.Hold(Keys.X);
                DateTime end = DateTime.Now.AddSeconds(1);
                while (DateTime.Now < end)
                    GameHost.Frames(1);
                GameHost.Release(Keys.X);
                Assert.Equal(0, automatic.Ammo);
            });
        }

        [Fact]
        public void CatchingAShotgunBoardUnlocksTheShotgunWhoseCrateSwitchesToIt()
        {
            InPlay.Run(game =>
            {
                Shotgun shotgun = game.GetWeaponFromPlayerState<Shotgun>();
                Assert.True(shotgun.Locked);
                // The first shot makes it a fair game, and the first wave comes in.
                GameHost.Press(Keys.X, 0);
                EnemySurfer enemy = null;
                GameHost.RunUntil(() => (enemy = FirstArrived<EnemySurfer>()) != null, 600);
                // Shotgun surfers come from row 1 on; this one is armed as CreateRider arms them.
                enemy.Board.Weapon = new Shotgun();
                Board dropped = enemy.Board;
                enemy.TakeDamage(enemy.Health);
                Assert.False(dropped.CarryingRider);

                // The falling board meets the player.
                dropped.loc[0] = game.player.loc[0];
                dropped.loc[1] = game.player.loc[1];
                dropped.ResetPreviousPosition();
                GameHost.Frames(2);
                Assert.False(shotgun.Locked);
                Assert.Equal("unlocked shotgun", GameHost.MessageText(game));
                // The pistol also gains a clip, up to what it holds.
                Assert.Equal(game.board.Weapon.MaxAmmo, game.board.Weapon.Ammo);
                WeaponCrate crate = null;
                for (Sprite s = JBJGame.World.Pickups.Root; s != null; s = s.next)
                    if (s is WeaponCrate)
                        crate = (WeaponCrate)s;
                Assert.Same(shotgun, crate.Weapon);

                // The crate drops onto the player, who takes the shotgun and leaves the pistol.
                crate.loc[0] = game.player.loc[0];
                GameHost.RunUntil(() => game.board.Weapon == shotgun, 300);
                Assert.Same(JetBoard.DefaultWeapon, crate.Weapon);
                Assert.Equal("shotgun", game.Hud.Weapon.Name);

                // Another shotgun board, caught with the shotgun unlocked, drops a new shotgun crate.
                GameHost.RunUntil(() => (enemy = FirstArrived<EnemySurfer>()) != null, 1200);
                enemy.Board.Weapon = new Shotgun();
                dropped = enemy.Board;
                enemy.TakeDamage(enemy.Health);
                dropped.loc[0] = game.player.loc[0];
                dropped.loc[1] = game.player.loc[1];
                dropped.ResetPreviousPosition();
                GameHost.Frames(2);
                bool fresh = false;
                for (Sprite s = JBJGame.World.Pickups.Root; s != null; s = s.next)
                    fresh |= s is WeaponCrate && ((WeaponCrate)s).Weapon == shotgun;
                Assert.True(fresh);
            });
        }

        [Fact]
        public void SAndPadBSpendARocketOnEachJumpAttack()
        {
            InPlay.Run(game =>
            {
                JetBoard board = game.board;
                Player player = game.player;
                // Each jump starts high, clear of the terrain the board flies level into.
                Action<Action> jump = press =>
                {
                    GameHost.Hold(Keys.Up);
                    GameHost.Frames(45);
                    GameHost.Release(Keys.Up);
                    press();
                };
                jump(() => GameHost.Press(Keys.S, 0));
                Assert.Equal(2, game.Rockets);
                Assert.Equal(2, game.Hud.Rockets);
                Assert.True(board.JumpLock);
                Assert.Equal(Player.STATE_STRIKING, player.State);
                Assert.True(Math.Abs(board.HVelocity) > game.BOARD_MAX_H_VELOCITY);
                // The rider comes down on the board again.
                GameHost.RunUntil(() => player.State == Player.STATE_ALIVE && !board.JumpLock, 300);

                jump(() => VirtualPad.Press(1, 0));
                Assert.Equal(1, game.Rockets);
                Assert.Equal(Player.STATE_STRIKING, player.State);
                GameHost.RunUntil(() => player.State == Player.STATE_ALIVE, 300);
                jump(() => GameHost.Press(Keys.S, 0));
                GameHost.RunUntil(() => player.State == Player.STATE_ALIVE, 300);
                Assert.Equal(0, game.Rockets);

                // With no rockets left, S does nothing.
                GameHost.Press(Keys.S, 0);
                Assert.Equal(0, game.Rockets);
                Assert.Equal(Player.STATE_ALIVE, player.State);
                Assert.False(board.JumpLock);
            });
        }

        /// <summary>
        /// The player's bullets in flight.
        /// </summary>
        static List<Sprite> Bullets()
        {
            var list = new List<Sprite>();
            for (Sprite s = JBJGame.World.Projectiles.Root; s != null; s = s.next)
                if (s is PistolBullet && ((PistolBullet)s).Affiliation == Affiliation.Good)
                    list.Add(s);
            return list;
        }

        /// <summary>
        /// The first enemy of the given kind that has finished teleporting in, or null.
        /// </summary>
        static T FirstArrived<T>() where T : Character
        {
            for (Sprite s = JBJGame.World.Enemies.Root; s != null; s = s.next)
                if (s is T && !((T)s).IsTeleporting && ((T)s).Health > 0)
                    return (T)s;
            return null;
        }
    }
}
