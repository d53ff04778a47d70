namespace dorvino.code.game.combat.datatypes
{
    /// <summary>
    /// Normal is 0, so a pushback sent without a type is a normal one.
    /// </summary>
    public enum PushbackType
    {
        Normal,
        Focused
    }
}
