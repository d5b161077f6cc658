/*
 * Something that draws itself at a given location and reports its bounds.
 */
namespace com.alremex.meat
{
    public interface Drawable
    {
        bool draw(Graphics g,float loch, float locv);
        MEATRectangle Bounds { get; }
    }
}
