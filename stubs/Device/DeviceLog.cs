// What the device stand-ins did (ads, dialogs, notifications, shares, opened URLs, sounds,
// analytics, store answers): each writes a line here, and the start prints them.
using System.Collections.Generic;

public static class DeviceLog
{
    private static readonly List<string> lines = new List<string>();

    public static void Write(string line)
    {
        lines.Add(line);
    }

    public static List<string> Take()
    {
        var taken = new List<string>(lines);
        lines.Clear();
        return taken;
    }
}
