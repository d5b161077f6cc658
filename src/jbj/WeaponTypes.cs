/*
 * Weapon kinds; None is first, so it is the default value 0.
 */
using com.alremex.meat;

namespace com.alremex.jbj
{
    public enum WeaponTypes
    {
        None,
        Pistol,
        Shotgun,
        AutomaticPistol
    }
}
