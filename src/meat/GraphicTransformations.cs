/*
 * A flag set; both flips together give 0x03.
 */
using System;

namespace com.alremex.meat
{
    [Flags]
    public enum GraphicTransformations
    {
        None = 0x00,
        FlipHorizontal = 0x01,
        FlipVertical = 0x02
    }
}
