/*
 * Connects the game to Firebase. On Start it makes sure the Firebase dependencies are available,
 * points the app at the Realtime Database URL and installs Remote Config defaults. It then starts
 * a fetch; when the fetch completes, the remote settings are applied to the player data and
 * today's challenge is reloaded. Leaderboard records live in the Realtime Database under a
 * per-weekday path, or under a separate path while the player has played fewer than two days, and
 * most database methods build their path through that same day-count rule. Challenge and week maps
 * are not fetched from the network; they are found in the serialized mapContents array by matching
 * each entry's MapID name string. ReportHighScore and SyncHigScore also exchange scores with the
 * native platform leaderboard.
 */
using Firebase.Database;
using Firebase.RemoteConfig;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Other code reaches this class through Singleton&lt;FirebaseManager&gt;.Instance, and it reaches
/// PlayerDataManagement, GameController, NativeLeaderboardController and ScoreTracker the same way,
/// reading and writing their state directly.
/// </summary>
public class FirebaseManager : Singleton<FirebaseManager>
{
    #region Fields

    /// <summary>
    /// Pairs a map identifier with its settings stored as a JSON string; the lookup methods below
    /// parse the string with JsonUtility into a WeekSetting or a MapSetting, depending on which
    /// method matched it.
    /// </summary>
    [Serializable]
    public struct MapContents
    {
        public MapID mapID;
        public string mapSettings;
    }
    /// <summary>
    /// Unity serializes this array with the component, so the map lookups search these stored
    /// entries in order and the first entry whose name matches wins.
    /// </summary>
    public MapContents[] mapContents;

    const string STORAGE_FIREBASE_URL = "gs://game-project.example/";
    const string DEFAULT_CHALLENGES_PATH = "challenges";
    const string DEFAULT_CHALLENGES_PATH_FOR_NEW_USER = "mapForNewUser/map";
    const string DEFAULT_WEEKS_PATH = "weeks";
    const string DEFAULT_PERIODS_PATH = "periods";
    const string DEFAULT_OVERRIDE_PATH = "override";
    const string REALTIME_DATABASE_URL = "https://game-project.example/";
    const string DEFAULT_LEADERBOARD_PATH = "daily_leaderboard";
    const string DEFAULT_LEADERBOARD_PATH_FOR_NEW_USER = "daily_leaderboard_for_new_user";
    const string DEFAULT_USER_SHORT_INFO = "users";
    public int currentRanking = 0;
    public int dayStartChallenge = 0;
    /// <summary>
    /// Holds UnavailableOther until Start checks the real dependency state.
    /// </summary>
    Firebase.DependencyStatus dependencyStatus = Firebase.DependencyStatus.UnavailableOther;

    /// <summary>
    /// Created lazily by FetchComplete or OnApplicationPause. Those checks use ReferenceEquals,
    /// which tests the plain C# reference rather than Unity's overloaded null check.
    /// </summary>
    UpdateManagers updateContents;

    /// <summary>
    /// Indexed by the integer value of MapID, so position i must hold the name of the i-th enum
    /// member. The lookups compare these strings, not the enum identifiers, which differ for some
    /// entries. Adding a MapID member without a string at the same position misaligns every later
    /// lookup or indexes past the end.
    /// </summary>
    string[] mapIdNames = { "None", "weekDefault", "periods", "newUser", "w0002", "W0001", "WReviewer", "28082017", "25092017", "18092017", "11092017", "04092017", "m0001", "m0002", "m0003", "m0004", "m0005", "m0006", "m0007", "m0008", "m0009", "m0010", "m0011", "m0012", "m0013", "m0014", "m0015", "m0016", "m0017", "m0018", "m0019", "m0020", "m0021", "m0022", "m0023", "m0024", "m0025", "m0026", "m0027", "m0028", "m0029", "m0030", "m0031" };

    public enum MapID
    {
        None,
        weekDefault,
        periods,
        newUser,
        w0002,
        W0001,
        WReviewer,
        D28082017,
        D25092017,
        D18092017,
        D11092017,
        D04092017,
        m0001,
        M0002,
        m0003,
        m0004,
        m0005,
        m0006,
        m0007,
        m0008,
        m0009,
        m0010,
        m0011,
        m0012,
        m0013,
        m0014,
        m0015,
        m0016,
        m0017,
        M0018,
        m0019,
        m0020,
        m0021,
        m0022,
        m0023,
        m0024,
        m0025,
        m0026,
        m0027,
        m0028,
        M0029,
        M0030,
        M0031
    }

