/*
 * Runs a ship enemy that teleports in and then chases the player by steering its velocity toward a
 * target vector. It fires homing bullets when close, backs off after each shot or player hit, and
 * bounces off blocks and the ceiling. Timed seek events refresh the shared target vector, which
 * Seek and Retreat write, while each update nudges the real velocities toward it. It also keeps a
 * base sprite and a pilot sprite aligned with the ship. The pilot passes projectile hits back to
 * the ship. A static timer shows one shared "hurry up" warning for all instances.
 */
using System;
using System.Collections.Generic;
using com.alremex.meat;
using com.alremex.meat.particles;
using com.galvetia.genericarcade;

namespace com.alremex.jbj {
    public class EnemyBastard : EnemyGeneric {
        protected ParticleEmitter emitter;
        protected ParticleEmitterState emitter_state_main, emitter_state_lr;

        private Sprite sprite_pilot, sprite_base;
        /// <summary>
        /// state becomes STATE_SEEK on the first Seek and gates UpdateMotion and UpdateAggression.
        /// fire_counter counts seek-state updates between shots. retreat_counter cycles the retreat
        /// side.
        /// </summary>
        private int state, fire_counter, retreat_counter;

        /// <summary>
        /// STATE_SEEK has the same value as EVENT_SEEK, so the timed event scheduled in the
        /// constructor is handled as a seek event.
        /// </summary>
        private const byte STATE_SEEK = 1;
        private const byte STATE_KAMIKAZE = 2;
        private const byte EVENT_POST_KAMIKAZE = 3;
        private const byte EVENT_SEEK = 1;

        /// <summary>
        /// Holds the last block met by PushbackLeft or PushbackRight. update clears it once the
        /// block's top is below the ship's bottom.
        /// </summary>
        private Block block;

        /// <summary>
        /// Static so the hurry-up nag is timed across all instances together. MaxValue means the
        /// warning stays off until StartWarningTimer runs.
        /// </summary>
        private static TimeSpan timespan_baiter_warning = TimeSpan.MaxValue;
        /// <summary>
        /// MinValue makes the first check after StartWarningTimer pass at once, after which the
        /// warning repeats every 7 seconds.
        /// </summary>
        private static DateTime time_last_baiter_warning = DateTime.MinValue;

        /// <summary>
        /// Until this runs, the span stays at MaxValue, and since DateTime.Now - MinValue is
        /// smaller than that, the warning never shows.
        /// </summary>
        public static void StartWarningTimer() {
            timespan_baiter_warning = TimeSpan.FromMilliseconds(7000);
            time_last_baiter_warning = DateTime.MinValue;
        }

        public override bool MustBeDestroyedToClearLevel => true;

        public EnemyBastard() : base(JBJGame.Game.actor_enemy_bastard_teleporting) {
            ScannerIcon = Scanner.actor_enemy_bastard;

            emitter = Explosions.particles.RetrieveEmitter();
            emitter.IsPermanent = true;

            emitter_state_main = new ParticleEmitterState {
                Actor = JBJGame.Game.actor_particles_static_square_1, 
                VelocityDeviation = ArcadeGame.GRID_SIZE / 50f, 
                Velocity = ArcadeGame.GRID_SIZE / 10f, 
                StartAngle = 180F, 
                StopAngle = 180F, 
                ParticleDuration = TimeSpan.FromSeconds(0.15f), 
                ParticleDurationDeviation = TimeSpan.FromSeconds(0.05), 
                TweenAlgorithm = Tween.Delayed50SmoothEaseOut, 
                Decceleration = 1f, 
                SpawnDeviationX = 0f, 
                SpawnDeviationY = 0f, 
                Gravity = 0f, 
                Tint = JBJGame.color_mid_light, 
                ScaleX = 2f
            };

            emitter_state_lr = new ParticleEmitterState {
                Actor = JBJGame.Game.actor_particles_static_square_1, 
                VelocityDeviation = ArcadeGame.GRID_SIZE / 50f, 
                Velocity = ArcadeGame.GRID_SIZE / 10f, 
                StartAngle = 180f, 
                StopAngle = 180f, 
                ParticleDuration = TimeSpan.FromSeconds(0.1f), 
                ParticleDurationDeviation = TimeSpan.FromSeconds(0.025), 
                TweenAlgorithm = Tween.Delayed50SmoothEaseOut, 
                Decceleration = 1f, 
                SpawnDeviationX = 0f, 
                SpawnDeviationY = 0f, 
                Gravity = 0f, 
                Tint = JBJGame.color_mid_light
            };

            this.sprite_base = new Sprite(Actor.FromPool(JBJGame.Game.actor_enemy_bastard_ship_base));
            // The pilot is an EnemyBastardPilot, so shots that hit only the pilot still reach this
            // ship.
            this.sprite_pilot = new EnemyBastardPilot(this, Actor.FromPool(JBJGame.Game.actor_enemy_bastard_pilot));

            // Both limits are 70% of the board values. Acceleration is the per-update velocity
            // step in UpdateMotion, and MaxVelocity is the smallest speed given to the target
            // vector.
            Acceleration = JBJGame.Game.BOARD_ACCELERATION * 0.7f;
            MaxVelocity = JBJGame.Game.BOARD_MAX_H_VELOCITY * 0.7f;

            setTimedEvent(10, STATE_SEEK);

            // Starting at -1 adds one extra update before the first shot becomes possible.
            fire_counter = -1;

            // The number of seek-state updates needed between shots.
            FireFrequency = 90;

            LevelUpRate = 3;
        }

