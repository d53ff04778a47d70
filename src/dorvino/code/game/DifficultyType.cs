namespace dorvino.code.game
{
    /// <summary>
    /// The difficulty cards of the selection screen; none while no card is chosen.
    /// </summary>
    public enum DifficultyType
    {
        none,
        StoryMode,
        NormalMode,
        HardcoreMode
    }
}
