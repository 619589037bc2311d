/*
 * Runs the credits panel. Awake fills the text from a fixed string, and Show fades the panel in
 * and sets the UI movement state to Credit. Hide, also reached with Escape while the panel shows,
 * fades it out and sets the state back to Option once the fade ends.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CreditBehaviour : MonoBehaviour
{
    private const string creditInfo = "2048 Daily Challenges\n(C) 2018 Obmelor Studio\n\nProudly brought to you by:\nRobin Hale (producer)\nKim Sato (game designer)\nDana Brooks (artist)\nCasey Ford (programmer)\n\nThanks to:\nAlex Reed, Jamie Cole, Taylor Shaw, Morgan Blake, Riley Stone, Quinn Avery\n\nAudio credits:\nincompetech.com (Lobby Time, Sweeter Vermouth, Shades of Spring, NoGoodLayabout)\nEvan Price (Bluesy Vibe)\nQuiet Companion (Bet On It)\nmusicradar.com\nfreesound.org (sounduser01, sounduser02, sounduser03, sounduser04, sounduser05, sounduser06, sounduser07, sounduser08, sounduser09, sounduser10, sounduser11, sounduser12, sounduser13)\nhttps://www.zapsplat.com";

    public CanvasGroup canvasGroup;
    public Text txtInfo;

    public bool isShow = false;

    private void Awake()
    {
        txtInfo.text = creditInfo;
    }

    public void Show()
    {
        Singleton<GameUIMovementManager>.Instance.state = GameUIMovementManager.State.Credit;
        isShow = true;
        // Stops an unfinished fade-out, whose completion would otherwise set the state to Option
        // and block input after this show.
        canvasGroup.DOKill();
        canvasGroup.DOFade(1f, 0.3f);
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
    }

    public void Hide()
    {
        Singleton<SoundManager>.Instance.PlayButtonSound();
        // Cleared at once so further Escape presses do not start another hide.
        isShow = false;
        canvasGroup.DOFade(0f, 0.25f).OnComplete(() =>
        {
            Singleton<GameUIMovementManager>.Instance.state = GameUIMovementManager.State.Option;
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
        });
    }

    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape) && isShow)
        {
            Hide();
        }
    }
}