        /// <summary>
        /// Hides the companion sprites so only the teleport actor shows while arriving.
        /// </summary>
        public override void TeleportIn() {
            sprite_base.hide();
            sprite_pilot.hide();
            base.TeleportIn();
        }

        /// <summary>
        /// Seeks after a delay of 1 rather than waiting for the longer regular delay.
        /// </summary>
        public override void OnTeleportedIn() {
            base.OnTeleportedIn();
            ShowAdditionalSprites();
            setTimedEvent(1, EVENT_SEEK);
        }

        private void ShowAdditionalSprites() {
            // Replaces the teleport actor with the ship actor and moves the ship down 3 scaled
            // pixels before aligning the companions.
            Actor = Actor.FromPool(JBJGame.Game.actor_enemy_bastard_ship);

            this.sprite_base.show();
            this.sprite_pilot.show();

            loc[1] += JBJGame.SRC_GRAPHICS_SCALE * 3;

            PositionSprites();
        }

        /// <summary>
        /// Target velocity shared by Seek and Retreat. UpdateMotion reads it on every seek-state
        /// update.
        /// </summary>
        private MEATVector vector = new MEATVector();

        public override int DamageInflicted => 10;

        /// <summary>
        /// Resetting fire_counter to 0 delays the next shot by a full FireFrequency, and Retreat
        /// pulls the ship away.
        /// </summary>
        public override void CollidedWithPlayer(Player player) {
            base.CollidedWithPlayer(player);
            this.fire_counter = 0;
            Retreat();
        }

        protected override void InitialiseMotion() {
            base.InitialiseMotion();
            // Both axes get resistance of 0.975, so speed decays when UpdateMotion stops pushing.
            this.moveby_vm.Resistance = 0.975f;
            this.moveby_hm.Resistance = 0.975f;
        }

        /// <summary>
        /// The bullet starts 4 scaled pixels below the ship's centre, and Retreat right after it
        /// makes the ship back off after every shot.
        /// </summary>
        protected void Fire() {
           HomingBullet bullet = new HomingBullet(this.loc[0], this.loc[1] + JBJGame.SRC_GRAPHICS_SCALE * 4);
           bullet.Velocity = JBJGame.Game.BOARD_MAX_H_VELOCITY * 0.75f;
           bullet.Resistance = 0.985f;

           JBJGame.World.Projectiles.addSprite(bullet);
           bullet.Fire();

           Retreat();
        }

        /// <summary>
        /// The explosion is centred on the collision box. Each companion gets its own DeathFrame on
        /// the ship's channel, so all three parts show their death frame in the enemy layer.
        /// </summary>
        public override void Explode() {
            kill();
            Explosions.BasicExplosion(CLeft + (CRight - CLeft) / 2f, CTop + (CBottom - CTop) / 2f);

            sprite_pilot.kill();
            sprite_base.kill();

            JBJGame.World.AttackWave.BaiterDestroyed();

            Sprite deathframe = new DeathFrame(this);
            deathframe.channel = channel;
            JBJGame.World.Enemies.addSprite(deathframe);

            deathframe = new DeathFrame(this.sprite_pilot);
            deathframe.channel = this.channel;
            JBJGame.World.Enemies.addSprite(deathframe);

            deathframe = new DeathFrame(this.sprite_base);
            deathframe.channel = this.channel;
            JBJGame.World.Enemies.addSprite(deathframe);
        }

