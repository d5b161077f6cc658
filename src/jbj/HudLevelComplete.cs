/*
 * Shows an animated level-complete summary: a title slides in from the left, a bonus row slides in
 * from the right, a cash row pops in, then one baby icon pops in per baby. Each baby adds
 * bonus_multiplier to the game's Score and cash_multiplier to its Cash, and update() counts the
 * on-screen digits up toward the running totals. Timed events chain the steps: the constructor
 * schedules the title and bonus rows, which schedule the cash row. CheckIfDone then schedules a
 * baby every 30 until n_babies_added reaches n_babies, and then the buttons. A key or tap on a
 * visible button records the choice and shrinks the dialog, and a final timed event kills it.
 */
#region

using com.alremex.meat;
using com.alremex.meat.particles;
using com.alremex.meat.gameutil;
using com.alremex.meat.motion;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using com.alremex.generic;

#endregion

namespace com.alremex.jbj
{
    public class HudLevelComplete : InGameDialog
    {
        #region Variable declarations
        ParticleSystem particles;
        ParticleEmitterState pstate;

        /// <summary>
        /// Static actors shared by every instance, cut from one sprite sheet by InitActors; the
        /// constructor runs InitActors only while actor_level_complete is still null.
        /// </summary>
        static Actor actor_level_complete;
        static Actor actor_level_bonus;
        static Actor actor_digits;
        static Actor actor_equals;
        static Actor actor_baby;
        static Actor actor_cash;

        Sprite sprite_level_complete;
        Scene scene_babies;
        Scene scene_bonus;
        Scene scene_cash;
        Digits digits_bonus;
        Digits digits_cash;

        Sprite sprite_last_baby;
        /// <summary>
        /// n_babies is the target count and n_babies_added counts AddBaby calls; bonus_score and
        /// bonus_cash are the running totals that UpdateDigits counts the displays toward.
        /// </summary>
        int n_babies;
        int n_babies_added;
        int bonus_multiplier;
        int cash_multiplier;
        int bonus_score;
        int bonus_cash;

        /// <summary>
        /// Timer ids passed to setTimedEvent and dispatched in timerEvent.
        /// </summary>
        const byte EVENT_LEVELCOMPLETE_BONUS_IN = 1;
        const byte EVENT_CASH_IN = 2;
        const byte EVENT_NEXT_BABY_IN = 3;
        const byte EVENT_ADD_BUTTONS = 4;
        const byte EVENT_REMOVE = 5;
        const byte EVENT_POP_OUT = 6;

        /// <summary>
        /// Makes StartAmbience run once, on whichever event comes first: the first baby or, when
        /// there are no babies, the buttons.
        /// </summary>
        bool ambience_started;
        #endregion

        /// <summary>
        /// Each actor takes a region of the loaded sheet and is scaled by SRC_GRAPHICS_SCALE; only
        /// the baby and cash actors get a frame rate.
        /// </summary>
        static void InitActors ()
        {
            Image i;
            
            i = Movie.CreateImage("18px/levelcomplete.png", false);
            actor_level_complete = new Actor (i, 0, 0, 192, 16, 1);
            actor_level_complete.Scale = JBJGame.SRC_GRAPHICS_SCALE;

            actor_level_bonus = new Actor(i, 0, 16, 63, 16, 1);
            actor_level_bonus.Scale = JBJGame.SRC_GRAPHICS_SCALE;

            actor_equals = new Actor(i, 51, 16, 12, 16, 1);
            actor_equals.Scale = JBJGame.SRC_GRAPHICS_SCALE;
            actor_digits = new Actor(i, 63, 16, 10, 16, 10);
            actor_digits.Scale = JBJGame.SRC_GRAPHICS_SCALE;
            
            actor_baby = new Actor(i, 0, 32, 14, 19, 2);
            actor_baby.Scale = JBJGame.SRC_GRAPHICS_SCALE;
            actor_baby.FrameRate = 8;
            
            actor_cash = new Actor(i, 0, 51, 28, 28, 6);
            actor_cash.Scale = JBJGame.SRC_GRAPHICS_SCALE;
            actor_cash.FrameRate = 4;
        }

