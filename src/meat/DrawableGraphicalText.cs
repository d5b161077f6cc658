/*
 * Lays out and draws one string in a GraphicalFont, keeping the inherited rect as its box around
 * the anchor passed to draw. The constructor and the Text and Font setters all end in
 * calculateBounds, so rect follows the current text and format. The inherited background fill
 * happens only with padding, because the base constructor leaves init false and only the padded
 * branch of calculateBounds sets it.
 */
using System;
using com.alremex.meat.gameutil;
using com.alremex.meat.java;

namespace com.alremex.meat
{
    public class DrawableGraphicalText : DrawableRect
    {

        public const char ARROW_DOWN = '§';
        public const char ARROW_UP = '¢';
        public const char ARROW_RIGHT = '•';
        public const char ARROW_LEFT = '€';


        private string text;
        private GraphicalFont font;
        private ParagraphFormat format;

        private int[] padding;

        /// <summary>
        /// padding is read as left, top, right, bottom; null means no background box and no text
        /// inset.
        /// </summary>
        public DrawableGraphicalText(GraphicalFont font, ParagraphFormat format, string text, int[] padding = null)
        {
            this.text = text;
            this.format = format;
            this.font = font.duplicate();
            this.padding = padding;
            
            // A null string is shown as the literal text "null".
            if (this.text == null)
                this.text = "null";

            // A font without uppercase gets lowercased text; otherwise a font without lowercase
            // gets uppercased text.
            if (!font.uppercaseSupported())
                this.text = this.text.ToLower();
            else if (!font.lowercaseSupported())
                this.text = this.text.ToUpper();

            calculateBounds();
        }

        private void calculateBounds()
        {
            // Get FONT (NOT FORMAT) ascent and descent (The format may have made the ascentScaled and descentScaled larger, and thus not be the Font's measurement)
            int ascent = font.Ascent;
            int descent = font.Descent;

            // Size is measured with the format; the switches below only place the box around the
            // anchor at (0,0).
            rect[2] = font.getWidth(text, format);
            rect[3] = font.getHeight(text, format);
            // Case 0 starts the box at the anchor, case 1 ends it there, and case 2 centres it:
            // width 80 gives x 0, -80 or -40.
            switch (format.HAlignment)
            {
                case 0:
                    rect[0] = 0;
                    break;
                case 1:
                    rect[0] = 0 - rect[2];
                    break;
                case 2:
                    rect[0] = (0 - rect.IntWidth) / 2;
                    break;
            }

            // With ascent 12 and descent 4, case 32 gives y 0, case 16 gives -16, case 0 gives -12
            // and case 48 gives -8.
            switch (format.TextAlignment)
            {
                case 32:
                    rect[1] = 0;
                    break;
                case 16:
                    rect[1] = 0 - (ascent + descent);
                    break;
                case 0:
                    rect[1] = 0 - ascent;
                    break;
                case 48:
                    rect[1] = 0 - (ascent + descent) / 2;
                    break;
            }

            // Case 4 raises the box by its full measured height, and case 8 raises it by half of
            // that.
            switch (format.VAlignment)
            {
                case 4:
                    rect[1] -= rect[3];
                    break;
                case 8:
                    rect[1] -= (int)(rect[3] / 2);
                    break;
                case 0:
                    break;
            }

            // Rect (0,-12,80,16) with padding 2,3,4,5 becomes (-2,-15,86,24).
            if (padding != null && color != null) // This means the background should be drawn; expand bounding box
            {
                rect[0] -= padding[0];
                rect[2] += (padding[2] + padding[0]);

                rect[1] -= padding[1];
                rect[3] += (padding[3] + padding[1]);

                init = true;
            }

        }

        /// <summary>Gets / Sets Text</summary>
        /// <returns>The current text being displayed</returns>
        public virtual string Text
        {
            get
            {
                return text;
            }
            // Applies the same case folding as the constructor, then measures again.
            set
            {
                this.text = value;
                if (!font.uppercaseSupported())
                    this.text = this.text.ToLower();
                else if (!font.lowercaseSupported())
                    this.text = this.text.ToUpper();
                calculateBounds();
            }
        }


        /// <summary>Sets the font</summary>
        public virtual GraphicalFont Font
        {
            set
            {
                font = value;
                calculateBounds();
            }
        }


        /// <summary>Gets a Vector of Lines</summary>
        /// <returns>A Vector of DrawableText(s) representing all lines, or null if this is not represented as an array of lines</returns>
        public Vector Lines
        {
            get
            {
                return font.Lines;
            }
        }


        public virtual Image ToImage()
        {
            Sprite sprite = new Sprite(new Actor(this));

            int w = (int)sprite.Bounds[2];

            Image image = Movie.CreateImage((int)sprite.Bounds[2], (int)sprite.Bounds[3], 0);

            Graphics g = image.Graphics;
            // Without a padded background the image starts fully transparent.
            if (color == null || padding == null)
            {
                g.SetColor(MEATColor.Transparent);
                g.Clear();
            }
            else
            {
                g.SetColor(Color);
                g.Clear();
            }

            // Puts the box's left edge at x 0: a right-aligned box of width 100 starts at -100, so
            // loc 100 moves it to 0.
            switch (format.HAlignment)
            {
                case 0:
                    sprite.loc[0] = 0;
                    break;
                case 1:
                    sprite.loc[0] = w;
                    break;
                case 2:
                    sprite.loc[0] = w / 2;
                    break;
            }

            sprite.Top = 0;

            g.BeginRendering();
            sprite.draw(0, 0, g);
            g.EndRendering();

            return image;
        }


        /// <summary>
        /// Left-aligned text is moved padding[0] to the right of loch, and right-aligned text
        /// padding[2] to the left of it; centred text stays at loch.
        /// </summary>
        public override bool draw(Graphics g, float loch, float locv)
        {
            if (padding != null)
            {
                if (filled)
                    base.draw(g, loch, locv);


                switch (format.HAlignment)
                {
                    case 0:
                        font.drawString(g, text, loch + padding[0], locv, format);
                        break;
                    case 1:
                        font.drawString(g, text, loch - padding[2], locv, format);
                        break;
                    case 2:
                        font.drawString(g, text, loch, locv, format);
                        break;
                }
            }
            else
                font.drawString(g, text, loch, locv, format);

            return true;
        }


        /// <summary>
        /// Returns the live rect, so changes made by callers alter this object's layout.
        /// </summary>
        public override MEATRectangle Bounds
        {
            get
            {
                return rect;
            }
        }

        public float Scale
        {
            get;
            set;
        }
    }
}
