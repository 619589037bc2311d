/*
 * Reads a Remote Config announcement from JSON and offers the store page only when its Version is
 * above the app's version code. A required update shows a single Update button that opens the
 * store, then saves and quits. Otherwise, a Later button closes the dialog with nothing run.
 */
using System;
using Firebase.RemoteConfig;
using UnityEngine;

public class UpdateManagers : MonoBehaviour
{
    [Serializable]
    private class Announcement
    {
        public int Version;
        public bool CloseAppRequire;
    }

    /// <summary>The app's version as the announcement counts it: "1.7.0" is 17000000.</summary>
    private static int GetVersionCode()
    {
        var parts = Application.version.Split('.');
        int code = 0;
        // Each of the first three parts is scaled one power of ten lower: "2.1.3" gives 20000000 +
        // 1000000 + 300000 = 21300000. Later parts are ignored, and a non-numeric part makes
        // int.Parse throw.
        int scale = 10000000;
        for (int i = 0; i < parts.Length && i < 3; i++, scale /= 10)
        {
            code += int.Parse(parts[i]) * scale;
        }
        return code;
    }

    public void DoCheck()
    {
        var json = FirebaseRemoteConfig.GetValue(FirebaseKeys.announcements_2048.ToString()).StringValue;
        var announcement = JsonUtility.FromJson<Announcement>(json);
        if (announcement == null || announcement.Version <= GetVersionCode())
        {
            return;
        }
        Action openStore = () =>
        {
            Application.OpenURL("market://details?id=" + GameConts.DEFAULT_PACKAGE_NAME);
            if (announcement.CloseAppRequire)
            {
                Singleton<AppManager>.Instance.CustomApplicationQuit();
            }
        };
        const string title = "Update";
        const string message = "A new version of 2048 Daily Challenges is ready.";
        if (announcement.CloseAppRequire)
        {
            Singleton<DialogsManager>.Instance.ShowMessageDialogs(title, message, "Update", openStore);
        }
        else
        {
            Singleton<DialogsManager>.Instance.ShowMessageDialogs(title, message, "Update", "Later", openStore, null);
        }
    }
}
