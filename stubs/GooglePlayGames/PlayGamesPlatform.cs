// Stand-in for Google Play Games: activating it makes it Social's platform; sign-in succeeds for
// the local player, leaderboards are kept in memory, and ShowLeaderboardUI prints the scores.
using System;
using System.Linq;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardStart
    {
        TopScores,
        PlayerCentered
    }

    public enum LeaderboardCollection
    {
        Public,
        Social
    }

    public enum LeaderboardTimeSpan
    {
        Daily = 1,
        Weekly = 2,
        AllTime = 3
    }

    public enum UIStatus
    {
        Valid = 1
    }

    public class LeaderboardScoreData
    {
        public string Id { get; internal set; }
        public bool Valid { get; internal set; }
        public Score PlayerScore { get; internal set; }
        public Score[] Scores { get; internal set; }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        public static bool DebugLogEnabled;

        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public void SignOut()
        {
            localUser.authenticated = false;
            DeviceLog.Write("social: signed out");
        }

        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection,
            LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            // Start, collection and time span are ignored here, whereas Play Games uses them to
            // choose which scores come back.
            var scores = Ranked(leaderboardId);
            callback(new LeaderboardScoreData
            {
                Id = leaderboardId,
                Valid = localUser.authenticated,
                Scores = scores.Take(rowCount).ToArray(),
                PlayerScore = scores.FirstOrDefault(s => s.userID == localUser.id)
            });
        }

        public void ShowLeaderboardUI(string leaderboardId, LeaderboardTimeSpan span, Action<UIStatus> callback)
        {
            var scores = Ranked(leaderboardId);
            // Writes the ranked scores to the log instead of opening the Play Games leaderboard
            // screen, and always reports Valid.
            DeviceLog.Write("leaderboard " + leaderboardId + " (" + span + "): "
                + (scores.Length == 0 ? "no scores" : string.Join(", ", scores.Select(s => "#" + s.rank + " " + s.userName + " " + s.value))));
            if (callback != null)
            {
                callback(UIStatus.Valid);
            }
        }
    }
}
