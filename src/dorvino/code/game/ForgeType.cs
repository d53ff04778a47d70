namespace dorvino.code.game
{
    /// <summary>
    /// The kind of anvil the crafting screen was opened at.
    /// </summary>
    public enum ForgeType
    {
        ForgeTypeSimple,
        ForgeTypeGolden,
        ForgeTypeAncient
    }
}
