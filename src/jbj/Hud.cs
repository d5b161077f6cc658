/*
 * Draws the in-game status bar as two small off-screen panels that are scaled up and pinned to the
 * screen's left and right edges, with a Scanner sprite placed between them. Each panel has its own
 * Scene of digit counters, icons and text, which is redrawn into an 88x26 image only when
 * something on it changes. Game code sets the Ammo, Lives, Rockets, Score and Cash properties, and
 * update() moves the shown counters toward those targets a step per call, then re-renders just the
 * panel that changed. UpdateLevel and UpdateWeapon change panel text directly and redraw at once.
 */
using System;
using com.alremex.generic;
using com.alremex.meat;
using com.alremex.meat.gameutil;
using com.alremex.meat.particles;
using Keys = Microsoft.Xna.Framework.Input.Keys;

namespace com.alremex.jbj
{
    public class Hud : Scene
    {
        private Scanner scanner;
        /// <summary>
        /// Layout scenes that are never added to this Hud; they are only drawn into image_left and
        /// image_right, and the scaled actors of those images are what appears on screen.
        /// </summary>
        private Scene scene_left, scene_right;
        private Sprite sprite_left, sprite_right;
        private Sprite sprite_dtext_cash, sprite_dtext_level, sprite_dtext_weapon;
        private Sprite sprite_lives_icon, sprite_ammo_icon, sprite_rocket_icon, sprite_cash_icon;
        private Image image_left, image_right;
        private Graphics graphics_left, graphics_right;
        private Actor actor_left, actor_right;
        private Actor actor_floating_plus, actor_small_digits, actor_floating_digits, actor_big_digits;
        private Actor actor_lives_icon, actor_ammo_icon, actor_rocket_icon, actor_cash_icon;
        private Digits digits_score, digits_lives, digits_rocket, digits_ammo, digits_cash;
        private DrawableGraphicalText dtext_cash, dtext_level, dtext_weapon;
        /// <summary>
        /// Targets set by game code; the matching Digits counters catch up in update(), so a change
        /// shows as a rolling count rather than a jump.
        /// </summary>
        public int Ammo{get; set;}
        public int Lives { get; set; }
        public int Rockets { get; set; }
        public int Score { get; set; }
        public int Cash { get; set; }
        public Actor FloatingDigits { get { return actor_floating_digits; } }
        public Actor Plus { get { return actor_floating_plus; } }
        int counter;
        /// <summary>
        /// Shared by every Hud and loaded only by the first one built.
        /// </summary>
        static GraphicalFont font;

