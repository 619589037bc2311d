/*
 * Drives one main-menu tile for a map. On Start it loads the unlock price and the
 * lifetime-challenge goals and rewards from Firebase Remote Config into the map data, then draws
 * crowns and the locked or unlocked look, sets the tile's sibling order and wires the unlock panel
 * buttons. A tap either starts the map through MainMenuController after a short delay, opens the
 * purchase panel when coins suffice, or flashes a not-enough-coins notice. Buying adds mapId to
 * the player's unlocked list, deducts coinUnlock, saves and switches the tile to its unlocked
 * look. Unlock state is read from PlayerDataManagement on each check, while crown count and the
 * last-played map id are kept in PlayerPrefs.
 */
using DG.Tweening;
using Firebase.RemoteConfig;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuButtonController : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key holding the mapId of the last tile that started a game; Init moves the
    /// matching tile to sibling index 4, or 5 when GameConts.IsTapMoreGame is false.
    /// </summary>
    const string DEFAULT_LASTEST_MAP_ID = "LASTEST_MAP_ID";

    const string TEXT_LOCKED = "locked";
    const string TEXT_TAP_TOUN_LOCK = "tap to unlock";
    const string TEXT_NOT_ENOUGH_COINS = "not enough coins";

    /// <summary>
    /// Key stored in listUnlockedMode and compared with the last-played id; crowns are looked up by
    /// map.mapID instead.
    /// </summary>
    public string mapId;
    public bool isFixed;
    /// <summary>
    /// When true, IsUnlocked returns true whatever the saved unlock list holds.
    /// </summary>
    public bool isFree;
    public MapSetting map;
    public MainMenuController mainMenuController;

    [Header("Crown")]
    public GameObject crownHolder;
    public Image[] crowns;
    public Sprite sprBlackCrown;
    public Sprite sprWhiteCrown;

    [Space]
    [Header("Coin bar")]
    public int coinUnlock;
    public Text txtCoinRequire;
    public Text txtNoty;
    public GameObject coinBarObj;

    [Space]
    public RectTransform unlockPanel;
    public Text txtCoinRequireInPanel;
    public Button btnYes;
    public Button btnNo;
    public Image imgMenu;
    public Material lockedMaterial;

    public Text txtTitle;

    /// <summary>
    /// Remote values are fetched before Init so the price labels written in Init show the remote
    /// price rather than the inspector one.
    /// </summary>
    void Start()
    {
        FetchCoinUnlockFromRemote();
        FetchRewardDataFromRemote();
        SetupCrown();
        Init();
    }

    /// <summary>
    /// Unity calls OnEnable before Start on first activation, so the first UpdateLanguage compares
    /// coins against the inspector price; Init then rewrites the notice text.
    /// </summary>
    public void OnEnable()
    {
        SetupCrown();
        UpdateLanguage();
    }

    /// <summary>
    /// Daily-challenge maps keep their current price; a mode missing from the switch leaves
    /// coinUnlock unchanged.
    /// </summary>
    private void FetchCoinUnlockFromRemote()
    {
        if (map.isDailyChallenge)
        {
            return;
        }
        switch (map.gameMode)
        {
            case GameMode.Heart:
                coinUnlock = (int)FirebaseRemoteConfig.GetValue(FirebaseKeys.coinsToUnlockHeart.ToString()).LongValue;
                break;
            case GameMode.Zero:
                coinUnlock = (int)FirebaseRemoteConfig.GetValue(FirebaseKeys.coinsToUnlockZero.ToString()).LongValue;
                break;
            case GameMode.Max:
                coinUnlock = (int)FirebaseRemoteConfig.GetValue(FirebaseKeys.coinsToUnlockMax.ToString()).LongValue;
                break;
            case GameMode.Frozen:
                coinUnlock = (int)FirebaseRemoteConfig.GetValue(FirebaseKeys.coinsToUnlockFrozen.ToString()).LongValue;
                break;
            case GameMode.UniCorn:
                coinUnlock = (int)FirebaseRemoteConfig.GetValue(FirebaseKeys.coinsToUnlockUnicorn.ToString()).LongValue;
                break;
        }
    }

    /// <summary>
    /// Splits on commas and parses each piece, so "10,50,100" becomes [10, 50, 100]; an empty
    /// piece, such as after a trailing comma, makes int.Parse throw FormatException.
    /// </summary>
    private List<int> GetListFromString(string src)
    {
        string[] srcArr = src.Split(',');
        List<int> returnList = new List<int>();
        for (int i = 0; i < srcArr.Length; i++)
        {
            returnList.Add(int.Parse(srcArr[i]));
        }
        return returnList;
    }

    /// <summary>
    /// Overwrites each entry of map.listReward in place: position i of the goal string goes to
    /// requiredTileNumber and position i of the reward string to coinBonus. With goals "100,500"
    /// and rewards "10,50", listReward[0] gets 100 tiles and 10 coins. Both remote lists must hold
    /// at least map.listReward.Count numbers. If either string is empty, the existing values stay.
    /// </summary>
    public void FetchRewardDataFromRemote()
    {
        if (map.isDailyChallenge)
        {
            return;
        }
        string requiredTiles = string.Empty;
        string rewardEachTile = string.Empty;
        switch (map.gameMode)
        {
            case GameMode.Classic:
                requiredTiles = FirebaseRemoteConfig.GetValue(FirebaseKeys.classicLifetimeChallengeGoal.ToString()).StringValue;

                rewardEachTile = FirebaseRemoteConfig.GetValue(FirebaseKeys.classicLifetimeChallengeReward.ToString()).StringValue;
                break;
            case GameMode.Painter:
                requiredTiles = FirebaseRemoteConfig.GetValue(FirebaseKeys.painterLifetimeChallengeGoal.ToString()).StringValue;

                rewardEachTile = FirebaseRemoteConfig.GetValue(FirebaseKeys.painterLifetimeChallengeReward.ToString()).StringValue;
                break;
            case GameMode.Heart:
                requiredTiles = FirebaseRemoteConfig.GetValue(FirebaseKeys.heartLifetimeChallengeGoal.ToString()).StringValue;

                rewardEachTile = FirebaseRemoteConfig.GetValue(FirebaseKeys.heartLifetimeChallengeReward.ToString()).StringValue;
                break;
            case GameMode.Zero:
                requiredTiles = FirebaseRemoteConfig.GetValue(FirebaseKeys.zeroLifetimeChallengeGoal.ToString()).StringValue;

                rewardEachTile = FirebaseRemoteConfig.GetValue(FirebaseKeys.zeroLifetimeChallengeReward.ToString()).StringValue;
                break;
            case GameMode.Max:
                requiredTiles = FirebaseRemoteConfig.GetValue(FirebaseKeys.maxLifetimeChallengeGoal.ToString()).StringValue;

                rewardEachTile = FirebaseRemoteConfig.GetValue(FirebaseKeys.maxLifetimeChallengeReward.ToString()).StringValue;
                break;
            case GameMode.Frozen:
                requiredTiles = FirebaseRemoteConfig.GetValue(FirebaseKeys.frozenLifetimeChallengeGoal.ToString()).StringValue;

                rewardEachTile = FirebaseRemoteConfig.GetValue(FirebaseKeys.frozenLifetimeChallengeReward.ToString()).StringValue;
                break;
            case GameMode.UniCorn:
                requiredTiles = FirebaseRemoteConfig.GetValue(FirebaseKeys.unicornLifetimeChallengeGoal.ToString()).StringValue;

                rewardEachTile = FirebaseRemoteConfig.GetValue(FirebaseKeys.unicornLifetimeChallengeReward.ToString()).StringValue;
                break;
        }
        // Both strings stay empty for daily challenges and for modes not in the switch, so this
        // exit also covers those cases.
        if (string.IsNullOrEmpty(rewardEachTile) || string.IsNullOrEmpty(requiredTiles))
        {
            return;
        }
        else
        {
            var listRequiredTile = GetListFromString(requiredTiles);
            var listRewardEachTile = GetListFromString(rewardEachTile);
            for (int i = 0; i < map.listReward.Count; i++)
            {
                map.listReward[i].requiredTileNumber = listRequiredTile[i];
                map.listReward[i].coinBonus = listRewardEachTile[i];
            }
        }
    }

    /// <summary>
    /// Computed on every read, so a purchase in OnClickBuyMode shows up right away in later checks.
    /// </summary>
    public bool IsUnlocked
    {
        get
        {
            if (isFree)
                return true;
            return Singleton<PlayerDataManagement>.Instance.currentData.listUnlockedMode.Contains(mapId);
        }
    }

    /// <summary>
    /// Equal amounts count as enough: with 200 coins and a price of 200 this is true.
    /// </summary>
    public bool IsEnoughCoins
    {
        get
        {
            return Singleton<PlayerDataManagement>.Instance.currentData.coin >= coinUnlock;
        }
    }

    /// <summary>
    /// Runs once from Start; the listeners are added only here, so re-enabling the tile does not
    /// register them again.
    /// </summary>
    private void Init()
    {
        txtCoinRequire.text = coinUnlock.ToString();
        txtCoinRequireInPanel.text = coinUnlock.ToString();
        unlockPanel.gameObject.SetActive(false);
        if (IsUnlocked)
        {
            crownHolder.SetActive(true);
            coinBarObj.SetActive(false);
            txtNoty.gameObject.SetActive(false);
            imgMenu.material = null;
            // Unlocked tiles move to index 5, or 6 when GameConts.IsTapMoreGame is false, the same
            // offset MainMenuController uses when placing MoreGameButton at index 4.
            transform.SetSiblingIndex(5 + (GameConts.IsTapMoreGame ? 0 : 1));
        }
        else
        {
            crownHolder.SetActive(false);
            coinBarObj.SetActive(true);
            txtNoty.gameObject.SetActive(true);
            // The locked text is the default and is replaced by the tap-to-unlock text when the
            // player can afford the price.
            txtNoty.text = Singleton<GameTextManager>.Instance.LoadTextFromId(TEXT_ID.LOCKED);
            if (IsEnoughCoins)
            {
                txtNoty.text = Singleton<GameTextManager>.Instance.LoadTextFromId(TEXT_ID.TAP_TO_UNLOCK);
            }
            imgMenu.material = lockedMaterial;
        }
        // Runs after the unlocked branch, so the last-played tile ends at index 4 or 5, ahead of
        // the other unlocked tiles.
        if (mapId == PlayerPrefs.GetString(DEFAULT_LASTEST_MAP_ID))
        {
            transform.SetSiblingIndex(4 + (GameConts.IsTapMoreGame ? 0 : 1));
        }
        btnYes.onClick.AddListener(() =>
        {
            Singleton<SoundManager>.Instance.PlayButtonSound();
            OnClickBuyMode();
        });
        btnNo.onClick.AddListener(() =>
        {
            Singleton<SoundManager>.Instance.PlayButtonSound();
            CloseUnlockPanel();
        });
    }

    /// <summary>
    /// Reloads the notice from GameTextManager so a language change shows when the tile is enabled
    /// again; it also writes the text on unlocked tiles, where txtNoty is hidden.
    /// </summary>
    private void UpdateLanguage()
    {
        txtNoty.text = Singleton<GameTextManager>.Instance.LoadTextFromId(TEXT_ID.LOCKED);
        if (IsEnoughCoins)
        {
            txtNoty.text = Singleton<GameTextManager>.Instance.LoadTextFromId(TEXT_ID.TAP_TO_UNLOCK);
        }
    }

    /// <summary>
    /// Crown count comes from the key DEFAULT_CROWN + map.mapID and is capped at the number of
    /// crown images. With 2 earned and 3 images, the first two get the white sprite and the third
    /// the black one. A count of zero or below leaves all crowns black.
    /// </summary>
    public void SetupCrown()
    {
        int crownNumber = PlayerPrefs.GetInt(GameConts.DEFAULT_CROWN + map.mapID, 0);
        if (crownNumber > crowns.Length)
        {
            crownNumber = crowns.Length;
        }
        for (var i = 0; i < crowns.Length; i++)
        {
            if (i < crownNumber)
            {
                crowns[i].sprite = sprWhiteCrown;
            }
            else
            {
                crowns[i].sprite = sprBlackCrown;
            }
        }
    }

    /// <summary>
    /// The panel starts tilted 15 degrees on z and rotates back to zero while scaling to 1, both
    /// over 0.25 s; the scale-up starts from whatever scale CloseUnlockPanel left, normally 0.
    /// </summary>
    public void OpenUnlockPanel()
    {
        unlockPanel.gameObject.SetActive(true);
        unlockPanel.transform.eulerAngles = new Vector3(0, 0, 15);
        unlockPanel.DORotate(Vector3.zero, 0.25f);
        unlockPanel.DOScale(1, 0.25f);
    }

    /// <summary>
    /// Does nothing when the panel is already inactive, which lets MainMenuController.OnChange call
    /// it on every tile; the panel is deactivated only after the 0.25 s scale-down ends.
    /// </summary>
    public void CloseUnlockPanel()
    {
        if (unlockPanel.gameObject.activeSelf)
        {
            unlockPanel.DOScale(0, 0.25f).OnComplete(delegate ()
            {
                unlockPanel.gameObject.SetActive(false);
            });
        }
    }

    /// <summary>
    /// Shows the warning, fades to 0.7 alpha and back over 0.3 s each, then after a further 1 s
    /// restores the locked text, about 1.6 s in total.
    /// </summary>
    private void WarningNotEnoughCoins()
    {
        txtNoty.text = Singleton<GameTextManager>.Instance.LoadTextFromId(TEXT_ID.NOT_ENOUGH_COINS);
        txtNoty.DOFade(0.7f, 0.3f).OnComplete(delegate ()
        {
            txtNoty.DOFade(1, 0.3f).OnComplete(delegate ()
            {
                Singleton<AppManager>.Instance.SafeRunAction(() =>
                {
                    txtNoty.text = Singleton<GameTextManager>.Instance.LoadTextFromId(TEXT_ID.LOCKED);
                }, 1f);
            });
        });
    }

    /// <summary>
    /// For unlocked maps the clickable flag on MainMenuController is shared by all tiles: clearing
    /// it here ignores any tile tap until it is set again 1 s later. The game starts 0.2 s after
    /// the tap so the 0.1 s up and 0.1 s down bump can play first. The banner request runs for
    /// every branch.
    /// </summary>
    public void OnClick()
    {
        if (IsUnlocked)
        {
            if (!mainMenuController.clickable)
            {
                return;
            }
            mainMenuController.clickable = false;

            imgMenu.transform.DOScale(1.05f, 0.1f).OnComplete(delegate () {
                imgMenu.transform.DOScale(1f, 0.1f);
            });
            Singleton<AppManager>.Instance.SafeRunAction(()=>
            {
                // The map name is taken from the tile's displayed title, so it carries the current
                // language.
                map.mapName = txtTitle.text;
                mainMenuController.StartGameWithMap(map);
            } , 0.2f);

            Singleton<AppManager>.Instance.SafeRunAction(() =>
            {
                transform.SetSiblingIndex(4 + (GameConts.IsTapMoreGame ? 0 : 1));
                mainMenuController.clickable = true;
            }, 1f);

            // Saved so that the next Init places this tile in the last-played slot.
            PlayerPrefs.SetString(DEFAULT_LASTEST_MAP_ID, mapId);
        }
        else if (IsEnoughCoins)
        {
            OpenUnlockPanel();
        }
        else
        {
            WarningNotEnoughCoins();
        }
        Singleton<AdsManager>.Instance.RequestBanner();
    }

    /// <summary>
    /// Affordability is checked in OnClick, which opens the panel only when IsEnoughCoins holds;
    /// the early return stops a second purchase of a mode that is already unlocked.
    /// </summary>
    public void OnClickBuyMode()
    {
        if (IsUnlocked)
        {
            return;
        }
        Singleton<PlayerDataManagement>.Instance.currentData.listUnlockedMode.Add(mapId);
        Singleton<PlayerDataManagement>.Instance.currentData.coin -= coinUnlock;
        Singleton<PlayerDataManagement>.Instance.Save();

        CloseUnlockPanel();
        // Both the menu coin bar and the in-game coin bar are refreshed so each shows the new
        // balance.
        mainMenuController.coinBar.UpdateCoin();
        Singleton<GameController>.Instance.coinBarBehaviour.UpdateCoin();

        // Same visual switch as the unlocked branch of Init, but the sibling index is not changed
        // here.
        crownHolder.SetActive(true);
        coinBarObj.SetActive(false);
        txtNoty.gameObject.SetActive(false);
        imgMenu.material = null;
        Singleton<AnalyticManager>.Instance.SetEventUnlockNewMode(map.gameMode);
        imgMenu.transform.DOScale(1.05f, 0.2f).OnComplete(delegate () {
            imgMenu.transform.DOScale(1f, 0.2f);
        });

    }
}
