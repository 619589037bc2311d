/*
 * Runs the rating prompt as a small state machine: Ask, then Rate on yes or Feedback on no. Show
 * pauses the game, turns off the back key, fades in and binds the buttons. Each state change swaps
 * the message while the chat box is scaled to zero, and rebinds both buttons. The final choices
 * log an analytics label and call Hide, which resumes the game and the back key. The rate choice
 * then opens the store listing and the feedback choice opens mail.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class RatingPanelBehaviour : MonoBehaviour
{
    public State state;
    public CanvasGroup canvasGroup;
    public RectTransform chatBoxRect;
    public Text txtMessage;
    public Button btnYes;
    public Button btnNo;
    public Text txtNo;

    public void Show()
    {
        // The back key stays off until Hide turns it back on.
        Singleton<GameController>.Instance.canUseBackKey = false;
        Singleton<GameTextManager>.Instance.CheckFontForVN(txtMessage);
        Singleton<GameTextManager>.Instance.CheckFontForVN(txtNo);

        // currentGameManager may be null. The pause is set now and again once the fade completes.
        if (Singleton<GameController>.Instance.currentGameManager != null)
            Singleton<GameController>.Instance.currentGameManager.state = GameState.Paused;
        gameObject.SetActive(true);

        state = State.Ask;
        canvasGroup.DOFade(1, 0.3f).OnComplete(() =>
        {
            if (Singleton<GameController>.Instance.currentGameManager != null)
                Singleton<GameController>.Instance.currentGameManager.state = GameState.Paused;
        });

        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
        txtMessage.text = Singleton<GameTextManager>.Instance.LoadTextFromId(TEXT_ID.RATING_MESSAGE);
        txtNo.text = Singleton<GameTextManager>.Instance.LoadTextFromId(TEXT_ID.NO);

        // Clears the runtime listeners before adding new ones, so repeated Show calls or state
        // changes do not stack handlers.
        btnNo.onClick.RemoveAllListeners();
        btnYes.onClick.RemoveAllListeners();

        btnYes.onClick.AddListener(ChangeStateRating);
        btnNo.onClick.AddListener(ChangeStateFeedBack);
    }

    public void Hide()
    {
        // Input is cut off at once, so no second tap lands during the 0.3 s fade. The object is
        // deactivated only after the fade.
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;

        canvasGroup.DOFade(0, 0.3f).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
        // Play resumes immediately, not after the fade-out.
        if (Singleton<GameController>.Instance.currentGameManager != null)
            Singleton<GameController>.Instance.currentGameManager.state = GameState.Playing;
        Singleton<GameController>.Instance.canUseBackKey = true;
    }

    public void ChangeStateFeedBack()
    {
        if (Singleton<GameController>.Instance.currentGameManager != null)
            Singleton<GameController>.Instance.currentGameManager.state = GameState.Paused;
        state = State.Feedback;
        // The message text changes only while the box is scaled to zero. The "No" label changes at
        // once.
        chatBoxRect.DOScale(0f, 0.3f).OnComplete(() =>
        {
            txtMessage.text = Singleton<GameTextManager>.Instance.LoadTextFromId(TEXT_ID.RATING_ASK_FOR_FEEDBACK);
            chatBoxRect.DOScale(1f, 0.3f);
        });

        txtNo.text = Singleton<GameTextManager>.Instance.LoadTextFromId(TEXT_ID.NOT_NOW);

        btnNo.onClick.RemoveAllListeners();
        btnYes.onClick.RemoveAllListeners();

        btnYes.onClick.AddListener(OnClickFeedback);
        btnNo.onClick.AddListener(OnClickNotNow);
    }

    public void ChangeStateRating()
    {
        if (Singleton<GameController>.Instance.currentGameManager != null)
            Singleton<GameController>.Instance.currentGameManager.state = GameState.Paused;
        state = State.Rate;
        chatBoxRect.DOScale(0f, 0.3f).OnComplete(() =>
        {
            txtMessage.text = Singleton<GameTextManager>.Instance.LoadTextFromId(TEXT_ID.RATING_ASK_FOR_RATING);
            chatBoxRect.DOScale(1f, 0.3f);
        });

        txtNo.text = Singleton<GameTextManager>.Instance.LoadTextFromId(TEXT_ID.NOT_NOW);

        btnNo.onClick.RemoveAllListeners();
        btnYes.onClick.RemoveAllListeners();

        btnYes.onClick.AddListener(OnClickRate);
        btnNo.onClick.AddListener(OnClickNotNow);
    }

    public void OnClickNotNow()
    {
        // Only the Rate and Feedback states bind this handler, so the state decides which of the
        // two labels is logged.
        if (state == State.Rate)
        {
            Singleton<AnalyticManager>.Instance.SetEventRateGame("DONT_RATE");
        }
        else
        {
            Singleton<AnalyticManager>.Instance.SetEventRateGame("DONT_FEEDBACK");
        }

        // Hide runs before the mail or store is opened, so the game is already back to Playing.
        Hide();
    }

    public void OnClickFeedback()
    {
        Singleton<AnalyticManager>.Instance.SetEventRateGame("FEEDBACK");
        Hide();
        MailHelper.SendMailFeedback();

    }

    public void OnClickRate()
    {
        Singleton<AnalyticManager>.Instance.SetEventRateGame("RATE");
        Hide();
        // Opens the store listing for the package named by DEFAULT_PACKAGE_NAME.
        Application.OpenURL("market://details?id=" + GameConts.DEFAULT_PACKAGE_NAME);
    }


    public enum State
    {
        Ask, Feedback, Rate
    }
}
