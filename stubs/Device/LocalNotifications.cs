// Stand-in for the device's local notifications and share sheet: recorded in DeviceLog.
using System.IO;

public static class LocalNotifications
{
    public static void Schedule(string title, string body, int delaySeconds)
    {
        DeviceLog.Write("notification: \"" + title + "\" in " + delaySeconds + " s: " + body);
    }

    public static void CancelAll()
    {
        DeviceLog.Write("notification: all cancelled");
    }
}

public static class NativeShare
{
    public static void Share(string imagePath, string text)
    {
        DeviceLog.Write("share: " + text + " (" + (File.Exists(imagePath) ? imagePath : "no file at " + imagePath) + ")");
    }
}