    #endregion

    /// <summary>
    /// Picks today's leaderboard node. With NumOfDayPlayed 3 on a Tuesday the result is
    /// "daily_leaderboard/tuesday"; with NumOfDayPlayed 1 it is "daily_leaderboard_for_new_user",
    /// whatever the weekday. Weekday keys repeat every week, so the same node is reused seven days
    /// later.
    /// </summary>
    public string GetLeaderboardDatabasePath()
    {
        var day = DateTime.Now.DayOfWeek.ToString().ToLower();
        if (Singleton<PlayerDataManagement>.Instance.currentData.NumOfDayPlayed() > 1)
            return string.Format("{0}/{1}", DEFAULT_LEADERBOARD_PATH, day);
        else
            return string.Format("{0}", DEFAULT_LEADERBOARD_PATH_FOR_NEW_USER);
    }

    /// <summary>
    /// Uses the same threshold as the path methods: below 2 days played counts as new, which
    /// matches their "&gt; 1" test for the daily board.
    /// </summary>
    public bool IsNewUser()
    {
        return Singleton<PlayerDataManagement>.Instance.currentData.NumOfDayPlayed() < 2;
    }

    /// <summary>
    /// Same day-count rule as GetLeaderboardDatabasePath, but the weekday comes from the given date
    /// instead of now; the new-user branch ignores the date entirely.
    /// </summary>
    public string GetLeaderboardDatabasePathByDateOfWeek(DateTime date)
    {
        var day = date.DayOfWeek.ToString().ToLower();
        if (Singleton<PlayerDataManagement>.Instance.currentData.NumOfDayPlayed() > 1)
            return string.Format("{0}/{1}", DEFAULT_LEADERBOARD_PATH, day);
        else
            return string.Format("{0}", DEFAULT_LEADERBOARD_PATH_FOR_NEW_USER);
    }

    /// <summary>
    /// Uses a different test from the other path methods. Only at exactly 2 days played does it
    /// return the new-user node, which is the node GetLeaderboardDatabasePath returned the day
    /// before at 1 day played. Any other count, including 1, yields "daily_leaderboard/" plus
    /// yesterday's lowercase weekday.
    /// </summary>
    public string GetLeaderboardDatabasePathOfYesterDay()
    {
        var day = DateTime.Now.AddDays(-1).DayOfWeek.ToString().ToLower();
        if (Singleton<PlayerDataManagement>.Instance.currentData.NumOfDayPlayed() != 2)
            return string.Format("{0}/{1}", DEFAULT_LEADERBOARD_PATH, day);
        else
            return string.Format("{0}", DEFAULT_LEADERBOARD_PATH_FOR_NEW_USER);
    }

    /// <summary>
    /// Set only at the end of Start, so pause and resume events that arrive before Start has run
    /// are ignored by OnApplicationPause.
    /// </summary>
    bool flagPause;

    void Start()
    {
        // If dependencies are missing, FixDependenciesAsync tries to repair them and the status is
        // checked again in its continuation. InitializeFirebase runs only once the status is
        // Available; otherwise the error is logged and Firebase stays uninitialized.
        dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
        if (dependencyStatus != Firebase.DependencyStatus.Available)
        {
            Firebase.FirebaseApp.FixDependenciesAsync().ContinueWith(task =>
            {
                dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
                if (dependencyStatus == Firebase.DependencyStatus.Available)
                {
                    InitializeFirebase();
                }
                else
                {
                    Debug.LogError("Could not resolve all Firebase dependencies: " + dependencyStatus);
                }
            });
        }
        else
        {
            InitializeFirebase();
        }
        flagPause = true;
    }

    void TestFunc()
    {
    }
    /// <summary>
    /// The order matters: the database URL is set before any FirebaseDatabase.DefaultInstance use,
    /// including the one in ClearNotify, and the defaults are installed before FetchAsync so config
    /// reads have values even if the fetch fails.
    /// </summary>
    void InitializeFirebase()
    {
        Firebase.FirebaseApp app = Firebase.FirebaseApp.DefaultInstance;
        app.Options.DatabaseUrl = new Uri(REALTIME_DATABASE_URL);
        SetDefaultConfig();
        FirebaseRemoteConfig.FetchAsync().ContinueWith(FetchComplete);
        Firebase.Messaging.FirebaseMessaging.TokenReceived += OnTokenReceived;
        TestFunc();
        ClearNotify();
    }

