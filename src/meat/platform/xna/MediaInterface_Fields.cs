/*
 * Gives the same two negative media error codes, -1 and -2, in the platform xna namespace as well.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

using com.alremex.meat.platform.xna;
using com.alremex.meat.media;

namespace com.alremex.meat.platform.xna {
   public static class MediaInterface_Fields
    {
        public const int FORMAT_NOT_SUPPORTED = -1;
        public const int FORMAT_ERROR = -2;
    }
}
