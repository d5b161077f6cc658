/*
 * Holds a block of text whose bounds calculateShifts recomputes after every change to text,
 * alignment, leading or padding. calculateShifts also calls wrap with the stored wrapWidth, which
 * does nothing until wrap has been called with a positive width other than int.MaxValue. After
 * that, each change rebuilds lines, a Vector of child DrawableText objects with one child per
 * line. draw fills the background over bounds and then has each child draw at the same location,
 * and the Color setter passes its value down to the children.
 */
using System;
using System.Text;
using com.alremex.meat.java;


namespace com.alremex.meat
{
    public class DrawableText : Drawable
    {
        private int m_width;
        private int vShift;

        // Width in pixels before splitting up a line to previous lines

        /// <summary>Whether or not to force an extremely long string that doesn't have spaces in it to wrap</summary>
        public static bool force_wrap = false;
        /// <summary>
        /// These defaults are read by the field initialisers below, so changing them affects only
        /// objects created afterwards.
        /// </summary>
        public static MEATColor default_color = MEATColor.White;
        public static int[] default_padding = new int[4]; // all 0 by default
        public static int default_alignment = CENTERED;
        public static int default_leading = 0;

        /// <summary>The Graphics instance to draw this DrawableText with</summary>
        private static Graphics graphics;

        private string text = null;
        /// <summary>
        /// Stays int.MaxValue, which wrap ignores, until wrap is given a usable width;
        /// calculateShifts passes it back to wrap on every change.
        /// </summary>
        private int wrapWidth = 2147483647;
        private int string_length;
        private int hshift;
        private int vshift;
        private int ascent;
        private int descent;


        private int[] offsets = new int[2];
        private MEATColor bgcolor;
        private Vector lines; // the DrawableText s in this array are not actual lines
        private MEATRectangle bounds = new MEATRectangle();

        public const int LEFT = 0;
        public const int RIGHT = 1;
        public const int CENTERED = 2;

        private MEATColor color = DrawableText.default_color;
        private int alignment = DrawableText.default_alignment;
        private int leading = DrawableText.default_leading;
        /// <summary>
        /// Read as top, left, bottom, right. It starts as the same array that default_padding
        /// refers to, so writing its elements changes every instance still using it; the Padding
        /// setter replaces the reference instead.
        /// </summary>
        private int[] insets = DrawableText.default_padding;

        private int wrapwidth = 2147483647;

        public DrawableText(string s)
        {
            this.text = s;
            calculateShifts();
        }


        public virtual int Alignment
        {
            set
            {
                alignment = value;
                calculateShifts();
            }
        }


        ///////////////////////////////////////////////////////////

        public virtual string Text
        {
            get
            {
                return text;
            }
            set
            {
                this.text = value;
                calculateShifts();
            }
        }


        /// <summary>
        /// Empty text is simply replaced. Otherwise the paragraph follows two "\n" words set off by
        /// spaces, and wrap turns these into a blank line between the two blocks.
        /// </summary>
        public virtual void addParagraph(string line)
        {
            if (text.Equals(""))
            {
                Text = line;
                return;
            }

            Text = text + " \n \n " + line;
        }


        /// <summary>
        /// The spaces around "\n" make it a word of its own, which wrap treats as a line break.
        /// </summary>
        public virtual void addLine(string line)
        {
            if (text.Equals(""))
            {
                Text = line;
                return;
            }

            Text = text + " \n " + line;
        }

        /// <summary>Sets extra line height</summary>
        public virtual int Leading
        {
            set
            {
                leading = value;
                calculateShifts();
            }
        }


        public virtual MEATColor Color
        {
            get
            {
                return color;
            }
            set
            {
                color = value;
                // Once the text is wrapped, each line is a separate DrawableText with its own
                // colour, so the new value is passed on to each line.
                if (lines != null)
                {
                    Enumeration en = lines.Elements();
                    while (en.HasMoreElements())
                    {
                        DrawableText t = (DrawableText)en.NextElement();
                        t.Color = value;
                    }
                }
            }
        }

        public virtual MEATColor BgColor
        {
            set
            {
                bgcolor = value;
            }
        }



        public bool draw(Graphics g, float loch, float locv)
        {
            // Records the last Graphics passed in, in a static field shared by all instances.
            graphics = g;

            if (bgcolor != null)
            {
                g.SetColor(bgcolor);
                g.FillRect((int)Math.Round(loch + bounds[0] + offsets[0]), (int)Math.Round(locv + bounds[1] + offsets[1]), bounds.IntWidth, bounds.IntHeight);
            }


            // With no wrapped lines, only the colour of g is set here; this object draws nothing
            // else.
            if (lines == null)
            {
                g.SetColor(this.color);
                return true;
            }

            Enumeration en = lines.Elements();
            while (en.HasMoreElements())
            {
                DrawableText t = (DrawableText)en.NextElement();
                t.draw(g, loch, locv);
            }


            return true;
        }





        public virtual MEATRectangle Bounds
        {
            get
            {
                return bounds;
            }
        }



        /// <summary>Calculates hshift and string_length</summary>
        private void calculateShifts()
        {
            // For CENTERED the length is made even: a length of 7 gives hshift -3 and
            // string_length 6, so the box stays symmetric about the anchor.
            switch (alignment)
            {
                case RIGHT:
                    hshift = 0 - string_length;
                    break;
                case CENTERED:
                    hshift = 0 - string_length / 2;
                    string_length = 0 - hshift * 2;
                    break;

                default:
                    hshift = 0;
                    break;
            }

            // With ascent 10, descent 3, no insets and left alignment, bounds become (0, -10,
            // string_length, 13), with the anchor on the baseline.
            bounds[0] = hshift - insets[1];
            bounds[1] = 0 - ascent - insets[0];
            bounds[2] = string_length + insets[1] + insets[3];
            bounds[3] = ascent + descent + insets[0] + insets[2];

            wrap(this.wrapWidth);
        }


