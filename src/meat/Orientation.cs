/*
 * Two screen orientations; Program sets MenuMovie.Orientation to Landscape.
 */
namespace com.alremex.meat
{
    public enum Orientation
    {
        Landscape,
        Portrait
    }
}
