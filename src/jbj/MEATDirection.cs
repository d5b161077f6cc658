namespace com.alremex.always
{
    /// <summary>
    /// Axis indexes into two-element position arrays such as Sprite.loc, where x comes first.
    /// Callers cast them to int.
    /// </summary>
    public enum MEATDirection
    {
        X = 0,
        Y = 1
    }
}
