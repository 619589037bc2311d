/*
 * Drives the in-game HUD for one board session. Power-up buttons are dimmed or restored through
 * CanvasGroup fades and highlighted through Animator bools. Each game phase (target preview, play,
 * end, out of moves) slides a fixed set of UIMovementController buttons in or out, and the mix of
 * Show and Hide calls decides what is visible. Leaderboard and more-games actions hand off to
 * other managers.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameUIController : MonoBehaviour
{
    public CreditBehaviour credit;

    [Space]
    [Header("Movement")]
    public UIMovementController    botUI;
    public UIMovementController    btnShop;
    public UIMovementController    btnOption;
    public UIMovementController    btnClear;
    public UIMovementController    btnX2;
    public UIMovementController    btnUndo;
    public UIMovementController    btnRetry;
    public UIMovementController    btnPlay;

    [Space]
    [Header("Button")]
    public CanvasGroup            grUndo;
    public CanvasGroup            grRemover;

    [Space]
    [Header("Anim")]
    public Animator                     animRemover;
    public Animator                     animX2;
    public Animator                     animUndo;

    [Space]
    [Header("Play Group")]
    public Button                       playButtonObj;
    public Button                       btnSkip;
    public Button                       btnX2Reward;

    [SerializeField] private Transform          MoreGameButton;

    #region -- Action
    /// <summary>
    /// Sets the same IsHighlight bool on all three power-up animators so they pulse together;
    /// DisableHighlightPowerups clears it on the same three.
    /// </summary>
    public void EnableHighlightPowerups() {
        animRemover.SetBool("IsHighlight", true);
        animX2.SetBool("IsHighlight", true);
        animUndo.SetBool("IsHighlight", true);
    }

    public void DisableHighlightPowerups() {
        animRemover.SetBool("IsHighlight", false);
        animX2.SetBool("IsHighlight", false);
        animUndo.SetBool("IsHighlight", false);
    }

    /// <summary>
    /// Input is cut at once, but the alpha fades to 0.7 over 0.25 s, so the button stays on screen
    /// dimmed rather than hidden; EnableUndo reverses both steps.
    /// </summary>
    public void DisableUndo() {
        grUndo.interactable = false;
        grUndo.DOFade(0.7f, 0.25f);
    }

    public void EnableUndo() {
        grUndo.interactable = true;
        grUndo.DOFade(1f, 0.25f);
    }

    public void DisableRemover() {
        grRemover.interactable = false;
        grRemover.DOFade(0.7f, 0.25f);
    }

    public void EnableRemover() {
        grRemover.interactable = true;
        grRemover.DOFade(1f, 0.25f);
    }
    #endregion

    #region -- Show UI
    /// <summary>
    /// Target view shows only the play button; the option button is deactivated only after its hide
    /// animation completes.
    /// </summary>
    public void ShowUIForTarget(){
        btnShop.Hide();
        btnOption.Hide(()=>btnOption.gameObject.SetActive(false));
        btnClear.Hide();
        btnX2.Hide();
        btnUndo.Hide();

        btnRetry.Hide();

        btnPlay.Show();
    }

    public void ShowUIForPlayGame(){
        btnShop.Show();
        btnOption.Show();
        btnClear.Show();
        btnX2.Show();
        btnUndo.Show();

        btnRetry.Hide();

        btnPlay.Hide();
    }

    /// <summary>
    /// Hides every play-phase button but leaves retry as it is; ShowReTryButton brings retry in
    /// separately.
    /// </summary>
    public void ShowUIForEndGame(){
        btnShop.Hide();
        btnOption.Hide(()=>btnOption.gameObject.SetActive(false));
        btnClear.Hide();
        btnX2.Hide();
        btnUndo.Hide();

        btnPlay.Hide();
    }

    public void ShowReTryButton(){
        btnRetry.Show();
    }

    /// <summary>
    /// Hides only shop and option, so the power-up buttons stay on screen.
    /// </summary>
    public void ShowUIForOutOfMove(){
        btnShop.Hide();
        btnOption.Hide(()=>btnOption.gameObject.SetActive(false));
    }
    #endregion

    #region Leaderboard
    /// <summary>
    /// Power-up use is turned off before either leaderboard opens; regular maps open the platform
    /// leaderboard and daily challenges open the Firebase-backed one.
    /// </summary>
    public void ShowNativerLeaderboard()
    {
        GameController.Instance.currentGameManager.DisableUsingPowerUp(true);
        if(!GameController.Instance.currentMap.isDailyChallenge){
            NativeLeaderboardController.Instance.ShowCurrentLeaderboard();
        }else{
            FirebaseManager.Instance.ShowNativeLeaderBoard();
        }
    }
    #endregion

    #region Button
    public void ShowMoreGame() {
        AnalyticManager.Instance.SetEventMoreGame();
        Application.OpenURL("market://search?q=pub:Obmelor+Studio");
        GameConts.IsTapMoreGame = true;

        if (MoreGameButton != null) {
            if (!GameConts.IsTapMoreGame) {
                MoreGameButton.SetSiblingIndex(4);
            }
            else {
                MoreGameButton.SetSiblingIndex(12);
            }
        }
    }
    #endregion
}
