namespace dorvino.code.game.combat.datatypes
{
    /// <summary>
    /// Kind of damage carried by a hit result; no kind is named yet.
    /// </summary>
    public enum DamageType
    {
    }
}
