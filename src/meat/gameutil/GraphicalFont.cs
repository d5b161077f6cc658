using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using com.alremex.meat.java;

namespace com.alremex.meat.gameutil
{
    /// <summary>
    /// A bitmap font. The .gfnt resource is UTF-8 text: "key=value" lines (image, cell, ascent,
    /// descent, spacing, leading), then a line "chars:" and after it one line per row of glyph
    /// cells in the image, giving the characters of that row from left to right. Every glyph is
    /// one cell wide. The text of a glyph line is taken as is, so a row may start with a space.
    /// </summary>
    public class GraphicalFont
    {
        private Image image;
        private Dictionary<char, MEATRectangle> glyphs = new Dictionary<char, MEATRectangle>();
        private int cell_width;
        private int cell_height;

        // The last text laid out, kept so that measuring and drawing the same text every frame
        // does not lay it out again.
        private Vector lines = new Vector();
        private string laid_out_text;
        private int laid_out_spacing;
        private int laid_out_width;
        private int laid_out_max_width;

        /// <summary>
        /// Reads the font named by path (for example "/jbj8px.gfnt") from the platform resources
        /// and loads the glyph image it names. A missing resource throws.
        /// </summary>
        public GraphicalFont(string path)
        {
            string image_name = null;
            int row = -1;
            using (StreamReader reader = new StreamReader(MEAT.Platform.ResourceAsStream(path), Encoding.UTF8))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (row >= 0)
                    {
                        for (int i = 0; i < line.Length; i++)
                        {
                            glyphs[line[i]] = new MEATRectangle(i * cell_width, row * cell_height, cell_width, cell_height);
                        }
                        row++;
                        continue;
                    }
                    if (line.Trim() == "chars:")
                    {
                        row = 0;
                        continue;
                    }
                    int eq = line.IndexOf('=');
                    if (eq < 0)
                    {
                        continue;
                    }
                    string value = line.Substring(eq + 1).Trim();
                    switch (line.Substring(0, eq).Trim())
                    {
                        case "image":
                            image_name = value;
                            break;
                        case "cell":
                            string[] size = value.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                            cell_width = int.Parse(size[0]);
                            cell_height = int.Parse(size[1]);
                            break;
                        case "ascent":
                            Ascent = int.Parse(value);
                            break;
                        case "descent":
                            Descent = int.Parse(value);
                            break;
                        case "spacing":
                            DefaultSpacing = int.Parse(value);
                            break;
                        case "leading":
                            DefaultLeading = int.Parse(value);
                            break;
                    }
                }
            }
            // The image name is relative to the content folder, like the game's other images.
            image = Movie.CreateImage(image_name, false);
        }

        /// <summary>Pixels from the top of a line to its baseline.</summary>
        public int Ascent { get; private set; }

        /// <summary>Pixels from the baseline to the bottom of a line.</summary>
        public int Descent { get; private set; }

        public int DefaultSpacing { get; private set; }

        public int DefaultLeading { get; set; }

        /// <summary>
        /// The lines, as strings, of the text last measured or drawn with this font.
        /// </summary>
        public Vector Lines
        {
            get
            {
                return lines;
            }
        }

        /// <summary>
        /// A copy sharing the glyphs and image but with its own Lines, so each text can keep its
        /// own layout.
        /// </summary>
        public GraphicalFont duplicate()
        {
            GraphicalFont copy = (GraphicalFont)MemberwiseClone();
            copy.lines = new Vector();
            copy.laid_out_text = null;
            return copy;
        }

        public bool uppercaseSupported()
        {
            return supports('A', 'Z');
        }

        public bool lowercaseSupported()
        {
            return supports('a', 'z');
        }

        private bool supports(char first, char last)
        {
            for (char c = first; c <= last; c++)
            {
                if (!glyphs.ContainsKey(c))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Width of s on one line, without wrapping: every character advances one cell, plus the
        /// format's spacing between characters. Characters the font lacks take a blank cell.
        /// </summary>
        public int stringWidth(string s, ParagraphFormat f)
        {
            if (s.Length == 0)
            {
                return 0;
            }
            return s.Length * cell_width + (s.Length - 1) * f.spacing;
        }

        /// <summary>Width of the widest line of s laid out with f.</summary>
        public float getWidth(string s, ParagraphFormat f)
        {
            layout(s, f);
            return laid_out_max_width;
        }

        /// <summary>
        /// Height of s laid out with f: ascent plus descent per line, with the format's leading
        /// between lines.
        /// </summary>
        public float getHeight(string s, ParagraphFormat f)
        {
            layout(s, f);
            return blockHeight(f);
        }

        private int blockHeight(ParagraphFormat f)
        {
            return lines.Size() * (Ascent + Descent) + (lines.Size() - 1) * f.leading;
        }

        /// <summary>
        /// Offset from the anchor's y to the top of a block of the given height, the same offset
        /// DrawableGraphicalText gives its bounds: TextAlignment places the first line, then
        /// VAlignment lifts the block by all or half of its height.
        /// </summary>
        internal int top(ParagraphFormat f, int height)
        {
            int y;
            switch (f.TextAlignment)
            {
                case 32:
                    y = 0;
                    break;
                case 16:
                    y = 0 - (Ascent + Descent);
                    break;
                case 48:
                    y = 0 - (Ascent + Descent) / 2;
                    break;
                default:
                    y = 0 - Ascent;
                    break;
            }
            switch (f.VAlignment)
            {
                case 4:
                    y -= height;
                    break;
                case 8:
                    y -= height / 2;
                    break;
            }
            return y;
        }

        /// <summary>
        /// Offset from the anchor's x to the left of a line of the given width: 0 for left
        /// alignment, the whole width for right, half of it for centred.
        /// </summary>
        internal int left(ParagraphFormat f, int width)
        {
            switch (f.HAlignment)
            {
                case 1:
                    return 0 - width;
                case 2:
                    return (0 - width) / 2;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Draws s with f at (x, y), the anchor that DrawableGraphicalText's bounds are relative
        /// to. Each line is aligned on x by itself. Glyphs are drawn from the font image, so the
        /// graphics tint colours them, and offsets are multiplied by the graphics scale so scaled
        /// text keeps its layout around the anchor.
        /// </summary>
        public void drawString(Graphics g, string s, float x, float y, ParagraphFormat f)
        {
            layout(s, f);
            float sx = g.ScaleX;
            float sy = g.ScaleY;
            int line_top = top(f, blockHeight(f));
            for (int i = 0; i < lines.Size(); i++)
            {
                string line = (string)lines.ElementAt(i);
                int cx = left(f, stringWidth(line, f));
                for (int j = 0; j < line.Length; j++)
                {
                    MEATRectangle glyph;
                    if (glyphs.TryGetValue(line[j], out glyph))
                    {
                        g.DrawRegion(image, glyph, 0, x + cx * sx, y + line_top * sy, Graphics.TOP | Graphics.LEFT);
                    }
                    cx += cell_width + f.spacing;
                }
                line_top += Ascent + Descent + f.leading;
            }
        }

        /// <summary>
        /// Splits s into Lines. A '\n' always starts a new line (one space either side of it is
        /// dropped). A line wider than the format's width breaks at the last space that lets it
        /// fit; a single word wider than that stays whole.
        /// </summary>
        private void layout(string s, ParagraphFormat f)
        {
            if (s == laid_out_text && f.spacing == laid_out_spacing && f.width == laid_out_width)
            {
                return;
            }
            laid_out_text = s;
            laid_out_spacing = f.spacing;
            laid_out_width = f.width;
            laid_out_max_width = 0;
            lines = new Vector();
            string[] paragraphs = s.Split('\n');
            for (int i = 0; i < paragraphs.Length; i++)
            {
                string p = paragraphs[i];
                if (i > 0 && p.StartsWith(" "))
                {
                    p = p.Substring(1);
                }
                if (i < paragraphs.Length - 1 && p.EndsWith(" "))
                {
                    p = p.Substring(0, p.Length - 1);
                }
                if (stringWidth(p, f) <= f.width)
                {
                    addLine(p, f);
                    continue;
                }
                string[] words = p.Split(' ');
                string current = words[0];
                for (int j = 1; j < words.Length; j++)
                {
                    string candidate = current + " " + words[j];
                    if (stringWidth(candidate, f) <= f.width)
                    {
                        current = candidate;
                    }
                    else
                    {
                        addLine(current, f);
                        current = words[j];
                    }
                }
                addLine(current, f);
            }
        }

        private void addLine(string line, ParagraphFormat f)
        {
            lines.AddElement(line);
            laid_out_max_width = Math.Max(laid_out_max_width, stringWidth(line, f));
        }
    }
}
