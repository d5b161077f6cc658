/*
 * The base class for collectable items. A pickup falls under gravity, bounces off blocks with
 * friction, wraps horizontally around the world and expires after a timed warning. The constructor
 * sets up pooled horizontal and vertical MoveBy motions and registers the pickup as its own sprite
 * observer, so timer events reach timerEvent and death reaches spriteDied. doCollisionDetection
 * and the Pushback callbacks track whether the pickup is moving and call the OnAtRest and
 * OnDisturbed hooks on each change. AddedToScene and spriteDied keep the game's per-ID pickup
 * counter in step.
 */
using System;

using com.alremex.meat;
using com.alremex.meat.motion;
using com.galvetia.genericarcade;

using com.alremex.jbj;
using com.alremex.meat.particles;

namespace com.alremex.jbj
{
    public class Pickup : Sprite, IEntity, SpriteObserver
    {
        private const byte EVENT_DROP = 1;

        protected MoveBy moveby_hm, moveby_vm;
        /// <summary>
        /// Left at MaxValue, the lifetime check in update can never pass, so the pickup never
        /// expires. A shorter value is what turns expiry on.
        /// </summary>
        protected TimeSpan time_available = TimeSpan.MaxValue;
        protected DateTime time_created = DateTime.Now;
        /// <summary>
        /// MaxValue means the expiry warning has not started yet.
        /// </summary>
        protected DateTime time_warning_activated = DateTime.MaxValue;

        /// <summary>
        /// Both are measured from the start of the warning. After time_warning2 the flashing is
        /// toned down, and after time_warning the pickup is removed.
        /// </summary>
        protected static TimeSpan time_warning = TimeSpan.FromSeconds(4);
        protected static TimeSpan time_warning2 = TimeSpan.FromSeconds(2);

        /// <summary>
        /// Shared by all pickups. They are built once, by the first constructor call that finds
        /// pgen_bubbles7 null. This class only configures them.
        /// </summary>
        public static ParticleEmitterState pgen_bubbles7, pgen_bubbles4, pgen_bubbles3;

        protected bool warning_over = false;
        private bool at_rest = false;

        public Pickup(Actor actor) : base(actor)
        {
            moveby_hm = MoveBy.FromPool();
            moveby_hm.Resistance = 0.99f;
            moveby_hm.Friction = 0.5f;
            HMotion = moveby_hm;

            moveby_vm = MoveBy.FromPool();
            // This is a virtual call, so a subclass override runs before that subclass's
            // constructor body. moveby_vm must already be assigned before this call.
            ResetGravity();
            moveby_vm.Friction = 0.5f;
            moveby_vm.AccelerationMode = 0;
            moveby_vm.MaxVelocity = JBJGame.Game.BOARD_MAX_V_VELOCITY;
            VMotion = moveby_vm;

            // Routes this sprite's own observer callbacks, the drop timer and death, to the
            // methods in the Observer region.
            observer = (SpriteObserver) this;

            OnGround = true;
            channel = 530;

            if(pgen_bubbles7 == null)
            {
                InitBubbleGenerators();
            }

            TrackPreviousCollisionBounds = true;
        }

        /// <summary>
        /// Stops all motion and marks the pickup at rest without calling OnAtRest. It then
        /// schedules EVENT_DROP with a delay of 30, which calls Drop through timerEvent.
        /// </summary>
        public void Hover()
        {
            HMotion.Velocity = 0f;
            moveby_vm.Velocity = 0f;
            moveby_vm.Acceleration = 0f;
            at_rest = true;
            setTimedEvent(30, EVENT_DROP);
        }

        public void Drop()
        {
            moveby_vm.Velocity = 0f;
            // The pickup restarts its fall at plain BOARD_GRAVITY rather than the 1.5x that
            // ResetGravity sets.
            moveby_vm.Acceleration = JBJGame.Game.BOARD_GRAVITY * 1f;
            at_rest = false;
            OnGround = false;
        }

        public virtual void ResetGravity()
        {
            moveby_vm.Acceleration = JBJGame.Game.BOARD_GRAVITY * 1.5f;
        }

