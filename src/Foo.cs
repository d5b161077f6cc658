/*
 * Defines an empty class that holds no state and has only a parameterless constructor.
 */
namespace com.alremex
{
    public class Foo
    {
        public Foo()
        {
        }
    }
}
