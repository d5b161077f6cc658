using System.Reflection;
using Xunit;
using com.alremex.generic;
using com.alremex.jbj;
using com.alremex.meat;
using com.alremex.meat.input;
using com.alremex.meat.particles;

namespace JetboardJoust.Tests
{
    /// <summary>
    /// The engine rules the game's jobs rest on, run inside a level of the shared game.
    /// </summary>
    [Collection("Game")]
    public class EngineTests
    {
        [Fact]
        public void ASpriteAndActorLeavingTheWorldAreHandedOutAgain()
        {
            GameHost.Start();
            GameHost.NewGame();
            Actor back = JBJGame.Game.actor_board_blast_back;
            Actor front = JBJGame.Game.actor_board_blast_front;

            // As Explosion.AddPulse: a pooled sprite with a pooled actor, added to the world. The
            // blast plays once, and the world drops the sprite, which gives both back.
            Actor actor = Actor.FromPool(back);
            Sprite sprite = Sprite.FromPool(actor);
            JBJGame.World.addSprite(sprite);
            GameHost.RunUntil(() => sprite.PoolIsFree, 120);
            Assert.True(actor.PoolIsFree);

            Actor actor2 = Actor.FromPool(front);
            Sprite sprite2 = Sprite.FromPool(actor2);
            Assert.Same(actor, actor2);
            Assert.Same(sprite, sprite2);
            Assert.Same(front.getDrawable(0), actor2.getDrawable(0));

            GameHost.BackToMenu();
        }

        [Fact]
        public void AParticleFadesOverItsLifeAndLeavesAfterItsFrames()
        {
            GameHost.Start();
            GameHost.NewGame();
            Player player = JBJGame.Game.player;

            // BasicExplosion's ash: opacity 0.75 tweened by -0.5 over its life.
            Explosions.particles_front.AddParticles(Explosions.emitter_explosion_ash, player.loc[0], player.loc[1], 1);
            Particle ash = FrontParticles();
            float opacity = ash.Opacity;
            for (int i = 1; i < ash.DurationFrames; i++)
            {
                GameHost.Frames(1);
                Assert.Same(ash, FrontParticles());
                Assert.True(ash.Opacity < opacity);
                opacity = ash.Opacity;
            }
            Assert.True(opacity < 0.5f);
            GameHost.Frames(1);
            Assert.Null(FrontParticles());

            GameHost.BackToMenu();
        }

        [Fact]
        public void TheCameraEasesBackOntoTheRestingPlayerAndStops()
        {
            GameHost.Start();
            GameHost.NewGame();
            Camera camera = JBJGame.Game.Camera;
            float x = (int)JBJGame.Game.player.loc[0];
            Assert.Equal(x, camera.X);

            // A recoil pushes the camera off, as Weapon.cs does; the lerp brings it back each
            // frame, never past the player, and lands on it.
            camera.X = x + MenuMovie.GameWidth / 4;
            float last = camera.X;
            for (int i = 0; i < 90; i++)
            {
                GameHost.Frames(1);
                Assert.InRange(camera.X, x, last);
                Assert.True(camera.X < last || camera.X == x);
                last = camera.X;
            }
            Assert.Equal(x, camera.X);

            GameHost.BackToMenu();
        }

        [Fact]
        public void ATweenRunsFromItsStartAndTurnsOneFrameInsideItsShortenedEnd()
        {
            GameHost.Start();
            GameHost.NewGame();
            // Two frames, as MoveTo's short moves at an average speed get: start, then stop.
            Tween two = new Tween(0, 10, 2);
            two.Action = Actions.Stop;
            Assert.Equal(new double[] { 0, 10, 10 }, new[] { two.NextValue, two.NextValue, two.NextValue });

            // Each turn shortens an accelerated tween by its Acceleration; the frame after the far
            // end is one inside the new end.
            Tween t = new Tween(0, 9, 10);
            t.Acceleration = 1;
            for (int i = 0; i < 10; i++)
                _ = t.NextValue;
            Assert.Equal(10, t.CurrentFrame);
            _ = t.NextValue;
            Assert.Equal(9, t.Duration);
            Assert.Equal(8, t.CurrentFrame);

            // A pooled tween handed out again keeps no Acceleration from its last user, which
            // would shrink three frames below two at the first turn.
            Tween used = Tween.FromPool(0, 1, 4, Tween.Linear);
            used.Acceleration = 2;
            used.PoolRelease();
            Tween reused = Tween.FromPool(0, 1, 3, Tween.Linear);
            Assert.Same(used, reused);
            for (int i = 0; i < 8; i++)
                _ = reused.NextValue;
            reused.PoolRelease();

            GameHost.BackToMenu();
        }

        [Fact]
        public void ATouchKeepsTheVirtualControlItWentDownOnUntilItLifts()
        {
            GameHost.Start();
            RadialController pad = new RadialController();
            int w = Movie.width, h = Movie.height;

            // Down on the stick's half, dragged across the middle and lifted on the buttons' half.
            PointerEvent pe = Touch(pad, null, w / 4, h / 2, PointerEvent.POINTER_PRESSED);
            Assert.NotEqual(0f, pad.ThumbstickLeftX);
            Touch(pad, pe, 3 * w / 4, h / 2, PointerEvent.POINTER_MOVED);
            Touch(pad, pe, 3 * w / 4, h / 2, PointerEvent.POINTER_RELEASED);
            Assert.Equal(0f, pad.ThumbstickLeftX);

            // Down on a button, slid onto the stick's half and lifted there.
            pe = Touch(pad, null, 3 * w / 4, h / 2, PointerEvent.POINTER_PRESSED);
            VirtualButtons b = pad.ButtonHeld(VirtualButtons.A) ? VirtualButtons.A : VirtualButtons.B;
            Assert.True(pad.ButtonHeld(b));
            Touch(pad, pe, w / 4, h / 2, PointerEvent.POINTER_MOVED);
            Touch(pad, pe, w / 4, h / 2, PointerEvent.POINTER_RELEASED);
            Assert.False(pad.ButtonHeld(b));
        }

        /// <summary>
        /// One event of a touch, kept in one PointerEvent as XnaPlatform keeps it.
        /// </summary>
        static PointerEvent Touch(TouchController pad, PointerEvent pe, int x, int y, int type)
        {
            if (pe == null)
                pe = new PointerEvent { PointerDownX = x, PointerDownY = y };
            pe.X = x;
            pe.Y = y;
            pe.EventType = type;
            pad.TouchEvent(pe);
            return pe;
        }

        /// <summary>
        /// The first live particle of the front system's own emitter (no public view of it).
        /// </summary>
        static Particle FrontParticles()
        {
            BindingFlags f = BindingFlags.NonPublic | BindingFlags.Instance;
            object emitter = typeof(ParticleSystem).GetField("emitter_main", f).GetValue(Explosions.particles_front);
            return (Particle)typeof(ParticleEmitter).GetField("particles_active", f).GetValue(emitter);
        }
    }
}