        /// <summary>
        /// Target is 4 grid cells above the player, with x cycling on each call. Example: counter 0
        /// gives player x − 4 cells, 1 gives player x + 4 cells, 2 gives player x, then it repeats.
        /// The speed is the larger of the player's speed and MaxVelocity. The next seek waits 30,
        /// longer than the regular 10, so the retreat lasts.
        /// </summary>
        private void Retreat() {
            float x = JBJGame.Game.player.loc[0];
            float y = JBJGame.Game.player.loc[1] - ArcadeGame.GRID_SIZE * 4;

            switch (retreat_counter++ % 3) {
                case 0:
                    x = JBJGame.Game.player.loc[0] - ArcadeGame.GRID_SIZE * 4;
                    break;
                case 1:
                    x = JBJGame.Game.player.loc[0] + ArcadeGame.GRID_SIZE * 4;
                    break;
                case 2:
                    x = JBJGame.Game.player.loc[0];
                    break;
            }

            vector[0] = x - this.loc[0];
            vector[1] = y - this.loc[1];
            vector.Length = (JBJGame.Game.player.AbsoluteVelocity) > this.MaxVelocity ? JBJGame.Game.player.AbsoluteVelocity : this.MaxVelocity;

            setTimedEvent(30, EVENT_SEEK);
        }

        /// <summary>
        /// While teleporting, it only reschedules itself. Otherwise it sets the target direction,
        /// scales it to the larger of the player's speed and MaxVelocity, and schedules the next
        /// seek after 10.
        /// </summary>
        protected virtual void Seek() {
            if (IsTeleporting) {
                setTimedEvent(10, EVENT_SEEK);
                return;
            }

            state = STATE_SEEK;

            if (!PathToPlayerBlocked) {
                if (JBJGame.Game.player.IsFairGame && !JBJGame.Game.player.IsDead) {
                    // Horizontal target is the negated RealDistanceFromPlayer and vertical is the
                    // height gap, so the ship heads for the player.
                    vector[0] = -RealDistanceFromPlayer;
                    vector[1] = JBJGame.Game.player.loc[1] - this.loc[1];
                } else {
                    // With no player to chase, it flips the vertical direction on each seek so the
                    // ship bobs, and it uses 1 if that component was 0 so a vector of zero length
                    // is avoided.
                    vector[0] = 0;
                    if (vector[1] != 0) vector[1] = -vector[1];
                    else vector[1] = 1;
                }
            } else {
                // A block in the way sends the ship straight up, since negative vertical velocity
                // moves toward the ceiling as doCollisionDetection shows.
                vector[0] = 0;
                vector[1] = -1;
            }

            vector.Length = (JBJGame.Game.player.AbsoluteVelocity) > this.MaxVelocity ? JBJGame.Game.player.AbsoluteVelocity : this.MaxVelocity;
            setTimedEvent(10, EVENT_SEEK);
        }

        /// <summary>
        /// Moves each velocity one Acceleration step toward the target per update without clamping.
        /// Example: target 3, velocity 0 and step 1 go 1, 2, 3 and then hold, while a step that
        /// does not divide the gap keeps swinging around the target by up to one step.
        /// </summary>
        private void UpdateMotion() {
            if (vector[0] < this.moveby_hm.Velocity) {
                this.moveby_hm.Velocity -= this.Acceleration;
            } else if (vector[0] > this.moveby_hm.Velocity) {
                this.moveby_hm.Velocity += this.Acceleration;
            }

            if (vector[1] < this.moveby_vm.Velocity) {
                this.moveby_vm.Velocity -= this.Acceleration;
            } else if (vector[1] > this.moveby_vm.Velocity) {
                this.moveby_vm.Velocity += this.Acceleration;
            }
        }