        public HudLevelComplete(int n_babies, int bonus_multiplier, int cash_multiplier)
        {
            if (actor_level_complete == null) InitActors();

            this.n_babies = n_babies;
            this.bonus_multiplier = bonus_multiplier;
            this.cash_multiplier = cash_multiplier;

            ID = 12;
            // AddParticleGenerator places its particle system at channel - 1, just below this
            // dialog's channel.
            this.channel = 1100;

            // Children are positioned relative to this centre, so negative Y is above the screen's
            // middle.
            this.loc [Scene.X] = MenuMovie.GameWidth / 2;
            this.loc [Scene.Y] = MenuMovie.GameHeight / 2;

            // sp is the scaled gap used between every row.
            int sp = JBJGame.SRC_GRAPHICS_SCALE * 4;

            sprite_level_complete = new Sprite(actor_level_complete);
            // Places the title's bottom edge so that the rows beneath it (baby row, bonus row and
            // three gaps) are split around the centre; e.g. baby height 38, bonus height 32 and sp
            // 8 give Bottom = -(38+32+24)/2 = -47.
            sprite_level_complete.Bottom = 0 - (actor_baby.Bounds.Height + actor_level_bonus.Bounds.Height + sp * 3) / 2f;
            sprite_level_complete.loc [Scene.X] = 0;
            this.addSprite (sprite_level_complete);

            // With no babies the baby row is left out of the stack, so only the bonus row and two
            // gaps are counted.
            if (n_babies == 0) {
                sprite_level_complete.Bottom = 0 - (actor_level_bonus.Bounds.Height + sp * 2) / 2f;
            }

            scene_babies = new Scene();
            scene_babies.loc [Scene.X] = sprite_level_complete.loc [Scene.X];
            // Vertical centre of the baby row sits one gap below the title.
            scene_babies.loc [Scene.Y] = sprite_level_complete.Bottom + sp + actor_baby.Bounds.Height / 2f;
            this.addSprite(scene_babies);

            scene_bonus = new Scene();
            Sprite sprite_level_bonus = new Sprite(actor_level_bonus);
            scene_bonus.addSprite(sprite_level_bonus);
            digits_bonus = new Digits(8,actor_digits);
            digits_bonus.DisplayMode = 1;
            digits_bonus.Left = sprite_level_bonus.Right;
            digits_bonus.Display = 0;
            scene_bonus.addSprite(digits_bonus);

            // The bonus row goes under the baby row, or directly one gap under the title when
            // there are no babies.
            if (n_babies > 0) {
                scene_bonus.Top = sprite_level_complete.Bottom + sp * 2 + actor_baby.Bounds.Height;
            } else {
                scene_bonus.Top = sprite_level_complete.Bottom + sp;
            }
            scene_bonus.loc[Scene.X] = sprite_level_complete.loc[Scene.X];
            this.addSprite(scene_bonus);

            scene_cash = new Scene();
            Sprite sprite_level_cash = new Sprite(actor_cash);
            scene_cash.addSprite(sprite_level_cash);
            Sprite sprite_level_equals = new Sprite(actor_equals);
            sprite_level_equals.Left = sprite_level_cash.Right;
            scene_cash.addSprite(sprite_level_equals);
            digits_cash = new Digits(8, actor_digits);
            digits_cash.DisplayMode = 1;
            digits_cash.Alignment = 0;
            digits_cash.Left = sprite_level_equals.Right;
            digits_cash.Display = 0;
            scene_cash.addSprite(digits_cash);
            // The cash row sits one gap below the bonus row, so its position depends on the bonus
            // row being placed first.
            scene_cash.Top = scene_bonus.Bottom + sp;
            scene_cash.loc[Scene.X] = sprite_level_complete.loc[Scene.X];
            this.addSprite(scene_cash);

            // Everything starts hidden; the timed events reveal the rows in order.
            scene_cash.hide();
            scene_bonus.hide();
            scene_babies.hide();
            sprite_level_complete.hide();

            // These final totals are overwritten with 0 in LevelCompleteAndBonusIn before the rows
            // appear, and update then counts the displays up.
            digits_cash.Display = n_babies*cash_multiplier;
            digits_bonus.Display = n_babies*bonus_multiplier;

            this.setTimedEvent (60, EVENT_LEVELCOMPLETE_BONUS_IN);

            // Must be set before InitButtons, because the base class sizes the button images from
            // it.
            dialog_button_width = 64;

            InitButtons ();
        }

