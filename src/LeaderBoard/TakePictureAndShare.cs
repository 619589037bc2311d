using System.Collections;
using System.IO;
using UnityEngine;

public class TakePictureAndShare : MonoBehaviour
{
    private const string FILE_NAME = "share.png";

    public void Share()
    {
        // The result counts as shared once the request is made, before any picture exists.
        Singleton<GameController>.Instance.currentGameManager.analyticData.resultShared = true;
        StartCoroutine(CaptureAndShare());
    }

    // The screen can be read only once the frame is drawn; the picture is written then, and shared after it.
    private IEnumerator CaptureAndShare()
    {
        yield return new WaitForEndOfFrame();
        // Every share overwrites the same file.
        string path = Path.Combine(Application.persistentDataPath, FILE_NAME);
        Texture2D picture = ScreenCapture.CaptureScreenshotAsTexture();
        File.WriteAllBytes(path, picture.EncodeToPNG());
        // The captured texture is destroyed by hand; Unity does not free it on its own.
        Destroy(picture);
        NativeShare.Share(path,
            "Can you beat my score in today's 2048 challenge? market://details?id=" + GameConts.DEFAULT_PACKAGE_NAME);
    }
}
