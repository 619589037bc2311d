/*
 * Shows native one- or two-button dialogs and turns the answer into callbacks, any of which may be
 * null. With two buttons, answer 0 runs yesCallback and any other answer runs noCallback. With one
 * button, okCallback runs whatever the answer.
 */
using System;
using UnityEngine;

public class DialogsManager : Singleton<DialogsManager>
{
    public void ShowMessageDialogs(string title, string message, string ok, Action okCallback)
    {
        NativeDialog.Show(title, message, new[] { ok }, answer =>
        {
            if (okCallback != null)
            {
                okCallback();
            }
        });
    }

    public void ShowMessageDialogs(string title, string message, string yes, string no, Action yesCallback, Action noCallback)
    {
        NativeDialog.Show(title, message, new[] { yes, no }, answer =>
        {
            var callback = answer == 0 ? yesCallback : noCallback;
            if (callback != null)
            {
                callback();
            }
        });
    }

    public void DoCancel()
    {
        NativeDialog.Cancel();
    }
}
