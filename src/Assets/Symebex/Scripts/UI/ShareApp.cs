/*
 * Opens fixed Facebook and Twitter pages through Application.OpenURL, letting the platform pick
 * the browser or app.
 */
using UnityEngine;

public static class ShareApp
{
    public static void OpenFanpageFacebook()
    {
        Application.OpenURL("https://www.facebook.com/obmelorstudio");
    }

    public static void OpenTwitterFanpage()
    {
        Application.OpenURL("https://twitter.com/obmelorstudio");
    }
}
