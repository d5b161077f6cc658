namespace com.alremex.meat.gameutil
{
    /// <summary>
    /// Layout settings for text drawn with a GraphicalFont: glyph spacing, extra line leading, the
    /// alignment bits and the wrap width.
    /// </summary>
    public class ParagraphFormat
    {
        /// <summary>
        /// Alignment bits: bits 0-1 the horizontal alignment (0 left, 1 right, 2 centred), bits
        /// 2-3 the vertical alignment of the whole block (4 bottom, 8 middle) and bits 4-5 the
        /// text alignment of the first line (0 baseline, 16 bottom, 32 top, 48 middle). For
        /// example, 58 = 48 | 8 | 2. It may be changed after construction, and the three
        /// derived values follow it.
        /// </summary>
        public int alignment;

        /// <summary>Pixels added between glyphs; negative values pull them closer.</summary>
        internal int spacing;
        /// <summary>Pixels added between lines.</summary>
        internal int leading;
        /// <summary>Width at which lines wrap; int.MaxValue never wraps.</summary>
        internal int width;

        public ParagraphFormat(int spacing, int leading, int alignment, int width)
        {
            this.spacing = spacing;
            this.leading = leading;
            this.alignment = alignment;
            this.width = width;
        }

        /// <summary>0 puts the left edge at the anchor, 1 the right edge, 2 the middle.</summary>
        public int HAlignment
        {
            get
            {
                return alignment & 3;
            }
        }

        /// <summary>0 leaves the block where TextAlignment puts it, 4 lifts it by its full height, 8 by half.</summary>
        public int VAlignment
        {
            get
            {
                return alignment & 12;
            }
        }

        /// <summary>Where the anchor sits on the first line: 0 baseline, 16 bottom, 32 top, 48 middle.</summary>
        public int TextAlignment
        {
            get
            {
                return alignment & 48;
            }
        }
    }
}