        private void InitBubbleGenerators()
        {
            pgen_bubbles7 = new ParticleEmitterState();
            pgen_bubbles7.Actor = JBJGame.Game.actor_particles_bubble_7;
            pgen_bubbles7.VelocityDeviation = ArcadeGame.GRID_SIZE/48f;
            pgen_bubbles7.Velocity = ArcadeGame.GRID_SIZE/72f;
            pgen_bubbles7.StartAngle = 0;
            pgen_bubbles7.StopAngle = 360;
            pgen_bubbles7.ParticleDuration = TimeSpan.FromSeconds(1);
            pgen_bubbles7.ParticleDurationDeviation = TimeSpan.FromSeconds(0);
            pgen_bubbles7.TweenAlgorithm = Tween.Delayed50SmoothEaseOut;
            pgen_bubbles7.Decceleration = 0.98f;
            pgen_bubbles7.SpawnDeviationX = (JBJGame.SRC_GRAPHICS_SCALE*9);
            pgen_bubbles7.SpawnDeviationY = (JBJGame.SRC_GRAPHICS_SCALE*9);
            pgen_bubbles7.Gravity = 0 - (JBJGame.Game.BOARD_GRAVITY / 4);

            pgen_bubbles4 = new ParticleEmitterState();
            pgen_bubbles4.Actor = JBJGame.Game.actor_particles_bubble_4;
            pgen_bubbles4.VelocityDeviation = ArcadeGame.GRID_SIZE/48f;
            pgen_bubbles4.Velocity = ArcadeGame.GRID_SIZE/48f;
            pgen_bubbles4.StartAngle = 0;
            pgen_bubbles4.StopAngle = 360;
            pgen_bubbles4.ParticleDuration = TimeSpan.FromSeconds(1);
            pgen_bubbles4.ParticleDurationDeviation = TimeSpan.FromSeconds(0);
            pgen_bubbles4.TweenAlgorithm = Tween.Delayed50SmoothEaseOut;
            pgen_bubbles4.Decceleration = 0.985f;
            pgen_bubbles4.SpawnDeviationX = (JBJGame.SRC_GRAPHICS_SCALE*9);
            pgen_bubbles4.SpawnDeviationY = (JBJGame.SRC_GRAPHICS_SCALE*9);
            pgen_bubbles4.Gravity = 0 - (JBJGame.Game.BOARD_GRAVITY / 3);

            pgen_bubbles3 = new ParticleEmitterState();
            pgen_bubbles3.Actor = JBJGame.Game.actor_particles_bubble_3;
            pgen_bubbles3.VelocityDeviation = ArcadeGame.GRID_SIZE/48f;
            pgen_bubbles3.Velocity = ArcadeGame.GRID_SIZE/36f;
            pgen_bubbles3.StartAngle = 0;
            pgen_bubbles3.StopAngle = 360;
            pgen_bubbles3.ParticleDuration = TimeSpan.FromSeconds(1);
            pgen_bubbles3.ParticleDurationDeviation = TimeSpan.FromSeconds(0);
            pgen_bubbles3.TweenAlgorithm = Tween.Delayed50SmoothEaseOut;
            pgen_bubbles3.Decceleration = 0.99f;
            pgen_bubbles3.SpawnDeviationX = (JBJGame.SRC_GRAPHICS_SCALE*9);
            pgen_bubbles3.SpawnDeviationY = (JBJGame.SRC_GRAPHICS_SCALE*9);
            pgen_bubbles3.Gravity = 0 - (JBJGame.Game.BOARD_GRAVITY / 2);
        }

