/// <summary>
/// Hand modes sweep and smash plus a do-not-use member, valued zero to two implicitly.
/// </summary>
public enum LeshyHandMode
{
    LeshyHandModeSweep,
    LeshyHandModeSmash,
    LeshyHandModeDoNotUse
}
