namespace dorvino.code.game.data
{
    /// <summary>
    /// What a dialogue Check compares against.
    /// </summary>
    public enum CheckType
    {
        Quest,
        Chapter,
        QuestFlag,
        WorldFlag,
        GlobalFlag,
        DLCBought,
        Fallback
    }
}
