/*
 * Four per-direction pushback hooks; each takes a Block and returns a bool.
 */
namespace com.alremex.jbj
{
    public interface IEntity
    {
        bool PushbackLeft(Block block);
        bool PushbackRight(Block block);
        bool PushbackUp(Block block);
        bool PushbackDown(Block block);
    }
}
