namespace com.alremex.meat
{
    /// <summary>An opaque rectangle of a specified color that draws as specified</summary>
    public class DrawableRect : Drawable
    {
        /// <summary>
        /// Holds x, y, width, height at indices 0 to 3, relative to the location passed to draw.
        /// </summary>
        internal MEATRectangle rect;
        /// <summary>
        /// While false, draw paints nothing. setRect always sets it true.
        /// </summary>
        internal bool init;

        protected internal MEATColor color = MEATColor.Black;
        public bool filled = true;

        private int strokewidth = 1; // the width of the lines to draw on a stroked rectangle

        /// <summary>Creates a drawable rect with the specified parameters.</summary>
        /// <param name="x">The left coordinate</param>
        /// <param name="y">The top coordinate, where positiveness is down</param>
        /// <param name="width">The width parameter</param>
        /// <param name="height">The height parameter</param>
        public DrawableRect(float x, float y, float width, float height)
        {
            rect = new MEATRectangle();
            setRect(x, y, width, height);
            init = true;
        }


        /// <summary>
        /// The chained constructor sets init true. It is reset here so an empty rect stays
        /// invisible until setRect.
        /// </summary>
        public DrawableRect() : this(0, 0, 0, 0)
        {
            init = false;
        }


        /// <summary>Creates a new DrawableRect with the given rect</summary>
        public DrawableRect(int[] rect) : this(rect[0], rect[1], rect[2], rect[3])
        {
        }


        /// <summary>Creates a new DrawableRect with the given rect</summary>
        public DrawableRect(float[] rect) : this(rect[0], rect[1], rect[2], rect[3])
        {
        }


        /// <summary>Draws this rect on the screen, filled or as an outline</summary>
        public virtual bool draw(Graphics g, float loch, float locv)
        {
            // An uninitialised rect or a null colour draws nothing but still reports success.
            if (!init || color == null)
                return true;

            // The tint is multiplied into this rect's own colour instance, which may be a shared
            // static such as MEATColor.Black. The channels are saved here and restored below, so
            // repeated draws do not compound the tint.
            MEATColor t = g.Tint;
            byte r = color.RedValue, gs = color.GreenValue, b = color.BlueValue, a = color.AlphaValue;
            color.Multiply(t);

            g.SetColor(color);
            if (filled)
            {
                g.FillRect((int)(rect[0] + loch), (int)(rect[1] + locv), rect.IntWidth, rect.IntHeight);
            }
            else if (strokewidth == 1)
            {
                g.DrawRect((int)(rect[0] + loch), (int)(rect[1] + locv), rect.IntWidth, rect.IntHeight);
            }
            else
            {
                // A thick outline is four bars lying inside the rect. For a 10x10 rect with stroke
                // 2: rows 0-1, rows 8-9, columns 0-1 and columns 8-9.
                g.FillRect((int)(rect[0] + loch), (int)(rect[1] + locv), rect.IntWidth, strokewidth);
                g.FillRect((int)(rect[0] + loch), (int)(rect[1] + locv) + rect.IntHeight - strokewidth, rect.IntWidth, strokewidth);
                g.FillRect((int)(rect[0] + loch), (int)(rect[1] + locv), strokewidth, rect.IntHeight);
                g.FillRect((int)(rect[0] + loch) + rect.IntWidth - strokewidth, (int)(rect[1] + locv), strokewidth, rect.IntHeight);
            }

            g.Tint = t;
            color.RedValue = r;
            color.GreenValue = gs;
            color.BlueValue = b;
            color.AlphaValue = a;

            return true;
        }


        public virtual MEATRectangle Rect
        {
            get
            {
                return rect;
            }
        }

        public virtual void setRect(float x, float y, float width, float height)
        {
            rect[0] = x;
            rect[1] = y;
            rect[2] = width;
            rect[3] = height;
            init = true;
        }


        public virtual MEATRectangle Bounds
        {
            get
            {
                if (rect != null)
                    return rect;

                return Actor.empty_bounds;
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
            }
        }


        public virtual bool Fill
        {
            get
            {
                return filled;
            }
            set
            {
                filled = value;
            }
        }



        public virtual void offset(int x, int y)
        {
            if (rect != null)
            {
                rect[0] += x;
                rect[1] += y;
            }
        }


        /// <summary>Gets and sets the line width of the stroke of an un-filled rectangle</summary>
        public int StrokeWidth
        {
            get
            {
                return strokewidth;
            }
            set
            {
                strokewidth = value;
            }
        }
    }
}
