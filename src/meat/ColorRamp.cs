namespace com.alremex.meat
{
    public class ColorRamp
    {
        private MEATColor[] ramp;

        /// <summary>
        /// Generates a ramp of colors from one color to another.
        /// </summary>
        /// <param name="start">The initial color.</param>
        /// <param name="end">The end color.</param>
        /// <param name="n_shades">The number of shades between the two colors, inclusive (minimum 2).</param>
        public ColorRamp(MEATColor start, MEATColor end, int n_shades)
        {
            ramp = new MEATColor[n_shades];
            ramp[0] = start;
            ramp[n_shades - 1] = end;

            float r_step = (end.RedValue - start.RedValue) / (float)(n_shades - 1);
            float g_step = (end.GreenValue - start.GreenValue) / (float)(n_shades - 1);
            float b_step = (end.BlueValue - start.BlueValue) / (float)(n_shades - 1);

            float r = start.RedValue;
            float g = start.GreenValue;
            float b = start.BlueValue;


            for (int i = 0; i < n_shades - 2; i++)
            {
                r += r_step;
                g += g_step;
                b += b_step;
                ramp[i + 1] = new MEATColor((byte)r, (byte)g, (byte)b);
            }

            // Logs every entry, so MEAT.Platform must already be set, or this throws.
            for (int i = 0; i < n_shades; i++)
                MEAT.Platform.Debug("ColorRamp["+i+"]="+ramp[i]);
        }


        public MEATColor this[int key]
        {
            get
            {
                return ramp[key];
            }
        }
    }
}
