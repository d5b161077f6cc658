/*
 * Desktop entry point: it builds a Windows platform, sets menus to landscape and runs the game
 * until it exits. The game's main movie class is named by a string.
 */
using System;
using System.Reflection;
using Microsoft.Xna.Framework;

using com.alremex.generic;
using com.alremex.meat;
using com.alremex.meat.platform.windows;

namespace JetboardJoust.DesktopGL
{
    public static class Program
    {
        [STAThread]
        static void Main()
        {
            WindowsPlatform platform = new WindowsPlatform();
            MenuMovie.Orientation = Orientation.Landscape;
            // The using block disposes the game once Run returns.
            using (WindowsGame game = new WindowsGame(Assembly.GetExecutingAssembly(), "com.alremex.jbj.JBJMovie", platform,
                                                      DisplayOrientation.LandscapeLeft | DisplayOrientation.LandscapeRight))
            {
                game.Run();
            }
        }
    }
}
