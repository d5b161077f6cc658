/*
 * A read-write link to the Block that carries the implementer.
 */
namespace com.alremex.jbj
{
    public interface ICarryable
    {
        Block Carrier
        {
            get;
            set;
        }
    }
}
