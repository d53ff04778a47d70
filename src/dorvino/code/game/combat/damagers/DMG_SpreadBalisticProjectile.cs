namespace dorvino.code.game.combat.damagers
{
    /// <summary>
    /// Ballistic projectile used for spread throws; subclasses change what its hits and splash do.
    /// </summary>
    public class DMG_SpreadBalisticProjectile : DMG_BallisticProjectile
    {
    }
}
