/*
 * Runs an AI-controlled enemy surfer. Each update() runs UpdateAI, which on separate reaction
 * timers picks horizontal thrust, vertical thrust and firing, then converts those choices into
 * Board thrust calls and ticks the collision immunity counters. If ChasesBabies is set and the
 * player is out of aggro range, the surfer chases a nearby AlienBaby, catches it during
 * doCollisionDetection and climbs. On reaching the ceiling with a hostage it either mutates the
 * whole world or starts a timed change into an EnemyMutant. The horizontal, vertical and collision
 * paths all read and reset shared flags such as chasing_baby, hostage, pincer_movement_direction
 * and avoiding_player_vertical. Stats come from ten-step tables per name, indexed by Level, and
 * PositionBatch spreads groups of enemies across the wrapping world.
 */
using com.alremex.generic;
using com.alremex.meat;
using com.alremex.meat.motion;
using com.galvetia.genericarcade;
using System;
using System.Collections.Generic;

namespace com.alremex.jbj
{
    /// <summary>
    /// An Enemy surfer class.
    /// </summary>
    public class EnemySurfer : Surfer, IEntity, IEnemy
    {
        #region Timed event identifiers
        /// <summary>
        /// Id passed to setTimedEvent by StartMutating; timerEvent maps it back to Mutate once the
        /// delay runs out.
        /// </summary>
        public const byte EVENT_MUTATE = 1;
        #endregion

        #region Member Variables
        // Collision detection
        private int player_immunity_counter;
        /// <summary>
        /// This and player_immunity_counter count update() calls since the last hit. int.MaxValue
        /// means the counter is idle and not counting.
        /// </summary>
        private int projectile_immunity_counter;
        /// <summary>
        /// Number of frames a collision stays disabled after a hit. It is derived from 30 through
        /// ScaleDurationForFrameRate.
        /// </summary>
        private int max_immunity;

        // Motion helpers
        private MoveBy moveby_hm;
        private MoveBy moveby_vm;

        // Firing & reactions
        protected DateTime time_last_reaction_h = DateTime.MinValue;
        /// <summary>
        /// The reaction timestamps start at DateTime.MinValue, so the first UpdateAI reacts at
        /// once. Resetting one to MinValue later forces a fresh decision on the next frame.
        /// </summary>
        protected DateTime time_last_reaction_v = DateTime.MinValue;
        protected DateTime time_last_reaction_f = DateTime.MinValue;

        /// <summary>
        /// Compared with HoldTimeFire to release an automatic weapon's trigger. time_vthrust_tapped
        /// marks the start of a TapVThrust pulse.
        /// </summary>
        protected DateTime time_last_fire_pressed = DateTime.MinValue;
        protected DateTime time_vthrust_tapped = DateTime.MinValue;

        /// <summary>
        /// True while the trigger is held down. Only automatic weapons stay held after UpdateAIFire
        /// returns.
        /// </summary>
        private bool fire_held;

        // Path clear checker
        private Sprite lookahead;
        /// <summary>
        /// The rectangle spans the gap between this surfer and the player. It becomes lookahead's
        /// collision boundary, so blocks can be tested against the whole gap in one call.
        /// </summary>
        private MEATRectangle lookahead_rect;
        private CollisionBoundary lookahead_cbounds;
        /// <summary>
        /// UpdateAI clears this every frame. The horizontal and vertical passes run
        /// CheckIfPathToPlayerObstructed while it is false.
        /// </summary>
        private bool checked_for_obstructions;
        private bool path_obstructed_horizontal; // are we not clear to the player horizontal?
        private bool path_obstructed_vertical; // are we not clear to the player vertical?
        /// <summary>
        /// Set by MoveAwayFromPlayerVertical. While true, UpdateAI skips the normal vertical pass.
        /// The flag clears at the start of each horizontal pass and when a pincer sweep ends.
        /// </summary>
        private bool avoiding_player_vertical;

        // Sizes of the windows used when positioning enemies in batches
        protected int max_enemies_per_window = 5;
        /// <summary>
        /// Clamped to MinBatchSize in PositionBatch, where it sets how many windows a batch is
        /// split into.
        /// </summary>
        protected int min_enemies_per_window = 2;

        /// <summary>
        /// Toggled by AggroOn and AggroOff. When false, UpdateAI idles the vertical axis unless
        /// carrying a hostage.
        /// </summary>
        private bool within_aggro_range;

        private bool chasing_baby;
        /// <summary>
        /// Any value other than None means a pincer sweep is running, and UpdatePincerMovement
        /// takes over the horizontal decision.
        /// </summary>
        private Directions pincer_movement_direction;
        protected DateTime time_last_pincer_movement = DateTime.MinValue;

        // Stuff for Babies
        private AlienBaby potential_hostage;
        /// <summary>
        /// hostage is the baby being carried. potential_hostage is the one being chased.
        /// abduction_location_h is the x at which the catch happened; AbductBaby weaves around it
        /// while climbing.
        /// </summary>
        private AlienBaby hostage;
        private float abduction_location_h;
        private Block last_obstruction; // Only valid moments before we abduct the baby

        // Stuff for mutating
        private float original_mass;
        private bool mutating;
        /// <summary>
        /// Kept so Mutate can move the spinner effect onto the new mutant.
        /// </summary>
        private com.alremex.meat.particles.ParticleEmitter emitter_mutation_spinner;

        // Anti-collision detection for projectiles
        private IProjectile last_projectile;

        // Fine-turning
        private bool hit_ceiling;

        // Disable collision detection between as specific surfer
        private bool player_collisions_disabled;
        /// <summary>
        /// Backing fields for the *CollisionsDisabled properties. Those properties also report true
        /// while teleporting.
        /// </summary>
        private bool projectile_collisions_disabled;

        // These are control attributes
        protected List<string> stat_names;
        /// <summary>
        /// One 10-entry array per stat, built by AddStat and indexed by Level.
        /// </summary>
        protected List<int[]> stat_values;
        private int level;
        private TimeSpan vthrust_taptime;
        /// <summary>
        /// Always twice vthrust_taptime, set by the VThrustTapTime setter. It ends the release half
        /// of a tap.
        /// </summary>
        private TimeSpan double_vthrust_taptime;
        #endregion

