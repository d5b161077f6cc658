/*
 * Two element kinds; Text is first and so is the default value 0.
 */
namespace com.alremex.generic
{
    public enum InAppDocElementType
    {
        Text,
        Sprite
    }
}
