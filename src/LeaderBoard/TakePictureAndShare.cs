using System.IO;
using UnityEngine;

public class TakePictureAndShare : MonoBehaviour
{
    private const string FILE_NAME = "share.png";

    public void Share()
    {
        Singleton<GameController>.Instance.currentGameManager.analyticData.resultShared = true;
        ScreenCapture.CaptureScreenshot(FILE_NAME);
        NativeShare.Share(Path.Combine(Application.persistentDataPath, FILE_NAME),
            "Can you beat my score in today's 2048 challenge? market://details?id=" + GameConts.DEFAULT_PACKAGE_NAME);
    }
}
