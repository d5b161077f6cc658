/*
 * Turns one InAppDocElement into a Sprite for display.
 */
using com.alremex.meat;

namespace com.alremex.generic
{
    public interface IInAppDocRenderer
    {
        Sprite BuildElement(InAppDocElement element);
    }
}
