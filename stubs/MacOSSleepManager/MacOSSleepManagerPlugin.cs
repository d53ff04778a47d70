// Stand-in for the MacOSSleepManagerPlugin native plug-in (global namespace): Enable records that the
// game asked the system not to sleep, and under which name; there is no system to ask.
public static class MacOSSleepManagerPlugin
{
    public static bool Enabled { get; private set; }
    public static string Reason { get; private set; }

    public static void Enable(string reason)
    {
        Enabled = true;
        Reason = reason;
    }
}
