/// <summary>
/// Attack kinds melee, AOE and ranged, numbered zero to two.
/// </summary>
public enum OozeBossAttack
{
    OozeBossAttackMelee = 0,
    OozeBossAttackAOE = 1,
    OozeBossAttackRanged = 2
}