        /// <summary>(In pixels)</summary>
        public virtual int[] Padding
        {
            set
            {
                insets = value;
                calculateShifts();
            }
        }



        public virtual void wrap(int width)
        {
            // Returns early for a non-positive width, for int.MaxValue and for empty text, leaving
            // lines and bounds as they were.
            if (width <= 0 || width == int.MaxValue || text.Equals(""))
                return;

            this.wrapWidth = width;
            lines = new Vector();
            StringBuilder sb = new StringBuilder();
            Vector words = new Vector();


            // Split words
            for (int i = 0; i < text.Length; i++)
            {
                // The inner loop collects one word up to the next space, and the outer loop's
                // increment steps over that space. Leading or doubled spaces yield empty words: "a
                // b" gives "a", "", "b".
                StringBuilder sb_word = new StringBuilder();
                for (; i < text.Length && text[i] != ' '; i++)
                    sb_word.Append(text[i]);

                words.AddElement(sb_word.ToString());
            }


            // Split up words that are too long
            if (force_wrap)
            {
                Vector new_words = new Vector();
                Enumeration en = words.Elements();
                while (en.HasMoreElements())
                {
                    string word = (string)en.NextElement();

                    int length = 0;

                    if (length > wrapWidth)
                    {
                        int num_pieces = (length / wrapWidth) + 1; //int ~ math.ceil
                        int size_of_new_piece = word.Length / num_pieces;
                        int start_of_new_piece = 0;
                        for (int i = 0; i < num_pieces - 1; i++)
                        {
                            string add = word.Substring(start_of_new_piece, size_of_new_piece);
                            new_words.AddElement(add);
                            start_of_new_piece += size_of_new_piece;
                        }
                        string add2 = word.Substring(start_of_new_piece);
                        new_words.AddElement(add2);
                    }
                    else
                        new_words.AddElement(word);
                }
                words = new_words;
            }


            // Build lines of words
            Enumeration wordEnumeration = words.Elements();
            string curWord = wordEnumeration.NextElement().ToString();

            while (true)
            {
                // Words are joined with single spaces until a "\n" word or the end; lines end only
                // at "\n" words, and the width does not decide where they break.
                while (curWord != null && !curWord.Equals("\n"))
                {
                    if (sb.Length > 0)
                        sb.Append(' ');
                    sb.Append(curWord);
                    curWord = wordEnumeration.HasMoreElements() ? wordEnumeration.NextElement().ToString() : null;
                }

                // Each child keeps wrapWidth at int.MaxValue, so it never wraps further.
                DrawableText temp = new DrawableText(sb.ToString());
                lines.AddElement(temp);

                if (curWord == null)
                    break;

                curWord = wordEnumeration.HasMoreElements() ? wordEnumeration.NextElement().ToString() : null;
                sb = new StringBuilder();
            }


            // Lines are stacked around the anchor: with ascent 10, descent 3, leading 2 and three
            // lines, line_height is 15, total 45, and the VShift values run -22, -7, 8.
            int line_height = this.ascent + this.descent + leading;
            int totalHeight = line_height * lines.Size();
            int temp_vshift = (0 - (totalHeight)) / 2;
            wordEnumeration = lines.Elements();
            while (wordEnumeration.HasMoreElements())
            {
                DrawableText newLine = (DrawableText)wordEnumeration.NextElement();
                newLine.VShift = temp_vshift;
                // Setting Alignment runs the child's calculateShifts, which gives the child bounds
                // for its own text.
                newLine.Alignment = this.alignment;
                newLine.Color = this.color;
                temp_vshift += line_height;
            }

            switch (this.alignment)
            {
                case RIGHT:
                    bounds[0] = 0 - wrapWidth;
                    break;
                case CENTERED:
                    bounds[0] = 0 - wrapWidth / 2;
                    break;

                default:
                    bounds[0] = 0;
                    break;
            }

            bounds[0] -= insets[1];
            // The top is half the stacked height above the anchor, less the ascent and top inset:
            // 45 total with ascent 10 and no inset gives -32.
            bounds[1] = 0 - (line_height * lines.Size()) / 2 - ascent - insets[0];
            bounds[2] = wrapWidth + insets[1] + insets[3];
            bounds[3] = (line_height * lines.Size()) + insets[0] + insets[2];

            offsetLines();
        }


        /// <summary>Sets the offset of this DrawableText</summary>
        private void offset(int x, int y)
        {
            this.offsets[0] = x;
            this.offsets[1] = y;
        }


        internal virtual int VShift
        {
            set
            {
                vShift = value;
            }
        }


        /// <summary>
        /// Copies this block's offsets into each line, where the line's background fill adds them
        /// to the drawing position.
        /// </summary>
        private void offsetLines()
        {
            if (lines == null)
                return;
            Enumeration en = lines.Elements();

            while (en.HasMoreElements())
            {
                DrawableText t = (DrawableText)en.NextElement();
                t.offset(offsets[0], offsets[1]);
            }
        }

        /// <summary>Gets the list of lines in this DrawableText element.  If wrap() has not been called on this object then the list will just contain the return value of getText()</summary>
        public virtual string[] Lines
        {
            get
            {
                // Before any wrap, the whole text is returned as a single element.
                if (lines == null)
                    return new string[] { this.text };
                int n_lines = lines.Size();
                string[] result = new string[n_lines];
                for (int i = 0; i < result.Length; i++)
                    result[i] = ((DrawableText)this.lines.ElementAt(i)).Text;

                return result;
            }

        }

    }
}