        public override void timerEvent(byte id) {
            switch (id) {
                case EVENT_SEEK:
                    // When the player can be chased, a seek goes ahead only when randRange(3) is
                    // at most 1, otherwise it retries after 10. With no player to chase, it always
                    // seeks, so the bobbing continues.
                    if ((Movie.randRange(3) <= 1) || (!JBJGame.Game.player.IsFairGame || JBJGame.Game.player.IsDead))
                        Seek();
                    else
                        setTimedEvent(10, EVENT_SEEK);
                    break;
                case EVENT_POST_KAMIKAZE:
                    Seek();
                    break;
                default:
                    base.timerEvent(id);
                    break;
            }
        }

        /// <summary>
        /// Blocked when the stored block lies on the side the ship would move toward. Example:
        /// RealDistanceFromPlayer of 50 makes Seek target negative x, so a block left of the ship
        /// counts as blocked.
        /// </summary>
        private bool PathToPlayerBlocked {
            get {
                if (this.block == null)
                    return false;

                float xdifference = RealDistanceFromPlayer;

                if (xdifference > 0 && this.block.loc[0] < this.loc[0])
                    return true;
                if (xdifference < 0 && this.block.loc[0] > this.loc[0])
                    return true;

                return false;
            }
        }

        public override bool update() {
            // A teleporting ship skips particles, the warning, motion and base.update completely.
            if (this.IsTeleporting)
                return true;

            AddVThrustParticles();

            // The static timestamp means one warning covers all instances, and it only shows while
            // the game State is 1 and the player can be chased.
            if (DateTime.Now - time_last_baiter_warning > timespan_baiter_warning && JBJGame.Game.State == 1 && JBJGame.Game.player.IsFairGame && !JBJGame.Game.player.IsDead) {
                JBJGame.Game.Message.Display("hurry up!", 90, 20);
                MEAT.Platform.MediaInterface.Play(JBJGame.SFX_BAITER, 1, JBJGame.SFX_VOLUME_GENERIC);
                time_last_baiter_warning = DateTime.Now;
            }

            // Once the ship rises above the remembered block, the block no longer blocks the path.
            if (this.block != null && this.block.Top > this.Bottom)
                this.block = null;

            switch (this.state) {
                case STATE_SEEK:
                    UpdateAggression();
                    UpdateMotion();
                    break;
            }

            return base.update();
        }

        /// <summary>
        /// Counts only while the player can be targeted. It fires after FireFrequency counts, but
        /// only within 8 grid cells horizontally, then resets the counter.
        /// </summary>
        private void UpdateAggression() {
            if (!JBJGame.Game.player.IsFairGame || JBJGame.Game.player.IsDead ||JBJGame.Game.player.IsTeleporting)
                return;

            fire_counter++;

            if (fire_counter >= FireFrequency && Math.Abs(RealDistanceFromPlayer) < ArcadeGame.GRID_SIZE * 8) {
                if (Movie.randRange(3) == 0) {
                    Fire();
                    this.fire_counter = 0;
                } else {
                    Fire();
                    this.fire_counter = 0;
                }
            }
        }

        private void Kamikaze() {
            Seek();
            HMotion.Velocity = vector[0] * 1.075f;
            VMotion.Velocity = vector[1] * 1.075f;

            this.fire_counter = 0;

            this.state = STATE_KAMIKAZE;
            setTimedEvent(90, EVENT_POST_KAMIKAZE);
        }

        /// <summary>
        /// Draws the pilot at its offset from the ship, moved to the screen position h, v given for
        /// the ship.
        /// </summary>
        protected override void RenderAdditionalSpritesWithCollisionShader(float h, float v, Graphics g) {
            this.sprite_pilot.drawToScreen(h - this.loc[0] + this.sprite_pilot.loc[0],
                           v - this.loc[1] + this.sprite_pilot.loc[1], g);
        }

        public override bool doCollisionDetection() {
            base.doCollisionDetection();

            // The ceiling check uses the pilot's top because the pilot sits above the ship. The
            // ship is placed one pilot height below the ceiling, and the vertical velocity is
            // reversed, damped by Friction and set to zero below 0.1.
            if (this.sprite_pilot.Top <= JBJGame.World.Ceiling.Bottom && moveby_vm.Velocity < 0) {
                Top = JBJGame.World.Ceiling.Bottom + this.sprite_pilot.CollisionBoundary.BoundingBox.Height;
                moveby_vm.Velocity = -moveby_vm.Velocity;
                moveby_vm.Velocity *= moveby_vm.Friction;

                if (Math.Abs(moveby_vm.Velocity) < 0.1f)
                    moveby_vm.Velocity = 0;
            }

            PositionSprites();
            PositionHealthBar();

            // Companions stay hidden while lost_health_anim_timer is below int.MaxValue, and
            // reappear afterward unless the ship is teleporting.
            if (lost_health_anim_timer < int.MaxValue) {
                sprite_pilot.hide();
                sprite_base.hide();
            } else if (!IsTeleporting) {
                sprite_pilot.show();
                sprite_base.show();
            }

            return true;
        }

