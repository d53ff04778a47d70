/// <summary>
/// Internal regeneration phases stopped, waiting and in progress, valued zero to two.
/// </summary>
internal enum RegenerationState
{
    RegenerationStateStop = 0,
    RegenerationStateWait = 1,
    RegenerationStateInProgress = 2
}
