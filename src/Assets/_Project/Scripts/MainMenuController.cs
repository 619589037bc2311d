/*
 * Switches the screen between the main menu and gameplay by toggling two CanvasGroups around
 * GameUIMovementManager transitions. StartGameWithMap sets up the board and closes the menu, and
 * OpenMenu saves and tears down the running game, clears GameController's current game and map,
 * and refreshes coins and every tile's crowns. A lucky-wheel countdown polls a PlayerPrefs
 * timestamp every 0.5 s until the spin is available, and ResetTimeForLuckyWheel sets the next time
 * from remote config. The clickable flag is shared with the menu tiles to ignore taps while a game
 * is starting.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuController : MonoBehaviour
{
    private const string FIRST_TIME_KEY = "FIRST_TIME";

    public CanvasGroup mainMenuObj;
    public CanvasGroup mainGameObj;
    public ScrollRect scrollMenu;
    public CoinBarBehaviour coinBar;
    /// <summary>
    /// Every tile here gets its crowns refreshed in OpenMenu and its unlock panel closed in
    /// OnChange.
    /// </summary>
    public MainMenuButtonController[] allMainMenuButton;

    [Space]
    [Header("Lucky Wheel")]
    public GameObject luckyWheelCounterObj;
    public GameObject luckyWheelMenuButton;
    public Text txtLuckyWheelTimer;
	[SerializeField] private Transform MoreGameButton;

	/// <summary>
	/// Cleared by MainMenuButtonController.OnClick and set back by it 1 s later.
	/// </summary>
	[HideInInspector]
    public bool clickable = true;

    /// <summary>
    /// The map-editor check runs 0.5 s after Start, and the lucky-wheel polling starts at once;
    /// MoreGameButton goes to index 4 or 12 depending on GameConts.IsTapMoreGame.
    /// </summary>
    void Start()
    {
        Invoke("CheckIsOpenFromEditor", 0.5f);
        UpdateTimeForLuckyWheel();
		
		if(MoreGameButton != null)
		{
			if (!GameConts.IsTapMoreGame)
				MoreGameButton.SetSiblingIndex(4);
			else
				MoreGameButton.SetSiblingIndex(12);
		}
	}

	public void ResetSiblingIndexMoreGame()
	{
		if (MoreGameButton != null)
		{
			if (!GameConts.IsTapMoreGame)
				MoreGameButton.SetSiblingIndex(4);
			else
				MoreGameButton.SetSiblingIndex(12);
		}
	}

	/// <summary>
	/// When AppManager marks that the game was opened from the map editor, the edited map starts
	/// directly, skipping the menu.
	/// </summary>
	void CheckIsOpenFromEditor()
    {
        if (Singleton<AppManager>.Instance.isOpenGameFromMapEditor)
        {
            StartGameWithMap(Singleton<AppManager>.Instance.currentMapEdit);
        }
    }

    /// <summary>
    /// The menu is made visible and interactive before the slide, while the game group is hidden
    /// only in the transition callback, so both show during the animation. The daily-challenge
    /// check reads currentMap before it is set to null below. The board is saved, paused, cleared
    /// and hidden before currentGameManager is set to null, so later code must not use those
    /// references until a new game is set up.
    /// </summary>
    public void OpenMenu()
    {
        mainMenuObj.alpha = 1;
        mainMenuObj.interactable = true;
        mainMenuObj.blocksRaycasts = true;

        // A vertical normalized position of 1 scrolls the menu back to the top.
        scrollMenu.verticalNormalizedPosition = 1f;
        Singleton<GameUIMovementManager>.Instance.ShowMenu(delegate
        {
            mainGameObj.alpha = 0;
            mainGameObj.interactable = false;
            mainGameObj.blocksRaycasts = false;
            Singleton<GameController>.Instance.HideTutorial();
            Singleton<AdsManager>.Instance.ShowInterstitial();
        });

        Singleton<SoundManager>.Instance.PlaySound(SoundType.Slide);
        Singleton<SoundManager>.Instance.PlayBackgroundMusic(SoundType.MenuBgm);

        Singleton<GameController>.Instance.SetUpEndGameAnalytic();
        if (Singleton<GameController>.Instance.currentMap.isDailyChallenge)
        {
            Singleton<GameController>.Instance.askForPushNotification.Show();
        }
        Singleton<GameController>.Instance.currentGameManager.DisableUsingPowerUp(true);
        Singleton<GameController>.Instance.currentGameManager.SaveBoard();
        Singleton<GameController>.Instance.currentGameManager.state = GameState.Paused;

        Singleton<GameController>.Instance.currentGameManager.Clear();
        Singleton<GameController>.Instance.currentGameManager.HideBoard();
        
        Singleton<GameController>.Instance.currentGameManager = null;
        Singleton<GameController>.Instance.currentMap = null;
        Singleton<GameController>.Instance.ResetUI();
        Singleton<GameController>.Instance.HideMiniShop();

        coinBar.UpdateCoin();
        Singleton<AnalyticManager>.Instance.UpdateUserProperties(Singleton<PlayerDataManagement>.Instance.currentDataForAnalytic);
        Singleton<PlayerDataManagement>.Instance.Save();
        for (int i = 0; i < allMainMenuButton.Length; i++)
        {
            allMainMenuButton[i].SetupCrown();
        }
        Singleton<GameController>.Instance.todayChallenge.SetupCrown();
        coinBar.UpdateCoin();
    }

    /// <summary>
    /// Mirror of OpenMenu: the game group becomes visible first and the menu group is hidden only
    /// once the transition finishes.
    /// </summary>
    public void CloseMenu()
    {
        mainGameObj.alpha = 1;
        mainGameObj.interactable = true;
        mainGameObj.blocksRaycasts = true;

        Singleton<GameUIMovementManager>.Instance.ShowGame(delegate
        {
            mainMenuObj.alpha = 0;
            mainMenuObj.interactable = false;
            mainMenuObj.blocksRaycasts = false;
        });
    }

    /// <summary>
    /// The board is set up before the tutorial check, and the callback then shows the target screen
    /// for daily challenges or the normal play UI otherwise. CloseMenu starts right away without
    /// waiting for the tutorial.
    /// </summary>
    public void StartGameWithMap(MapSetting map)
    {
        Singleton<SoundManager>.Instance.PlayButtonSound();
        Singleton<SoundManager>.Instance.PlayMainGameMusic();
        Singleton<GameController>.Instance.SetupGameBoard(map);
        Singleton<GameController>.Instance.CheckShowTutorial(map, null, delegate ()
        {
            if (map.isDailyChallenge)
            {
                Singleton<GameController>.Instance.CheckShowTarget(map, null);
            }
            else
            {
                Singleton<GameController>.Instance.gameUIController.ShowUIForPlayGame();
            }
        });
        CloseMenu();

        Singleton<PlayerDataManagement>.Instance.currentDataForAnalytic.SetPlay(map);
    }

    public void OnClickFreePowerUp()
    {
        Singleton<SoundManager>.Instance.PlayButtonSound();
    }

    public void OnTapOpenMapEditor()
    {
        // Loads the scene at build index 2.
        SceneManager.LoadScene(2);
    }

    /// <summary>
    /// Closes any open unlock panel on every tile; tiles whose panel is inactive ignore the call.
    /// </summary>
    public void OnChange()
    {
        for (int i = 0; i < allMainMenuButton.Length; i++)
        {
            allMainMenuButton[i].CloseUnlockPanel();
        }
    }

    /// <summary>
    /// Polls every 0.5 s starting immediately, until CheckTimeForLuckyWheel cancels the repeat.
    /// </summary>
    public void UpdateTimeForLuckyWheel()
    {
        InvokeRepeating("CheckTimeForLuckyWheel", 0, 0.5f);
    }

    /// <summary>
    /// A missing key reads as 0, so the spin shows as available at once. While the stored time is
    /// still ahead, the remaining seconds are formatted by GameUtils.formatTimeHHMM into the timer
    /// text; once it has passed, the button shows and polling stops.
    /// </summary>
    public void CheckTimeForLuckyWheel()
    {
        int nextTime = PlayerPrefs.GetInt(GameConts.DEFAULT_NEXT_TIME_LUCKY_WHEEL, 0);
        if (GameUtils.getCurrentTimeSecondLocalTime() > nextTime)
        {
            luckyWheelMenuButton.SetActive(true);
            luckyWheelCounterObj.SetActive(false);
            CancelInvoke("CheckTimeForLuckyWheel");
            return;
        }
        luckyWheelMenuButton.SetActive(false);
        luckyWheelCounterObj.SetActive(true);
        string hour = string.Empty;
        string minute = string.Empty;
        string second = string.Empty;
        GameUtils.formatTimeHHMM(nextTime - GameUtils.getCurrentTimeSecondLocalTime(), ref hour, ref minute, ref second, true);
        txtLuckyWheelTimer.text = string.Format("{0}:{1}:{2}", hour, minute, second);
    }

    /// <summary>
    /// If the remote flag equals 1, the next spin is set to GameUtils.getTomorrowTimeSecond().
    /// Otherwise it is the current time plus timeResetSpin hours, so timeResetSpin 4 gives now +
    /// 14400 s. A local notification is scheduled for the remaining seconds, and polling restarts
    /// to drive the countdown.
    /// </summary>
    public void ResetTimeForLuckyWheel()
    {
        var resetSpinAtTomrow = FirebaseKeys.resetSpinAtTomorow.ToString();
        bool useRemote = 1 == (int) Firebase.RemoteConfig.FirebaseRemoteConfig
                             .GetValue(resetSpinAtTomrow)
                             .LongValue;
        int remoteTimeResetSpin = (int)Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(FirebaseKeys.timeResetSpin.ToString()).LongValue;
        if (useRemote)
        {
            PlayerPrefs.SetInt(GameConts.DEFAULT_NEXT_TIME_LUCKY_WHEEL, GameUtils.getTomorrowTimeSecond());
        }
        else
        {
            PlayerPrefs.SetInt(GameConts.DEFAULT_NEXT_TIME_LUCKY_WHEEL, GameUtils.getCurrentTimeSecondLocalTime() + remoteTimeResetSpin * 60 * 60);
        }
        PlayerPrefs.Save();
        LocalNotification.SendNextSpinNotification(PlayerPrefs.GetInt(GameConts.DEFAULT_NEXT_TIME_LUCKY_WHEEL, 0) - GameUtils.getCurrentTimeSecondLocalTime());
        luckyWheelMenuButton.SetActive(false);
        luckyWheelCounterObj.SetActive(true);
        UpdateTimeForLuckyWheel();
    }
}