        public Hud()
        {
            BgColor = JBJGame.palette[1];
            // Must run first: every Digits and icon sprite below is built from the actors it
            // slices.
            InitActors();
            scene_left = new Scene();
            scene_right = new Scene();
            digits_score = new Digits(8, actor_big_digits);
            digits_score.DisplayMode = 0;
            digits_score.Top = 2;
            digits_score.Left = 2;
            scene_left.addSprite(digits_score);
            sprite_lives_icon = new Sprite(actor_lives_icon);
            sprite_lives_icon.Top = 2;
            sprite_lives_icon.Left = 5;
            scene_right.addSprite(sprite_lives_icon);
            digits_lives = new Digits(1, actor_big_digits);
            digits_lives.DisplayMode = 0;
            digits_lives.Top = 2;
            digits_lives.Left = 15;
            // These start values hold only until the first update(), which steps or replaces any
            // that differ from Lives, Rockets or Ammo; those properties start at zero unless set
            // first.
            digits_lives.Display = 5;
            scene_right.addSprite(digits_lives);
            sprite_ammo_icon = new Sprite(actor_ammo_icon);
            sprite_ammo_icon.Top = 2;
            sprite_ammo_icon.Left = 28;
            scene_right.addSprite(sprite_ammo_icon);
            digits_ammo = new Digits(3, actor_big_digits);
            digits_ammo.DisplayMode = 0;
            digits_ammo.Top = 2;
            digits_ammo.Left = 36;
            digits_ammo.Display = 99;
            digits_ammo.Spacing = -1;
            scene_right.addSprite(digits_ammo);
            sprite_rocket_icon = new Sprite(actor_rocket_icon);
            sprite_rocket_icon.Top = 2;
            sprite_rocket_icon.Left = 66;
            scene_right.addSprite(sprite_rocket_icon);
            digits_rocket = new Digits(1, actor_big_digits);
            digits_rocket.DisplayMode = 0;
            digits_rocket.Top = 2;
            digits_rocket.Left = 76;
            digits_rocket.Display = 99;
            scene_right.addSprite(digits_rocket);
            if (font == null)
            {
                font = new GraphicalFont("/04b24.gfnt");
            }

            ParagraphFormat format = new ParagraphFormat(-1, 0, 1, int.MaxValue);
            ParagraphFormat format2 = new ParagraphFormat(-1, 0, 0, int.MaxValue);

            dtext_cash = new DrawableGraphicalText(font, format2, "cash:", null);
            dtext_level = new DrawableGraphicalText(font, format, "level:01-01", null);
            dtext_weapon = new DrawableGraphicalText(font, format2, "rocket board", null);
            sprite_dtext_level = new Sprite(new Actor(dtext_level));
            sprite_dtext_level.Top = 17;
            // Right-aligned at x 82, so the level text ends inside the 88-pixel panel whatever its
            // length.
            sprite_dtext_level.Right = 82;
            scene_left.addSprite(sprite_dtext_level);
            sprite_cash_icon = new Sprite(actor_cash_icon);
            sprite_cash_icon.Top = 17;
            sprite_cash_icon.Left = 2;
            scene_left.addSprite(sprite_cash_icon);
            digits_cash = new Digits(8, actor_small_digits);
            digits_cash.DisplayMode = 1;
            digits_cash.Top = 17;
            // Starts where the cash icon ends, so the icon's Left must already be set.
            digits_cash.Left = sprite_cash_icon.Right;
            digits_cash.Spacing = -1;
            scene_left.addSprite(digits_cash);
            sprite_dtext_weapon = new Sprite(new Actor(dtext_weapon));
            sprite_dtext_weapon.Top = 17;
            sprite_dtext_weapon.Left = 5;
            scene_right.addSprite(sprite_dtext_weapon);

            // Both panels are 88x26 source pixels; RenderBackground relies on this, using
            // image_left's width and a fixed height of 26 for either panel.
            image_left = Movie.CreateImage(88, 26, 0);
            image_right = Movie.CreateImage(88, 26, 0);
            graphics_left = image_left.Graphics;
            graphics_left.TextureFiltering = false;
            graphics_right = image_right.Graphics;
            graphics_right.TextureFiltering = false;
            actor_left = new Actor(image_left);
            // Panels are built at source resolution and scaled as a whole, which is why the digit
            // and icon actors placed in them are left unscaled.
            actor_left.Scale = JBJGame.SRC_GRAPHICS_SCALE;
            sprite_left = new Sprite(actor_left);
            sprite_left.Left = 0;
            sprite_left.Top = 0;
            addSprite(sprite_left);

            actor_right = new Actor(image_right);
            actor_right.Scale = JBJGame.SRC_GRAPHICS_SCALE;
            sprite_right = new Sprite(actor_right);
            // Pinned by its right edge to the screen width, so the right panel sits against the
            // right side at any width.
            sprite_right.Right = MenuMovie.GameWidth;
            sprite_right.Top = 0;
            addSprite(sprite_right);

            
            // Fills both images once, now that their Graphics exist and all panel sprites are
            // added; later redraws happen only on change.
            RenderLeftScene();
            RenderRightScene();
            scanner = new Scanner(MenuMovie.GameWidth - 167 * JBJGame.SRC_GRAPHICS_SCALE, JBJGame.SRC_GRAPHICS_SCALE * 22);
            scanner.Top = JBJGame.SRC_GRAPHICS_SCALE * 2;
            scanner.Left = JBJGame.SRC_GRAPHICS_SCALE * 83;
            addSprite(scanner);
            // Sets only the target; the shown cash rolls toward the game's stored cash through
            // update() rather than jumping to it.
            Cash = JBJGame.Game.Cash;
        }

