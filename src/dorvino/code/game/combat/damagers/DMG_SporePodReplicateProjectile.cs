namespace dorvino.code.game.combat.damagers
{
    /// <summary>
    /// Spore pod seed: a ballistic projectile whose SpawnOnGround prefab, the new pod, appears
    /// where it lands.
    /// </summary>
    public class DMG_SporePodReplicateProjectile : DMG_BallisticProjectile
    {
    }
}
