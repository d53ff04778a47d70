/// <summary>
/// Whether the boss is united or split, united being zero.
/// </summary>
public enum OozeBossState
{
    OozeBossStateUnited = 0,
    OozeBossStateSplit = 1
}
