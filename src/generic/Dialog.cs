/*
 * Shows a modal dialog scene with a message and up to two text buttons, each tied to a
 * ButtonAction callback. Construction takes over the movie's key handlers and fades the scene in.
 * The Message, LeftButton and RightButton setters create and place the text sprites in whatever
 * order they are set. A key press picks a button and runs Fade, which removes the key handlers,
 * draws a halo on the button and schedules a timed event; timerEvent maps that event's id to the
 * matching callback. A pointer release on a button instead calls the callback directly and kills
 * the dialog only if it returns true.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using com.alremex.meat;
using com.alremex.meat.motion;

namespace com.alremex.generic
{
    /* --------------------------------------------------------------------------------
     * Generic Dialogbox (type Scene) for the Menu Movie
     * --------------------------------------------------------------------------------
     */
    public class Dialog : Scene, SpriteObserver
    {
        private const byte ID_LEFT = 1;
        private const byte ID_RIGHT = 2;

        private const int POINTER_RELEASE = 4;

        private Sprite sprite_button_left;
        private Sprite sprite_button_right, sprite_message;
        private String text_button_left = null;
        private String text_button_right = null;
        private String text_message;

        public delegate bool ButtonAction();
        public Dialog.ButtonAction ActionLeft { get; set; }
        public Dialog.ButtonAction ActionRight { get; set; }

        private MenuMovie movie;

        private bool keydown_left = false;
        private bool keydown_right = false;


        public Dialog() : base(0,0, MenuMovie.GameWidth, MenuMovie.GameHeight)
        {
            movie = Movie.movie as MenuMovie;
            // Plain assignment replaces whatever delegates were registered on the movie before,
            // rather than adding to them.
            movie.KeyUpDelegates = keyUp;
            movie.KeyDownDelegates = keyDown;

            // A single run of the opacity tween from 0.25 to 1.0 fades the dialog in.
            Tween tween = new Tween(0.25, 1.0, 10, Tween.SmoothEaseIn);
            tween.Action = Actions.Stop;
            tween.MaxIterations = 1;
            TweenOpacity(tween);
        }

        public override void keyDown(int k)
        {
            // Each listed game action code selects either the left or the right button. All other
            // codes, and the code of a button the dialog does not have, are ignored.
            switch (movie.getGameAction(k))
            {
                case 11:
                case 15:
                case 42:
                    if (String.IsNullOrEmpty(text_button_left))
                    {
                        break;
                    }
                    // action must be set before Fade, which reads it to pick the button for the
                    // halo and the id of the timed event.
                    action = ID_LEFT;
                    this.Fade();
                    break;

                case 8:
                case 9:
                case 17:
                case 35:
                    if (String.IsNullOrEmpty(text_button_right))
                    {
                        break;
                    }
                    action = ID_RIGHT;
                    this.Fade();
                    break;
            }
        }

        /// <summary>
        /// Holds the ID of the button chosen by key. It stays 0 until keyDown sets it, and Fade
        /// reads it.
        /// </summary>
        private byte action;

        private void Fade()
        {
            Tween tween = new Tween(1.0, 0.0, 14, Tween.SmoothEaseOut);
            tween.Action = Actions.Stop;
            tween.MaxIterations = 1;
            TweenOpacity(tween);

            // The timed event carrying the button ID is scheduled at 14, one before the decay at
            // 15, and arrives in timerEvent, which invokes the callback.
            this.setTimedEvent(14, action);
            this.decay(15);

            // Removing the key handlers at once keeps a second key press from starting another
            // fade and another callback. Delegate.Remove matches the fresh delegate to the
            // registered one by target and method.
            movie.KeyUpDelegates = (Movie.KeyEventDelegate) Delegate.Remove(movie.KeyUpDelegates, new Movie.KeyEventDelegate(this.keyUp));
            movie.KeyDownDelegates = (Movie.KeyEventDelegate) Delegate.Remove(movie.KeyDownDelegates, new Movie.KeyEventDelegate(this.keyDown));

            Sprite rect_sprite;
            // Any action other than ID_LEFT selects the right button for the halo.
            if (action == ID_LEFT)
            {
                rect_sprite = sprite_button_left;
            }
            else
            {
                rect_sprite = sprite_button_right;
            }
            Sprite button_halo;
            button_halo = new Sprite(new Actor(new DrawableRect(rect_sprite.Bounds.IntX, rect_sprite.Bounds.IntY, rect_sprite.Bounds.IntWidth, rect_sprite.Bounds.IntHeight) 
            {
                Color =
                movie.TextColor
            }));
            // The halo is a rectangle with the chosen button's bounds, drawn in the movie's text
            // colour at 75 percent opacity.
            button_halo.Opacity = 0.75f;
            this.addSprite(button_halo);
        }

        public override void timerEvent(byte id) /* only called when delay has expired */
        {
            // Ids 1 and 2 equal ID_LEFT and ID_RIGHT. The callback's return value is ignored here,
            // and a callback left null throws NullReferenceException.
            switch (id)
            {
                case 1:
                    this.ActionLeft();
                    break;

                case 2:
                    this.ActionRight();
                    break;
            }
        }

        public override void keyUp(int k)
        {
        }


        /* ---------------------------------------------------------------------------------
         * Get/Set Property
         * ---------------------------------------------------------------------------------
         */
        public String LeftButton
        {
            get
            {
                return this.text_button_left;
            }
            set
            {
                /* remove, if there was an old button */
                if (sprite_button_left != null)
                {
                    this.sprite_button_left.kill();
                }
                this.text_button_left = value;
                // An empty string stores the text and creates no new button, which also makes
                // keyDown ignore the left keys.
                if (this.text_button_left == "")
                {
                    return;
                }
                // With MenuMovie.LabelSoftkeys set, the text gets a two-character prefix. ID_LEFT
                // is passed here, and pointerEvent compares sprite.ID with the same constant.
                this.sprite_button_left = movie.createTextMessage( (Scene) this, MenuMovie.LabelSoftkeys ? "{ " + this.text_button_left : this.text_button_left, (short)ID_LEFT, 0);
                // If the message exists, the button sits half a grid below it, left-aligned.
                // Otherwise the Message setter places it later, a full grid below.
                if (sprite_message != null)
                {
                    this.sprite_button_left.Top = sprite_message.Bottom + MenuMovie.GridSize / 2;
                    this.sprite_button_left.Left = sprite_message.Left;
                }

                // Registering as observer routes pointer events on the button to pointerEvent.
                this.sprite_button_left.observer = this;
            }
        }


        public String RightButton
        {
            get
            {
                return this.text_button_right;
            }
            set
            {
                /* remove, if there was an old button */
                if (sprite_button_right != null)
                {
                    this.sprite_button_right.kill();
                }
                this.text_button_right = value;
                if (this.text_button_right == "")
                {
                    return;
                }
                this.sprite_button_right = movie.createTextMessage((Scene) this, MenuMovie.LabelSoftkeys ? "} " + this.text_button_right : this.text_button_right, (short)ID_RIGHT, 0);

                // Mirrors the left button, but aligns to the message's right edge.
                if (this.sprite_message != null)
                {
                    this.sprite_button_right.Top = this.sprite_message.Bottom + MenuMovie.GridSize/2;
                    this.sprite_button_right.Right = this.sprite_message.Right;
                }

                this.sprite_button_right.observer = this;
            }
        }


        public String Message
        {
            get
            {
                return this.text_message;
            }
            set
            {
                /* remove, if there was an old message */
                if (this.sprite_message != null)
                {
                    this.sprite_message.kill();
                }
                this.text_message = value;
                if (this.text_message == "")
                {
                    return;
                }
                // Message ID 0 matches neither button in pointerEvent, so releases on the message
                // text are ignored.
                this.sprite_message = movie.createTextMessage((Scene)this, this.text_message, (short)0, 0);

                // Buttons created before the message are moved a full grid below it, while buttons
                // set after the message use half a grid.
                if (this.sprite_button_left != null)
                {
                    this.sprite_button_left.Top = this.sprite_message.Bottom + MenuMovie.GridSize;
                    this.sprite_button_left.Left = this.sprite_message.Left;
                }

                if (this.sprite_button_right != null)
                {
                    this.sprite_button_right.Top = this.sprite_message.Bottom + MenuMovie.GridSize;
                    this.sprite_button_right.Right = this.sprite_message.Right;
                }
            }
        }


        /* ---------------------------------------------------------------------------------
         * Kill
         * ---------------------------------------------------------------------------------
         */
        public override void kill()
        {
            // Unsubscribing here covers the pointer path, which kills the dialog without going
            // through Fade. Removing a handler that was already removed leaves the delegate list
            // unchanged.
            base.kill();
            movie.KeyUpDelegates = (Movie.KeyEventDelegate)System.Delegate.Remove(movie.KeyUpDelegates, new Movie.KeyEventDelegate(this.keyUp));
            movie.KeyDownDelegates = (Movie.KeyEventDelegate)System.Delegate.Remove(movie.KeyDownDelegates, new Movie.KeyEventDelegate(this.keyDown));
        }


        public void spriteDied(Sprite sprite)
        {
        }


        /* ---------------------------------------------------------------------------------
         * Not implemented
         * ---------------------------------------------------------------------------------
         */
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


        public void timerEvent(Sprite sprite, int id)
        {
        }


        /**
     * Called if the Pointer has entered/left/dragged/released over a sprite
     *
     * @param    sprite   sprite that the event occured on
     * @param    pe       pointer event (enter/left/dragged/released)
     * @param    event_type    additional event information (e.g. from which direction the sprite was entered)
     * @return   true if event has been handled, false if event has to be distributed to other observers
     */
        public bool pointerEvent(Sprite sprite, PointerEvent pe, int event_type, int x, int y)
        {
            // Compares pe.EventType with POINTER_RELEASE, not the event_type parameter; every
            // other event type falls through.
            switch (pe.EventType)
            {
                case POINTER_RELEASE:
                    switch (sprite.ID)
                    {
                        case ID_LEFT:
                            // The callback runs at once, with no fade or halo, and the dialog
                            // closes only if it returns true.
                            if (ActionLeft())
                            {
                                this.kill();
                            }
                            break;
                        case ID_RIGHT:
                            if (ActionRight())
                            {
                                this.kill();
                            }
                            break;
                    }
                    break;
            }

            // Always returns false, so by the contract above the event is still handed on to other
            // observers.
            return false;
        }

    }

}
