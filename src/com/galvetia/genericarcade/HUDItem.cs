/*
 * Builds a HUD entry that pairs a label sprite with a text sprite showing a number, both in one
 * shared static font. initFont loads that font lazily, first from MenuMovie.HudFontTilesetPath and
 * otherwise from the movie's default font, and recomputes TEXT_OFFSET with it. The static format
 * initializer already calls initFont during type initialization. Every public constructor chains
 * into the Sprite constructor, which draws a zero, places the label to the left of the digits and
 * shifts text sprites down by TEXT_OFFSET. Value later rewrites the digits text using the same
 * delimiter and width rules.
 */
using System;
using com.alremex.meat.gameutil;
using com.alremex.meat;
using com.alremex.generic;

namespace com.galvetia.genericarcade
{
    public class HUDItem : Scene
    {
        string delimiter;
        Sprite sprite_label;
        Sprite sprite_digits;
        DrawableGraphicalText text_digits;
        int n_digits;
        private static GraphicalFont font = null;
        public static ParagraphFormat format = new ParagraphFormat(initFont().DefaultSpacing, 3, 56, Movie.width);
        /// <summary>
        /// Has no initializer, so the value initFont sets while format is being initialized is not
        /// overwritten afterwards.
        /// </summary>
        public static int TEXT_OFFSET;

        public static GraphicalFont initFont()
        {
            if (font != null)
            {
                return font;
            }

            // Any exception from loading the tileset font is swallowed and the default font is
            // used instead, just as for an empty path.
            try
            {
                if (MenuMovie.HudFontTilesetPath.Length > 0)
                {
                    font = new GraphicalFont(MenuMovie.HudFontTilesetPath);
                    TEXT_OFFSET = (font.Ascent + font.Descent) / 2;
                    return font;
                }
            }
            catch (Exception)
            {
            }

            font = ((MenuMovie)Movie.movie).GraphicalFontDefault;

            TEXT_OFFSET = (font.Ascent + font.Descent) / 2;
            return font;
        }
        public static GraphicalFont Font
        {
            get { return initFont(); }
            // Replacing the font updates TEXT_OFFSET but not format, whose spacing came from the
            // font in use at type initialization.
            set { font = value; TEXT_OFFSET = (font.Ascent + font.Descent) / 2; }
        }

        public static ParagraphFormat Format
        {
            set { format = value; }
        }
        public HUDItem(string name, int n_digits)
            : this(new Actor(new DrawableGraphicalText(initFont(), format, name, null)), ":", n_digits, 0)
        {

        }
        public HUDItem(Actor actor, int n_digits) : this(actor, n_digits, 0)
        {

        }
        public HUDItem(Actor actor, int n_digits, int spacing)
            : this(new Sprite(actor), null, n_digits, spacing)
        {

        }
        public HUDItem(Actor actor, string delimiter, int n_digits, int spacing)
            : this(new Sprite(actor), delimiter, n_digits, spacing)
        {

        }
        public HUDItem(Sprite sprite_label, string delimiter, int n_digits, int spacing)
        {
            if (font == null)
            {
                initFont();
            }

            this.n_digits = n_digits;
            this.sprite_label = sprite_label;
            this.delimiter = delimiter;

            string text;

            // With n_digits above zero the number goes through Movie.intToString with that width.
            // Otherwise a plain zero is shown, so the delimiter ":" gives ":0".
            if (n_digits > 0)
            {
                if (delimiter == null)
                {
                    text = Movie.intToString(0, n_digits);
                }
                else
                {
                    text = delimiter + Movie.intToString(0, n_digits);
                }
            }
            else
            {
                if (delimiter == null)
                {
                    text = "0";
                }
                else
                {
                    text = delimiter + "0";
                }
            }

            text_digits = new DrawableGraphicalText(font, format, text, null);
            sprite_digits = new Sprite(new Actor(text_digits));

            this.addSprite(sprite_digits);

            // Places the label so its right edge is spacing units left of the digits. For example,
            // digits Left 100 with spacing 4 gives label Right 96.
            sprite_label.Right = sprite_digits.Left - spacing;

            // Only a text label gets the vertical TEXT_OFFSET shift; the digits are always text
            // and are always shifted.
            if (sprite_label.Actor.getFrame(0) is DrawableGraphicalText)
            {
                sprite_label.loc[1] += TEXT_OFFSET;
            }
            sprite_digits.loc[1] += TEXT_OFFSET;

            this.addSprite(sprite_label);


        }

        public virtual int Value
        {
            set
            {
                // Uses the same formatting as construction. With n_digits zero or less and the
                // delimiter ":", a value of 42 becomes ":42".
                if (n_digits > 0)
                {
                    if (delimiter == null)
                    {
                        this.text_digits.Text = Movie.intToString(value, n_digits);
                    }
                    else
                    {
                        this.text_digits.Text = delimiter + Movie.intToString(value, n_digits);
                    }
                }
                else
                {
                    if (delimiter == null)
                    {
                        this.text_digits.Text = Convert.ToString(value);
                    }
                    else
                    {
                        this.text_digits.Text = delimiter + Convert.ToString(value);
                    }
                }
            }
        }

        public virtual Actor Label
        {
            set
            {
                sprite_label.Actor = value;
                // Realigns the new label flush against the digits, without the spacing gap given
                // at construction.
                sprite_label.Right = sprite_digits.Left;
            }
        }
    }
}
