/*
 * Shows a first-launch prompt once. Either answer writes FIRST_TIME = 1, after which Awake hides
 * the panel at once and shows the scroll view. "Yes" marks the classic tutorial as seen and hides
 * it, while "No" shows it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FirstTimePanel : MonoBehaviour
{
    private const string FIRST_TIME_KEY = "FIRST_TIME";
    public Image imgBackground;
    public CanvasGroup canvasGroup;
    public GameObject classicTutorial;
    public ScrollRect scrollRect;

    private void Awake()
    {
        if (PlayerPrefs.GetInt(FIRST_TIME_KEY, 0) == 1)
        {
            scrollRect.gameObject.SetActive(true);
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Fades the panel and then its background before deactivating it. ForceHide deactivates it
    /// after 1 s whether or not the fades have finished.
    /// </summary>
    private void Hide()
    {
        scrollRect.gameObject.SetActive(true);
        canvasGroup.DOFade(0, 0.2f).OnComplete(() =>
        {
            imgBackground.DOFade(0, 0.2f).OnComplete(() =>
            {
                gameObject.SetActive(false);

            });
        });
        Invoke("ForceHide", 1);
    }

    private void ForceHide()
    {
        gameObject.SetActive(false);
    }


    public void OnClickYes()
    {
        Hide();
        classicTutorial.SetActive(false);
        PlayerPrefs.SetInt(FIRST_TIME_KEY, 1);
        PlayerPrefs.Save();
        Singleton<GameController>.Instance.tutorialController.SetShowForFirstTime(GameMode.Classic);
        Singleton<AnalyticManager>.Instance.SetEventFirstLaunch(false);
    }

    public void OnClickNo()
    {
        Hide();
        classicTutorial.SetActive(true);
        PlayerPrefs.SetInt(FIRST_TIME_KEY, 1);
        PlayerPrefs.Save();
        Singleton<AnalyticManager>.Instance.SetEventFirstLaunch(true);
    }

    /// <summary>
    /// Hides the classic tutorial after a 1 s delay.
    /// </summary>
    public void HideClassicTutorial()
    {
        Singleton<AppManager>.Instance.SafeRunAction(
            () =>
            {
                classicTutorial.SetActive(false);
            }
           , 1f);
    }
}