        public override bool update()
        {
            // Kill the sprite if it stays around for too long
            if(DateTime.Now - time_created > time_available)
            {
                // Warn the player if the pickup is about to be killed
                if(time_warning_activated == DateTime.MaxValue)
                {
                    // Runs on the first update past the lifetime, and the later branches measure
                    // from this moment. Example: with a 10 s lifetime the warning starts at about
                    // 10 s, is toned down at 12 s, and the pickup is removed at 14 s.
                    time_warning_activated = DateTime.Now;

                    flash(2);
                }
                // Fully kill off the pickup
                else if(DateTime.Now - time_warning_activated >= time_warning)
                {
                    Remove();
                }
                // Tone down the warning
                else if(!warning_over && DateTime.Now - time_warning_activated >= time_warning2)
                {
                    // Setting warning_over keeps flash(1) to a single call.
                    warning_over = true;

                    flash(1);
                }
            }

            // Wrap around horizontally
            if(loc[0] < 0)
            {
                // Example: in a world 1000 wide, x = -5 becomes 995. The previous horizontal
                // position is reset after every wrap in either direction.
                loc[0] += JBJGame.World.Width;
                ResetPreviousPositionH();
            }
            else if(loc[0] > JBJGame.World.Width)
            {
                loc[0] -= JBJGame.World.Width;
                ResetPreviousPositionH();
            }

            return base.update();
        }

        /// <summary>
        /// Melt the pickup away into the environment
        /// </summary>
        private void Remove()
        {
            kill();
            Explosions.RemovePickup(loc[0], loc[1]);
        }

        public virtual void OnCollected()
        {
            kill();
        }

        public virtual void OnAtRest()
        {
        }

        public virtual void OnDisturbed()
        {
        }

        /// <summary>
        /// Place a hard limit on how slow pickups can go horizontally
        /// if they stay in motion
        /// </summary>
        protected void LimitHVelocity()
        {
            // Example: a velocity of 1.6 rebounding with friction 0.5 becomes -0.8, which is below
            // 1 in size, so it is set to 0.
            if(System.Math.Abs(moveby_hm.Velocity) < 1)
            {
                moveby_hm.Velocity = 0;
            }
        }

        public override bool doCollisionDetection()
        {
            // Any vertical motion clears OnGround. It becomes true again only when a landing
            // bounce dies out in PushbackUp.
            if(VMotion != null && VMotion.Velocity != 0)
            {
                OnGround = false;
            }

            if((HMotion != null && HMotion.Velocity != 0) ||
               (VMotion != null && VMotion.Velocity != 0))
            {
                // A change from rest to motion calls OnDisturbed once. Block collisions are
                // checked only while the pickup moves, so a pickup at rest skips
                // Block.CheckCollisions.
                if(at_rest)
                {
                    at_rest = false;
                    OnDisturbed();
                }

                Block.CheckCollisions(this);
            }
            else if(!at_rest)
            {
                // A change from motion to stillness calls OnAtRest once. A pickup put at rest by
                // Hover does not call it.
                at_rest = true;
                OnAtRest();
            }

            return base.doCollisionDetection();
        }

        public Boolean PushbackLeft(Block block)
        {
            // Only velocity toward the block, positive here, is reversed, and the rebound keeps
            // Friction of its speed. Example: 4 becomes -2. A pickup already moving away is left
            // alone.
            if(moveby_hm != null && moveby_hm.Velocity > 0)
            {
                moveby_hm.Velocity = 0 - moveby_hm.Velocity;
                moveby_hm.Velocity *= moveby_hm.Friction;
                LimitHVelocity();
            }

            return true;
        }

        public Boolean PushbackRight(Block block)
        {
            // The mirror of PushbackLeft: only negative velocity is reversed. Example: -4 becomes
            // 2.
            if(moveby_hm != null && moveby_hm.Velocity < 0)
            {
                moveby_hm.Velocity = 0 - moveby_hm.Velocity;
                moveby_hm.Velocity *= moveby_hm.Friction;
                LimitHVelocity();
            }

            return true;
        }