        protected override void InitButtons ()
        {
            base.InitButtons ();

            // Mirrors the two buttons about the centre; with scale 2 the upgrade button's right
            // edge is 180*2/2 - 24 = 156 and the cancel button's left edge is -156.
            sprite_upgrade_button.Right = 180 * JBJGame.SRC_GRAPHICS_SCALE / 2 - 12 * JBJGame.SRC_GRAPHICS_SCALE;
            sprite_upgrade_button.Top = 112 * JBJGame.SRC_GRAPHICS_SCALE / 2 + MenuMovie.GridSize;
            sprite_cancel_button.Left = 0 - 180 * JBJGame.SRC_GRAPHICS_SCALE / 2 + 12 * JBJGame.SRC_GRAPHICS_SCALE;
            sprite_cancel_button.Top = sprite_upgrade_button.Top;

            // The upgrade button is labelled "buy stuff" and the cancel button "continue"; both
            // stay hidden until AddButtons pops them in.
            RenderDialogButtons("buy stuff", "continue");

            sprite_upgrade_button.hide();
            sprite_cancel_button.hide();
        }

        public override void keyPressed (int k)
        {
            // Input is ignored until the upgrade button is visible, i.e. until AddButtons has run;
            // the base pointerEvent feeds taps through here with the same codes.
            if (!sprite_upgrade_button.getFlag (Scene.VISIBLE))
                return;

            switch (Movie.movie.getGameAction (k))
            {
                case 9:
                    // UpgradeSelected is set before PopOut so the choice is recorded before the
                    // removal is scheduled.
                    UpgradeSelected = true;
                    PopOut (this);
                    break;
                case 11:
                    UpgradeSelected = false;
                    PopOut (this);
                    break;
            }
        }

        /// <summary>
        /// Builds a static emitter whose particles do not move (velocity 0), spawn over an area
        /// twice the game size, are tinted palette[0], scale 20±20 and fade from opacity 1 over 0.2
        /// s. The particle system is added to the game at the channel just below this dialog.
        /// </summary>
        void AddParticleGenerator ()
        {
            ParticleEmitterState state = new ParticleEmitterState ();

            state.Actor = JBJGame.Game.actor_particles_static_square_2;
            state.VelocityDeviation = 0;
            state.Velocity = 0;
            state.StartAngle = 180;
            state.StopAngle = 180;
            state.ParticleDuration = TimeSpan.FromSeconds (0.2f);
            state.ParticleDurationDeviation = TimeSpan.FromSeconds (0);
            state.TweenAlgorithm = Tween.SineEaseOut;
            state.Decceleration = 0.95f;
            state.SpawnDeviationX = MenuMovie.GameWidth * 2;
            state.SpawnDeviationY = MenuMovie.GameHeight * 2;
                
            state.Gravity = 0;
            state.GravityY = 1;

            state.Tint = JBJGame.palette [0];
            state.ScaleX = 20;
            state.ScaleXDeviation = 20;
            state.ScaleY = 20;
            state.ScaleYDeviation = 20;
            state.Opacity = 1;
            state.OpacityDeviation = 0;
            state.OpacityTweenAmount = -1;
            state.AnimationMode = (int)AnimationModes.Static;

            pstate = state;

            particles = new ParticleSystem (JBJGame.SRC_GRAPHICS_SCALE);
            JBJGame.Game.addSprite (particles, channel - 1);
        }