    /// <summary>
    /// Stores the messaging token in the player's info and persists it immediately with Save.
    /// </summary>
    public void OnTokenReceived(object sender, Firebase.Messaging.TokenReceivedEventArgs token)
    {
        Singleton<PlayerDataManagement>.Instance.currentData.playerInfo.token = token.Token;
        Singleton<PlayerDataManagement>.Instance.Save();
    }

    /// <summary>
    /// Runs as the continuation of FetchAsync. Fetched values become active only when
    /// LastFetchStatus is Success; on failure or pending the previously active values or the
    /// defaults stay in effect. The settings below are read in every case.
    /// </summary>
    void FetchComplete(System.Threading.Tasks.Task fetchTask)
    {
        if (fetchTask.IsCanceled)
        {
        }
        else if (fetchTask.IsFaulted)
        {
        }
        else if (fetchTask.IsCompleted)
        {
        }

        var info = FirebaseRemoteConfig.Info;

        switch (info.LastFetchStatus)
        {
            case LastFetchStatus.Success:
                FirebaseRemoteConfig.ActivateFetched();
                break;

            case LastFetchStatus.Failure:
                switch (info.LastFetchFailureReason)
                {
                    case FetchFailureReason.Error:
                        break;
                    case FetchFailureReason.Throttled:
                        break;
                }
                break;

            case LastFetchStatus.Pending:
                break;
        }

        // A remote value of 1 enables the default map for new users, and any other number disables
        // it. The default installed in SetDefaultConfig is 1.
        Singleton<PlayerDataManagement>.Instance.currentData.enableDefaultMapForNewUser = (FirebaseRemoteConfig.GetValue(FirebaseKeys.enableDefaultMapForNewUser.ToString()).LongValue == 1);

        // Runs once per saved profile: the first completed fetch sets the starting coin balance,
        // 120 unless remote config overrides it, and the fetched flag stops later fetches from
        // resetting coins.
        if (!Singleton<PlayerDataManagement>.Instance.currentData.fetched)
        {
            Singleton<PlayerDataManagement>.Instance.currentData.fetched = true;
            Singleton<PlayerDataManagement>.Instance.currentData.coin = (int)FirebaseRemoteConfig.GetValue("startingNumberOfCoins").LongValue;
            if (Singleton<GameController>.Instance != null)
            {
                // isLoadingChallenge is cleared before LoadNewChallenge, here and below, so the
                // load is not treated as one already in progress.
                Singleton<GameController>.Instance.todayChallenge.isLoadingChallenge = false;
                Singleton<GameController>.Instance.todayChallenge.LoadNewChallenge();
            }
        }

        // Each main menu button re-reads its reward data from the values now active. When the
        // default new-user map is disabled, today's challenge is reloaded as well. An exception
        // anywhere in this block is logged and does not stop the update check that follows.
        if (Singleton<GameController>.Instance != null)
        {
            try
            {
                for (int i = 0; i < Singleton<GameController>.Instance.mainMenuController.allMainMenuButton.Length; i++)
                {
                    Singleton<GameController>.Instance.mainMenuController.allMainMenuButton[i].FetchRewardDataFromRemote();
                }

                if (!Singleton<PlayerDataManagement>.Instance.currentData.enableDefaultMapForNewUser)
                {
                    Singleton<GameController>.Instance.todayChallenge.isLoadingChallenge = false;
                    Singleton<GameController>.Instance.todayChallenge.LoadNewChallenge();
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        if (ReferenceEquals(updateContents, null))
        {
            updateContents = gameObject.AddComponent<UpdateManagers>();
        }

        // The update check runs after every fetch completion, whatever the fetch status was.
        updateContents.DoCheck();
    }

    /// <summary>
    /// On resume (IsPause false) it repeats the update check that FetchComplete runs, creating
    /// UpdateManagers first if needed; pausing itself does nothing.
    /// </summary>
    void OnApplicationPause(bool IsPause)
    {
        if (!flagPause) return;

        if (!IsPause)
        {
            if (ReferenceEquals(updateContents, null))
            {
                updateContents = gameObject.AddComponent<UpdateManagers>();
            }

            updateContents.DoCheck();
        }
    }

    /// <summary>
    /// Signs in to the native leaderboard first when needed and opens the board only from the
    /// sign-in callback. The NewUser or Daily board is chosen by IsNewUser at the time the board is
    /// shown.
    /// </summary>
    public void ShowNativeLeaderBoard()
    {
        if (!Singleton<NativeLeaderboardController>.Instance.isSignedIn)
        {
            Singleton<NativeLeaderboardController>.Instance.SignIn(() =>
            {
                if (IsNewUser())
                    Singleton<NativeLeaderboardController>.Instance.ShowLeaderboardUI(GameMode.NewUser, null);
                else
                    Singleton<NativeLeaderboardController>.Instance.ShowLeaderboardUI(GameMode.Daily, null);
            });
        }
        else
        {
            if (IsNewUser())
                Singleton<NativeLeaderboardController>.Instance.ShowLeaderboardUI(GameMode.NewUser, null);
            else
                Singleton<NativeLeaderboardController>.Instance.ShowLeaderboardUI(GameMode.Daily, null);
        }
    }

    public void UploadChallenge(MapSetting map)
    {
    }

    /// <summary>
    /// Returns synchronously through the callback a fixed map id chosen by the local weekday; each
    /// of the seven DayOfWeek values has a case.
    /// </summary>
    public void GetTodayChallengeId(Action<string> callback, Action failed = null)
    {
        switch (DateTime.Now.DayOfWeek)
        {
            case DayOfWeek.Monday:
                {
                    callback("m0019");
                }
                break;

            case DayOfWeek.Tuesday:
                {
                    callback("m0015");
                }
                break;

            case DayOfWeek.Wednesday:
                {
                    callback("m0007");
                }
                break;

            case DayOfWeek.Thursday:
                {
                    callback("m0007");
                }
                break;

            case DayOfWeek.Friday:
                {
                    callback("m0013");
                }
                break;

            case DayOfWeek.Saturday:
                {
                    callback("m0011");
                }
                break;

            case DayOfWeek.Sunday:
                {
                    callback("m0008");
                }
                break;
        }
    }

    /// <summary>
    /// Searches mapContents for the weekDefault entry and passes its parsed WeekSetting with false,
    /// which marks it as the fallback week. If no such entry exists, failed runs instead.
    /// </summary>
    public void GetDefaultWeek(Action<WeekSetting, bool> callback = null, Action failed = null)
    {
        for (int i = 0; i < mapContents.Length; i++)
        {
            if (mapIdNames[(int)mapContents[i].mapID] == "weekDefault")
            {
                var weekObject = JsonUtility.FromJson<WeekSetting>(mapContents[i].mapSettings);
                if (callback != null)
                    callback(weekObject, false);
                return;
            }
        }

        if (failed != null)
            failed();
    }

    /// <summary>
    /// Builds this week's id from the Monday that starts it as two-digit day, two-digit month, then
    /// the full year. For example, day 7 of month 3 gives "0703" followed by the four digits of the
    /// year. If no entry matches, the search falls back to GetDefaultWeek, and the callback's true
    /// flag then becomes false.
    /// </summary>
    public void DownLoadWeek(Action<WeekSetting, bool> callback = null, Action failed = null)
    {
        var startOfThisWeek = GameUtils.GetStartOfWeek(DayOfWeek.Monday);
        var thisIDMap = string.Format("{0}{1}{2}", startOfThisWeek.Day.ToString("00"), startOfThisWeek.Month.ToString("00"), startOfThisWeek.Year.ToString("00"));
        for (int i = 0; i < mapContents.Length; i++)
        {
            if (mapIdNames[(int)mapContents[i].mapID] == thisIDMap)
            {
                var weekObject = JsonUtility.FromJson<WeekSetting>(mapContents[i].mapSettings);
                if (callback != null)
                    callback(weekObject, true);
                return;
            }
        }

        GetDefaultWeek(callback, failed);
    }

    /// <summary>
    /// mapId must equal a mapIdNames string exactly, with the same case. An unknown id calls
    /// failed, if one was given, and never calls the callback.
    /// </summary>
    public void DownloadChallenge(string mapId, Action<MapSetting> callback = null, Action failed = null)
    {
        for (int i = 0; i < mapContents.Length; i++)
        {
            if (mapIdNames[(int)mapContents[i].mapID] == mapId)
            {
                var mapObject = JsonUtility.FromJson<MapSetting>(mapContents[i].mapSettings);
                if (callback != null)
                    callback(mapObject);
                return;
            }
        }

        if (failed != null)
            failed();
    }

    /// <summary>
    /// Looks for an entry named after today's date in the same day-month-year form DownLoadWeek
    /// builds. The success callback is invoked without a null check, so callers must supply it. An
    /// entry whose JSON parses to null routes to failed.
    /// </summary>
    public void CheckOverrideChallenge(Action<MapSetting> success, Action failed = null)
    {
        var now = DateTime.Now;
        var thisIDMap = string.Format("{0}{1}{2}", now.Day.ToString("00"), now.Month.ToString("00"), now.Year.ToString("00"));
        for (int i = 0; i < mapContents.Length; i++)
        {
            if (mapIdNames[(int)mapContents[i].mapID] == thisIDMap)
            {
                var mapObject = JsonUtility.FromJson<MapSetting>(mapContents[i].mapSettings);
                if (mapObject != null)
                    success(mapObject);
                else if (failed != null)
                    failed();
                return;
            }
        }

        if (failed != null)
            failed();
    }

    /// <summary>
    /// Same search as DownloadChallenge, fixed to the "newUser" entry.
    /// </summary>
    public void DownloadChallengeForNewUser(Action<MapSetting> callback = null, Action failed = null)
    {
        for (int i = 0; i < mapContents.Length; i++)
        {
            if (mapIdNames[(int)mapContents[i].mapID] == "newUser")
            {
                var mapObject = JsonUtility.FromJson<MapSetting>(mapContents[i].mapSettings);
                if (callback != null)
                    callback(mapObject);
                return;
            }
        }
        if (failed != null)
            failed();
    }

    /// <summary>
    /// Writes a PlayerShortInfo snapshot, stamped with the current local launch time, to
    /// users/&lt;id&gt;. It does nothing until the player has an id.
    /// </summary>
    public void UpdateNotificationInfo()
    {
        var id = Singleton<PlayerDataManagement>.Instance.currentData.playerInfo.id;
        if (string.IsNullOrEmpty(id))
            return;

        var shortInfo = new PlayerShortInfo(Singleton<PlayerDataManagement>.Instance.currentData.playerInfo);
        shortInfo.timeLaunch = GameUtils.getCurrentTimeSecondLocalTime();
        FirebaseDatabase.DefaultInstance.GetReference(DEFAULT_USER_SHORT_INFO).Child(id).SetRawJsonValueAsync(JsonUtility.ToJson(shortInfo));
    }

    /// <summary>
    /// Overwrites only the rank field of the player's entry on today's board, creating the entry
    /// with just that field if none exists.
    /// </summary>
    public void UpdateRanking()
    {
        var id = Singleton<PlayerDataManagement>.Instance.currentData.playerInfo.id;
        if (string.IsNullOrEmpty(id))
            return;

        var dataPath = GetLeaderboardDatabasePath();
        FirebaseDatabase.DefaultInstance.GetReference(dataPath).Child(id).Child("rank")
            .SetValueAsync(Singleton<PlayerDataManagement>.Instance.currentData.playerInfo.rank);
    }

    /// <summary>
    /// The existence check before the write keeps the reset from creating a stray entry that holds
    /// only notify. A read that faults, or a missing entry, leaves the board untouched.
    /// </summary>
    public void ClearNotify()
    {
        var id = Singleton<PlayerDataManagement>.Instance.currentData.playerInfo.id;
        if (string.IsNullOrEmpty(id))
            return;

        var dataPath = GetLeaderboardDatabasePath();
        var reference = FirebaseDatabase.DefaultInstance.GetReference(dataPath).Child(id);
        reference.GetValueAsync().ContinueWith(task =>
        {
            if (!task.IsFaulted && task.Result.Exists)
            {
                reference.Child("notify").SetValueAsync(0);
            }
        });
    }

    /// <summary>
    /// Reads the local player's score from the native board for the current mode. If that score is
    /// higher than the locally stored high score for today's challenge map, the platform value
    /// replaces it in both playerInfo and ScoreTracker. For example, local 1200 and platform 1500
    /// both become 1500, while local 1600 stays 1600. Nothing is saved when data is null.
    /// </summary>
    public void SyncHigScore()
    {
        var id = Singleton<PlayerDataManagement>.Instance.currentData.playerInfo.id;
        if (string.IsNullOrEmpty(id))
            return;

        if (IsNewUser())
        {
            Singleton<NativeLeaderboardController>.Instance.GetLocalPlayerRank(GameMode.NewUser, (ILeaderboard data) =>
            {
                if (data != null)
                {
                    Singleton<PlayerDataManagement>.Instance.currentData.playerInfo.highScore = Singleton<ScoreTracker>.Instance.GetHighScore(Singleton<GameController>.Instance.todayChallenge.currentChallenge.mapID);
                    if (Singleton<PlayerDataManagement>.Instance.currentData.playerInfo.highScore < data.localUserScore.value)
                    {
                        Singleton<PlayerDataManagement>.Instance.currentData.playerInfo.highScore = (int)data.localUserScore.value;
                        Singleton<ScoreTracker>.Instance.SetHighScore(Singleton<GameController>.Instance.todayChallenge.currentChallenge.mapID, (int)data.localUserScore.value);
                    }
                    // Stores only the whole-hour part of the UTC offset, so an offset of +5:30 is
                    // stored as 5.
                    Singleton<PlayerDataManagement>.Instance.currentData.playerInfo.timeZone = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).Hours;
                    Singleton<PlayerDataManagement>.Instance.Save();
                }
            }, null);
        }
        else
        {
            Singleton<NativeLeaderboardController>.Instance.GetLocalPlayerRank(GameMode.Daily, (ILeaderboard data) =>
            {
                if (data != null)
                {
                    Singleton<PlayerDataManagement>.Instance.currentData.playerInfo.highScore = Singleton<ScoreTracker>.Instance.GetHighScore(Singleton<GameController>.Instance.todayChallenge.currentChallenge.mapID);
                    if (Singleton<PlayerDataManagement>.Instance.currentData.playerInfo.highScore < data.localUserScore.value)
                    {
                        Singleton<PlayerDataManagement>.Instance.currentData.playerInfo.highScore = (int)data.localUserScore.value;
                        Singleton<ScoreTracker>.Instance.SetHighScore(Singleton<GameController>.Instance.todayChallenge.currentChallenge.mapID, (int)data.localUserScore.value);
                    }
                    Singleton<PlayerDataManagement>.Instance.currentData.playerInfo.timeZone = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).Hours;
                    Singleton<PlayerDataManagement>.Instance.Save();
                }
            }, null);
        }
    }

    public void ReportHighScore(Action success = null)
    {
        // Returns early while a map other than today's challenge is loaded, so scores from other
        // maps are not reported. A null currentMap passes this check.
        if (Singleton<GameController>.Instance.currentMap != null && Singleton<GameController>.Instance.todayChallenge.currentChallenge.mapID != Singleton<GameController>.Instance.currentMap.mapID)
            return;
        var id = Singleton<PlayerDataManagement>.Instance.currentData.playerInfo.id;
        if (string.IsNullOrEmpty(id))
            return;
        
        // The id and name are replaced with the platform's values, but the database path below
        // still uses the id read earlier.
        Singleton<PlayerDataManagement>.Instance.currentData.playerInfo.userName = UnityEngine.Social.localUser.userName;
        Singleton<PlayerDataManagement>.Instance.currentData.playerInfo.id = UnityEngine.Social.localUser.id;
        if (string.IsNullOrEmpty(Singleton<PlayerDataManagement>.Instance.currentData.playerInfo.userName))
        {
            // When the platform gives no name, the name cached in PlayerPrefs is used, or a random
            // name if none is cached. A platform name, when present, is cached for later runs.
            Singleton<PlayerDataManagement>.Instance.currentData.playerInfo.userName = PlayerPrefs.GetString("LocalUserName", GameUtils.GetRandomName());
        }
        else
        {
            PlayerPrefs.SetString("LocalUserName", Singleton<PlayerDataManagement>.Instance.currentData.playerInfo.userName);
        }
        Singleton<PlayerDataManagement>.Instance.currentData.playerInfo.timeZone = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).Hours;
        System.Action reportAction = () =>
        {
            if (IsNewUser())
                Singleton<NativeLeaderboardController>.Instance.ReportScore(GameMode.NewUser, Singleton<PlayerDataManagement>.Instance.currentData.playerInfo.highScore);
            else
                Singleton<NativeLeaderboardController>.Instance.ReportScore(GameMode.Daily, Singleton<PlayerDataManagement>.Instance.currentData.playerInfo.highScore);
        };
        // The native leaderboard report runs first, before the database write below.
        reportAction();

        var json = JsonUtility.ToJson(Singleton<PlayerDataManagement>.Instance.currentData.playerInfo);
        // The whole playerInfo replaces the player's entry on today's board. success runs once the
        // write task ends, whether or not it faulted.
        FirebaseDatabase.DefaultInstance.GetReference(GetLeaderboardDatabasePath()).Child(id).SetRawJsonValueAsync(json).ContinueWith(task =>
        {
            if (success != null)
                success();
        });
    }

