namespace dorvino.code.game.combat.datatypes
{
    /// <summary>
    /// The weapon a hit came from. Unspecified is the same value as WeaponUsedUndefined (0): an
    /// obstacle breakable only by it cannot be broken.
    /// </summary>
    public enum WeaponUsed
    {
        WeaponUsedUndefined,
        Unspecified = WeaponUsedUndefined
    }
}
