/*
 * Abstract base for full-screen in-game dialogs that are centred on the screen's origin. It builds
 * two button sprites backed by their own off-screen images and paints each one as a striped box
 * with a label. Taps on the buttons become keyPressed calls with action codes 9 and 11, which
 * subclasses implement. A subclass sets dialog_button_width and dialog_button_height, then calls
 * InitButtons, then RenderDialogButtons.
 */
using com.alremex.meat;
using com.alremex.meat.gameutil;
using com.alremex.generic;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace com.alremex.jbj
{
    public abstract class InGameDialog : Scene, SpriteObserver
    {
        protected Image image_upgrade_button;
        protected Image image_cancel_button;
        protected Image image_dialog_text;
        protected Graphics graphics_upgrade_button;
        protected Graphics graphics_cancel_button;
        protected Graphics graphics_dialog_text;
        protected Sprite sprite_upgrade_button;
        protected Sprite sprite_cancel_button;
        protected GraphicalFont font_text;
        protected DrawableGraphicalText dtext_info;
        protected Sprite sprite_info_text;
        protected ParagraphFormat format_text;
        public const int info_text_height = 6;

        const byte ID_BUTTON_YES = 1;
        const byte ID_BUTTON_NO = 2;

        /// <summary>
        /// The base rectangle starts at minus half the game size, so a child at loc 0,0 sits at the
        /// screen's centre.
        /// </summary>
        public InGameDialog()
            : base(0 - MenuMovie.GameWidth / 2, 0 - MenuMovie.GameHeight / 2, MenuMovie.GameWidth, MenuMovie.GameHeight)
        {
            this.ClipShape = null;
        }

        protected virtual void InitButtons()
        {
            font_text = JBJGame.Game.movie.GraphicalFontDefault;
            format_text = new ParagraphFormat(font_text.DefaultSpacing,0,0,180);
            // The text "xxx" is replaced before each draw in RenderDialogButtons.
            dtext_info = new DrawableGraphicalText(
                font_text,
                format_text,
                "xxx",
                null);
            sprite_info_text = new Sprite(
                new Actor(dtext_info)); 

            // The images take the button size at call time, so subclasses must set
            // dialog_button_width and dialog_button_height before calling InitButtons.
            image_upgrade_button = Movie.CreateImage (dialog_button_width, dialog_button_height);
            image_cancel_button = Movie.CreateImage (dialog_button_width, dialog_button_height);
            graphics_upgrade_button = image_upgrade_button.Graphics;
            graphics_cancel_button = image_cancel_button.Graphics;

            sprite_upgrade_button = new Sprite(new Actor(image_upgrade_button));
            sprite_upgrade_button.Actor.Scale = JBJGame.SRC_GRAPHICS_SCALE;
            // The IDs let pointerEvent tell the buttons apart, and observer = this routes their
            // pointer events to this dialog.
            sprite_upgrade_button.ID = ID_BUTTON_YES;
            sprite_upgrade_button.observer = this;

            sprite_cancel_button = new Sprite (new Actor (image_cancel_button));
            sprite_cancel_button.Actor.Scale = JBJGame.SRC_GRAPHICS_SCALE;
            sprite_cancel_button.ID = ID_BUTTON_NO;
            sprite_cancel_button.observer = this;

            this.addSprite (sprite_upgrade_button);
            this.addSprite (sprite_cancel_button);
        }

        /// <summary>
        /// Draws into each button image between BeginRendering and EndRendering. The single
        /// dtext_info and sprite_info_text are shared by both labels, so each label is set and
        /// drawn in turn.
        /// </summary>
        protected void RenderDialogButtons (string yes, string no)
        {
            graphics_upgrade_button.BeginRendering();
            RenderInfoBox(graphics_upgrade_button,0,0);
            dtext_info.Text = "} "+yes;
            sprite_info_text.Left = 0;
            // The label's vertical position is half the button height plus 3, e.g. 12/2 + 3 = 9.
            sprite_info_text.loc[Scene.Y] = (dialog_button_height/2);
            sprite_info_text.loc[Scene.Y] += 3;
            sprite_info_text.draw(0, 0, graphics_upgrade_button);
            graphics_upgrade_button.EndRendering();
            
            graphics_cancel_button.BeginRendering();
            RenderInfoBox(graphics_cancel_button,0,0);
            dtext_info.Text = "{ "+no;
            sprite_info_text.Left = 0;
            sprite_info_text.loc[Scene.Y] = (dialog_button_height/2);
            sprite_info_text.loc[Scene.Y] += 3;
            sprite_info_text.draw(0, 0, graphics_cancel_button);
            graphics_cancel_button.EndRendering(); 
        }

        /// <summary>
        /// These are the defaults in unscaled pixels; the actor scale enlarges them on screen.
        /// </summary>
        protected int dialog_button_width = 64;
        protected int dialog_button_height = 12;

        protected void RenderInfoBox(Graphics graphics, int x, int y)
        {
            RenderInfoBox(graphics, x, y, dialog_button_width, dialog_button_height);
        }

        /// <summary>
        /// Fills the box with palette[0], draws palette[1] lines on every other row starting at row
        /// 0 (rows 0, 2 … 10 for height 12, six lines), then outlines the box in color_light.
        /// </summary>
        protected void RenderInfoBox(Graphics graphics, int x, int y, int button_width, int button_height)
        {
            graphics.Color = JBJGame.palette[0];
            graphics.FillRect(x, y, button_width, button_height);
            graphics.Color = JBJGame.palette[1];
            for (int i = 0 ; i < button_height; i+=2)
            {
                graphics.DrawLine(x, y+i, x + button_width, y+i);
            }
            graphics.Color = JBJGame.color_light;
            graphics.DrawRect(x, y, button_width, button_height);
        }

        /// <summary>
        /// Receives the game action codes that pointerEvent produces: 9 for the yes button, 11 for
        /// the no button.
        /// </summary>
        public abstract void keyPressed (int k);
        #region SpriteObserver

        #region Not Implemented

        public void spriteDied(Sprite sprite) { }

        public void spriteChangedActor(Sprite sprite, Actor actor) { }

        public bool update(Sprite sprite) { return true; }

        public bool doCollisionDetection(Sprite sprite) { return true; }

        public bool motionEvent(Sprite sprite, com.alremex.meat.motion.Motion motion, Actions action) { return true; }

        public void timerEvent(Sprite sprite, int id) { }

        #endregion

        /// <summary>
        /// Acts only when pe.EventType is 4; the event_type parameter is not checked. Returns true
        /// when a button press was forwarded and false otherwise.
        /// </summary>
        public bool pointerEvent (Sprite sprite, PointerEvent pe, int event_type, int x, int y)
        {
            if (pe.EventType == 4)
            {
                switch (sprite.ID)
                {
                    case ID_BUTTON_YES:
                        keyPressed(9);
                        return true;
                    case ID_BUTTON_NO:
                        keyPressed(11);
                        return true;
                }
            }
            return false;
        }

        #endregion
    }
}
