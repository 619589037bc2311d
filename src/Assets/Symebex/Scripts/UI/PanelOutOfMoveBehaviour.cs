/*
 * Runs the out-of-moves panel, which slides along Y under a three-state machine. Show slides it in
 * and starts a countdown bar, and Skip is called when the bar finishes. Skip works only after the
 * panel has settled. It marks the game ended, flies the panel off, snaps it back to its resting
 * spot, and then shows either the crown target screen followed by the end-game panel, or the
 * end-game panel alone. Hide stops the countdown and slides the panel out.
 */
using UnityEngine;
using DG.Tweening;

public class PanelOutOfMoveBehaviour : MonoBehaviour
{

    /// <summary>
    /// Show sets Appear at once. Skip sets FlyAway while its tween runs. Disappear is set only when
    /// the Hide or Skip tween completes.
    /// </summary>
    public State state;
    [Space]
    public CanvasGroup canvasGroup;

    public RectTransform rectTransform;
    /// <summary>
    /// Anchored Y targets. appearPos is on screen and disappearPos is the resting place. flyPos is
    /// where Skip sends the panel before snapping it back to disappearPos.
    /// </summary>
    public int appearPos;
    public int disappearPos;
    public int flyPos;

    [Space]
    public RectTransform timeEndProgress;
    public Vector2 sizeNormal;
    public Vector2 sizeEnd;

    /// <summary>
    /// Becomes true 0.5 s after the slide-in completes, and false again on Hide or Skip. Until then
    /// Skip is ignored.
    /// </summary>
    bool skipable = false;

    public void Show()
    {
        // Show is ignored while a power-up is being selected.
        if (Singleton<GameController>.Instance.currentPowerUpSelect != PowerUpType.None) return;

        // A repeated Show while already in Appear does not restart the tweens.
        if (state != State.Appear)
        {
            canvasGroup.alpha = 1f;
            state = State.Appear;
            Singleton<GameController>.Instance.gameUIController.ShowUIForOutOfMove();
            rectTransform.DOAnchorPosY(appearPos, 0.3f).SetEase(Ease.OutBack).OnComplete(() =>
                                                  {
                                                      Singleton<AppManager>.Instance.SafeRunAction(() =>
                                                      {
                                                          skipable = true;
                                                      }, 0.5f);

                                                  });

            // The bar resets to full each time. After 0.8 s it shrinks over TIME_WAIT_END_GAME
            // seconds, then calls Skip. The 0.3 s slide plus the 0.5 s wait also equals 0.8 s, so
            // skipable is normally set before the bar ends.
            timeEndProgress.sizeDelta = sizeNormal;
            timeEndProgress.DOSizeDelta(sizeEnd, GameConts.TIME_WAIT_END_GAME).SetDelay(0.8f).OnComplete(() =>
            {
                Skip();
            });

        }
    }

    public void Hide()
    {
        if (state != State.Disappear)
        {
            // Killing the bar tween prevents its OnComplete from calling Skip after the panel is
            // hidden.
            timeEndProgress.DOKill();
            skipable = false;
            rectTransform.DOAnchorPosY(disappearPos, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
                                                  {
                                                      state = State.Disappear;
                                                      canvasGroup.alpha = 0f;
                                                  });

        }
    }

    public void Skip()
    {
        // Acts only once: the state moves to FlyAway and skipable is cleared, so a timer Skip and
        // a tapped Skip cannot both run.
        if (state == State.Appear && skipable)
        {
            Singleton<GameController>.Instance.isEndGame = true;
            skipable = false;
            state = State.FlyAway;
            timeEndProgress.DOKill();
            rectTransform.DOAnchorPosY(flyPos, 0.45f).SetEase(Ease.InBack).OnComplete(() =>
                                 {
                                     // Snaps the panel back to disappearPos so that the next Show
                                     // slides in from the usual place.
                                     rectTransform.anchoredPosition = new Vector2(0, disappearPos);
                                     state = State.Disappear;
                                     canvasGroup.alpha = 0f;
                                     System.Action endGame = () =>
                                     {
                                         Singleton<GameController>.Instance.ShowEndGamePanel();
                                     };
                                     // With a newly unlocked crown, the target screen and end-game
                                     // music come first, and the end-game panel opens when the
                                     // target screen calls endGame.
                                     if (Singleton<GameController>.Instance.currentGameManager.hasUnlockNewCrown)
                                     {
                                         Singleton<GameController>.Instance.gameUIController.ShowUIForTarget();
                                         Singleton<GameController>.Instance.targetManager.Show(endGame, true);
                                         Singleton<SoundManager>.Instance.PlayMusic(SoundType.EndGameBgm);
                                     }
                                     else
                                     {
                                         endGame();
                                     }
                                 });
        }
    }

    public enum State
    {
        Appear,
        Disappear,
        FlyAway
    }
}
