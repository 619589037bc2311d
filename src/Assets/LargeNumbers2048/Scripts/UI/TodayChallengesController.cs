/*
 * Drives the daily challenge card of the main menu. Before the saved end time it restores the
 * challenge from the PlayerPrefs cache. After it, it loads a new challenge through FirebaseManager
 * in three steps: download the week, pick today's map id, download the map. A successful load
 * resets that map's score, crowns and leaderboard and saves a new end time. UpdateTimeEnd repeats
 * every half second to show the countdown and starts a load again when time runs out.
 * isLoadingChallenge keeps loads from overlapping, and isGameLoaded ends the retry coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;

public class TodayChallengesController : MonoBehaviour
{
    const string DEFAULT_CHALLENGE_TIME_END = "CHALLENGE_TIME_END";
    const string DEFAULT_CURRENT_MAP_CHALLENGE = "CURRENT_CHALLENGE";
    const string DEFAULT_CURRENT_WEEK = "CHALLENGE_WEEK";

    public MainMenuController mainMenuController;
    [Header("UI")]
    public Text txtTime;
    public Text txtTotalPrice;
    public Text txtNetworkState;
    public Color redColor;
    public GameObject topPriceObj;
    public GameObject endTimeObj;
    public Button button;
    public Text txtRanking;
    
    [Header("Crown")]
    public Image[] crowns;
    public Sprite sprBlackCrown, sprWhiteCrown;
    [Header("Data")]
    public MapSetting currentChallenge;
    public WeekSetting currentWeek;
    public Text txtTitle;
    int timeEnd;
    bool isDataLoaded;
    bool isGameLoaded;

    public bool isLoadingChallenge;

    void Start()
    {
        // OnEnable runs before Start, so Setup runs twice on first activation; the
        // isLoadingChallenge guard stops the second call from starting another load while one is
        // pending.
        Setup();
    }
    void OnEnable()
    {
        // Cleared here so that a load left unfinished when the card was last hidden does not block
        // the next one.
        isLoadingChallenge = false;
        // The method is invoked by name, so renaming UpdateTimeEnd breaks the countdown; OnDisable
        // cancels it.
        InvokeRepeating("UpdateTimeEnd", 0.1f, 0.5f);

        txtNetworkState.color = Color.white;
        txtNetworkState.text = GameTextManager.Instance.LoadTextFromId(TEXT_ID.LOADING);
        topPriceObj.SetActive(false);
        endTimeObj.SetActive(false);
        Setup();
    }
    void OnDisable()
    {
        CancelInvoke();
    }

    /// <summary>
    /// Success sets isGameLoaded, which ends the retry loop in LoadMapsForGame; failure shows the
    /// red message and keeps the button disabled.
    /// </summary>
    void SetLoadingState(bool success)
    {
        if(success)
        {
            txtRanking.enabled = true;
            button.interactable = true;
            topPriceObj.SetActive(true);
            endTimeObj.SetActive(true);
            txtNetworkState.gameObject.SetActive(false);
            isGameLoaded = true;
        }
        else
        {
            txtRanking.enabled = false;
            button.interactable = false;
            txtNetworkState.gameObject.SetActive(true);
            txtNetworkState.color = redColor;
            txtNetworkState.text = "Connection lost";
            isGameLoaded = false;
        }
    }

    void Setup()
    {
        // The button stays off until SetLoadingState(true) turns it on.
        button.interactable = false;
        // CheckResetChallenge must come first because SetupCrown and SetupPrice read
        // currentChallenge; when loading is asynchronous, loadNewChallenge calls them again once
        // the map arrives.
        CheckResetChallenge();
        SetupCrown();
        SetupPrice();
    }

    public void CheckResetChallenge()
    {
        timeEnd = PlayerPrefs.GetInt(GameConts.DEFAULT_CHALLENGE_TIME_END, 0);
        // With no saved end time the value is 0, so the first run always loads a new challenge.
        if (GameUtils.getCurrentTimeSecondLocalTime() > timeEnd) //Het ngay hom qua
        {

            LoadNewChallenge();

        }
        else
        {
            //Load from save
            string cache = PlayerPrefs.GetString(DEFAULT_CURRENT_MAP_CHALLENGE, string.Empty);
            // The flag is set again after restoring, as loadNewChallenge does for a fresh
            // challenge.
            currentChallenge = JsonUtility.FromJson<MapSetting>(cache);
            currentChallenge.isDailyChallenge = true;
            SetLoadingState(true);
        }

    }

    public void UpdateTimeEnd()
    {
        timeEnd = PlayerPrefs.GetInt(GameConts.DEFAULT_CHALLENGE_TIME_END, 0);

        int current = GameUtils.getCurrentTimeSecondLocalTime();
        // An empty mapID also triggers a load, covering a challenge restored without an id.
        if (current > timeEnd || string.IsNullOrEmpty(currentChallenge.mapID))
        {
            LoadNewChallenge();

        }
        else
        {
            // An end 3725 s away gives delta 3725, which GameUtils.formatTimeHHMM splits into
            // hour, minute and second strings joined with colons.
            int delta = timeEnd - current;
            string H, M, S;
            H = M = S = string.Empty;
            GameUtils.formatTimeHHMM(delta, ref H, ref M, ref S, true);
            txtTime.text = String.Format("{0}:{1}:{2}", H, M, S);

        }
    }


    /// <summary>
    /// Tải map trên server.Hàm này là khung tải map: dựa vào cache hoặc lần đầu tiên vào game thì kiểm tra xem có override map hay không. Nếu không thì tải từ Firebase dựa vào ngày.
    /// </summary>
    public void LoadNewChallenge()
    {
        // A second call during a pending load returns here; only failed and loadNewChallenge clear
        // the flag.
        if (isLoadingChallenge)
        {
            return;
        }
        isLoadingChallenge = true;
        
        // The lambdas below capture this variable, and the week callback reassigns it before
        // loadMap runs, so loadMap sees today's id.
        string mapId = "test";
        Action failed = () =>
        {
            isLoadingChallenge = false;
            SetLoadingState(false);
        };
        Action<MapSetting> loadNewChallenge = (MapSetting newChallenge) =>
        {
            // Skips the resets when the map already shown arrives again, which the once-a-second
            // retry can cause.
            if (currentChallenge != null && currentChallenge.mapID == newChallenge.mapID && button.interactable) return;
                isLoadingChallenge = false;
            SetLoadingState(true);
            currentChallenge = newChallenge;
            currentChallenge.isDailyChallenge = true;

            //Reset score
            ScoreTracker.Instance.DeleteHighScore(currentChallenge.mapID);

            //Reset golas
            GameController.Instance.targetManager.ResetGoals(currentChallenge.mapID);

            // Caching the challenge lets CheckResetChallenge restore it without a download until
            // timeEnd passes.
            PlayerPrefs.SetString(DEFAULT_CURRENT_MAP_CHALLENGE, JsonUtility.ToJson(currentChallenge));
            PlayerPrefs.SetInt(GameConts.DEFAULT_CROWN + currentChallenge.mapID, 0);
            PlayerDataManagement.Instance.currentData.playerInfo.highScore = 0;
            PlayerDataManagement.Instance.currentData.playerInfo.maxTile = 2;
            FirebaseManager.Instance.ReportHighScore(null);
            FirebaseManager.Instance.ResetLeaderboard();
            FirebaseManager.Instance.SyncHigScore();
            SetupCrown();
            SetupPrice();
            // The new end time is the start of tomorrow according to GameUtils, and UpdateTimeEnd
            // counts down to it.
            timeEnd = GameUtils.getTomorrowTimeSecond();
            PlayerPrefs.SetInt(GameConts.DEFAULT_CHALLENGE_TIME_END, timeEnd);
            PlayerPrefs.Save();
            PlayerDataManagement.Instance.Save();
        };

        Action loadMap = () =>
        {
            // Players with more than one day played first get any override challenge and otherwise
            // the map for mapId; newer players use a separate download.
            if (PlayerDataManagement.Instance.currentData.NumOfDayPlayed() > 1)
            {
                FirebaseManager.Instance.CheckOverrideChallenge((MapSetting overrideChallenge) =>
                {
                    loadNewChallenge(overrideChallenge);
                },
                () =>
                {
                    FirebaseManager.Instance.DownloadChallenge(
                        mapId,
                        (MapSetting newChallenge) =>
                        {
                                loadNewChallenge(newChallenge);
                        },
                        () =>
                        {
                            failed();
                        });
                });
            }
            else
            {
                FirebaseManager.Instance.DownloadChallengeForNewUser((MapSetting newChallenge) =>
                {
                    loadNewChallenge(newChallenge);
                }, () =>
                {
                    failed();
                });
            }
        };

        //Load Week
        string cacheWeek = PlayerPrefs.GetString(DEFAULT_CURRENT_WEEK, string.Empty);
        DayOfWeek today = DateTime.Now.DayOfWeek;
        {
            // LoadMapsForGame repeats the week download every second until a load succeeds, so
            // several requests can finish; the same-id check in loadNewChallenge skips the
            // repeats.
            StartCoroutine(LoadMapsForGame(() =>
            {
                FirebaseManager.Instance.DownLoadWeek((week, save) =>
                {
                    currentWeek = week;
                    //Save cache week if need
                    if(save) PlayerPrefs.SetString(DEFAULT_CURRENT_WEEK, JsonUtility.ToJson(currentWeek));
                    
                    mapId = currentWeek.GetTodayChallengeId();
                    // For the default week, Firebase supplies today's id; if that call fails,
                    // loadMap runs with the id taken from the week.
                    if(currentWeek.id=="weekDefault")
                    {
                        FirebaseManager.Instance.GetTodayChallengeId((string id)=>{
                            mapId = id;
                            loadMap();
                        },loadMap);
                    }else
                    {
                        loadMap();
                    }
                },
                () =>
                {
                    failed();
                });
            }));
        }
    }

    /// <summary>
    /// With a null action the loop ends at once; otherwise it retries every second while the
    /// component runs and isGameLoaded is false.
    /// </summary>
    IEnumerator LoadMapsForGame(Action ActionLoad = null)
    {
        while (!isGameLoaded && ActionLoad != null)
        {
            ActionLoad?.Invoke();
            yield return new WaitForSeconds(1f);
        }
    }

    public void SetupCrown()
    {
        // Clamped to the number of images, so 5 saved crowns with 3 images shows all 3 as white.
        int numOfCrown = PlayerPrefs.GetInt(GameConts.DEFAULT_CROWN + currentChallenge.mapID, 0);
        if (numOfCrown > crowns.Length)
        {
            numOfCrown = crowns.Length;
        }
        for (int i = 0; i < crowns.Length; i++)
        {
            if (i < numOfCrown)
            {
                crowns[i].sprite = sprWhiteCrown;

            }
            else
            {
                crowns[i].sprite = sprBlackCrown;
            }
        }
    }
    public void SetupPrice()
    {
        int totalPrice = 0;
        // The shown price is the sum of coinBonus over all rewards, e.g. 100, 200 and 300 show
        // 600.
        for (int i = 0; i < currentChallenge.listReward.Count; i++)
        {
            totalPrice += currentChallenge.listReward[i].coinBonus;
        }
        txtTotalPrice.text = totalPrice.ToString();
    }
    public void OnClick()
    {
        // clickable is shared with MainMenuController to stop a double start; it is set back to
        // true after 1 s.
        if (!mainMenuController.clickable) return;
        mainMenuController.clickable = false;

        FirebaseManager.Instance.dayStartChallenge = DateTime.Now.Day;
        transform.DOScale(1.05f, 0.1f).OnComplete(() =>
        {
            transform.DOScale(1f, 0.1f);
        });
        AppManager.Instance.SafeRunAction(() =>
        {
            // The map name is copied from the title text before the game starts.
            currentChallenge.mapName = txtTitle.text;
            mainMenuController.StartGameWithMap(currentChallenge);
        }, 0.2f);
        AppManager.Instance.SafeRunAction(() =>
        {
            mainMenuController.clickable = true;
        }, 1f);
    }
}
