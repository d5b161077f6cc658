namespace com.alremex.jbj
{
    /// <summary>
    /// Pickup ids as counted by JBJGame.CountPickups: HP50 is the health bubble (+50 health),
    /// Ammo500 the ammo bubble.
    /// </summary>
    public static class PickupType
    {
        public const short HP50 = JBJGame.ID_BUBBLE_HEALTH;
        public const short Ammo500 = JBJGame.ID_BUBBLE_AMMO;
    }
}
