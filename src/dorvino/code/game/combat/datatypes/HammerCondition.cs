namespace dorvino.code.game.combat.datatypes
{
    /// <summary>
    /// Whether a move command needs the hammer in hand, needs it away, or ignores it.
    /// </summary>
    public enum HammerCondition
    {
        MustHaveIt,
        MustNotHaveIt,
        DoesntMatter
    }
}
