/// <summary>
/// Two dash directions, forward at zero and backward at one.
/// </summary>
public enum DashDirection
{
    DashDirectionForward = 0,
    DashDirectionBackward = 1
}