    /// <summary>
    /// Writes to yesterday's board, chosen by GetLeaderboardDatabasePathOfYesterDay, and only when
    /// that score improves the stored record.
    /// </summary>
    public void ReportHighScoreYesterday(int score, int maxTile)
    {
        var id = Singleton<PlayerDataManagement>.Instance.currentData.playerInfo.id;
        if (string.IsNullOrEmpty(id))
            return;

        var dataPath = GetLeaderboardDatabasePathOfYesterDay();
        // The JSON round trip makes a separate PlayerInfo, so setting the score and tile here
        // leaves the current player data unchanged.
        var info = JsonUtility.FromJson<PlayerInfo>(JsonUtility.ToJson(Singleton<PlayerDataManagement>.Instance.currentData.playerInfo));
        info.highScore = score;
        info.maxTile = maxTile;
        var reference = FirebaseDatabase.DefaultInstance.GetReference(dataPath).Child(id);
        reference.GetValueAsync().ContinueWith(task =>
        {
            // Writes when there is no record yet or the stored score is lower. With a stored 800,
            // a score of 900 is written and 700 is skipped.
            if (!task.IsFaulted && (!task.Result.Exists || new PlayerInfo((Dictionary<string, object>)task.Result.Value).highScore < score))
            {
                reference.SetRawJsonValueAsync(JsonUtility.ToJson(info));
            }
        });
    }

