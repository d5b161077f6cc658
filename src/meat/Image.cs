/*
 * A disposable image with a size, a platform Peer object and a Graphics for drawing.
 */
using System;

namespace com.alremex.meat
{
    public interface Image : IDisposable
    {
        int Width { get; }
        int Height { get; }

        Object Peer { get; }
        Graphics Graphics { get; }
    }
}
