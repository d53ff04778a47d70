/// <summary>
/// Hit or miss outcome, with zero standing for neither state.
/// </summary>
public enum HitMissState
{
    NoState = 0,
    Miss = 1,
    Hit = 2
}