        /// <summary>
        /// Bounces only when moving into the block, damped by Friction and set to zero below 0.1.
        /// The left and right handlers also store the block for PathToPlayerBlocked, and the up and
        /// down handlers do not.
        /// </summary>
        public override bool PushbackLeft(Block block) {
            if (moveby_hm.Velocity > 0) {
                moveby_hm.Velocity = -moveby_hm.Velocity;
                moveby_hm.Velocity *= moveby_hm.Friction;

                if (Math.Abs(moveby_hm.Velocity) < 0.1f)
                    moveby_hm.Velocity = 0;
            }

            this.block = block;

            return true;
        }

        public override bool PushbackRight(Block block) {
            if (moveby_hm.Velocity < 0) {
                moveby_hm.Velocity = Math.Abs(moveby_hm.Velocity);
                moveby_hm.Velocity *= moveby_hm.Friction;

                if (Math.Abs(moveby_hm.Velocity) < 0.1f)
                    moveby_hm.Velocity = 0;
            }

            this.block = block;

            return true;
        }

        public override bool PushbackUp(Block block) {
            if (moveby_vm.Velocity > 0) {
                moveby_vm.Velocity = -moveby_vm.Velocity;
                moveby_vm.Velocity *= moveby_vm.Friction;

                if (Math.Abs(moveby_vm.Velocity) < 0.1f)
                    moveby_vm.Velocity = 0;
            }

            return true;
        }

        public override bool PushbackDown(Block block) {
            if (moveby_vm.Velocity < 0) {
                moveby_vm.Velocity = Math.Abs(moveby_vm.Velocity);
                moveby_vm.Velocity *= moveby_vm.Friction;

                if (Math.Abs(moveby_vm.Velocity) < 0.1f)
                    moveby_vm.Velocity = 0;
            }

            return true;
        }

        public void AddVThrustParticles() {
            // Emits nothing unless flag 512 is set.
            if (!getFlag(512))
                return;

            // Horizontal origins go through ToOnscreenLocation, while vertical ones use world y
            // directly.
            this.emitter.OriginX = JBJGame.World.ToOnscreenLocation(this.loc[0]);
            this.emitter.OriginY = this.loc[1] + JBJGame.SRC_GRAPHICS_SCALE * 5;

            // Each particle gets one of two tints at random. A jitter roll other than 0 or 1
            // leaves the origin unchanged.
            if (Movie.randRange(2) == 0)
                this.emitter_state_main.Tint = JBJGame.color_mid_light;
            else
                this.emitter_state_main.Tint = JBJGame.color_mid;

            switch (Movie.randRange(3)) {
                case 0:
                    this.emitter.OriginX += JBJGame.SRC_GRAPHICS_SCALE;
                    break;
                case 1:
                    this.emitter.OriginX -= JBJGame.SRC_GRAPHICS_SCALE;
                    break;
            }

            // Particles inherit the ship's horizontal velocity and its vertical movement since the
            // last frame, so the exhaust trails the ship.
            this.emitter_state_main.InitialVelocityX = this.moveby_hm.Velocity;
            this.emitter_state_main.InitialVelocityY = this.loc[1] - this.old_loc[1];

            this.emitter.AddParticles(this.emitter_state_main, 1);

            // The side jets sit 4.5 scaled pixels left and right and share one state object, so
            // tint and origin are set again before each AddParticles call.
            this.emitter.OriginX = JBJGame.World.ToOnscreenLocation(this.loc[0] - JBJGame.SRC_GRAPHICS_SCALE * 4.5f);
            this.emitter.OriginY = this.loc[1] + JBJGame.SRC_GRAPHICS_SCALE * 4;

            this.emitter_state_lr.InitialVelocityX = this.moveby_hm.Velocity;
            this.emitter_state_lr.InitialVelocityY = this.loc[1] - this.old_loc[1];

            if (Movie.randRange(2) == 0)
                this.emitter_state_lr.Tint = JBJGame.color_mid_light;
            else
                this.emitter_state_lr.Tint = JBJGame.color_mid;

            switch (Movie.randRange(3)) {
                case 0:
                    this.emitter.OriginX += JBJGame.SRC_GRAPHICS_SCALE / 2f;
                    break;
                case 1:
                    this.emitter.OriginX -= JBJGame.SRC_GRAPHICS_SCALE / 2f;
                    break;
            }

            this.emitter.AddParticles(this.emitter_state_lr, 1);

            this.emitter.OriginX = JBJGame.World.ToOnscreenLocation(this.loc[0] + JBJGame.SRC_GRAPHICS_SCALE * 4.5f);

            if (Movie.randRange(2) == 0)
                this.emitter_state_lr.Tint = JBJGame.color_mid_light;
            else
                this.emitter_state_lr.Tint = JBJGame.color_mid;

            switch (Movie.randRange(3)) {
                case 0:
                    this.emitter.OriginX += JBJGame.SRC_GRAPHICS_SCALE / 2f;
                    break;
                case 1:
                    this.emitter.OriginX -= JBJGame.SRC_GRAPHICS_SCALE / 2f;
                    break;
            }

            this.emitter.AddParticles(this.emitter_state_lr, 1);
        }

