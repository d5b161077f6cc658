/*
 * Drives a board rider's surfing animation by swapping between sprite actors. The SurfActor setter
 * copies three surf animations and then builds the landing, hold, one-shot and return actors from
 * their frames, so it must run before anything reads them. Each update, while State is 0 and a
 * surf actor is showing, it picks among the three surf actors by horizontal board speed whenever
 * the animation rests on frame 0. Thrust input plays the arm swing forward to frame 2, and
 * releasing it plays the swing back to frame 0. Landing shows a short or shorter clip chosen by
 * downward speed, and that clip then hands back to the first surf actor.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using com.alremex.meat;

namespace com.alremex.jbj
{
    /*
     *  Surfer represents what most people think of when they think about
     *  "riding the board". The character leans over the board, pushing the
     *  board forward with large, forward swings of the arms. This is the most
     *  common riding type in other games.
     * */
    public class Surfer : Rider
    {

        /// <summary>
        /// Three surf animations indexed 0 to 2, ordered by the horizontal speed band that
        /// UpdateActor picks them for.
        /// </summary>
        protected Actor[] actor_surf;
        protected Actor actor_land_short, actor_land_shorter;
        protected Actor[] actor_surf_once;
        protected Actor[] actor_surf_return;
        protected Actor[] actor_surf_hold;

        public Surfer(Actor actor) : base(actor)
        {
        }
        public Surfer(Board board, Actor actor)
            : base(board, actor)
        {
        }
        public virtual void InitActors()
        {
            // Plays frames 0, 1, then 0 again, one frame longer than actor_land_shorter's 0, 1,
            // once at FrameRate 4, then continues as actor_surf[0].
            actor_land_short = new Actor(actor_surf[0].getFrame(0));
            actor_land_short.addDrawable(actor_surf[0].getFrame(1));
            actor_land_short.Scale = JBJGame.SRC_GRAPHICS_SCALE;
            actor_land_short.FrameRate = 4;
            actor_land_short.MaxSequences = 1;
            actor_land_short.NextActor = actor_surf[0];
            actor_land_short.addDrawable(actor_land_short.getFrame(0));
            actor_land_short.CollisionBounds = actor_surf[0].CollisionBounds;

            actor_land_shorter = new Actor(actor_surf[0].getFrame(0));
            actor_land_shorter.addDrawable(actor_surf[0].getFrame(1));
            actor_land_shorter.Scale = JBJGame.SRC_GRAPHICS_SCALE;
            actor_land_shorter.FrameRate = 4;
            actor_land_shorter.MaxSequences = 1;
            actor_land_shorter.NextActor = actor_surf[0];
            actor_land_shorter.CollisionBounds = actor_surf[0].CollisionBounds;


            // Built from actor_surf, so actor_surf must already hold three actors with at least
            // three frames each.
            actor_surf_once = new Actor[3];
            actor_surf_return = new Actor[3];
            actor_surf_hold = new Actor[3];

            for (int i = 0; i < 3; i++)
            {


                // Holds frame 2 of surf animation i as a single still frame.
                actor_surf_hold[i] = new Actor(actor_surf[i].getFrame(2));
                actor_surf_hold[i].Scale = JBJGame.SRC_GRAPHICS_SCALE;
                actor_surf_hold[i].CollisionBounds = actor_surf[0].CollisionBounds;

                // Plays a thawed copy of surf animation i once, then stays on the matching hold
                // actor.
                actor_surf_once[i] = actor_surf[i].duplicate();
                actor_surf_once[i].thaw();
                actor_surf_once[i].MaxSequences = 1;
                actor_surf_once[i].NextActor = actor_surf_hold[i];
                actor_surf_once[i].CollisionBounds = actor_surf[0].CollisionBounds;

                // Plays frames 2, 1, 0 once, then hands back to surf animation i.
                actor_surf_return[i] = new Actor(actor_surf[i].getFrame(2));
                actor_surf_return[i].addDrawable(actor_surf[i].getFrame(1));
                actor_surf_return[i].addDrawable(actor_surf[i].getFrame(0));
                actor_surf_return[i].Scale = JBJGame.SRC_GRAPHICS_SCALE;
                actor_surf_return[i].MaxSequences = 1;
                actor_surf_return[i].NextActor = actor_surf[i];
                actor_surf_return[i].CollisionBounds = actor_surf[0].CollisionBounds;

            }

        }
        public override void UpdateActor()
        {
            // Only in State 0, and only while one of the three surf actors is showing; every other
            // actor is left alone.
            if (this.State == 0)
            {
                if (Actor == SurfActor[0] || Actor == SurfActor[1] || Actor == SurfActor[2])
                {
                    // At rest on frame 0, choose the speed band. For example, with
                    // BOARD_MAX_H_VELOCITY 10 and velocity -7, hsize is 7, which is at least 6 and
                    // below 9, so SurfActor[1] is chosen. Zero and slow speeds both use
                    // SurfActor[0].
                    if (Actor.Frame == 0 && Actor.Frozen)
                    {
                        float hsize = Math.Abs(Board.HMotion.Velocity);
                        if (hsize == 0)
                        {
                            this.Actor = SurfActor[0];
                            this.Actor.Frame = 0;
                            this.Actor.freeze();
                        }
                        else if (hsize < JBJGame.Game.BOARD_MAX_H_VELOCITY * 0.6)
                        {
                            this.Actor = SurfActor[0];
                            this.Actor.Frame = 0;
                            this.Actor.freeze();
                        }
                        else if (hsize < JBJGame.Game.BOARD_MAX_H_VELOCITY * 0.9)
                        {
                            this.Actor = SurfActor[1];
                            this.Actor.Frame = 0;
                            this.Actor.freeze();
                        }
                        else
                        {
                            this.Actor = SurfActor[2];
                            this.Actor.Frame = 0;
                            this.Actor.freeze();
                        }
                    }
                    else if (this.Board.VerticalThrustActive)
                    {
                        if (Actor.Frame == 2)
                        {
                            Actor.freeze();
                        }
                    }
                    else if (Actor.Frame == 0)
                    {
                        //surf
                        Actor.freeze();
                    }
                    else
                    {
                        // Between frames with thrust released, play with Direction 4 until the
                        // frame-0 branch freezes it.
                        Actor.thaw();
                        Actor.Direction = 4;
                    }
                }
            }
        }

        public override void ThrustAction()
        {
            // Only starts a swing when a surf actor is at frame 0 or 1. Other actors, and actors
            // already at frame 2, do not react.
            for (int i = 0; i < 3; i++)
            {
                if (Actor == SurfActor[i])
                {
                    //surf
                    if (Actor.Frame <= 1)
                    {
                        Actor.Direction = 3;
                        Actor.thaw();
                    }
                }
            }
        }

        public override void OnLanding()
        {
            //switch to the correct landing actor here, eg short or extra short
            if (this.Board.VMotion.Velocity < -(JBJGame.Game.BOARD_MAX_V_VELOCITY) / 6)
            {
                actor_land_short.replay(true);
                this.Actor = actor_land_short;
            }
            else
            {
                actor_land_shorter.replay(true);
                this.Actor = actor_land_shorter;
            }

            // Runs after the landing actor is set, so the base class sees the new Actor.
            base.OnLanding();
        }
        public Actor[] SurfActor
        {
            get { return actor_surf; }
            set
            {
                // Copies the first three entries of value, so value must have at least three. It
                // resets the rider to frame 0, frozen, then rebuilds every derived actor.
                actor_surf = new Actor[3];
                for (int i = 0; i < 3; i++)
                    actor_surf[i] = value[i].duplicate();
                this.Actor = actor_surf[0];
                this.Actor.Frame = 0;
                this.Actor.freeze();
                InitActors();
            }
        }

    }
}
