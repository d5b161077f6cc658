namespace com.alremex.jbj
{
    /// <summary>
    /// The JBJGame states that a key press ends: Story is the controls card shown before the
    /// first level, StartCredits the game-over screen. Callers cast them to int.
    /// </summary>
    public enum TitleState
    {
        StartCredits = JBJGame.STATE_GAME_OVER,
        Story = JBJGame.STATE_CONTROLLERS
    }
}