        /// <summary>
        /// Companions take the ship's channel and join the same scene, so they draw and collide on
        /// the same layer.
        /// </summary>
        public override void AddedToScene(Scene scene) {
            base.AddedToScene(scene);
            this.sprite_base.channel = this.channel;
            this.sprite_pilot.channel = this.channel;

            scene.addSprite(sprite_base);
            scene.addSprite(sprite_pilot);

            PositionSprites();
        }

        /// <summary>
        /// The base is centred on the ship with its bottom 1 scaled pixel above the ship's bottom.
        /// The pilot's bottom sits 2 scaled pixels below the ship's top, overlapping it.
        /// </summary>
        private void PositionSprites() {
            this.sprite_base.loc[0] = this.loc[0];
            this.sprite_base.Bottom = this.Bottom - JBJGame.SRC_GRAPHICS_SCALE;

            this.sprite_pilot.loc[0] = this.loc[0];
            this.sprite_pilot.Bottom = this.Top + JBJGame.SRC_GRAPHICS_SCALE * 2;
        }

        protected float Acceleration { get; set; }

        protected float MaxVelocity { get; set; }

        protected int FireFrequency { get; set; }

        protected override void InitUpgrades() {
            AddStat("health", 8, 80);
            AddStat("difficulty", 5, 50);
            LevelUpRate = 3;
        }

        public override EnemyTypes Type => EnemyTypes.Bastard;
    }

    /// <summary>
    /// Stands in as an enemy for the pilot sprite. Every score, value and damage is 0, and it has a
    /// blank scanner icon, so hits on it count only through the parent.
    /// </summary>
    public class EnemyBastardPilot : Sprite, IEnemy {
        private EnemyBastard parent;

        public EnemyBastardPilot(EnemyBastard parent, Actor actor) : base(actor) {
            this.parent = parent;
        }

        public EnemyDefinition Definition { get; set; }

        public int Score => 0;
        public int CashValue => 0;
        public int DamageInflicted => 0;
        public bool PlayerCollisionsDisabled { get; set; }

        public void CollidedWithPlayer(Player player) { }

        /// <summary>
        /// Passes a hit on to the parent only when the projectile does not also overlap the parent,
        /// so a shot touching both is left to the parent's own collision handling.
        /// </summary>
        public void CollidedWithProjectile(IProjectile projectile) {
            if (!parent.CollidesWithRect(projectile.Sprite))
                parent.CollidedWithProjectile(projectile);
        }

        public Actor ScannerIcon => Actor.blank_actor;

        public void PositionBatch(List<IEnemy> enemies) {}

        public int Difficulty => 0;
        public int Level {
            get { return 0; }
            set { }
        }
        public virtual int MinBatchSize => 1;
        public virtual int MaxBatchSize => 24;

        public EnemyTypes Type => EnemyTypes.None;

        public int IntroLevel { get; protected set; }

        public int LevelUpRate { get; protected set; }

        public bool MustBeDestroyedToClearLevel => false;

        public int SkullIndex => 0;
        public int NBones => 2;
    }
}
