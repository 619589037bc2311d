/*
 * Runs one play session on top of three fixed-size boards. SetupGameBoard resets goals, score and
 * UI for a MapSetting and picks the BoardManager matching its size, which becomes
 * currentGameManager for every later call. Update sends Escape to whichever screen
 * GameUIMovementManager reports. The option and shop panels slide in and out under an isSliding
 * guard. Remover and doubler power-ups work in two steps: a Setup method stores a handler in
 * tileCallback and makes tiles clickable, then that handler gets the chosen tile, changes it and
 * charges the power-up. Undo, by contrast, applies at once.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GameController : Singleton<GameController>
{
    #region Loading screen

    public CanvasGroup loadingOverlayPannel;

    #endregion Loading screen

    #region Controllers

    public MainMenuController mainMenuController;

    public TutorialController tutorialController;

    public AskForPushNotification askForPushNotification;

    public RatingPanelBehaviour ratingPanelBehaviour;

    public DailyLeaderboardBehaviour dailyLeaderboard;

    public CoinBarBehaviour coinBarBehaviour;

    public TargetManager targetManager;

    public OptionController optionController;

    public ShopController shopController;

    public GameEndBehaviour gameEndController;

    public PanelOutOfMoveBehaviour outOfMovePanel;

    public ChatboxEndgameBehaviour chatboxEndGameBehaviour;

    public TodayChallengesController todayChallenge;

    public SpinnerController spinnerController;

    #endregion Controllers

    /// <summary>
    /// Update ignores Escape while this is false. ShowEndGamePanel clears it and HideEndGamePanel
    /// sets it again.
    /// </summary>
    [HideInInspector]
    public bool canUseBackKey = true;

    /// <summary>
    /// ShowEndGamePanel sets this and SetupGameBoard clears it. While it is set, power-ups are
    /// refused, and only while it is set does SetUpEndGameAnalytic send anything.
    /// </summary>
    public bool isEndGame;

    #region Game Manager

    [Space]
    [Header("Boards")]
    public BoardManager gameManager4x4;

    public BoardManager gameManager5x5;

    public BoardManager gameManager6x6;

    /// <summary>
    /// Awake sets this to the 4x4 board, and SetupGameBoard replaces it by board size. Nearly every
    /// other method reads its state.
    /// </summary>
    [HideInInspector]
    public BoardManager currentGameManager;

    /// <summary>
    /// Null until the first SetupGameBoard. OnApplicationPause checks for null, but RestartGame,
    /// ShowEndGamePanel and ShowTutorial read it directly.
    /// </summary>
    public MapSetting currentMap;

    #endregion Game Manager

    #region Game UI

    [Space]
    [Header("UI")]
    public GameUIController gameUIController;

    public Text txtBoardGameName;

    public RectTransform mainGameRect;
    public RectTransform optionPanelRect;
    public RectTransform shopPanelRect;

    #endregion Game UI

    [Space]
    public RectTransform boardTransform;

    #region Move Curve

    [Space]
    [Header("Cuver")]
    public AnimationCurve showCurve;
    #endregion Move Curve

    #region Hint Text

    [Space]
    [Header("Hints")]
    public Text txtHintsClear;

    public Text txtHintsX2;

    public Text txtCanNotUsePowerup;

    #endregion Hint Text

    #region Power Up

    public PowerUpType currentPowerUpSelect;

    [Space]
    public PowerUpButtonController btnRemoverPowerUp;

    public PowerUpButtonController btnDoublerPowerUp;

    public PowerUpButtonController btnUndoPowerUp;

    /// <summary>
    /// Handler for a tile picked while a power-up is active. The setup methods assign it and
    /// StopUsingPowerUp clears it.
    /// </summary>
    public Action<TileBehaviour> tileCallback;

    [HideInInspector]
    public int painterModeValue;

    #endregion Power Up

    /// <summary>
    /// True while the quit confirmation opened from the menu is up, so a second Escape cancels that
    /// dialog rather than opening another one.
    /// </summary>
    private bool haveNativeDialogShowing;

    /// <summary>
    /// Set before a panel slide starts and cleared in the slide's completion callback. Open and
    /// hide requests that arrive during a slide are dropped, not queued.
    /// </summary>
    private bool isSliding;

    protected override void Awake()
    {
        base.Awake();

        // A default board, so pause handling and the panel methods have a target before any map is
        // set up.
        currentGameManager = gameManager4x4;
    }

    private void Start()
    {
        Singleton<FirebaseManager>.Instance.SyncHigScore();
    }

    /// <summary>
    /// On resume during a daily challenge, compares local time in seconds against the stored end
    /// time and returns to the menu once it has passed. Either way it then resyncs the high score
    /// and clears notifications. Pause and resume are passed to the board in every case.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        if (paused)
        {
        }
        else
        {
            if (currentMap != null && currentMap.isDailyChallenge)
            {
                // With no stored end time this reads 0, so any positive current time counts as
                // past the end.
                int endTime = PlayerPrefs.GetInt(GameConts.DEFAULT_CHALLENGE_TIME_END, 0);

                if (GameUtils.getCurrentTimeSecondLocalTime() > endTime)
                {
                    mainMenuController.OpenMenu();
                }
                Singleton<FirebaseManager>.Instance.SyncHigScore();
                Singleton<FirebaseManager>.Instance.ClearNotify();
            }
        }
        if (currentGameManager != null)
        {
            currentGameManager.OnApplicationPauseCustom(paused);
        }
    }

    private void Update()
    {
        // An open rating panel takes all input, including Escape.
        if (ratingPanelBehaviour.gameObject.activeSelf)
        {
            return;
        }
        // Escape is ignored while a UI slide is running, so a screen is never dismissed
        // mid-transition.
        if (canUseBackKey && Input.GetKeyDown(KeyCode.Escape) && !Singleton<GameUIMovementManager>.Instance.isMoving)
        {
            switch (Singleton<GameUIMovementManager>.Instance.state)
            {
                case GameUIMovementManager.State.Game:
                    mainMenuController.OpenMenu();
                    break;

                case GameUIMovementManager.State.Option:
                    HideOptionPanel();
                    break;

                case GameUIMovementManager.State.Shop:
                    shopController.OnTouchResume();
                    break;

                case GameUIMovementManager.State.Menu:
                    // A first Escape on the menu asks to quit and a second one cancels the dialog.
                    // Both callbacks reset the flag so the cycle can repeat.
                    if (!haveNativeDialogShowing)
                    {
                        haveNativeDialogShowing = true;
                        Singleton<DialogsManager>.Instance.ShowMessageDialogs(
                               Singleton<GameTextManager>.Instance.LoadTextFromId(TEXT_ID.CONFIRMATION), Singleton<GameTextManager>.Instance.LoadTextFromId(TEXT_ID.DO_YOU_WANT_TO_QUIT), Singleton<GameTextManager>.Instance.LoadTextFromId(TEXT_ID.YES),
                               Singleton<GameTextManager>.Instance.LoadTextFromId(TEXT_ID.NO),
                               () =>
                               {
                                   Singleton<AppManager>.Instance.CustomApplicationQuit();
                                   haveNativeDialogShowing = false;
                               },
                               () =>
                               {
                                   haveNativeDialogShowing = false;
                               }
                               );
                    }
                    else
                    {
                        Singleton<DialogsManager>.Instance.DoCancel();
                    }
                    break;

                case GameUIMovementManager.State.DailyLeaderboard:
                    dailyLeaderboard.OnClickResume();
                    break;

                case GameUIMovementManager.State.Spinner:
                    spinnerController.Hide();
                    break;

                default:
                    break;
            }
        }
    }

    public void ResetUI()
    {
        if (gameEndController.gameObject.activeSelf)
        {
            HideEndGamePanel();
        }
        outOfMovePanel.Hide();



        txtCanNotUsePowerup.enabled = false;
    }

    #region Setup Map

    public void RestartGame()
    {
        // For a daily challenge, only DateTime.Now.Day (1–31) is compared with dayStartChallenge.
        // If the day differs, the player goes back to the menu instead of getting a rebuilt board.
        if (currentMap.isDailyChallenge)
        {
            if (DateTime.Now.Day != Singleton<FirebaseManager>.Instance.dayStartChallenge)
            {
                mainMenuController.OpenMenu();
            }
            else
            {
                SetupGameBoard(currentMap);
            }
        }
        else
        {
            SetupGameBoard(currentMap);
        }
    }

    public void SetupGameBoard(MapSetting map)
    {
        // Goals are set for every map, but the target panel stays visible only for daily
        // challenges.
        targetManager.SetupGoals(map);

        if (!map.isDailyChallenge)
        {
            targetManager.Hide();
        }

        // Session state is reset before a board is chosen, so score and end-of-game flags never
        // carry over from the last map.
        isEndGame = false;
        currentMap = map;
        painterModeValue = map.painterValue;
        ResetUI();
        Singleton<ScoreTracker>.Instance.Reset();

        txtBoardGameName.text = map.mapName;
        // Example: boardSize 5 selects gameManager5x5. A size outside 4–6 matches no branch and
        // keeps the previous board.
        if (map.boardSize == 4)
        {
            currentGameManager = gameManager4x4;
        }
        else
            if (map.boardSize == 5)
        {
            currentGameManager = gameManager5x5;
        }
        else
            if (map.boardSize == 6)
        {
            currentGameManager = gameManager6x6;
        }

        // The board is shown before SetupBoard fills it, and the tutorial is set up last for the
        // finished board.
        currentGameManager.ShowBoard();
        currentGameManager.SetupBoard(map);

        tutorialController.SetupTut(map);
    }

    public void CheckShowTutorial(MapSetting map, Action onShow = null, Action onClose = null)
    {
        // A daily challenge starts with its board invisible (alpha 0) until the tutorial or target
        // panel is dismissed.
        if (map.isDailyChallenge)
        {
            currentGameManager.canvasGroup.alpha = 0;
        }
        else
        {
            currentGameManager.canvasGroup.alpha = 1;
        }

        // If the tutorial for this map was already seen, the board is made visible, a lingering
        // tutorial is hidden and onClose runs at once. onShow is not called in that case.
        if (tutorialController.HasShowForFirstTime(map))
        {
            currentGameManager.canvasGroup.alpha = 1;

            if (tutorialController.gameObject.activeSelf)
            {
                tutorialController.Hide();
            }
            if (onClose != null)
            {
                onClose.Invoke();
            }
        }
        else
        {
            ShowTutorial(onShow, onClose);
        }
    }

    public void CheckShowTarget(MapSetting map, Action onShow = null)
    {
        // Crowns earned on this map, stored under DEFAULT_CROWN plus mapID and defaulting to 0.
        var star = PlayerPrefs.GetInt(GameConts.DEFAULT_CROWN + map.mapID);

        // Example: a daily map with 2 crowns whose tutorial was already seen pauses the board and
        // shows the target panel. With 3 crowns, or on a non-daily map, the target is hidden and
        // play UI shown. A daily map under 3 crowns whose tutorial is still unseen takes neither
        // branch.
        if (star < 3 && map.isDailyChallenge)
        {
            if (tutorialController.HasShowForFirstTime(map))
            {
                currentGameManager.state = GameState.Paused;
                targetManager.Show(onShow, false);

                gameUIController.ShowUIForTarget();
            }
        }
        else
        {
            targetManager.Hide();
            gameUIController.ShowUIForPlayGame();
        }
    }

    #endregion Setup Map

    #region Using PowerUp

    public void StopUsingPowerUp()
    {
        tileCallback = null;
    }

    /// <summary>
    /// Clears powerUpDone and holds the board Paused until the end of the current frame, and only
    /// then switches to UsingPowerUp.
    /// </summary>
    private IEnumerator _StartUsingPowerUp()
    {
        currentGameManager.powerUpDone = false;
        currentGameManager.state = GameState.Paused;
        yield return new WaitForEndOfFrame();
        currentGameManager.state = GameState.UsingPowerUp;
    }

    #endregion Using PowerUp

    #region Option

    public void OpenOptionPanel()
    {
        if (isSliding)
        {
            return;
        }
        isSliding = true;

        Singleton<SoundManager>.Instance.PlaySound(SoundType.Slide);
        // An active power-up is cancelled before the game pauses behind the options panel.
        if (currentGameManager.state == GameState.UsingPowerUp)
        {
            currentGameManager.DisableUsingPowerUp(true);
        }
        currentGameManager.state = GameState.Paused;
        // The panel is made visible and interactive before it slides in.
        optionController.gameObject.SetActive(true);
        optionController.canvasGroup.alpha = 1;
        optionController.canvasGroup.interactable = true;
        optionController.canvasGroup.blocksRaycasts = true;
        Singleton<GameUIMovementManager>.Instance.ShowOption(() =>
       {
           isSliding = false;
       });
    }

    public void HideOptionPanel()
    {
        if (isSliding)
        {
            return;
        }
        isSliding = true;
        Singleton<SoundManager>.Instance.PlaySound(SoundType.Slide);

        Singleton<GameUIMovementManager>.Instance.ShowGame(() =>
        {
            isSliding = false;
            // Play resumes 0.3 s after the slide ends, checking the board for null first. The
            // panel is then made invisible, non-interactive and inactive.
            Singleton<AppManager>.Instance.SafeRunAction(
                () =>
                {
                    if (currentGameManager != null)
                    {
                        currentGameManager.state = GameState.Playing;
                    }
                }
                , 0.3f);
            optionController.canvasGroup.alpha = 0;
            optionController.canvasGroup.interactable = false;
            optionController.canvasGroup.blocksRaycasts = false;
            optionController.gameObject.SetActive(false);
        });
    }

    #endregion Option

    #region Shop PowerUp

    public void OpenShopPanel()
    {
        if (isSliding)
        {
            return;
        }
        isSliding = true;
        Singleton<SoundManager>.Instance.PlaySound(SoundType.Slide);

        if (currentGameManager.state == GameState.UsingPowerUp)
        {
            currentGameManager.DisableUsingPowerUp(true);
        }
        currentGameManager.state = GameState.Paused;
        shopController.gameObject.SetActive(true);
        shopController.canvasGroup.alpha = 1;
        shopController.canvasGroup.interactable = true;
        shopController.canvasGroup.blocksRaycasts = true;
        // Coin display is refreshed every time the shop opens.
        shopController.coinBar.UpdateCoin();
        Singleton<GameUIMovementManager>.Instance.ShowShop(() =>
      {
          isSliding = false;
      });
    }

    public void HideShopPanel()
    {
        if (isSliding)
        {
            return;
        }
        isSliding = true;
        Singleton<SoundManager>.Instance.PlaySound(SoundType.Slide);

        Singleton<GameUIMovementManager>.Instance.ShowGame(() =>
        {
            isSliding = false;
            Singleton<AppManager>.Instance.SafeRunAction(
                () =>
                {
                    if (currentGameManager != null)
                    {
                        currentGameManager.state = GameState.Playing;
                        // After the shop closes, play resumes and the end-of-game check runs again
                        // on the board.
                        currentGameManager.CheckEndGame();
                    }
                }
                , 0.3f);
            shopController.canvasGroup.alpha = 0;
            shopController.canvasGroup.interactable = false;
            shopController.canvasGroup.blocksRaycasts = false;
            shopController.gameObject.SetActive(false);
        });
    }

    #endregion Shop PowerUp

    #region Hints

    private void ShowHint(Text text)
    {
        // The text is enabled before fading in. HideHint leaves it enabled at alpha 0.
        text.enabled = true;
        text.DOFade(1, 0.5f);
    }

    private void HideHint(Text text)
    {
        text.DOFade(0, 0.5f);
    }

    private void ShowCanNotUseMorePowerUp()
    {
        txtCanNotUsePowerup.enabled = true;
        // Fades in over 0.5 s, then fades out over 0.5 s starting after a 3 s delay.
        txtCanNotUsePowerup.DOFade(1, 0.5f);
        txtCanNotUsePowerup.DOFade(0, 0.5f).SetDelay(3);
    }

    #endregion Hints

    public void HideHintTexts()
    {
        HideHint(txtHintsClear);
        HideHint(txtHintsX2);
    }

    public void UpdatePowerUp()
    {
        btnRemoverPowerUp.UpdateTextNumber();
        btnUndoPowerUp.UpdateTextNumber();
        btnDoublerPowerUp.UpdateTextNumber();
    }

    public void AlignGameUIWithBanner()
    {
        // Slides the three panels to y = 0 over 0.2 s. AlignGameUIWithOutBanner moves them to y =
        // -10 instead.
        mainGameRect.DOAnchorPosY(0, 0.2f);
        optionPanelRect.DOAnchorPosY(0, 0.2f);
        shopPanelRect.DOAnchorPosY(0, 0.2f);
    }

    public void AlignGameUIWithOutBanner()
    {
        mainGameRect.DOAnchorPosY(-10, 0.2f);
        optionPanelRect.DOAnchorPosY(-10, 0.2f);
        shopPanelRect.DOAnchorPosY(-10, 0.2f);
    }

    public void SetupRemoverPowerUp()
    {
        // Refused while an effect is playing, while a power-up is already active, or after the
        // game has ended.
        if (currentGameManager.state == GameState.WaitForEffect || currentGameManager.state == GameState.UsingPowerUp || isEndGame)
        {
            return;
        }
        // Power-ups share one per-game limit: timeUsePowerUp counts remover, doubler and undo uses
        // alike, and is checked against MAX_POWER_UP_CAN_USE.
        if (currentGameManager.timeUsePowerUp < GameConts.MAX_POWER_UP_CAN_USE)
        {
            currentPowerUpSelect = PowerUpType.Remover;
            txtHintsX2.enabled = false;
            ShowHint(txtHintsClear);

            if (currentGameManager.state == GameState.UsingPowerUp)
            {
                return;
            }
            // Nothing is charged here. OnRemoverPowerUp decrements the stock once a tile is
            // actually chosen.
            tileCallback = OnRemoverPowerUp;
            currentGameManager.EnableClickTiles();
            StartCoroutine(_StartUsingPowerUp());
            if (outOfMovePanel.gameObject.activeSelf)
            {
                outOfMovePanel.Hide();
            }
        }
        else
        {
            ShowCanNotUseMorePowerUp();
        }
    }

    public void SetUpDoublerPowerUp()
    {
        if (currentGameManager.state == GameState.WaitForEffect || currentGameManager.state == GameState.UsingPowerUp || isEndGame)
        {
            return;
        }
        if (currentGameManager.timeUsePowerUp < GameConts.MAX_POWER_UP_CAN_USE)
        {
            currentPowerUpSelect = PowerUpType.Doubler;
            txtHintsClear.enabled = false;
            ShowHint(txtHintsX2);

            if (currentGameManager.state == GameState.UsingPowerUp)
            {
                return;
            }
            // The doubler uses its own tile-enabling rule, unlike the remover's EnableClickTiles.
            tileCallback = OnDoublerPowerUp;

            currentGameManager.EnableClickTilesForDoublerPowerUp();

            StartCoroutine(_StartUsingPowerUp());

            if (outOfMovePanel.gameObject.activeSelf)
            {
                outOfMovePanel.Hide();
            }
            gameUIController.DisableHighlightPowerups();
        }
        else
        {
            ShowCanNotUseMorePowerUp();
        }
    }

    public void OnClickUndoButton()
    {
        // Unlike the other power-ups, undo is allowed while one is active. It applies immediately
        // and DisableUsingPowerUp(true) then cancels any pending selection.
        if (currentGameManager.state == GameState.WaitForEffect || isEndGame)
        {
            return;
        }
        if (currentGameManager.timeUsePowerUp < GameConts.MAX_POWER_UP_CAN_USE)
        {
            currentGameManager.RestoreLastCheckPoint();
            // Undoing out of a stuck position hides the out-of-moves panel and returns the board
            // to Playing.
            if (outOfMovePanel.gameObject.activeSelf)
            {
                outOfMovePanel.Hide();
                currentGameManager.state = GameState.Playing;
            }
            // Consumes one undo from player data and counts toward both the per-game limit and the
            // analytics.
            Singleton<PlayerDataManagement>.Instance.currentData.undo--;
            btnUndoPowerUp.UpdateTextNumber();
            gameUIController.DisableHighlightPowerups();
            currentGameManager.timeUsePowerUp++;
            currentGameManager.analyticData.undoUsed++;
            currentGameManager.DisableUsingPowerUp(true);
            if (currentGameManager.CanMove())
            {
                gameUIController.ShowUIForPlayGame();
            }
        }
        else
        {
            ShowCanNotUseMorePowerUp();
        }
    }

    private void OnRemoverPowerUp(TileBehaviour tile)
    {
        Singleton<SoundManager>.Instance.PlayButtonSound();
        // The checkpoint is saved only after the clear finishes, through its callback. Empty tiles
        // and counters update right away.
        tile.Clear(() =>
        {
            currentGameManager.UpdateRemoveButtonStatus();
            currentGameManager.SaveCheckPoint();
        });

        currentGameManager.UpdateEmptyTiles();

        Singleton<PlayerDataManagement>.Instance.currentData.remover--;
        btnRemoverPowerUp.UpdateTextNumber();
        gameUIController.DisableHighlightPowerups();
        // One use: remover stock goes down by one, and both the per-game counter and the analytics
        // go up by one.
        currentGameManager.timeUsePowerUp++;
        currentGameManager.analyticData.removeUsed++;
        if (currentGameManager.CanMove())
        {
            gameUIController.ShowUIForPlayGame();
        }
    }

    private void OnDoublerPowerUp(TileBehaviour tile)
    {
        Singleton<SoundManager>.Instance.PlayButtonSound();

        // A frozen tile's number is doubled in place with a merge animation, e.g. 8 becomes 16.
        // Other tiles go through UpGradeTile instead.
        if (tile.TileType == TileType.Frozen)
        {
            tile.SetTileNumber(tile.Number * 2);
            tile.PlayMergeAnimation(1.1f, 0.12f);
        }
        else
        {
            tile.UpGradeTile();
        }
        currentGameManager.SaveCheckPoint();
        Singleton<PlayerDataManagement>.Instance.currentData.doubler--;
        btnDoublerPowerUp.UpdateTextNumber();
        currentGameManager.timeUsePowerUp++;
        currentGameManager.analyticData.x2Used++;
        if (currentGameManager.CanMove())
        {
            gameUIController.ShowUIForPlayGame();
        }
    }

    public void OnTouchResume()
    {
        Singleton<SoundManager>.Instance.PlayButtonSound();
    }

    public void OnTouchRestart()
    {
        Singleton<SoundManager>.Instance.PlayButtonSound();
        Singleton<SoundManager>.Instance.PlayMainGameMusic();
        // Analytics run before the saved board is cleared. They do nothing unless the game has
        // ended.
        SetUpEndGameAnalytic();

        currentGameManager.ClearSavedBoard();

        if (currentGameManager.hasUnlockNewCrown)
        {
            // Only the first restart after unlocking a new crown shows the rating panel. The key
            // is then set to 1, so later crowns show an interstitial ad instead.
            int timeCount = PlayerPrefs.GetInt("RATING_TIME_COUNT", 0);
            if (timeCount == 0)
            {
                ratingPanelBehaviour.Show();
            }
            else
            {
                Singleton<AdsManager>.Instance.ShowInterstitial();
            }
            PlayerPrefs.SetInt("RATING_TIME_COUNT", 1);
            PlayerPrefs.Save();
        }
        else
        {
            Singleton<AdsManager>.Instance.ShowInterstitial();
        }

        HideEndGamePanel();
        RestartGame();
        gameUIController.ShowUIForPlayGame();
    }

    #region Panel

    public void ShowOutOfMovePanel()
    {
        outOfMovePanel.Show();
    }

    #region EndGame

    public void ShowEndGamePanel()
    {
        canUseBackKey = false;
        // The active power-up is cancelled without triggering another end-of-game check, and
        // isEndGame is set before the panel opens.
        currentGameManager.DisableUsingPowerUpWithOutCheckEndGame();
        isEndGame = true;
        Singleton<SoundManager>.Instance.PlayBackgroundMusic(SoundType.EndGameBgm);
        gameEndController.Show();
        currentGameManager.state = GameState.GameOver;

        // The score is passed to the end-game chatbox only for a new high score in a daily
        // challenge.
        if (currentMap.isDailyChallenge && Singleton<ScoreTracker>.Instance.hasNewHighScore)
        {
            chatboxEndGameBehaviour.CheckScore(Singleton<ScoreTracker>.Instance.Score);
        }
    }

    public void HideEndGamePanel()
    {
        canUseBackKey = true;
        gameEndController.Hide();
    }

    #endregion EndGame

    #endregion Panel

    #region Target And Tutorial

    public void OnTouchPlay()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundType.Slide);
        // A visible target panel is detected by alpha above 0. Dismissing it restores the board
        // alpha that CheckShowTutorial may have set to 0.
        if (targetManager.canvasGroup.alpha > 0)
        {
            currentGameManager.canvasGroup.alpha = 1;

            targetManager.Hide();

            gameUIController.ShowUIForPlayGame();
        }
        if (tutorialController.gameObject.activeSelf)
        {
            tutorialController.Hide();
            // For daily challenges the play UI is not restored here when the tutorial closes.
            if (!currentMap.isDailyChallenge)
            {
                gameUIController.ShowUIForPlayGame();
            }
        }
    }

    public void ShowTutorial(Action onShow = null, Action onClose = null, bool showFull = false)
    {
        // showFull forces the mini classic tutorial. Otherwise it appears only in a non-classic
        // mode whose player has not yet seen the classic tutorial.
        if (showFull)
        {
            tutorialController.ShowMiniClassicTut();
        }
        else
        {
            if (currentMap.gameMode != GameMode.Classic)
            {
                if (!tutorialController.HasShowForFirstTime(GameMode.Classic))
                {
                    tutorialController.ShowMiniClassicTut();
                }
                else
                {
                    tutorialController.DisableMiniClassicTut();
                }
            }
            else
            {
                tutorialController.DisableMiniClassicTut();
            }
        }
        gameUIController.ShowUIForTarget();
        tutorialController.Show(onShow);
        // onClose is assigned after Show, so each call replaces the previous close handler.
        tutorialController.onClose = onClose;
    }

    public void HideTutorial()
    {
        tutorialController.Hide();
    }

    #endregion Target And Tutorial

    public void SetUpEndGameAnalytic()
    {
        // Does nothing unless the game has ended, so a restart from mid-game sends no end event.
        if (!isEndGame)
        {
            return;
        }

        var data = currentGameManager.analyticData;

        // Best tile and score are written into the board's analytic data before the event is sent,
        // and the total-played count then goes up.
        data.bestTile = currentGameManager.GetMaxTileNumber();
        data.totalScore = Singleton<ScoreTracker>.Instance.Score;

        Singleton<AnalyticManager>.Instance.SetEventEndgame(currentMap, data.totalScore, data.bestTile, data.undoUsed, data.removeUsed, data.x2Used, data.resultShared);
        Singleton<PlayerDataManagement>.Instance.currentDataForAnalytic.totalPlayed++;
    }

    public void ShowLuckyWheel()
    {
        Singleton<SoundManager>.Instance.PlayButtonSound();
        spinnerController.Show();
    }

    public void HideMiniShop()
    {
        btnUndoPowerUp.miniShop.Hide();
        btnDoublerPowerUp.miniShop.Hide();
        btnRemoverPowerUp.miniShop.Hide();
    }
}
