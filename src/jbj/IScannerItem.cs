/*
 * Anything with an Actor scanner icon. IEnemy declares the same property but does not extend this
 * interface.
 */
using com.alremex.meat;

namespace com.alremex.jbj
{
    public interface IScannerItem
    {
        Actor ScannerIcon
        {
            get;
        }

    }
}
