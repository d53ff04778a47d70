namespace dorvino.code.game.combat.moves
{
    /// <summary>
    /// Which of the thrown weapons a teleport picks.
    /// </summary>
    public enum TeleportType
    {
        TeleportTypeFurthestWeapon
    }
}