        void LevelCompleteAndBonusIn ()
        {
            // Rows are centred first, so the X values recorded below are their resting positions.
            PositionScenes ();

            float loc_x = sprite_level_complete.loc [Scene.X];
            // The title's right edge starts at the left screen edge and the bonus row's left edge
            // at the right screen edge; both tween back to their recorded X over 24 with
            // BackEaseOut, which overshoots before settling.
            sprite_level_complete.Right = 0 - MenuMovie.GameWidth / 2;
            MoveTo hmotion = new MoveTo ();
            sprite_level_complete.HMotion = hmotion;
            hmotion.Move (loc_x, 0, 24, Tween.BackEaseOut);

            loc_x = scene_bonus.loc [Scene.X];
            scene_bonus.Left = MenuMovie.GameWidth / 2;
            hmotion = new MoveTo ();
            scene_bonus.HMotion = hmotion;
            hmotion.Move (loc_x, 0, 24, Tween.BackEaseOut);

            scene_bonus.show ();
            sprite_level_complete.show ();
            // Resetting to 0 makes the count-up start from zero once babies are added.
            digits_cash.Display = 0;
            digits_bonus.Display = 0;
            MEAT.Platform.MediaInterface.Play (JBJGame.SFX_GENERIC_SWOOSH1, 1, JBJGame.SFX_VOLUME_GENERIC);
        }

        void CashIn ()
        {
            // PopIn calls show itself; the extra show has no further effect on the row.
            PopIn (scene_cash);
            scene_cash.show ();
        }

        void StartAmbience ()
        {
            JBJGame.Game.PlaySongAsFX (JBJGame.SONG_AMBIENCE, 0);
            ambience_started = true;
        }

        public override void timerEvent (byte id)
        {
            switch (id)
            {
                case EVENT_LEVELCOMPLETE_BONUS_IN:
                    LevelCompleteAndBonusIn ();
                    // The cash row follows 18 after the title and bonus rows.
                    this.setTimedEvent (18, EVENT_CASH_IN);
                    break;
                case EVENT_CASH_IN:
                    CashIn ();
                    // With zero babies, CheckIfDone goes straight to scheduling the buttons.
                    CheckIfDone ();
                    break;
                case EVENT_NEXT_BABY_IN:
                    if (!ambience_started)
                        StartAmbience ();
                    AddBaby ();
                    CheckIfDone ();
                    break;
                case EVENT_ADD_BUTTONS:
                    if (!ambience_started)
                        StartAmbience ();
                    AddButtons ();
                    break;
                case EVENT_POP_OUT:
                    PopOut (this);
                    break;
                case EVENT_REMOVE:
                    // Reached 24 after PopOut, which matches the shrink tween's length, so the
                    // dialog is killed once it has shrunk away.
                    this.kill ();
                    break;

            }
        }

        void AddButtons ()
        {
            JBJGame.PopIn (sprite_upgrade_button);
            JBJGame.PopIn (sprite_cancel_button);
            MEAT.Platform.MediaInterface.Play (JBJGame.SFX_GENERIC_SWOOSH1, 1, JBJGame.SFX_VOLUME_GENERIC);
        }

        /// <summary>
        /// Called after the cash row and after each baby; each baby therefore arrives 30 after the
        /// previous one, and the buttons arrive 30 after the last.
        /// </summary>
        void CheckIfDone ()
        {
            if (n_babies_added < n_babies)
                this.setTimedEvent (30, EVENT_NEXT_BABY_IN);
            else
                this.setTimedEvent (30, EVENT_ADD_BUTTONS);
        }

