namespace com.alremex.jbj
{
    /// <summary>
    /// Sprite ids as Player compares them with Sprite.ID, one name per JBJGame ID_ constant.
    /// </summary>
    public enum SpriteID : short
    {
        PLAYER = JBJGame.ID_PLAYER,
        WEAPON_CRATE = JBJGame.ID_WEAPONCRATE,

        /// <summary>
        /// A weapon crate that was just collected and cannot be taken again yet.
        /// </summary>
        FRUIT_CHERRY = JBJGame.ID_INACTIVE_PICKUP,
        FRUIT_STRAWBERRY = JBJGame.ID_ALIENBABY,

        /// <summary>
        /// The extra-life bubble.
        /// </summary>
        FRUIT_GRAPE = JBJGame.ID_BUBBLE_EXTRA_LIFE,
        HEALTH_SMALL = JBJGame.ID_MINIHEALTH,
        HEALTH_LARGE = JBJGame.ID_BUBBLE_HEALTH,
        HUD_ROCKET = JBJGame.ID_MINIROCKET,
        CASH_1 = JBJGame.ID_COIN_1,
        CASH_5 = JBJGame.ID_COIN_5,
        CASH_10 = JBJGame.ID_COIN_10,
        CASH_50 = JBJGame.ID_COIN_50,
        CASH_100 = JBJGame.ID_COIN_100,
        WEAPON_AMMO = JBJGame.ID_MINIAMMO,
        WEAPON_AMMO_LARGE = JBJGame.ID_BUBBLE_AMMO
    }
}
