// Stand-in for the device's native dialog: one open at a time, recorded in DeviceLog, answered
// by a button's label (the start's `answer` command) or cancelled (which answers the last button).
using System;
using System.Linq;

public static class NativeDialog
{
    private static string[] buttons;
    private static Action<int> onAnswer;

    internal static void Reset()
    {
        buttons = null;
        onAnswer = null;
    }

    public static bool IsOpen
    {
        get { return buttons != null; }
    }

    public static void Show(string title, string message, string[] buttonLabels, Action<int> answered)
    {
        buttons = buttonLabels;
        onAnswer = answered;
        DeviceLog.Write("dialog: " + title + " - " + message + " [" + string.Join("] [", buttonLabels) + "]");
    }

    public static bool Answer(string label)
    {
        int index = buttons == null ? -1 : Array.FindIndex(buttons, b => string.Equals(b, label, StringComparison.OrdinalIgnoreCase));
        if (index < 0)
        {
            return false;
        }
        Close(index);
        return true;
    }

    public static void Cancel()
    {
        if (buttons != null)
        {
            DeviceLog.Write("dialog: cancelled");
            Close(buttons.Length - 1);
        }
    }

    private static void Close(int index)
    {
        var callback = onAnswer;
        buttons = null;
        onAnswer = null;
        callback(index);
    }
}
