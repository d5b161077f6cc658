/*
 * Wraps either a system DrawableText or a DrawableGraphicalText, chosen by the static text_type
 * when each instance is built, and forwards text, colour, fill, drawing and bounds to whichever
 * peer exists. Changing text_type later affects only new instances. toImage renders the wrapped
 * text into a new image sized to its bounds, aligned by the paragraph format, and cleared to the
 * stored colour or to transparent.
 */
using System;
using com.alremex.meat;
using com.alremex.meat.gameutil;

namespace com.alremex.generic
{
    public class GenericDrawableText : Drawable
    {
        private DrawableText peer_system_text = null;
        private DrawableGraphicalText peer_graphical_text = null;
        private ParagraphFormat format;

        //Type
        public const int TEXT_SYSTEM = 0;
        public const int TEXT_GRAPHICAL = 1;

        public static int text_type = TEXT_GRAPHICAL;
        public static int[] text_colour = new int[] {255, 255, 0};  //For Bitmap Font

        public static int system_text_offset = 0;

        private MEATColor bg_colour = null;


        public GenericDrawableText(GraphicalFont font, ParagraphFormat format, String text, int[] padding)
        {
            this.format = format;

            // Only the peer matching text_type is created and the other stays null. Each member
            // below tests the system peer for null to decide which peer to use.
            switch (text_type)
            {
                case (TEXT_SYSTEM):
                    peer_system_text = new DrawableText(text);
                    break;

                case (TEXT_GRAPHICAL):
                    peer_graphical_text = new DrawableGraphicalText(font, format, text, padding);
                    break;
            }
        }

        public virtual String Text
        {
            set
            {
                if (peer_system_text != null)
                {
                    this.peer_system_text.Text = value;
                }
                else
                {
                    this.peer_graphical_text.Text = value;
                }
            }
        }


        public virtual MEATColor Color
        {
            set
            {
                // For system text the colour becomes the background; for graphical text it becomes
                // the text colour. Either way it is kept for toImage to clear with.
                if (this.peer_system_text != null)
                {
                    this.peer_system_text.BgColor = value;
                }
                else
                {
                    this.peer_graphical_text.Color = value;
                }
                this.bg_colour = value;
            }
        }


        public virtual Image toImage()
        {
            Sprite s = new Sprite(new Actor(this));
            // Width and height are Bounds[2] and Bounds[3], rounded, measured through a temporary
            // Sprite that wraps this drawable.
            int width = Movie.Round(s.Bounds[2]), height = Movie.Round(s.Bounds[3]);
            Image img = Movie.CreateImage(Movie.Round(s.Bounds[2]), Movie.Round(s.Bounds[3]), 0);

            Graphics g = img.Graphics;

            if (bg_colour == null)
            {
                g.SetColor(MEATColor.Transparent);
                g.Clear();
            }
            else
            {
                g.SetColor(bg_colour); 
                g.Clear();
            }

            // The horizontal anchor follows the alignment code: 0 puts it at 0, 1 at the full
            // width and 2 at the middle. A width of 80 gives 0, 80 or 40.
            switch (this.format.HAlignment)
            {
                case 0:
                    s.loc[0] = 0;
                    break;
                case 1:
                    s.loc[0] = width;
                    break;
                case 2:
                    s.loc[0] = width / 2;
                    break;
            }
            s.Top = 0;


            s.draw(0, 0, g);

            // Only an image without a background colour goes through createImmutableImage with
            // Movie.GREEN; a coloured one is returned as drawn.
            if (bg_colour == null)
            {
                img = Movie.createImmutableImage(img, Movie.GREEN);
            }

            return img;
        }


        public virtual bool Fill
        {
            set
            {
                // For system text the value is ignored and the background is set to null;
                // graphical text takes the value as its fill flag.
                if (this.peer_system_text != null)
                {
                    this.peer_system_text.BgColor = null;
                }
                else
                {
                    this.peer_graphical_text.Fill = value;
                }
            }
        }


        public virtual int BaselinePosition
        {
            get
            {
                // Both peers give a baseline of 0.
                if (this.peer_system_text != null)
                {
                    return 0;
                }
                else
                {
                    return 0;
                }
            }
        }


        public virtual bool draw(Graphics g, float loch, float locv)
        {
            if (this.peer_system_text != null)
            {
                return this.peer_system_text.draw(g, loch, locv);
            }
            else return this.peer_graphical_text.draw(g, loch, locv);
        }


        public virtual MEATRectangle Bounds
        {
            get
            {
                if (this.peer_system_text != null)
                {
                    return this.peer_system_text.Bounds;
                }
                return this.peer_graphical_text.Bounds;
            }
        }


    }
}