    /// <summary>
    /// Deletes this player's entry from the weekday board of two days ago; setting a node to null
    /// removes it. For example, on a Wednesday this clears the monday node.
    /// </summary>
    public void ResetLeaderboard()
    {
        var id = Singleton<PlayerDataManagement>.Instance.currentData.playerInfo.id;
        if (string.IsNullOrEmpty(id))
            return;

        var day = DateTime.Now.AddDays(-2).DayOfWeek.ToString().ToLower();
        var dataPath = string.Format("{0}/{1}/{2}", DEFAULT_LEADERBOARD_PATH, day, id);
        FirebaseDatabase.DefaultInstance.GetReference(dataPath).SetValueAsync(null);
    }

    /// <summary>
    /// An empty id returns without calling either callback. A faulted read or a missing entry calls
    /// failed; otherwise the raw node is converted with the PlayerInfo dictionary constructor.
    /// </summary>
    public void GetPlayerInfo(string dataPath, string id, Action<PlayerInfo> success, Action failed = null)
    {
        if (string.IsNullOrEmpty(id))
            return;

        FirebaseDatabase.DefaultInstance.GetReference(dataPath).Child(id).GetValueAsync().ContinueWith(task =>
        {
            if (task.IsFaulted || !task.Result.Exists)
            {
                if (failed != null)
                    failed();
                return;
            }
            success(new PlayerInfo((Dictionary<string, object>)task.Result.Value));
        });
    }

