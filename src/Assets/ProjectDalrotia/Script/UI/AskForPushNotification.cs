/*
 * Asks once, through a yes/no native dialog, whether the player wants challenge notifications. A
 * yes sets playerInfo.notify to 1, saves player data and calls
 * FirebaseManager.UpdateNotificationInfo.
 */
using UnityEngine;

public class AskForPushNotification : MonoBehaviour
{
    private const string ASKED_KEY = "ASKED_FOR_PUSH_NOTIFICATION";

    public void Show()
    {
        if (PlayerPrefs.GetInt(ASKED_KEY, 0) == 1)
        {
            return;
        }
        // The flag is saved before the dialog opens, so a declined or dismissed prompt still
        // counts as asked.
        PlayerPrefs.SetInt(ASKED_KEY, 1);
        PlayerPrefs.Save();
        var texts = Singleton<GameTextManager>.Instance;
        Singleton<DialogsManager>.Instance.ShowMessageDialogs(texts.LoadTextFromId(TEXT_ID.TODAY_CHALLENGE),
            "Do you want to be told when a new challenge is ready?",
            texts.LoadTextFromId(TEXT_ID.YES), texts.LoadTextFromId(TEXT_ID.NO), () =>
            {
                Singleton<PlayerDataManagement>.Instance.currentData.playerInfo.notify = 1;
                Singleton<PlayerDataManagement>.Instance.Save();
                Singleton<FirebaseManager>.Instance.UpdateNotificationInfo();
            }, null);
    }
}
