/*
 * A mutable RGBA colour with byte channels. The static constructor builds shared preset instances
 * such as Black and White. Multiply changes the colour it is called on, so applying it to a preset
 * alters that preset everywhere. This is why DrawableRect.draw saves the channels before
 * multiplying and restores them afterwards.
 */
using System;
namespace com.alremex.meat
{

    /// <summary>
    /// MEATColor Class, part of the overall meat framework.
    /// An RGBA color with byte channels.
    ///    </summary>
    /// <seealso cref="DrawableRect" />
    /// <seealso cref="DrawableText" />
    public class MEATColor
    {


        /// <summary>Standard constructor
        /// new MEATColor() defaults to Red intensity of 0
        /// new MEATColor() defaults to Green intensity of 0
        /// new MEATColor() defaults to Blue intensity of 0
        /// new MEATColor() defaults to Alpha intensity of 255
        /// </summary>
        public MEATColor()
            : this(0, 0, 0, 255)
        {
        }


        /// <summary>
        /// Colours built from three channels are fully opaque, with alpha 255.
        /// </summary>
        public MEATColor(byte red, byte green, byte blue) : this(red, green, blue, 255)
        {
        }


        public MEATColor(byte red, byte green, byte blue, byte alpha)
        {
            this.red = red;
            this.green = green;
            this.blue = blue;
            this.alpha = alpha;
        }


        // Multiply by a tint color
        public MEATColor Multiply(MEATColor t2)
        {
            // Each channel becomes channel/255 times the tint channel and is written back into
            // this object, which is returned. Example: red 200 with tint red 128 gives 200/255*128
            // ≈ 100.4, stored as 100 because the byte cast truncates.
            float r = (float)RedValue / (float)255;
            float g = (float)GreenValue / (float)255;
            float b = (float)BlueValue / (float)255;
            float a = (float)AlphaValue / (float)255;

            r = ((float)r * t2.RedValue);
            g = ((float)g * t2.GreenValue);
            b = ((float)b * t2.BlueValue);
            a = ((float)a * t2.AlphaValue);

            // Products above 254.5 are set to 255 instead of truncating to 254; lower values still
            // truncate.
            if (r > 254.5f)
                r = 255.0f;
            if (g > 254.5f)
                g = 255.0f;
            if (b > 254.5f)
                b = 255.0f;
            if (a > 254.5f)
                a = 255.0f;

            RedValue = ((byte)r);
            GreenValue = ((byte)g);
            BlueValue = ((byte)b);
            AlphaValue = ((byte)a);

            return this;
        }


        public byte RedValue
        {
            get
            {
                return red;
            }
            set
            {
                red = value;
            }
        }


        public byte GreenValue
        {
            get
            {
                return green;
            }
            set
            {
                green = value;
            }
        }


        public byte BlueValue
        {
            get
            {
                return blue;
            }
            set
            {
                blue = value;
            }
        }


        public byte AlphaValue
        {
            get
            {
                return alpha;
            }
            set
            {
                alpha = value;
            }
        }


        /// <summary>Quick accessor </summary>
        public byte this[int key] // indexer declaration
        {
            get
            {
                // Indices 0 to 3 map to red, green, blue and alpha; any other index throws.
                switch (key)
                {
                    case 0: return red;
                    case 1: return green;
                    case 2: return blue;
                    case 3: return alpha;
                    default: throw new System.Exception("Illegal Index " + key + " in color.");
                }
            }
            set
            {
                switch (key)
                {
                    case 0:
                        red = value;
                        break;
                    case 1:
                        green = value;
                        break;
                    case 2:
                        blue = value;
                        break;
                    case 3:
                        alpha = value;
                        break;
                    default: throw new System.Exception("Illegal Index " + key + " in color.");
                }
            }
        }




        /// <summary>
        /// Runs once before the class is first used, so the presets exist before any static
        /// property is read.
        /// </summary>
        static MEATColor()
        {
            MEATColor.White = new MEATColor(255, 255, 255);
            MEATColor.Black = new MEATColor(0, 0, 0);
            MEATColor.Transparent = new MEATColor(0, 0, 0, 0);

            MEATColor.Red = new MEATColor(255, 0, 0);
            MEATColor.Green = new MEATColor(0, 255, 0);
            MEATColor.Blue = new MEATColor(0, 0, 255);

            MEATColor.Cyan = new MEATColor(0, 255, 255);
            MEATColor.Magenta = new MEATColor(255, 0, 255);
            MEATColor.Yellow = new MEATColor(255, 255, 0);
        }



        public static MEATColor Black { get; private set; }

        public static MEATColor White { get; private set; }

        // transparency (special case)
        public static MEATColor Transparent { get; private set; }

        // red
        public static MEATColor Red { get; private set; }

        // green
        public static MEATColor Green { get; private set; }

        // blue
        public static MEATColor Blue { get; private set; }


        public static MEATColor Yellow { get; private set; }

        public static MEATColor Magenta { get; private set; }

        public static MEATColor Cyan { get; private set; }


        private byte red;
        private byte green;
        private byte blue;
        private byte alpha;


        /// <summary>
        /// Takes three or four ints; any length other than 4 leaves alpha at 255, and fewer than
        /// three throws. The byte casts keep the low 8 bits in the default unchecked context, so
        /// 300 becomes 44.
        /// </summary>
        public static MEATColor FromIntArray(int[] c)
        {
            MEATColor color = new MEATColor((byte)c[0], (byte)c[1], (byte)c[2]);
            if (c.Length == 4)
                color.AlphaValue = (byte)c[3];

            return color;
        }





        public override string ToString()
        {
            // Hex joins red, green and blue as two upper-case hex digits each and leaves out
            // alpha: 255, 0, 128 gives FF0080.
            return string.Format("[MEATColor: RedValue={0}, GreenValue={1}, BlueValue={2}, AlphaValue={3}, Hex={4}]", RedValue, GreenValue, BlueValue, AlphaValue, RedValue.ToString("X2") + GreenValue.ToString("X2") + BlueValue.ToString("X2"));
        }
    }
}
