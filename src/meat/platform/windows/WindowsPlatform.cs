using System;
using com.alremex.meat.platform.xna;

namespace com.alremex.meat.platform.windows
{
    /// <summary>
    /// The desktop form of XnaPlatform.
    /// </summary>
    public class WindowsPlatform : XnaPlatform
    {
        /// <summary>
        /// Ends the game, so the window closes and the process ends.
        /// </summary>
        public override void QuitApp()
        {
            game.Exit();
        }
    }
}