        #region Constructors & Initialisation
        /// <summary>
        /// InitUpgrades must run before Level is set. The Level setter calls AdjustStatsForLevel,
        /// which looks up the "health" and "difficulty" stats, and an unknown name makes StatValue
        /// index -1 and throw.
        /// </summary>
        public EnemySurfer(Actor actor)
            : base(actor)
        {
            max_immunity = JBJGame.Game.ScaleDurationForFrameRate(30);
            // Both counters start idle, so update() leaves the collision flags alone until the
            // first hit.
            player_immunity_counter = int.MaxValue;
            projectile_immunity_counter = int.MaxValue;
            pincer_movement_direction = Directions.None;

            // The lookahead sprite and its boundary are built once here and resized in place by
            // CheckIfPathToPlayerObstructed on every check.
            lookahead = new Sprite();
            lookahead_rect = new MEATRectangle();
            lookahead_cbounds = CollisionBoundary.FromRect(lookahead_rect);
            lookahead.CollisionBoundary = lookahead_cbounds;

            TrackPreviousCollisionBounds = true;

            // Set default behaviour
            AggroRangeH = JBJGame.World.Width;
            AggroRangeV = JBJGame.World.Width;
            // Temporary value: the Board setter and AggroOff both replace it with the board's
            // WeaponRange.
            AggroRangeChasingBaby = MenuMovie.GameWidth / 3;

            ReactionTimeH = TimeSpan.FromSeconds(0.1);
            ReactionTimeV = TimeSpan.FromSeconds(0.1);
            ReactionTimeFire = TimeSpan.FromSeconds(0.25);
            // Pincer movement is off by default. UpdateAiHorizontal only tries one when
            // PincerMovementFrequency is below int.MaxValue.
            ReactionTimePincerMovement = TimeSpan.MaxValue;
            PincerMovementFrequency = int.MaxValue;

            HoldTimeFire = TimeSpan.FromSeconds(0.5);

            // Through the setter this also makes the release window 100 ms.
            VThrustTapTime = TimeSpan.FromMilliseconds(50d);

            SafeVVelocity = JBJGame.Game.BOARD_MAX_V_THRUST_VELOCITY;

            // Fraction passed to Board.Brake whenever this surfer brakes.
            BrakeAmount = 0.75f;

            // By default, we don't collide with the player!
            PlayerCollisionsDisabled = true;

            // CatchBaby switches this to the abductor icon.
            ScannerIcon = Scanner.actor_enemy_surfer;

            InitUpgrades();
            Level = 0;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Re-anchors the carried baby whenever the health bar moves, so the hostage follows the
        /// surfer.
        /// </summary>
        public override void PositionHealthBar()
        {
            base.PositionHealthBar();

            if (hostage != null)
                PositionHostage();
        }

        /// <summary>
        /// Runs custom checks for the ceiling and babies first, then base collision handling, then
        /// re-places the hostage. That order lets pushbacks from the base pass move the baby too.
        /// Teleporting surfers skip all of it and report true.
        /// </summary>
        public override bool doCollisionDetection()
        {
            if (IsTeleporting)
                return true;

            float max_overlap;
            // Out targets for the ceiling test. Only a Down result, meaning contact from below,
            // triggers PushbackDown.
            Directions d;

            // Pushback if we hit ceiling
            if ((d = JBJGame.World.Ceiling.CollidesWithAnySurface(this, out max_overlap)) == Directions.Down)
                PushbackDown(JBJGame.World.Ceiling);

            // Check if we hit a baby
            if (hostage == null && ChasesBabies)
            {
                // Babies being abducted are skipped. The first test below is a sweep: it passes if
                // the board's x crossed the baby's x between old_loc and loc, or is within
                // 2*SRC_GRAPHICS_SCALE of it. Example: old x 100, new x 140, baby at 120 passes,
                // so a fast board can't skip past the baby in one frame.
                foreach (AlienBaby baby in JBJGame.World.AllBabies)
                {
                    if (baby == null || baby.IsBeingAbducted)
                        continue;

                    if (Board.old_loc[0] <= baby.loc[0] && Board.loc[0] >= baby.loc[0] ||
                        Board.old_loc[0] >= baby.loc[0] && Board.loc[0] <= baby.loc[0] ||
                        (Board.loc[0] >= baby.loc[0] - JBJGame.SRC_GRAPHICS_SCALE * 2 && Board.loc[0] <= baby.loc[0] + JBJGame.SRC_GRAPHICS_SCALE * 2))
                    {
                        // Only an actual rectangle overlap counts as a catch.
                        if (Board.CollidesWithRect(baby))
                        {
                            // Frees the baby this surfer was chasing so others may chase it. This
                            // matters when the caught baby is a different one.
                            if (potential_hostage != null)
                                potential_hostage.IsBeingChased = false;

                            CatchBaby(baby);
                        }
                    }
                }
            }

            // When the board is stuck against an obstruction while chasing, the chased baby is
            // still caught if it overlaps.
            if (chasing_baby && Board.PathObstructedH)
            {
                if (Board.CollidesWithRect(potential_hostage))
                    CatchBaby(potential_hostage);
            }

            bool ret = base.doCollisionDetection();

            if (hostage != null)
                PositionHostage();

            return ret;
        }

        /// <summary>
        /// Snaps the surfer so its right edge meets the block's left edge, stops horizontal motion
        /// and moves the board to the surfer's new x. It only does this once the block no longer
        /// overlaps the board, and returns false otherwise.
        /// </summary>
        public bool PushbackLeft(Block block)
        {
            if (!block.CollidesWithRect(Board))
            {
                Board.HMotion.Velocity = 0.0f;
                CRight = block.CLeft;
                Board.loc[0] = loc[0];
            }
            else
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Mirror of PushbackLeft: places the left edge against the block's right edge.
        /// </summary>
        public bool PushbackRight(Block block)
        {
            if (!block.CollidesWithRect(Board))
            {
                Board.HMotion.Velocity = 0.0f;
                CLeft = block.CRight;
                Board.loc[0] = loc[0];
            }
            else
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Upward pushback is never applied to enemy surfers.
        /// </summary>
        public bool PushbackUp(Block block)
        {
            return false;
        }
        /// <summary>
        /// The cases are checked in this order: mutating at the ceiling, carrying a hostage at the
        /// ceiling, plain ceiling, then any other block. The mutating check must come first: a
        /// mutating surfer still has its hostage, and would otherwise call StartMutating again on
        /// every contact.
        /// </summary>
        public virtual bool PushbackDown(Block block)
        {
            if (mutating && block == JBJGame.World.Ceiling)
            {
                // dist is the surfer's height. The board's top is placed that far below the
                // ceiling's bottom, so the rider fits under it.
                float dist = CBottom - CTop;
                Board.CTop = block.CBottom + dist;
                return true;
            }
            if (hostage != null && block == JBJGame.World.Ceiling)
            {
                // With only one baby left, the whole world mutates instead of just this surfer.
                if (JBJGame.World.BabiesRemaining == 1)
                {
                    JBJGame.World.Mutate();
                }
                else
                {
                    StartMutating();
                }
                return true;
            }
            if (block == JBJGame.World.Ceiling)
            {
                VerticalThrust = false;
                // Touching the ceiling without a hostage cuts thrust and delays the next vertical
                // decision by ReactionTimeV. Setting time_last_reaction_f to MinValue makes the
                // next frame consider firing at once. Returning false lets the caller treat the
                // contact as not pushed back.
                time_last_reaction_v = DateTime.Now;
                time_last_reaction_f = DateTime.MinValue;
                return false;
            }

            // Any other block: hang the board below the block, kill vertical speed, block thrust
            // for 50 ms and cancel any pincer sweep.
            float dist2 = CBottom - CTop;
            Board.CTop = block.CBottom + dist2;
            Board.VMotion.Velocity = 0.0f;
            Board.DisableVThrust(TimeSpan.FromMilliseconds(50.0));
            VerticalThrust = false;

            pincer_movement_direction = Directions.None;

            hit_ceiling = true;

            return true;
        }
        #endregion

        #region AI Methods & Properties
        /// <summary>
        /// Stops horizontal thrust while idle
        /// </summary>
        protected virtual void IdleHorizontal()
        {
            HorizontalThrust = Directions.None;
        }

        /// <summary>
        /// Stops vertical thrust while idle, so we fall back down
        /// </summary>
        protected virtual void IdleVertical()
        {
            VerticalThrust = false;
        }

        /// <summary>
        /// Chooses HorizontalThrust and braking. Large positive distances thrust Left and large
        /// negative ones thrust Right; inside weapon range the surfer brakes and faces the player.
        /// It also handles losing aggro (flying off with a hostage or chasing a baby), continuing a
        /// pincer sweep, and randomly starting a new one.
        /// </summary>
        private void UpdateAiHorizontal()
        {
            Player player = JBJGame.Game.player;
            avoiding_player_vertical = false;

            // The board's half width is added away from zero, so the range checks measure to the
            // far edge. Example: 30 becomes 38 and -30 becomes -38 when the half width is 8.
            float distance = RealDistanceFromPlayer;
            if (distance > 0.0f)
                distance += Board.CollisionBoundary.BoundingBox.HalfWidth;
            else
                distance -= Board.CollisionBoundary.BoundingBox.HalfWidth;

            time_last_reaction_h = DateTime.Now;

            // Out of range, or carrying or chasing a baby beyond AggroRangeChasingBaby. A hostage
            // makes the surfer fly off. Otherwise it tries to start a chase, and if none starts it
            // idles and resets the timer so the next frame re-evaluates.
            if ((Math.Abs(distance) > AggroRangeH) ||
                ((chasing_baby || hostage != null) && Math.Abs(distance) > AggroRangeChasingBaby))
            {
                AggroOff();
                if (hostage != null)
                {
                    AbductBaby(hostage);
                    return;
                }
                if (!chasing_baby && ChasesBabies)
                {
                    ChaseBabies();
                }
                if (!chasing_baby)
                {
                    IdleHorizontal();
                    time_last_reaction_h = DateTime.MinValue;
                    return;
                }
                ChaseBaby(potential_hostage);
                return;
            }

            // AggroOn also cancels any baby chase that is under way.
            AggroOn();

            // Pincer movement
            if (!Board.PathObstructedH)
            {
                // A running sweep continues only while the horizontal path is clear. Hitting an
                // obstruction cancels it and restarts the pincer cooldown.
                if (pincer_movement_direction != Directions.None)
                {
                    UpdatePincerMovement();
                    return;
                }
            }
            else
            {
                pincer_movement_direction = Directions.None;
                time_last_pincer_movement = DateTime.Now;
            }

            if (!checked_for_obstructions)
                CheckIfPathToPlayerObstructed();

            float weaponrange = Board.Weapon.Range;

            // The player is far on the negative side and this surfer isn't already moving that way
            // faster than a third of max speed (or the player is faster). The surfer thrusts
            // Right, unless the path is clear and the player is itself moving left at a third of
            // max speed or more; then it brakes and lets the player come closer.
            if (distance <= -weaponrange &&
                (Board.HMotion.Velocity <= JBJGame.Game.BOARD_MAX_H_VELOCITY / 3f || player.HVelocity > Board.HMotion.Velocity))
            {
                if (!path_obstructed_horizontal && player.HVelocity <= -JBJGame.Game.BOARD_MAX_H_VELOCITY / 3f)
                {
                    HorizontalThrust = Directions.None;
                    Brake();
                }
                else
                {
                    HorizontalThrust = Directions.Right;
                }
            }
            else if (distance >= weaponrange &&
                (Board.HMotion.Velocity >= -JBJGame.Game.BOARD_MAX_H_VELOCITY / 3f || player.HVelocity > Board.HMotion.Velocity))
            {
                if (!path_obstructed_horizontal && player.HVelocity >= JBJGame.Game.BOARD_MAX_H_VELOCITY / 3f)
                {
                    HorizontalThrust = Directions.None;
                    Brake();
                }
                else
                {
                    HorizontalThrust = Directions.Left;
                }
            }
            else if (path_obstructed_horizontal && Math.Abs(Board.HMotion.Velocity) < JBJGame.Game.BOARD_MAX_H_VELOCITY / 3f)
            {
                if (distance < 0.0f)
                    HorizontalThrust = Directions.Right;
                else
                    HorizontalThrust = Directions.Left;
            }
            else if (Math.Abs(distance) <= this.Bounds.Width && Board.Bottom > player.Top && this.Top < player.Board.Bottom)
            {
                MoveAwayFromPlayerHorizontal();
            }
            else
            {
                // In range and clear: hold position, face the player, and refresh rider,
                // attachment and board sprite so the flip shows on screen.
                if (!Board.PathObstructedV && Math.Abs(distance) <= weaponrange)
                    Brake();

                if (!Board.PathObstructedV)
                    HorizontalThrust = Directions.None;

                if (distance < 0.0f)
                    Board.FlipHorizontal = true;
                else
                    Board.FlipHorizontal = false;

                Board.PositionAttachment();
                Board.PositionRider();
                Board.BoardSprite.FlipHorizontal = Board.FlipHorizontal;
            }

            // A new sweep is tried only when idle in range, level with the player, and at least
            // ReactionTimePincerMovement after the last try. Each try succeeds when
            // Movie.randRange(PincerMovementFrequency) returns 0. The surfer then thrusts past the
            // player toward its other side while moving vertically out of the way.
            if (Math.Abs(distance) <= Board.WeaponRange && HorizontalThrust == Directions.None && PincerMovementFrequency < int.MaxValue &&
                Board.Bottom >= player.Top && this.Top < player.Board.Bottom &&
                DateTime.Now - time_last_pincer_movement > ReactionTimePincerMovement)
            {
                time_last_pincer_movement = DateTime.Now;
                if (Movie.randRange(PincerMovementFrequency) == 0)
                {
                    if (distance < 0.0f)
                    {
                        pincer_movement_direction = Directions.Right;
                        HorizontalThrust = Directions.Right;
                    }
                    else
                    {
                        pincer_movement_direction = Directions.Left;
                        HorizontalThrust = Directions.Left;
                    }
                    MoveAwayFromPlayerVertical();
                    return;
                }
            }
        }
        /// <summary>
        /// Drives an active sweep. It thrusts until distance reaches a third of WeaponRange, coasts
        /// until full WeaponRange, then ends: it brakes, faces the player and restarts the
        /// cooldown. Example with range 300 on a Right sweep: thrust below 100, coast from 100 to
        /// 300, end at 300.
        /// </summary>
        private void UpdatePincerMovement()
        {
            Player player = JBJGame.Game.player;

            float distance = RealDistanceFromPlayer;

            if (pincer_movement_direction == Directions.Right)
            {
                if (distance >= Board.WeaponRange)
                {
                    pincer_movement_direction = Directions.None;
                    Brake();
                    avoiding_player_vertical = false;
                    time_last_pincer_movement = DateTime.Now;
                    Board.FlipHorizontal = false;
                    return;
                }
                if (distance >= Board.WeaponRange / 3)
                {
                    HorizontalThrust = Directions.None;
                    Board.FlipHorizontal = false;
                    return;
                }

                HorizontalThrust = Directions.Right;

                // Keeps dodging vertically while either edge is within one GRID_SIZE of the
                // player's vertical span.
                if (CBottom >= player.CTop - ArcadeGame.GRID_SIZE && CBottom <= player.CBottom + ArcadeGame.GRID_SIZE
                    || CTop >= player.CTop - ArcadeGame.GRID_SIZE && CTop <= player.CBottom + ArcadeGame.GRID_SIZE)
                {
                    MoveAwayFromPlayerVertical();
                }
            }
            else
            {
                if (distance <= 0 - Board.WeaponRange)
                {
                    pincer_movement_direction = Directions.None;
                    Brake();
                    avoiding_player_vertical = false;
                    time_last_pincer_movement = DateTime.Now;
                    Board.FlipHorizontal = true;
                    return;
                }
                if (distance <= 0 - Board.WeaponRange / 3)
                {
                    HorizontalThrust = Directions.None;
                    Board.FlipHorizontal = true;
                    return;
                }

                HorizontalThrust = Directions.Left;

                if (CBottom >= player.CTop - ArcadeGame.GRID_SIZE && CBottom <= player.CBottom + ArcadeGame.GRID_SIZE
                    || CTop >= player.CTop - ArcadeGame.GRID_SIZE && CTop <= player.CBottom + ArcadeGame.GRID_SIZE)
                {
                    MoveAwayFromPlayerVertical();
                }
            }
        }

        /// <summary>
        /// Picks the nearest baby within one GRID_SIZE horizontally that isn't already chased. It
        /// marks that baby as chased and notifies EnemyBodyguard. If none qualifies, nothing
        /// changes and the caller idles.
        /// </summary>
        private void ChaseBabies()
        {
            // No chasing while the player is dead or not fair game.
            if (JBJGame.Game.player.IsDead || !JBJGame.Game.player.IsFairGame)
                return;

            AlienBaby[] babies = JBJGame.World.AllBabies;
            AlienBaby closest_baby = null;
            float distance_from_baby = float.MaxValue;

            // We can't catch babies that are quite very far away
            float max_stretch = ArcadeGame.GRID_SIZE;

            for (int i = 0; i < babies.Length; ++i)
            {
                AlienBaby baby = babies[i];
                if (baby == null || baby.IsBeingChased)
                    continue;

                float dist = Math.Abs(baby.loc[0] - this.loc[0]);
                if (dist < distance_from_baby && dist < max_stretch)
                {
                    distance_from_baby = dist;
                    closest_baby = baby;
                }
            }

            if (closest_baby == null)
                return;

            potential_hostage = closest_baby;
            chasing_baby = true;

            closest_baby.IsBeingChased = true;
            EnemyBodyguard.OnBabyAbducted();
        }

        /// <summary>
        /// Signals this guy to start mutating
        /// </summary>
        public void StartMutating()
        {
            // The hostage switches to its absorb animation. The sound and message play only for
            // the world's first mutation. Mutate runs through the EVENT_MUTATE timer after 29
            // units of setTimedEvent.
            if (hostage != null)
                hostage.Actor = Actor.FromPool(JBJGame.Game.actor_alienbaby_absorb);

            if (!JBJGame.World.HasMutated)
            {
                MEAT.Platform.MediaInterface.Play(JBJGame.SFX_MUTATION_START, 1, JBJGame.SFX_VOLUME_START_MUTATION);
                JBJGame.Game.Message.Display("~mutation~", 90, 50);
            }

            Actor = Actor.FromPool(JBJGame.Game.actor_enemy_mutation);
            mutating = true;
            setTimedEvent(29, EVENT_MUTATE);

            // Two emitters start: a spinner, kept so Mutate can hand it to the mutant, and a burst
            // of 32 spitter particles.
            var emitter = Explosions.particles_optimised.RetrieveEmitter(loc[0], loc[1]);
            emitter.EmitParticles(Explosions.pgen_mutation_spinner, 1, 1, 3, 3);
            emitter.AttachToSprite(this, 0, JBJGame.SRC_GRAPHICS_SCALE * 7);
            emitter_mutation_spinner = emitter;

            emitter = Explosions.particles_optimised.RetrieveEmitter(loc[0], loc[1]);
            emitter.EmitParticles(Explosions.pgen_mutation_spitter, 32, 30);
            emitter.AttachToSprite(this, 0, JBJGame.SRC_GRAPHICS_SCALE * 7);
        }

        /// <summary>
        /// Mutate into an EnemyMutant
        /// </summary>
        public virtual EnemyMutant Mutate()
        {
            // Replaces this surfer with an EnemyMutant of the same Level. The mutant shares this
            // Board, channel and spinner effect, starts aggressive and joins the enemy list. The
            // surfer is killed first, and its Definition difficulty is taken off the game's
            // running difficulty.
            kill();

            // Don't count baby on back towards game difficulty
            if (Definition != null)
                JBJGame.Game.CurrentDifficulty -= Definition.Difficulty;

            if (!JBJGame.World.HasMutated)
                MEAT.Platform.MediaInterface.Play(JBJGame.SFX_MUTATION, 1, JBJGame.SFX_VOLUME_MUTATION);

            EnemyMutant mutant = new EnemyMutant(Level);
            mutant.Board = this.Board;
            // The board is shared with the mutant, so this zeroes the mutant's vertical speed too.
            Board.VMotion.Velocity = 0.0f;

            mutant.channel = channel;
            mutant.AggroOn();
            JBJGame.World.Enemies.addSprite(mutant);

            if (emitter_mutation_spinner != null)
                emitter_mutation_spinner.AttachToSprite(mutant, 0, JBJGame.SRC_GRAPHICS_SCALE * 7);

            return mutant;
        }
        #endregion

        #region Baby Carry AI & related methods
        /// <summary>
        /// Ignored while the player is dead or not fair game. Otherwise the baby becomes the
        /// hostage and the catch x is recorded for AbductBaby.
        /// </summary>
        private void CatchBaby(AlienBaby baby)
        {
            if (JBJGame.Game.player.IsDead || !JBJGame.Game.player.IsFairGame)
                return;

            JBJGame.Game.Message.Display("£abduction£", 90, 50);
            abduction_location_h = baby.loc[0];
            hostage = baby;
            potential_hostage = null;
            chasing_baby = false;
            baby.OnCaught(this);

            // Carrying slows the surfer. DropBaby adds back exactly these amounts, so the two must
            // stay in step. Example: if BOARD_MAX_V_THRUST_VELOCITY were 13, MaxVVelocity would
            // fall by 8 and MaxHVelocity by about 8.67.
            MaxVVelocity -= JBJGame.Game.BOARD_MAX_V_THRUST_VELOCITY / 3.25f * 2;
            MaxHVelocity -= JBJGame.Game.BOARD_MAX_V_THRUST_VELOCITY / 3.0f * 2;

            ScannerIcon = Scanner.actor_enemy_abductor;

            MEAT.Platform.MediaInterface.Play(JBJGame.SFX_ABDUCTION, 1, JBJGame.SFX_VOLUME_GENERIC);
            // The surf and landing actors take mutant-sized collision bounds so the carried baby
            // counts in collisions. The loop below expects at least three entries in each surf
            // array, and GetCollisionBoundsFromActor then applies the new bounds.
            for (int i = 0; i < actor_surf.Length; ++i)
                actor_surf[i].CollisionBounds = JBJGame.Game.actor_enemy_mutant_surf[0].CollisionBounds;
            actor_land_short.CollisionBounds = JBJGame.Game.actor_enemy_mutant_land_short.CollisionBounds;
            actor_land_shorter.CollisionBounds = JBJGame.Game.actor_enemy_mutant_land_shorter.CollisionBounds;

            Actor[] al = actor_surf_once, aj = actor_surf_return, ak = actor_surf_hold;
            for (int i = 0; i < 3; i++)
            {
                al[i].CollisionBounds = actor_surf[0].CollisionBounds;
                aj[i].CollisionBounds = actor_surf[0].CollisionBounds;
                ak[i].CollisionBounds = actor_surf[0].CollisionBounds;
            }

            GetCollisionBoundsFromActor();

            EnemyBodyguard.OnBabyAbducted();
        }
        /// <summary>
        /// Releases the hostage, restores the speed limits taken in CatchBaby and clamps the baby
        /// so it doesn't sink into the ground.
        /// </summary>
        private void DropBaby(AlienBaby baby)
        {
            MEAT.Platform.MediaInterface.Play(JBJGame.SFX_FREE_BABY, 1, JBJGame.SFX_VOLUME_GENERIC);
            JBJGame.Game.Message.Display("|savior|", 90, 60);

            hostage = null;
            potential_hostage = null;
            chasing_baby = false;
            baby.OnDropped(this);

            MaxVVelocity += JBJGame.Game.BOARD_MAX_V_THRUST_VELOCITY / 3.25f * 2;
            MaxHVelocity += JBJGame.Game.BOARD_MAX_V_THRUST_VELOCITY / 3.0f * 2;

            if (baby.CBottom > JBJGame.World.Ground.CTop)
                baby.CBottom = JBJGame.World.Ground.CTop;
        }

        /// <summary>
        /// Climbs with full vertical thrust while weaving within one GRID_SIZE of the catch x.
        /// Example: caught at 500 with GRID_SIZE 32, facing Left: thrust Left while CRight &gt;
        /// 468, then Right. If the player is dead or not fair game, it just idles.
        /// </summary>
        private void AbductBaby(AlienBaby baby)
        {
            if (JBJGame.Game.player.IsDead || !JBJGame.Game.player.IsFairGame)
            {
                IdleHorizontal();
                IdleVertical();
                return;
            }

            VerticalThrust = true;

            switch (Direction)
            {
                case Directions.Left:
                    if (CRight > abduction_location_h - ArcadeGame.GRID_SIZE)
                        HorizontalThrust = Directions.Left;
                    else
                        HorizontalThrust = Directions.Right;
                    break;
                case Directions.Right:
                    if (CLeft < abduction_location_h + ArcadeGame.GRID_SIZE)
                        HorizontalThrust = Directions.Right;
                    else
                        HorizontalThrust = Directions.Left;
                    break;
            }
        }

        /// <summary>
        /// Hangs the baby 2*SRC_GRAPHICS_SCALE below the board. The x offset depends on which way
        /// the surfer faces, and the baby is clamped above the ground.
        /// </summary>
        private void PositionHostage()
        {
            switch (Direction)
            {
                case Directions.Left:
                    hostage.loc[0] = this.loc[0] - JBJGame.SRC_GRAPHICS_SCALE;
                    break;
                case Directions.Right:
                    hostage.loc[0] = this.loc[0];
                    break;
            }
            hostage.CTop = Board.CBottom + JBJGame.SRC_GRAPHICS_SCALE * 2;
            if (hostage.CBottom > JBJGame.World.Ground.CTop)
                hostage.CBottom = JBJGame.World.Ground.CTop;
        }

        /// <summary>
        /// potential_hostage must be non-null here. Callers only use this while chasing_baby is
        /// true.
        /// </summary>
        private void StopChasingBaby()
        {
            chasing_baby = false;
            potential_hostage.IsBeingChased = false;
            potential_hostage = null;
        }

        /// <summary>
        /// Steers toward the chased baby each horizontal reaction. If another surfer has taken it,
        /// the chase ends and every bodyguard forgets its ward.
        /// </summary>
        private void ChaseBaby(AlienBaby baby)
        {
            if (baby.IsBeingAbducted)
            {
                potential_hostage = null;
                chasing_baby = false;
                for (int i = 0; i < bodyguards.Count; ++i)
                    bodyguards[i].ForgetWard();
                return;
            }

            if (JBJGame.Game.player.IsDead || !JBJGame.Game.player.IsFairGame)
            {
                IdleVertical();
                IdleHorizontal();
                return;
            }

            // Directly above the baby: stop and brake. If standing on something, step off toward
            // the baby's side of the last obstruction so the surfer can drop to it.
            if (baby.loc[0] <= CRight && baby.loc[0] >= CLeft && Board.CBottom < baby.CTop)
            {
                HorizontalThrust = Directions.None;
                Brake();
                if (Board.OnGround && Board.CBottom < baby.CTop)
                {
                    if (Board.LastObstruction.loc[0] < baby.loc[0])
                        HorizontalThrust = Directions.Right;
                    else
                        HorizontalThrust = Directions.Left;
                }
            }
            else
            {
                if (Direction == Directions.Left)
                {
                    if (CRight > baby.loc[0])
                        HorizontalThrust = Directions.Left;
                    else
                        HorizontalThrust = Directions.Right;
                }
                else if (Direction == Directions.Right)
                {
                    if (CLeft < baby.loc[0])
                        HorizontalThrust = Directions.Right;
                    else
                        HorizontalThrust = Directions.Left;
                }
            }

            // Thrust up when the baby is higher (smaller y). Also thrust when an obstruction whose
            // top is above the baby's sits between them with this surfer on its far side, so it
            // has to climb over. Otherwise let gravity act, but thrust once falling at half the
            // max thrust velocity or more to slow the drop.
            if ((baby.loc[1] < loc[1])
                || (Board.PathObstructedH && Board.LastObstruction != null && Board.LastObstruction.CTop < baby.CTop &&
                    Board.CBottom > Board.LastObstruction.CTop - ArcadeGame.GRID_SIZE &&
                    (
                     ((Board.LastObstruction.CLeft > baby.CRight) && (this.CLeft > baby.CRight)) ||
                     ((Board.LastObstruction.CRight < baby.CLeft) && (this.CRight < baby.CLeft))
                    )
                   )
               )
            {
                VerticalThrust = true;
            }
            else
            {
                if (VVelocity < JBJGame.Game.BOARD_MAX_V_THRUST_VELOCITY / 2f)
                    VerticalThrust = false;
                else
                    VerticalThrust = true;
            }
        }
        #endregion

        #region Movement Control
        private void Brake()
        {
            Board.Brake(BrakeAmount);
        }

        /// <summary>
        /// Sets avoiding_player_vertical so UpdateAI skips its own vertical pass. Thrust stops if
        /// the surfer is already below the player's y, if the player is falling faster than it by
        /// half the max thrust velocity, or if it is within two body heights of the ceiling.
        /// Otherwise it thrusts up only until rising at half the max thrust velocity.
        /// </summary>
        private void MoveAwayFromPlayerVertical()
        {
            Player player = JBJGame.Game.player;

            avoiding_player_vertical = true;
            if (CTop > player.loc[1] ||
                player.VVelocity - Board.VMotion.Velocity > JBJGame.Game.BOARD_MAX_V_THRUST_VELOCITY / 2f ||
                CTop < (JBJGame.World.Ceiling.Bottom + Bounds.Height * 2f))
            {
                VerticalThrust = false;
            }
            else if (Board.VMotion.Velocity > -JBJGame.Game.BOARD_MAX_V_THRUST_VELOCITY / 2f)
            {
                VerticalThrust = true;
            }
            else
            {
                VerticalThrust = false;
            }
        }
        /// <summary>
        /// Moves the surfer out of the player's way when they overlap. dir is the side the player
        /// is on.
        /// </summary>
        private void MoveAwayFromPlayerHorizontal()
        {
            Player player = JBJGame.Game.player;

            Directions dir = player.loc[0] < this.loc[0] ? Directions.Left : Directions.Right;

            // If we can move toward away from the player by flipping direction,
            // do that
            Segment.Target = this;
            // If the board already touches a block on the player's side (other than ground,
            // ceiling or the player's closest block), it snaps flush to that block's face, faces
            // it and stops thrusting.
            foreach (Block block in Block.AllBlocks)
            {
                if (block != JBJGame.World.Ground && block != JBJGame.World.Ceiling && block != player.ClosestBlock)
                {
                    if (dir == Directions.Left)
                    {
                        if (Board.CollidesWithRect(block) && (block.loc[0] < this.loc[0]))
                        {
                            Board.FlipHorizontal = true;
                            Board.CLeft = block.CRight;
                            HorizontalThrust = Directions.None;
                            return;
                        }
                    }
                    else
                    {
                        if (Board.CollidesWithRect(block) && (block.loc[0] > this.loc[0]))
                        {
                            Board.FlipHorizontal = false;
                            Board.CRight = block.CLeft;
                            HorizontalThrust = Directions.None;
                            return;
                        }
                    }
                }
            }

            // distTo is the gap between the player and the player's closest block. With no block
            // it stays at MaxValue and the far branch is taken.
            float distTo = float.MaxValue;
            if (player.ClosestBlock != null)
            {
                if (player.ClosestBlock.loc[0] < player.loc[0])
                    distTo = player.Left - player.ClosestBlock.Right;
                else
                    distTo = player.ClosestBlock.Left - player.Right;
            }

            // The player is within half a screen of a wall. If the surfer is between the wall and
            // the player at the same height with a clear path, it rises and only thrusts past the
            // player once clear vertically. Otherwise it thrusts away from the wall up to half max
            // speed, braking above that.
            if (distTo <= MenuMovie.GameWidth / 2)
            {
                if (player.ClosestBlock.loc[0] < this.loc[0])
                {
                    if (this.loc[0] < player.loc[0] && Math.Abs(player.loc[1] - this.loc[1]) <= this.Bounds.Height
                        && !Board.PathObstructedH)
                    {
                        MoveAwayFromPlayerVertical();
                        if (CBottom < player.CTop || CTop > player.CBottom)
                            HorizontalThrust = Directions.Right;
                        return;
                    }
                    if (Board.HMotion.Velocity <= JBJGame.Game.BOARD_MAX_H_VELOCITY / 2)
                        HorizontalThrust = Directions.Right;
                    else
                    {
                        HorizontalThrust = Directions.None;
                        Brake();
                    }
                }
                else
                {
                    if (this.loc[0] > player.loc[0] && Math.Abs(player.loc[1] - this.loc[1]) <= this.Bounds.Height
                        && !Board.PathObstructedH)
                    {
                        MoveAwayFromPlayerVertical();
                        if (CBottom < player.CTop || CTop > player.CBottom)
                            HorizontalThrust = Directions.Left;
                        return;
                    }
                    if (Board.HMotion.Velocity >= -JBJGame.Game.BOARD_MAX_H_VELOCITY / 2)
                        HorizontalThrust = Directions.Left;
                    else
                    {
                        HorizontalThrust = Directions.None;
                        Brake();
                    }
                }
            }
            else
            {
                // No wall nearby: thrust to the side away from the player's x.
                if (this.loc[0] <= JBJGame.Game.player.loc[0])
                    HorizontalThrust = Directions.Left;
                else
                    HorizontalThrust = Directions.Right;
            }
        }

        /// <summary>
        /// Picks vertical thrust. The first matching rule wins: carrying a hostage climbs; near the
        /// ceiling cuts thrust; out of vertical aggro range idles; an active tap holds its pulse.
        /// After that, the weapon's ideal height and the player's motion decide.
        /// </summary>
        private void UpdateAiVertical()
        {
            Player player = JBJGame.Game.player;

            if (hostage != null)
            {
                if (player.IsDead || !player.IsFairGame)
                {
                    IdleVertical();
                    return;
                }
                VerticalThrust = true;
                return;
            }
            if (CTop < JBJGame.World.Ceiling.CBottom + Bounds.Height / 3f)
            {
                VerticalThrust = false;
                return;
            }
            if (Math.Abs(player.loc[1] - this.loc[1]) > AggroRangeV)
            {
                if (!chasing_baby)
                    IdleVertical();
                return;
            }

            // A tap thrusts for VThrustTapTime, then releases until twice that. Example with 50
            // ms: thrust from 0 to 50 ms, off from 50 to 100 ms, then normal logic resumes.
            if (DateTime.Now - time_vthrust_tapped < VThrustTapTime)
            {
                VerticalThrust = true;
                return;
            }
            if (DateTime.Now - time_vthrust_tapped < double_vthrust_taptime)
            {
                VerticalThrust = false;
                return;
            }

            if (!checked_for_obstructions)
                CheckIfPathToPlayerObstructed();

            // minheight is the weapon's ideal y for hitting the player. A smaller y is higher, so
            // minheight < Board.loc[1] means the surfer should rise.
            float minheight = Board.Weapon.IdealHeightToHitPlayer;

            if (path_obstructed_vertical)
            {
                VerticalThrust = true;
            }
            else if (minheight < this.Board.loc[1] - ArcadeGame.GRID_SIZE * 2 && player.VVelocity <= JBJGame.Game.BOARD_MAX_V_VELOCITY / 3f)
            {
                VerticalThrust = true;
            }
            else if (minheight < this.Board.loc[1] && player.VVelocity <= Board.VMotion.Velocity)
            {
                if (player.VVelocity < 0)
                {
                    VerticalThrust = true;
                }
                else
                {
                    TapVThrust();
                }
            }
            else if (minheight < this.Board.loc[1] + ArcadeGame.GRID_SIZE * 2 && player.Board.VerticalThrustActive && Board.VMotion.Velocity > JBJGame.Game.BOARD_MAX_V_VELOCITY / 3f)
            {
                VerticalThrust = true;
            }
            else
            {
                VerticalThrust = false;
            }

            // Falling at SafeVVelocity or faster forces a tap to slow down. Otherwise the reaction
            // time is restamped.
            if (VVelocity >= SafeVVelocity)
                TapVThrust();
            else
                time_last_reaction_v = DateTime.Now;
        }
        private void TapVThrust()
        {
            time_vthrust_tapped = DateTime.Now;
            VerticalThrust = true;
        }

        /// <summary>
        /// Checks if the path to the player is obstructed in the horizontal or vertical planes, and
        /// sets the respective flags accordingly
        /// </summary>
        private bool CheckIfPathToPlayerObstructed()
        {
            // Builds a box from the surfer toward the player, covering the vertical gap between
            // them. Blocks (not the ceiling) whose top is above the player's y and that overlap it
            // set the horizontal flag. Such a block also sets the vertical flag if its top is more
            // than 6*SRC_GRAPHICS_SCALE above this surfer's bottom. The return value is always
            // false.
            path_obstructed_horizontal = false;
            path_obstructed_vertical = false;

            Player player = JBJGame.Game.player;

            // Wraps the x difference into half a world width either way. Example: world width 4000
            // and a raw difference of -3000 becomes 1000.
            float xdist = loc[0] - player.loc[0];
            if (xdist < 0 - JBJGame.World.Width / 2)
                xdist += JBJGame.World.Width;
            else if (xdist > JBJGame.World.Width / 2)
                xdist -= JBJGame.World.Width;

            lookahead_rect.Width = Math.Abs(xdist);
            lookahead_rect.Height = Math.Abs(loc[1] - player.loc[1]);

            if (player.loc[1] < loc[1])
            {
                lookahead_rect.Y = player.loc[1];
            }
            else
            {
                lookahead_rect.Y = loc[1];
            }

            // A negative xdist puts the player toward larger x, so the box starts at the surfer
            // and extends that way. Otherwise it ends at the surfer.
            if (xdist < 0)
            {
                lookahead_rect.X = loc[0];
            }
            else
            {
                lookahead_rect.X = loc[0] - lookahead_rect.Width;
            }

            lookahead_cbounds.CopyFromRect(lookahead_rect);
            Segment.Target = lookahead;
            foreach (Block block in Block.AllBlocks)
            {
                if (block != JBJGame.World.Ceiling
                    && block.CTop < player.loc[1]
                    && block.CollidesWithRect(lookahead))
                {
                    path_obstructed_horizontal = true;
                    if (block.CTop < CBottom - JBJGame.SRC_GRAPHICS_SCALE * 6)
                        path_obstructed_vertical = true;
                }
            }
            return false;
        }
        #endregion

        #region Firing Control
        /// <summary>
        /// Fires only when the weapon is ready and likely to hit. It turns the rider to face the
        /// player first and cancels any pincer sweep. A semi-automatic weapon is released right
        /// away; an automatic one stays held until HoldTimeFire runs out in UpdateAI or a later
        /// check says a hit is unlikely.
        /// </summary>
        private void UpdateAIFire()
        {
            time_last_reaction_f = DateTime.Now;

            if (Board.Weapon.CanFire() && Board.Weapon.IsLikelyToHitPlayer)
            {
                if (RealDistanceFromPlayer > 0.0f)
                {
                    Board.FlipHorizontal = false;
                    Board.PositionRider();
                }
                else
                {
                    Board.FlipHorizontal = true;
                    Board.PositionRider();
                }

                pincer_movement_direction = Directions.None;

                Board.Weapon.FirePressed();
                time_last_fire_pressed = DateTime.Now;
                fire_held = true;
                if (!Board.Weapon.Automatic)
                {
                    Board.Weapon.FireReleased();
                    fire_held = false;
                }
            }
            else
            {
                if (fire_held)
                {
                    Board.Weapon.FireReleased();
                    fire_held = false;
                }
            }
        }
        #endregion

        #region General AI & related methods
        /// <summary>
        /// Per-frame AI driver called from update(). The steps run in this order: mutation freeze,
        /// aggro check, player-death reset, then horizontal, vertical and firing, each behind its
        /// own reaction timer.
        /// </summary>
        private void UpdateAI()
        {
            // Reset the obstruction check for this frame
            checked_for_obstructions = false;

            // While mutating, the surfer holds still and only turns to face the player until the
            // timed Mutate fires.
            if (mutating)
            {
                VerticalThrust = false;
                HorizontalThrust = Directions.None;
                Board.VMotion.Velocity = 0;
                Brake();
                if (RealDistanceFromPlayer < 0)
                    Board.FlipHorizontal = true;
                else
                    Board.FlipHorizontal = false;
                return;
            }

            // Ready to see the player?
            if ((!within_aggro_range) && Math.Abs(RealDistanceFromPlayer) < AggroRangeH)
                AggroOn();

            // Check if player has died since we last engaged them
            if (!JBJGame.Game.player.IsFairGame || JBJGame.Game.player.IsDefinitelyDead)
            {
                // Randomized timers keep surfers from all resuming together once the player is
                // back. This branch doesn't return, so the timed passes below still run, and their
                // own dead/fair-game checks keep the surfer idle.
                RandomizeReactionTimes();
                if (fire_held)
                {
                    Board.Weapon.FireReleased();
                    fire_held = false;
                }
                IdleHorizontal();
                IdleVertical();
                AggroOff();
            }

            // Update the horizontal
            if (DateTime.Now - time_last_reaction_h > ReactionTimeH)
                UpdateAiHorizontal();

            // Update the vertical
            if (!chasing_baby && !avoiding_player_vertical && DateTime.Now - time_last_reaction_v > ReactionTimeV)
            {
                // The vertical pass is skipped while chasing (ChaseBaby sets vertical thrust
                // itself) and while dodging the player. Out of aggro range, only an abductor keeps
                // climbing.
                if (!within_aggro_range)
                {
                    if (hostage == null)
                        IdleVertical();
                    else
                        UpdateAiVertical();
                }
                else
                    UpdateAiVertical();
            }

            // Update firing
            if (fire_held)
            {
                // An automatic weapon is held for HoldTimeFire, then released, and the next fire
                // decision waits ReactionTimeFire.
                if (DateTime.Now - time_last_fire_pressed > HoldTimeFire)
                {
                    Board.Weapon.FireReleased();
                    fire_held = false;
                    time_last_reaction_f = DateTime.Now;
                }
            }
            else
            {
                if (DateTime.Now - time_last_reaction_f > ReactionTimeFire && JBJGame.Game.player.IsFairGame && !JBJGame.Game.player.IsDefinitelyDead)
                    UpdateAIFire();
            }
        }

        /// <summary>
        /// Assigning a board also resets AggroRangeChasingBaby to the new board's weapon range.
        /// </summary>
        public override Board Board
        {
            get
            {
                return base.Board;
            }
            set
            {
                base.Board = value;
                AggroRangeChasingBaby = Board.WeaponRange;
            }
        }

        /// <summary>
        /// Sets the reaction times to a random value, so not all surfers start moving
        /// at the same time which is unnatural
        /// </summary>
        public void RandomizeReactionTimes()
        {
            // Backdates each timer by a random part of its interval, so the next reaction comes
            // sooner by a random amount. Example: with 250 ms fire reaction and a random 100 ms,
            // the next fire decision comes after about 150 ms.
            int interval_f = (int)ReactionTimeFire.TotalMilliseconds;
            time_last_reaction_f = DateTime.Now - TimeSpan.FromMilliseconds(Movie.randRange(interval_f));

            int interval_h = (int)ReactionTimeH.TotalMilliseconds;
            time_last_reaction_h = DateTime.Now - TimeSpan.FromMilliseconds(Movie.randRange(interval_h));

            int interval_v = (int)ReactionTimeV.TotalMilliseconds;
            time_last_reaction_v = DateTime.Now - TimeSpan.FromMilliseconds(Movie.randRange(interval_v));
        }
        #endregion

        #region Properties

        /// <summary>
        /// Am I in the process of mutating?
        /// </summary>
        public bool IsMutating => mutating;

        /// <summary>
        /// True if this guy has abducted a baby, false otherwise
        /// </summary>
        public bool IsAbductingBaby => (hostage != null);

        /// <summary>
        /// Indicates if this surfer is going for the baby, but hasn't picked it up yet
        /// </summary>
        public bool IsTryingToAbductBaby => chasing_baby;

        /// <summary>
        /// The rough length of the trip that still needs to be made by this surfer to abduct
        /// their potential hostage
        /// </summary>
        public float DistanceFromPotentialHostage
        {
            // Only the vertical gap is measured. Carrying a hostage gives 0 and not chasing gives
            // float.MaxValue, so comparing callers rank abductors first.
            get
            {
                if (hostage != null)
                    return 0.0f;

                if (!chasing_baby)
                    return float.MaxValue;

                return Math.Abs(potential_hostage.loc[1] - loc[1]);
            }
        }
        #endregion

        #region Game loop methods
        /// <summary>
        /// Teleporting surfers skip the AI and the base update entirely. Otherwise the thrust
        /// choices made by UpdateAI are applied to the board, and the immunity counters advance.
        /// </summary>
        public override bool update()
        {
            if (IsTeleporting)
                return true;

            UpdateAI();

            switch (HorizontalThrust)
            {
                case Directions.Left:
                    Board.ThrustHorizontal(Directions.Left);
                    break;
                case Directions.Right:
                    Board.ThrustHorizontal(Directions.Right);
                    break;
                case Directions.None:
                    Board.HorizontalThrustReleased();
                    break;
            }
            if (VerticalThrust)
                Board.ThrustVertical();
            else
                Board.VerticalThrustActive = false;

            // After a hit the counter runs from 0. On the max_immunity-th update the collision is
            // re-enabled and the counter goes idle. Example: with max_immunity 30, player hits
            // count again on the 30th update after the hit.
            if (player_immunity_counter < int.MaxValue)
            {
                player_immunity_counter++;
                if (player_immunity_counter == max_immunity)
                {
                    PlayerCollisionsDisabled = false;
                    player_immunity_counter = int.MaxValue;
                }
            }
            if (projectile_immunity_counter < int.MaxValue)
            {
                projectile_immunity_counter++;
                if (projectile_immunity_counter == max_immunity)
                {
                    ProjectileCollisionsDisabled = false;
                    projectile_immunity_counter = int.MaxValue;
                }
            }
            return base.update();
        }
        #endregion

        #region Dying & related
        /// <summary>
        /// Explodes the enemy
        /// </summary>
        public override void OnHealthDepleted()
        {
            Explode();
            JBJGame.Game.GotEnemy(this);
        }

        /// <summary>
        /// Spawns a mini pickup at this surfer's position
        /// </summary>
        private Pickup AddBooty()
        {
            // The pickup pops upward at a quarter of max vertical speed and inherits half this
            // surfer's horizontal speed.
            Pickup booty = JBJGame.Game.MiniPickupGenerator.NextPickup();
            booty.loc[1] = loc[1];
            booty.loc[0] = loc[0];
            booty.channel = 0;
            booty.VMotion.Velocity = -JBJGame.Game.BOARD_MAX_V_VELOCITY / 4f;
            booty.HMotion.Velocity = HMotion.Velocity / 2f;
            JBJGame.World.Pickups.addSprite(booty);
            JBJGame.PopIn(booty);
            return booty;
        }

        /// <summary>
        /// Explodes the enemy
        /// </summary>
        public virtual void Explode()
        {
            // Kills the surfer and releases its trigger, then places an explosion at the centre of
            // its collision box. Death frames for the board sprite and attachment are offset by
            // the board's position, and the board is released to fall. Any baby chase or hostage
            // is let go.
            kill();
            Board.Weapon.FireReleased();

            Explosions.BasicExplosion(CLeft + (CRight - CLeft) / 2.0f, CTop + (CBottom - CTop) / 2.0f);

            Sprite frame = new DeathFrame(this);
            frame.channel = channel;
            JBJGame.World.Enemies.addSprite(frame);

            frame = new DeathFrame(Board.BoardSprite);
            frame.channel = Board.channel + 1;
            frame.loc[0] += Board.loc[0];
            frame.loc[1] += Board.loc[1];
            JBJGame.World.Enemies.addSprite(frame);

            frame = new DeathFrame(Board.Attachment);
            frame.channel = Board.channel + 1;
            frame.loc[0] += Board.loc[0];
            frame.loc[1] += Board.loc[1];
            JBJGame.World.Enemies.addSprite(frame);

            State = 3;
            Board.HorizontalThrustReleased();
            Board.VerticalThrustActive = false;
            Board.Drop();

            if (chasing_baby)
            {
                // Clears the chase so other surfers can pick the baby.
                StopChasingBaby();
                if (hostage == null)
                    com.alremex.meat.MEAT.Platform.Debug("Oops - This should never happen!");
            }
            else if (hostage != null)
            {
                DropBaby(hostage);
            }
        }
        #endregion

        #region Collisions
        /// <summary>
        /// Call this when this surfer collides with the player.
        /// </summary>
        /// <param name="player">The player.</param>
        public void CollidedWithPlayer(Player player)
        {
            // Both sides take each other's damage, then player collisions stay off for
            // max_immunity frames. When the player's State is 0, its momentum moves into this
            // board: velocity += player velocity * player mass / Mass. Example: player mass 2, own
            // mass 1, player HVelocity 3 adds 6. The player's velocity is then zeroed.
            if (PlayerCollisionsDisabled)
                return;

            AggroOn();

            TakeDamage(player.DamageInflicted);
            player.TakeDamage(DamageInflicted);
            PlayerCollisionsDisabled = true;
            player_immunity_counter = 0;
            if (player.State == 0)
            {
                Motion hm = Board.HMotion;
                Motion vm = Board.VMotion;
                if (hm != null)
                    hm.Velocity += player.HVelocity * player.Mass / Mass;
                if (vm != null)
                    vm.Velocity += player.VVelocity * player.Mass / Mass;
                player.HVelocity = 0.0f;
                player.VVelocity = 0.0f;
            }
        }

        /// <summary>
        /// Signals this surfer that they've been hit by a projectile
        /// </summary>
        /// <param name="p"></param>
        public void CollidedWithProjectile(IProjectile p)
        {
            // During immunity only a repeat hit from the same projectile is ignored; a different
            // projectile still does damage. Projectiles with positive mass push the board with the
            // same momentum formula used for player collisions.
            if (ProjectileCollisionsDisabled && last_projectile == p)
                return;

            AggroOn();

            TakeDamage(p.DamageInflicted);
            p.OnCollidedWithEnemy(this);

            ProjectileCollisionsDisabled = true;
            projectile_immunity_counter = 0;

            last_projectile = p;

            if (p.Mass > 0.0f)
            {
                Motion hm = Board.HMotion;
                Motion vm = Board.VMotion;
                if (hm != null && p.Sprite.HMotion != null)
                    hm.Velocity += p.Sprite.HMotion.Velocity * p.Mass / Mass;
                if (vm != null && p.Sprite.VMotion != null)
                    vm.Velocity += p.Sprite.VMotion.Velocity * p.Mass / Mass;
            }
        }

        public override void TakeDamage(float amount)
        {
            base.TakeDamage(amount);

            // The hurt sound plays only for positive damage that the surfer survives.
            if (Health > 0 && amount > 0)
                JBJGame.audio_enemy_take_damage.Play();
        }

        public bool PlayerCollisionsDisabled
        {
            get
            {
                if (IsTeleporting)
                    return true;
                return player_collisions_disabled;
            }
            set
            {
                player_collisions_disabled = value;
            }
        }

        public bool ProjectileCollisionsDisabled
        {
            get
            {
                if (IsTeleporting)
                    return true;
                return projectile_collisions_disabled;
            }
            set
            {
                projectile_collisions_disabled = value;
            }
        }
        #endregion

        #region IEntity implementation

        public virtual Actor ScannerIcon { get; set; }

        #endregion

        #region IEnemy Implementation
        /// <summary>
        /// Example: Difficulty 3 with a weapon difficulty of 2 scores 3*10 + 2*5 = 40 and is worth
        /// 5 cash.
        /// </summary>
        public virtual int Score => Difficulty * 10 + Board.Weapon.Difficulty * 5;

        public virtual int CashValue => Difficulty + Board.Weapon.Difficulty;

        /// <summary>
        /// Set by the AI passes and applied to the board in update().
        /// </summary>
        public Directions HorizontalThrust { get; set; } = Directions.None;

        public bool VerticalThrust { get; set; } = false;

        /// <summary>
        /// When set, Mutate subtracts its Difficulty from the game's running difficulty.
        /// </summary>
        public EnemyDefinition Definition { get; set; } = null;
        #endregion

        #region Timer Events

        /// <summary>
        /// Handles events scheduled through setTimedEvent; unknown ids are passed to the base class.
        /// </summary>
        /// <param name="id">numeric id passed to setTimedEvent</param>
        public override void timerEvent(byte id)
        {
            switch (id)
            {
                case EVENT_MUTATE: Mutate(); break;
                default: base.timerEvent(id); break;
            }
        }
        #endregion

        #region Level/Upgrade Related

        /// <summary>
        /// Faces the player on arrival, using the same wrapped x difference as
        /// CheckIfPathToPlayerObstructed.
        /// </summary>
        public override void TeleportIn()
        {
            base.TeleportIn();

            float xdist = loc[0] - JBJGame.Game.player.loc[0];
            if (xdist < 0 - JBJGame.World.Width / 2)
                xdist += JBJGame.World.Width;
            else if (xdist > JBJGame.World.Width / 2)
                xdist -= JBJGame.World.Width;
            if (xdist < 0)
                Board.FlipHorizontal = true;
            else
                Board.FlipHorizontal = false;
        }
        public virtual void OnTeleportedIn()
        {
        }
        /// <summary>
        /// Resets the chase range to the weapon range and cancels any pincer sweep.
        /// </summary>
        protected virtual void AggroOff()
        {
            AggroRangeChasingBaby = Board.WeaponRange;
            pincer_movement_direction = Directions.None;
            within_aggro_range = false;
        }
        /// <summary>
        /// Regaining aggro always abandons a baby chase.
        /// </summary>
        protected virtual void AggroOn()
        {
            if (chasing_baby)
                StopChasingBaby();
            within_aggro_range = true;
        }

        /// <summary>
        /// Positions a group of enemy surfers in batch
        /// </summary>
        /// <param name="enemies"></param>
        public void PositionBatch(List<IEnemy> enemies)
        {
            // Splits enemies into windows placed evenly around the world and positions each
            // window's group inside it. The input list is emptied, then refilled in window order.
            // It expects at least min_enemies_per_window enemies, so that windows is positive.
            if (min_enemies_per_window > MinBatchSize)
                min_enemies_per_window = MinBatchSize;

            // Determine the number of windows we'll need
            int windows = enemies.Count / min_enemies_per_window;

            // Distribution of enemies into windows
            List<IEnemy>[] window = new List<IEnemy>[windows];

            // Distribute the enemies into the windows
            int window_index = 0;
            while (enemies.Count > 0)
            {
                if (window[window_index] == null)
                    window[window_index] = new List<IEnemy>();

                window[window_index].Add(enemies[0]);
                enemies.RemoveAt(0);
                window_index = (window_index + 1) % windows;
            }

            // Determine the window size
            int window_size = Movie.randRange(ArcadeGame.GRID_SIZE * 20);
            window_size += ArcadeGame.GRID_SIZE * 20;
            MEATRectangle w = new MEATRectangle(0, MenuMovie.GameHeight / 4, window_size, MenuMovie.GameHeight / 2);

            // Determine a random start point around the camera
            w.X = JBJGame.World.CameraRight + Movie.randRange(JBJGame.World.Width);
            if (w.X >= JBJGame.World.Width)
                w.X -= JBJGame.World.Width;

            // Distribute window evenly across stage
            int offset = JBJGame.World.Width / windows;
            for (window_index = 0; window_index < windows; window_index++)
            {
                PositionBatchInWindow(window[window_index], w);
                w.X += offset;
                w.X %= JBJGame.World.Width;
                foreach (IEnemy enemy in window[window_index])
                    enemies.Add(enemy);
            }
        }

        /// <summary>
        /// Splits the window into an n-by-n grid for n enemies. Each enemy draws a distinct row and
        /// column index, so no two share a row or column. Example: 4 enemies in an 800-wide window
        /// use x offsets of 0, 200, 400 and 600.
        /// </summary>
        private void PositionBatchInWindow(List<IEnemy> enemies, MEATRectangle window)
        {
            // Split the window into a grid
            int segment_width = (int)(window.Width / enemies.Count);
            int segment_height = (int)(window.Height / enemies.Count);

            // Generate a list of positions in each direction
            List<int> width_positions = new List<int>();
            List<int> height_positions = new List<int>();
            for (int i = 0; i < enemies.Count; ++i)
            {
                width_positions.Add(i);
                height_positions.Add(i);
            }

            // Position our enemies randomly inside that grid pattern
            foreach (IEnemy next in enemies)
            {
                int seg_index_w = Movie.randRange(width_positions.Count);
                int segment_w = width_positions[seg_index_w];
                width_positions.RemoveAt(seg_index_w);
                int seg_index_h = Movie.randRange(height_positions.Count);
                int segment_h = height_positions[seg_index_h];
                height_positions.RemoveAt(seg_index_h);

                // Every element must be an EnemySurfer; as returns null otherwise and the next
                // line would throw.
                EnemySurfer enemy = next as EnemySurfer;

                // x uses the index drawn from height_positions and y the one from width_positions.
                // Both lists are permutations of 0..n-1, so each enemy still gets a unique cell.
                enemy.loc[0] = window.X + segment_h * segment_width;
                enemy.loc[1] = window.Y + segment_w * segment_height;

                // Wraps x once past the world's right edge.
                if (enemy.loc[0] > JBJGame.World.Width)
                    enemy.loc[0] -= JBJGame.World.Width;

                Board board = enemy.Board;
                board.loc[0] = enemy.loc[0];
                board.loc[1] = enemy.loc[1];
                board.ResetPreviousPosition();
                board.PositionRider();

                enemy.ResetPreviousPosition();

            }
        }

        /// <summary>
        /// Bodyguards linked to this surfer. AddBodyguard ignores duplicates, and ChaseBaby makes
        /// each one forget its ward.
        /// </summary>
        private List<EnemyBodyguard> bodyguards = new List<EnemyBodyguard>(2);

        public void AddBodyguard(EnemyBodyguard b)
        {
            if (bodyguards.IndexOf(b) < 0)
                bodyguards.Add(b);
        }

        public void RemoveBodyguard(EnemyBodyguard b)
        {
            bodyguards.Remove(b);
        }

        public int BodyguardCount => bodyguards.Count;

        public int BodyguardIndexOf(EnemyBodyguard b)
        {
            return bodyguards.IndexOf(b);
        }

        /// <summary>
        /// Gates both starting a chase in UpdateAiHorizontal and catching babies in
        /// doCollisionDetection.
        /// </summary>
        public bool ChasesBabies { get; set; } = false;

        #endregion

        #region Runtime-set Accessors

        public float AggroRangeChasingBaby { get; set; }

        public float AggroRangeH { get; set; }

        public float AggroRangeV { get; set; }

        public TimeSpan ReactionTimeH { get; set; }

        public TimeSpan ReactionTimeV { get; set; }

        public TimeSpan ReactionTimeFire { get; set; }

        public TimeSpan HoldTimeFire { get; set; }

        public TimeSpan ReactionTimePincerMovement { get; set; }

        public int PincerMovementFrequency { get; set; }

        public float BrakeAmount { get; set; }

        public float MaxHVelocity
        {
            get { return Board.MaxHVelocity; }
            set { Board.MaxHVelocity = value; }
        }
        public float MaxVVelocity
        {
            get { return Board.MaxVVelocity; }
            set { Board.MaxVVelocity = value; }
        }

        public float SafeVVelocity { get; set; }

        public float AccelerationH
        {
            get { return Board.AccelerationH; }
            set { Board.AccelerationH = value; }
        }
        public float AccelerationV
        {
            get { return Board.AccelerationV; }
            set { Board.AccelerationV = value; }
        }

        /// <summary>
        /// Gravity on the board scales with mass: acceleration = BOARD_GRAVITY * value. The board's
        /// VMotion must be a MoveBy. With no board yet, only the base mass is stored.
        /// </summary>
        public override float Mass
        {
            set
            {
                if (Board != null)
                    ((MoveBy)Board.VMotion).Acceleration = JBJGame.Game.BOARD_GRAVITY * value;

                base.Mass = value;
            }
        }

        public int Difficulty { get; set; } 

        /// <summary>
        /// Upper bound on min_enemies_per_window in PositionBatch. The default of 2 stays 2.
        /// </summary>
        public virtual int MinBatchSize
        {
            get { return 4; }
        }
        public virtual int MaxBatchSize
        {
            get { return 24; }
        }

        #endregion

        #region Upgrades

        /// <summary>
        /// Sets up initial upgrade settings for this surfer
        /// </summary>
        protected virtual void InitUpgrades()
        {
            // Health rises from 5 to 50 and difficulty from 1 to 10 across the ten levels.
            AddStat("health", 5, 50);
            AddStat("difficulty", 1, 10);

            LevelUpRate = 2;
        }

        /// <summary>
        /// Adds a new stat to this surfer's upgradeable list of stats
        /// </summary>
        /// <param name="name">The name of the stat</param>
        /// <param name="min_value">The minimum initial value</param>
        /// <param name="max_value">The maximum achievable value</param>
        public void AddStat(string name, int min_value, int max_value)
        {
            // Builds a ten-step table. Entries 0 to 8 step linearly from min_value and are
            // truncated to int, and entry 9 is exactly max_value. Example: 5..50 steps by 5 to
            // give 5, 10 ... 45, 50. Example: 0..10 steps by about 1.11 to give 0 ... 8, then 10.
            if (stat_names == null)
            {
                stat_names = new List<string>();
                stat_values = new List<int[]>();
            }
            int[] values = new int[10];
            float step = min_value;
            float inc = ((float)(max_value - min_value)) / 9.0f;
            for (int i = 0; i < 9; ++i)
            {
                values[i] = (int)step;
                step += inc;
            }
            values[9] = max_value;

            // Re-adding a name replaces its table in place, keeping its index.
            if (stat_names.Contains(name))
            {
                int index = stat_names.IndexOf(name);
                stat_values[index] = values;
                return;
            }

            stat_names.Add(name);
            stat_values.Add(values);
        }
        /// <summary>
        /// Gets or sets this surfer's level... I know, that's kinda obvious
        /// </summary>
        public int Level
        {
            get
            {
                return level;
            }
            set
            {
                // Only the upper bound is clamped, to 9, the last table entry.
                level = value;

                if (level > 9)
                    level = 9;

                // Every level change resets Health to the new maximum.
                AdjustStatsForLevel();
            }
        }

        protected virtual void AdjustStatsForLevel()
        {
            MaxHealth = StatValue("health");
            Health = MaxHealth;
            Difficulty = StatValue("difficulty");
        }

        /// <summary>
        /// Checks if this surfer is fully upgraded already
        /// </summary>
        public bool IsFullyUpgraded => Level >= 9;

        /// <summary>
        /// Gets an upgradeable stat's value for the surfer
        /// </summary>
        /// <param name="index">the index of the stat</param>
        public int StatValue(int index)
        {
            // Level indexes the table directly, so it must be between 0 and 9.
            return stat_values[index][Level];
        }
        /// <summary>
        /// Gets an upgradeable stat's name for the surfer
        /// </summary>
        /// <param name="index">the index of the stat</param>
        public string StatName(int index)
        {
            return stat_names[index];
        }
        /// <summary>
        /// Gets an upgradeable stat's value for the surfer
        /// </summary>
        /// <param name="name">the name of the stat</param>
        public int StatValue(string name)
        {
            // An unknown name gives index -1, which makes the List indexer throw.
            int index = stat_names.IndexOf(name);
            return StatValue(index);
        }
        /// <summary>
        /// Gets an upgradeable stat's next value for the surfer
        /// </summary>
        /// <param name="index">the index of the stat</param>
        public int StatNextValue(int index)
        {
            // At level 9 there is no next entry, so the current value is returned.
            if (IsFullyUpgraded)
                return StatValue(index);
            return stat_values[index][Level + 1];
        }

        public virtual EnemyTypes Type
        {
            get { return EnemyTypes.None; }
        }

        public int IntroLevel { get; protected set; }

        public int LevelUpRate { get; protected set; }

        public bool MustBeDestroyedToClearLevel => true;

        /// <summary>
        /// Gets/sets the amount of time we need to wait before releasing / a second press needs to be made to
        /// propel through the size using the vertical thrusters
        /// </summary>
        public TimeSpan VThrustTapTime
        {
            get
            {
                return vthrust_taptime;
            }
            set
            {
                vthrust_taptime = value;
                // Example: the default 50 ms gives a 100 ms release window.
                double_vthrust_taptime = TimeSpan.FromMilliseconds(value.Milliseconds * 2.0);
            }
        }
        #endregion

        #region Old STuff...
        public int SkullIndex => 0;

        public int NBones => 2;
        #endregion
    }
}
