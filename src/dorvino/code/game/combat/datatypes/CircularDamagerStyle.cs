namespace dorvino.code.game.combat.datatypes
{
    /// <summary>
    /// How a circular damager's radius behaves over its lifetime.
    /// </summary>
    public enum CircularDamagerStyle
    {
        FixedRadius,
        GrowToRadius,
        DynamicRadius
    }
}