        /// <summary>
        /// Redraws the whole left panel: background first, then every sprite in scene_left on top,
        /// all between BeginRendering and EndRendering.
        /// </summary>
        private void RenderLeftScene()
        {
            graphics_left.BeginRendering();
            RenderBackground(graphics_left);
            scene_left.draw(0, 0, graphics_left);
            graphics_left.EndRendering();
        }
        private void RenderRightScene()
        {
            graphics_right.BeginRendering();
            RenderBackground(graphics_right);
            scene_right.draw(0, 0, graphics_right);
            graphics_right.EndRendering();
        }

        /// <summary>
        /// Paints the shared panel look: a mid-dark fill, dark lines on every odd row from 1 to 25
        /// for a striped effect, and a mid-colour border along the top, bottom and both sides.
        /// </summary>
        private void RenderBackground(Graphics g)
        {
            g.SetColor(JBJGame.color_mid_dark);
            g.FillRect(0,0,image_left.Width, 26);
            g.SetColor(JBJGame.color_dark);
            for (int i = 1; i < 26; i+=2)
            {
                g.DrawLine(0, i, image_left.Width, i);
            }
            g.SetColor(JBJGame.color_mid);
            g.DrawLine(0, 0, image_left.Width, 0);
            g.DrawLine(image_left.Width, 0, image_left.Width, 26);
            g.DrawLine(0, 25, image_left.Width, 25);
            g.DrawLine(1, 0, 1, 26);
        }

        /// <summary>
        /// Cuts every HUD graphic from one sheet, with the cells side by side along x: the ten
        /// 10-pixel big digits end at 100, where the 11-pixel lives icon starts, and the ammo icon
        /// then starts at 111. The two floating actors get the source scale because they are handed
        /// out through FloatingDigits and Plus and drawn directly, not into a panel image.
        /// </summary>
        private void InitActors()
        {
            Image actorImage = Movie.CreateImage("18px/hud.png", false);
            actor_big_digits = new Actor(actorImage, 0, 0, 10, 15, 10);
            actor_lives_icon = new Actor(actorImage, 100, 0, 11, 15, 1);
            actor_ammo_icon = new Actor(actorImage, 111, 0, 9, 15, 1);
            actor_small_digits = new Actor(actorImage, 130, 0, 5, 7, 10, Directions.Horizontal, 5);
            actor_floating_digits = new Actor(actorImage, 162, 0, 5, 7, 10, Directions.Horizontal, 5);
            actor_floating_digits.Scale = JBJGame.SRC_GRAPHICS_SCALE;
            actor_rocket_icon = new Actor(actorImage, 120, 0, 10, 15, 1);
            actor_cash_icon = new Actor(actorImage, 155, 0, 7, 7, 1);
            actor_floating_plus = new Actor(actorImage, 155, 7, 5, 7, 1);
            actor_floating_plus.Scale = JBJGame.SRC_GRAPHICS_SCALE;
        }

        /// <summary>
        /// Level row and column are stored zero-based, so row 0, column 4 shows as level:01-05, in
        /// the same two-digit form as the starting text. Only the left panel holds this text, so
        /// only it is redrawn.
        /// </summary>
        public void UpdateLevel()
        {
            string curRow = Movie.intToString((JBJGame.Game.LevelRow + 1), 2);
            string curCol = Movie.intToString((JBJGame.Game.LevelCol + 1), 2);
            dtext_level.Text = "level:" + curRow + "-" + curCol;
            RenderLeftScene();
        }

        public Scanner Scanner
        {
            get
            {
                return scanner;
            }
        }


        public Weapon Weapon
        {
            get;
            private set;
        }