        public void AddBaby ()
        {
            scene_babies.show();
            MEAT.Platform.MediaInterface.Play(JBJGame.SFX_BABY_BONUS, 1, JBJGame.SFX_VOLUME_GENERIC);
            Sprite sprite_baby = new Sprite(actor_baby);
            // The first baby stays at the scene origin, and each later one is placed at the
            // previous baby's right edge, so the row grows rightward.
            if (n_babies_added == 0)
            {
                scene_babies.addSprite(sprite_baby);
                sprite_last_baby = sprite_baby;
            } else {
                scene_babies.addSprite(sprite_baby);
                sprite_baby.Left = sprite_last_baby.Right;
                sprite_last_baby = sprite_baby;
            }
            // The row is re-centred after every addition, so it widens evenly about the centre.
            PositionScene(scene_babies);

            PopIn(sprite_baby);

            n_babies_added++;
            bonus_score += bonus_multiplier;
            bonus_cash += cash_multiplier;
            // The game totals are credited immediately, while bonus_score and bonus_cash only
            // drive the animated count-up.
            JBJGame.Game.Score += bonus_multiplier;
            JBJGame.Game.Cash += cash_multiplier;
        }

        public override bool update ()
        {
            // Counting starts with the first baby, so with zero babies both displays stay at the 0
            // set when the rows slid in.
            if (n_babies_added > 0)
            {
                UpdateDigits();
            }

            return base.update ();
        }

        /// <summary>
        /// The step size grows with the remaining gap; e.g. a cash total of 120 rises by 10 per
        /// update while the gap exceeds 50, then by 1, so 0 reaches 70 after 7 updates and 120
        /// after 57 updates. The clamp holds each display at its total.
        /// </summary>
        private void UpdateDigits()
        {
            int delta;
            delta = bonus_cash - digits_cash.Display;
            if (delta > 0)
            {
                if (delta > 5000) digits_cash.Display += 1000;
                else if (delta > 500) digits_cash.Display += 100;
                else if (delta > 50) digits_cash.Display += 10;
                else digits_cash.Display += 1;

                if (digits_cash.Display > bonus_cash) digits_cash.Display = bonus_cash;
            }
            delta = bonus_score - digits_bonus.Display;
            if (delta > 0)
            {
                if (delta > 5000)
                {
                    digits_bonus.Display += 1000;
                } else if (delta > 500)
                {
                    digits_bonus.Display += 100;
                }
                else if (delta > 50)
                {
                    digits_bonus.Display += 10;
                } else
                {
                    digits_bonus.Display += 1;
                }
                if (digits_bonus.Display > bonus_score) digits_bonus.Display = bonus_score;
            }
        }

        void PositionScenes()
        {
            PositionScene(scene_bonus);
            PositionScene(scene_babies);
            PositionScene(scene_cash);
        }

        void PositionScene (Scene scene)
        {
            // Bounds are recalculated first so that newly added sprites are included before the
            // scene is centred on X = 0.
            scene.calculateDefaultBounds ();
            scene.Left = 0 - scene.Bounds.Width / 2f;
        }

        void PopIn (Sprite sprite)
        {
            // The sprite grows from scale 0 to 1 over 14, plays once and stops; the Y tween gets a
            // clone so each axis advances its own tween object.
            Tween t = new Tween (0, 1, 14, Tween.BackEaseOut);
            t.MaxIterations = 1;
            t.Action = Actions.Stop;
            sprite.show();
            sprite.TweenScaleX(t);
            sprite.TweenScaleY(t.Clone());
        }

        void PopOut (Sprite sprite)
        {
            // The sprite shrinks from 1 to 0 over 24 with BackEaseIn; EVENT_REMOVE is scheduled
            // with the same delay.
            Tween t = new Tween (1, 0, 24, Tween.BackEaseIn);
            t.MaxIterations = 1;
            t.Action = Actions.Stop;
            sprite.TweenScaleX(t);
            sprite.TweenScaleY(t.Clone());
            this.setTimedEvent (24, EVENT_REMOVE);
            MEAT.Platform.MediaInterface.Play (JBJGame.SFX_UI_LONGSWOOSH_OUT, 1, JBJGame.SFX_VOLUME_GENERIC);
        }

        /// <summary>
        /// Set to true for "buy stuff" (action 9) and to false for "continue" (action 11).
        /// </summary>
        public bool UpgradeSelected { get; set; }
    }


}
