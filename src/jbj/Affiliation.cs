/*
 * A two-valued side marker, carried by IProjectile.Affiliation.
 */
namespace com.alremex.jbj
{
    public enum Affiliation
    { 
        Good,
        Bad
    }
}