        /// <summary>
        /// Runs once per tick. Lives and Rockets jump straight to their targets; Score, Cash and
        /// Ammo move toward theirs by a step whose size depends on the remaining gap. Flags record
        /// which panel changed, so each panel is re-rendered at most once per call and not at all
        /// when nothing moved.
        /// </summary>
        public override bool update()
        {
            bool updateLeft = false;
            bool updateRight = false;

            if (Lives != digits_lives.Display)
            {
                digits_lives.Display = Lives;
                updateRight = true;
            }
            if (Rockets != digits_rocket.Display)
            {
                digits_rocket.Display = Rockets;
                updateRight = true;
            }

            // Score only counts upward: when Score is at or below the shown value, nothing
            // changes. Going from 0 to 7230, three +1000 steps reach 3000, +100 steps reach 6800,
            // +10 steps reach 7180, and +1 steps cover the last 50.
            int diff = Score - digits_score.Display;

            if (diff > 0)
            {
                if (diff > 5000)
                {
                    digits_score.Display += 1000;
                }
                else if (diff > 500)
                {
                    digits_score.Display += 100;
                }
                else if (diff > 50)
                {
                    digits_score.Display += 10;
                }
                else
                {
                    digits_score.Display += 1;
                }
                if (digits_score.Display > Score)
                {
                    digits_score.Display = Score;
                }
                updateLeft = true;
            }

            // Cash counts both ways, using the same 1000/100/10/1 thresholds mirrored for a
            // negative gap.
            diff = Cash - digits_cash.Display;

            if (diff > 0)
            {
                if (diff > 5000)
                {
                    digits_cash.Display += 1000;
                }
                else if (diff > 500)
                {
                    digits_cash.Display += 100;
                }
                else if (diff > 50)
                {
                    digits_cash.Display += 10;
                }
                else
                {
                    digits_cash.Display += 1;
                }
                if (digits_cash.Display > Cash)
                {
                    digits_cash.Display = Cash;
                }
                updateLeft = true;
            }
            else if (diff < 0)
            {
                if (diff < -5000)
                {
                    digits_cash.Display -= 1000;
                }
                else if (diff < -500)
                {
                    digits_cash.Display -= 100;
                }
                else if (diff < -50)
                {
                    digits_cash.Display -= 10;
                }
                else
                {
                    digits_cash.Display -= 1;
                }
                if (digits_cash.Display < Cash)
                {
                    digits_cash.Display = Cash;
                }
                updateLeft = true;
            }

            // The size thresholds test only a positive gap, so a rising Ammo uses the large steps,
            // while a falling one always takes the last branch and drops by one per call.
            diff = Ammo - digits_ammo.Display;
            if (Math.Abs(diff) > 0 )
            {
                if ( diff > 5000)
                {
                    digits_ammo.Display += diff > 0 ? 1000 : -1000;
                }
                else if (diff > 500)
                {
                    digits_ammo.Display += diff > 0 ? 100 : -100;
                }
                else if (diff > 50)
                {
                    digits_ammo.Display += diff > 0 ? 10 : -10;
                }
                else
                {
                    digits_ammo.Display += diff > 0 ? 1 : -1;
                }
                if ((diff > 0 && digits_ammo.Display > Ammo) ||
                    (diff < 0 && digits_ammo.Display < Ammo) )
                {
                    digits_ammo.Display = Ammo;
                }
                updateRight = true;
            }

            if (updateLeft)
            {
                RenderLeftScene();
            }
            if (updateRight)
            {
                RenderRightScene();
            }
            return base.update();
        }


        /// <summary>
        /// Shows the weapon's name with its level as a 1-based suffix, so level 0 shows as name+1.
        /// An Ammo of int.MaxValue hides the ammo icon and counter; any other value sets both the
        /// target and the shown count at once, so switching weapons does not roll the counter. The
        /// right panel holds all of this and is redrawn before returning.
        /// </summary>
        public void UpdateWeapon(Weapon weapon)
        {

            this.Weapon = weapon;
            dtext_weapon.Text = weapon.Name + "+" + (weapon.Level + 1);
            if (weapon.Ammo == int.MaxValue)
            {
                sprite_ammo_icon.hide();
                digits_ammo.hide();
            }
            else
            {
                Ammo = weapon.Ammo;
                digits_ammo.Display = weapon.Ammo;
                sprite_ammo_icon.show();
                digits_ammo.show();
            }

            RenderRightScene();
        }
    }
}
