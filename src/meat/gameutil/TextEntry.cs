using System;

namespace com.alremex.meat.gameutil
{
    /// <summary>
    /// Arcade-style word entry, as used for high-score names. Up and down cycle the letter under
    /// the cursor (blank, letters, digits), left and right move the cursor. The cursor can go one
    /// cell past the end of the word but never past the last of maxLetters cells, so the word
    /// never grows longer than that. The word is drawn in the font and format given, with the
    /// cursor as a line under the current cell. Keys are taken only after getFocus.
    /// </summary>
    public class TextEntry : Sprite, IDisposable
    {
        private GraphicalFont font;
        private ParagraphFormat format;
        private DrawableRect box;
        private char[] letters;
        private int cursor;
        private bool focus;
        private string cycle;

        /// <summary>
        /// The field is as wide as the format's width and one line high plus the cursor line, placed
        /// around the sprite's location by the format's alignments like DrawableGraphicalText.
        /// It is filled with colour. Padding, if not null, grows it by [0] left, [1] top, [2]
        /// right and [3] bottom.
        /// </summary>
        public TextEntry(SpriteObserver observer, GraphicalFont font, ParagraphFormat format, MEATColor colour, int maxLetters, int[] padding)
        {
            this.observer = observer;
            this.font = font.duplicate();
            this.format = format;
            letters = new char[maxLetters];
            Word = "";
            cycle = " " + (font.lowercaseSupported() ? "abcdefghijklmnopqrstuvwxyz" : "ABCDEFGHIJKLMNOPQRSTUVWXYZ") + "0123456789";

            int height = font.Ascent + font.Descent + 2;
            box = new DrawableRect(font.left(format, format.width), font.top(format, height), format.width, height);
            if (padding != null)
            {
                box.setRect(box.Rect[0] - padding[0], box.Rect[1] - padding[1],
                    box.Rect[2] + padding[0] + padding[2], box.Rect[3] + padding[1] + padding[3]);
            }
            box.Color = colour;
            this.Actor = new Actor(box);
        }

        /// <summary>
        /// The entered word, without trailing blanks. Setting it cuts it to the maximum length and
        /// puts the cursor just after it (or on the last cell when it is full).
        /// </summary>
        public string Word
        {
            get
            {
                return new string(letters).TrimEnd(' ');
            }
            set
            {
                for (int i = 0; i < letters.Length; i++)
                {
                    letters[i] = i < value.Length ? value[i] : ' ';
                }
                cursor = Math.Min(value.Length, letters.Length - 1);
            }
        }

        public MEATColor BgColor
        {
            set
            {
                box.Color = value;
            }
        }

        /// <summary>
        /// How keys edit the word. 2 is the arcade mode described on the class, the only one here.
        /// </summary>
        public int InputMode { get; set; }

        /// <summary>Scales the entry in both directions.</summary>
        public float Scale
        {
            set
            {
                ScaleX = value;
                ScaleY = value;
            }
        }

        public void getFocus()
        {
            focus = true;
        }

        /// <summary>Takes the focus away and kills the sprite.</summary>
        public void Dispose()
        {
            focus = false;
            kill();
        }

        public override void keyDown(int k)
        {
            if (!focus)
            {
                return;
            }
            switch (k)
            {
                case Movie.UP:
                    cycleLetter(1);
                    break;
                case Movie.DOWN:
                    cycleLetter(-1);
                    break;
                case Movie.LEFT:
                    if (cursor > 0)
                    {
                        cursor--;
                    }
                    break;
                case Movie.RIGHT:
                    if (cursor < letters.Length - 1 && cursor < Word.Length)
                    {
                        cursor++;
                    }
                    break;
            }
        }

        /// <summary>
        /// Steps the letter under the cursor through the cycle, wrapping at both ends. A letter
        /// that is not in the cycle steps as if it were the blank.
        /// </summary>
        private void cycleLetter(int step)
        {
            int i = Math.Max(0, cycle.IndexOf(letters[cursor]));
            letters[cursor] = cycle[(i + step + cycle.Length) % cycle.Length];
        }

        /// <summary>
        /// Draws the field, then the word up to and including the cursor cell at the top of the
        /// field, then the cursor under its cell while focused. Offsets follow the graphics scale.
        /// </summary>
        public override bool drawToScreen(float h, float v, Graphics g)
        {
            bool success = base.drawToScreen(h, v, g);
            string text = new string(letters, 0, Math.Max(Word.Length, cursor + 1));
            int text_height = font.Ascent + font.Descent;
            int text_top = font.top(format, text_height + 2);
            float y = v + (text_top - font.top(format, text_height)) * g.ScaleY;
            font.drawString(g, text, h, y, format);
            if (focus)
            {
                int cell = font.stringWidth(" ", format);
                int x = font.left(format, font.stringWidth(text, format)) + cursor * (cell + format.spacing);
                g.SetColor(g.Tint);
                g.FillRect((int)(h + x * g.ScaleX), (int)(v + (text_top + text_height + 1) * g.ScaleY),
                    (int)(cell * g.ScaleX), (int)g.ScaleY);
            }
            return success;
        }
    }
}
