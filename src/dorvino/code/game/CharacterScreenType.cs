namespace dorvino.code.game
{
    /// <summary>
    /// The character screen's tabs in the order the tab buttons cycle through them.
    /// </summary>
    public enum CharacterScreenType
    {
        CharacterScreenTypeInventory,
        CharacterScreenTypeProfile,
        CharacterScreenTypeQuests,
        CharacterScreenTypeHelp
    }
}
