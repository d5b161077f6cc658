/*
 * A flag set in which each member is one bit, so members combine with |, and None is zero.
 * TerrainScene's tweens use Stop alone.
 */
using System;

namespace com.alremex.meat
{
    [Flags]
    public enum Actions
    {
        None = 0,
        Stop             = 0x0001,
        Die              = 0x0002,
        Reset            = 0x0004,
        Reverse          = 0x0008,
        Wrap             = 0x0010,
        
        MinRange         = 0x0020,
        MaxRange         = 0x0040,

        Continue         = 0x0080,
        Center           = 0x0100,  
        Pause            = 0x0200
    };
}
