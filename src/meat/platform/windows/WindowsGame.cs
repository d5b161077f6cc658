using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using com.alremex.meat.platform.xna;

namespace com.alremex.meat.platform.windows
{
    /// <summary>
    /// The desktop form of MEATGame: builds the movie named by movie_name from assembly.
    /// </summary>
    public class WindowsGame : MEATGame
    {
        public WindowsGame(Assembly assembly, string movie_name, XnaPlatform platform, DisplayOrientation orientation)
            : base(assembly, movie_name, platform, orientation)
        {
        }
    }
}