    /// <summary>
    /// LimitToLast returns the highest limit entries in ascending order, and Insert(0) reverses
    /// them into a highest-first list. For example, scores 10, 20, 30 and 40 with limit 3 give 40,
    /// 30, 20.
    /// </summary>
    public void GetLeaderboard(int limit, Action<List<PlayerInfo>> success, Action failed = null, string dataPath = "")
    {
        if (string.IsNullOrEmpty(dataPath))
            dataPath = GetLeaderboardDatabasePath();

        FirebaseDatabase.DefaultInstance.GetReference(dataPath).OrderByChild("highScore").LimitToLast(limit).GetValueAsync().ContinueWith(task =>
        {
            if (task.IsFaulted)
            {
                if (failed != null)
                    failed();
                return;
            }
            var list = new List<PlayerInfo>();
            foreach (var child in task.Result.Children)
            {
                list.Insert(0, new PlayerInfo((Dictionary<string, object>)child.Value));
            }
            success(list);
        });
    }

    /// <summary>
    /// StartAt(score + 1) counts only the entries scoring strictly higher, and the rank is that
    /// count plus one. With three players above 500, a score of 500 ranks 4, and players tied at
    /// 500 share that rank.
    /// </summary>
    public void GetRankingByHighScore(int score, Action<long> success, Action failed = null, string dataPath = "")
    {
        if (string.IsNullOrEmpty(dataPath))
            dataPath = GetLeaderboardDatabasePath();

        FirebaseDatabase.DefaultInstance.GetReference(dataPath).OrderByChild("highScore").StartAt(score + 1).GetValueAsync().ContinueWith(task =>
        {
            if (task.IsFaulted)
            {
                if (failed != null)
                    failed();
                return;
            }
            success(task.Result.ChildrenCount + 1);
        });
    }

