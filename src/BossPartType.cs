/// <summary>
/// Labels boss body parts: undefined, two arms, a spiky part and three heads.
/// </summary>
public enum BossPartType
{
    BossPartTypeUndefined = 0,
    BossPartTypeArm1 = 1,
    BossPartTypeArm2 = 2,
    BossPartTypeSpiky = 3,
    BossPartTypeHead1 = 4,
    BossPartTypeHead2 = 5,
    BossPartTypeHead3 = 6
}
