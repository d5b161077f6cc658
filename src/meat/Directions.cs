/*
 * A flag set whose values combine with |. All has its own bit and is not the union of the other
 * members.
 */
using System;

namespace com.alremex.meat
{
   [Flags]
   public enum Directions
    {
        None  = 0x00000000,
        Left  = 0x00000001,
        Right = 0x00000002,
        Up    = 0x00000004,
        Down  = 0x00000008,
        Horizontal = 0x00000010,
        Vertical   = 0x00000020,
        All        = 0x00000040,
        Forward    = 0x00000080,
        Backward   = 0x00000100
    };
}