    /// <summary>
    /// Counts every child under the path, so the total is the number of player entries on that
    /// board.
    /// </summary>
    public void GetTotalPlayer(Action<long> success, Action failed = null, string dataPath = "")
    {
        if (string.IsNullOrEmpty(dataPath))
            dataPath = GetLeaderboardDatabasePath();

        FirebaseDatabase.DefaultInstance.GetReference(dataPath).GetValueAsync().ContinueWith(task =>
        {
            if (task.IsFaulted)
            {
                if (failed != null)
                    failed();
                return;
            }
            success(task.Result.ChildrenCount);
        });
    }

    /// <summary>
    /// Every key written here must also be read with the same name. FetchComplete, for example,
    /// reads startingNumberOfCoins and enableDefaultMapForNewUser.
    /// </summary>
    public void SetDefaultConfig()
    {
        // These are the values that are used if we haven't fetched data from the
        // server
        // yet, or if we ask for values that the server doesn't have:
        System.Collections.Generic.Dictionary<string, object> defaults = new System.Collections.Generic.Dictionary<string, object>();

        defaults.Add("coinsToUnlockHeart", 100);

        defaults.Add("coinsToUnlockZero", 120);

        defaults.Add("coinsToUnlockMax", 400);

        defaults.Add("coinsToUnlockFrozen", 1000);

        defaults.Add("coinsToUnlockUnicorn", 2000);

        defaults.Add("spawnRateHeart", 5);

        defaults.Add("spawnRateZero", 10);

        defaults.Add("spawnRateMax", 10);

        defaults.Add("spawnRateFour", 10);

        defaults.Add("startingNumberOfCoins", 120);

        // Goals and rewards are stored as comma-separated strings of three values each; their
        // consumers are expected to split them.
        defaults.Add("classicLifetimeChallengeGoal", "2048,4096,8192");

        defaults.Add("painterLifetimeChallengeGoal", "4096,8192,16384");

        defaults.Add("heartLifetimeChallengeGoal", "4096,8192,16384");

        defaults.Add("zeroLifetimeChallengeGoal", "512,1024,2048");

        defaults.Add("maxLifetimeChallengeGoal", "4096,8192,16384");

        defaults.Add("frozenLifetimeChallengeGoal", "512,1024,2048");

        defaults.Add("unicornLifetimeChallengeGoal", "4096,8192,16384");

        defaults.Add("classicLifetimeChallengeReward", "10,20,30");

        defaults.Add("painterLifetimeChallengeReward", "10,20,30");

        defaults.Add("heartLifetimeChallengeReward", "10,20,30");

        defaults.Add("zeroLifetimeChallengeReward", "10,20,30");

        defaults.Add("maxLifetimeChallengeReward", "10,20,30");

        defaults.Add("frozenLifetimeChallengeReward", "10,20,30");

        defaults.Add("unicornLifetimeChallengeReward", "10,20,30");

        defaults.Add("moveForRespawnNewTileInPainterMode", "40");

        // This value is stored as a JSON string rather than a number, so readers must parse it
        // themselves.
        defaults.Add(FirebaseKeys.announcements_2048.ToString(), "{\"Version\":17000000,\"CloseAppRequire\":false}");

        defaults.Add(FirebaseKeys.enableDefaultMapForNewUser.ToString(), 1);

        defaults.Add(FirebaseKeys.timeResetSpin.ToString(), 4);

        defaults.Add(FirebaseKeys.resetSpinAtTomorow.ToString(), 0);

        // Installing these defaults replaces any defaults set earlier. Fetched values still take
        // precedence once they are activated.
        FirebaseRemoteConfig.SetDefaults(defaults);
    }
}