        public Boolean PushbackUp(Block block)
        {
            MoveBy mv = VMotion as MoveBy;

            // Feed information about the bounce velocity into the audio system
            float bounce_intensity = mv.Velocity / JBJGame.Game.BOARD_MAX_V_THRUST_VELOCITY;
            // Example: a velocity of half of BOARD_MAX_V_THRUST_VELOCITY gives an intensity of 0.5
            // times the generic volume. ID 11 gets half of that.
            if(ID == 11)
            {
                bounce_intensity *= JBJGame.SFX_VOLUME_GENERIC * 0.5f;
            }
            else
            {
                bounce_intensity *= JBJGame.SFX_VOLUME_GENERIC;
            }
            // Every landing contact damps horizontal speed by the friction factor, even after
            // vertical motion has stopped. This is how a sliding pickup reaches zero and comes to
            // rest.
            moveby_hm.Velocity *= moveby_hm.Friction;

            if(ID != 28)
            {
                EnemyBones.DisturbBones(this);
            }

            if(mv != null && mv.Velocity > 0)
            {
                mv.Velocity = 0 - mv.Velocity;
                mv.Velocity *= mv.Friction;

                // Example: with friction 0.5, a landing at 1.5 becomes -0.75 and is zeroed, so the
                // pickup is grounded and makes no sound. A landing at 6 becomes -3 and plays the
                // bounce sound.
                if(System.Math.Abs(mv.Velocity) < 1)
                {
                    mv.Velocity = 0;
                    OnGround = true;
                }
                else
                {
                    MEAT.Platform.MediaInterface.Play(AudioBounce, 1, bounce_intensity);
                }
            }

            if(mv.Velocity == 0 && HMotion.Velocity == 0)
            {
                // Gravity stays off until Drop or ResetGravity sets the acceleration again.
                mv.Acceleration = 0;
                if(!at_rest)
                {
                    at_rest = true;
                    OnAtRest();
                }
            }

            return true;
        }

        public Boolean PushbackDown(Block block)
        {
            if(moveby_vm != null && moveby_vm.Velocity < 0)
            {
                moveby_vm.Velocity = 0 - moveby_vm.Velocity;
                moveby_vm.Velocity *= moveby_vm.Friction;

                // Ceiling rebounds use a smaller 0.1 cutoff than landings, and they never change
                // OnGround.
                if(System.Math.Abs(moveby_vm.Velocity) < 0.1f)
                {
                    moveby_vm.Velocity = 0;
                }
            }

            return true;
        }

        public bool OnGround { get; protected set; }

        public Actor ScannerIcon { get; set; }

        public override void AddedToScene(Scene scene)
        {
            // Increments by ID when the pickup enters a scene. spriteDied makes the matching
            // decrement.
            JBJGame.Game.IncreasePickupCounter(ID);
        }

        private int AudioBounce
        {
            get
            {
                switch(ID)
                {
                    case 8: return JBJGame.SFX_BOUNCE_METAL_BRIGHT;
                    case 1: return JBJGame.SFX_BOUNCE_SOFT_DARK;
                    case 10: return JBJGame.SFX_BOUNCE_SOFT_BRIGHT;
                    case 2: return JBJGame.SFX_BOUNCE_SOFT_DARK;
                    case 4:
                    case 5:
                    case 6:
                    case 7: return JBJGame.SFX_BOUNCE_METAL_DARK;
                    case 9: return JBJGame.SFX_BOUNCE_ROCKET;
                    case 11: return JBJGame.SFX_BOUNCE_SOFT_RESONANT;
                    // Every other ID returns -1.
                    default: return -1;
                }
            }
        }

        #region Observer interface

        public virtual void spriteDied(Sprite sprite)
        {
            JBJGame.Game.DecreasePickupCounter(ID);
        }

        public void spriteChangedActor(Sprite sprite, Actor actor)
        {
        }

        public bool update(Sprite sprite)
        {
            return true;
        }

        public bool doCollisionDetection(Sprite sprite)
        {
            return true;
        }

        public bool motionEvent(Sprite sprite, Motion motion, Actions action)
        {
            return true;
        }

        public void timerEvent(Sprite sprite, int event_id)
        {
            // Only Hover schedules EVENT_DROP.
            if(event_id == EVENT_DROP)
            {
                Drop();
            }
        }

        public bool pointerEvent(Sprite sprite, PointerEvent pe, int event_type, int x, int y)
        {
            return false;
        }

        #endregion
    }
}
