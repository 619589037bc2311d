/*
 * Signs the player in through Google Play Games, used as Unity's Social platform, and reads or
 * shows leaderboards by game mode. Start activates the platform and immediately tries to sign in.
 * A successful sign-in copies the player's name and id into the saved player data, sets isSignedIn
 * and triggers a high-score sync. Every leaderboard call first maps the GameMode to an id through
 * GetLeaderBoardIdFromGameMode. The two load methods only act on the Daily and NewUser modes,
 * while showing the UI covers every mode.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;


public class NativeLeaderboardController : Singleton<NativeLeaderboardController>
{
    public bool isSignedIn;

    private void Start()
    {
        Init();
    }

    private void Init()
    {
        // Activate makes Play Games the active Social implementation, which the Social.localUser
        // calls below rely on.
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();
        SignIn();
    }
    /// <summary>
    /// An already authenticated user gets the callback at once. Otherwise the callback runs only
    /// after a successful authentication and never on failure.
    /// </summary>
    public void SignIn(System.Action callback = null)
    {
        if (Social.localUser.authenticated)
        {
            if (callback != null)
            {
                callback();
            }
        }
        else
        {
            Social.localUser.Authenticate((bool success) =>
            {
                ProcessAuthentication(success, callback);
            });
        }
    }

    void ProcessAuthentication(bool success, System.Action callback = null)
    {
        if (success)
        {
            // An empty platform name keeps the stored user name, while the id is overwritten on
            // every successful sign-in.
            if (!string.IsNullOrEmpty(Social.localUser.userName))
            {
                Singleton<PlayerDataManagement>.Instance.currentData.playerInfo.userName = Social.localUser.userName;
            }

            Singleton<PlayerDataManagement>.Instance.currentData.playerInfo.id = Social.localUser.id;

            // The callback runs before isSignedIn is set, so it still sees the previous value.
            if (callback != null)
            {
                callback.Invoke();
            }

            isSignedIn = true;

            // The high score is synced after every successful sign-in.
            Singleton<FirebaseManager>.Instance.SyncHigScore();
        }
        else
        {
            isSignedIn = false;
        }
    }

    public void ReportScore(GameMode gameMode, int score)
    {
        string leaderBoardID = GetLeaderBoardIdFromGameMode(gameMode);
        // The result is ignored, so a failed report is silent.
        Social.ReportScore(score, leaderBoardID, (bool success) =>
        {

        });
    }

    public void GetLeatherBoardUI(GameMode gameMode, System.Action<LeaderboardScoreData> onCompleted)
    {
        string leaderboardID = GetLeaderBoardIdFromGameMode(gameMode);
        // Only Daily and NewUser load anything, both as the top 15 public scores of the daily
        // span; for any other mode onCompleted is never called.
        switch (gameMode)
        {
            case GameMode.Daily:
                PlayGamesPlatform.Instance.LoadScores(leaderboardID,
                     LeaderboardStart.TopScores,
                     15, // row container
                     LeaderboardCollection.Public,
                     LeaderboardTimeSpan.Daily, onCompleted);
                break;
            case GameMode.NewUser:
                PlayGamesPlatform.Instance.LoadScores(leaderboardID,
                     LeaderboardStart.TopScores,
                     15, // row container
                     LeaderboardCollection.Public,
                     LeaderboardTimeSpan.Daily, onCompleted);
                break;
        }
    }

    public void GetLocalPlayerRank(GameMode gameMode, System.Action<ILeaderboard> onCompleted, System.Action OnFailed)
    {
        string leaderboardID = GetLeaderBoardIdFromGameMode(gameMode);
        // onCompleted is called without a null check and must be supplied; OnFailed may be null.
        // Modes other than Daily and NewUser return without calling either.
        ILeaderboard leaderboard = PlayGamesPlatform.Instance.CreateLeaderboard();
        switch (gameMode)
        {
            case GameMode.Daily:
                leaderboard.id = leaderboardID;
                leaderboard.LoadScores((ok) =>
                {
                    if (ok)
                        onCompleted(leaderboard);
                    else
                    {
                        if (OnFailed != null)
                            OnFailed();
                    }
                });
                break;
            case GameMode.NewUser:
                leaderboard.id = leaderboardID;
                leaderboard.LoadScores((ok) =>
                {
                    if (ok)
                        onCompleted(leaderboard);
                    else
                    {
                        if (OnFailed != null)
                            OnFailed();
                    }
                });
                break;
        }
    }

    public void ShowLeaderboardUI(GameMode gameMode, System.Action onCompleted = null)
    {
        string leaderboardID = GetLeaderBoardIdFromGameMode(gameMode);
        // Wraps onCompleted so the UI status is discarded; a null onCompleted is allowed.
        System.Action<UIStatus> callback = status => { if (onCompleted != null) onCompleted(); };
        switch (gameMode)
        {
            case GameMode.Daily:
                PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboardID, GooglePlayGames.BasicApi.LeaderboardTimeSpan.Daily, callback);
                break;
            case GameMode.NewUser:
                PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboardID, GooglePlayGames.BasicApi.LeaderboardTimeSpan.Daily, callback);
                break;
            // Every other mode shows the all-time span.
            default:
                PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboardID, GooglePlayGames.BasicApi.LeaderboardTimeSpan.AllTime, callback);
                break;
        }
    }

    public void ShowCurrentLeaderboard()
    {
        var gameMode = Singleton<GameController>.Instance.currentGameManager.gameMode;
        ShowLeaderboardUI(gameMode, null);
    }

    /// <summary>
    /// Maps each mode to its leaderboard id. An unmapped mode gets an empty string, which callers
    /// pass on unchanged.
    /// </summary>
    public string GetLeaderBoardIdFromGameMode(GameMode gameMode)
    {
        switch (gameMode)
        {
            case GameMode.Classic:
                return "YOUR_CLASSIC_LEADERBOARD_ID";
            case GameMode.Frozen:
                return "YOUR_FROZEN_LEADERBOARD_ID";
            case GameMode.Heart:
                return "YOUR_HEART_LEADERBOARD_ID";
            case GameMode.Max:
                return "YOUR_MAX_LEADERBOARD_ID";
            case GameMode.Painter:
                return "YOUR_PAINTER_LEADERBOARD_ID";
            case GameMode.UniCorn:
                return "YOUR_UNICORN_LEADERBOARD_ID";
            case GameMode.Zero:
                return "YOUR_ZERO_LEADERBOARD_ID";
            case GameMode.Daily:
                return "YOUR_DAILY_LEADERBOARD_ID";
            case GameMode.NewUser:
                return "YOUR_NEWUSER_LEADERBOARD_ID";

            default:
                return string.Empty;
        }
    }
}
