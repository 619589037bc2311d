// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): a local
// platform whose player signs in at once and whose leaderboards are kept in memory.
// Google Play Games' stand-in builds on it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        /// <summary>
        /// Here this is a public field typed as Local, whereas Unity's Social.Active is a property
        /// of type ISocialPlatform.
        /// </summary>
        public static Local Active = new Local();

        public static LocalUser localUser
        {
            get { return Active.localUser; }
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public class LocalUser
    {
        public bool authenticated { get; internal set; }
        public string userName { get; internal set; }
        public string id { get; internal set; }

        public void Authenticate(Action<bool> callback)
        {
            // Sign-in here never fails or waits: the callback always gets true at once, whereas a
            // real platform may answer later or with false.
            authenticated = true;
            userName = Environment.UserName;
            id = "local_" + Environment.UserName;
            DeviceLog.Write("social: signed in as " + userName);
            callback(true);
        }
    }

    public class Score
    {
        public string userID { get; internal set; }
        public string userName { get; internal set; }
        public long value { get; internal set; }
        public int rank { get; internal set; }
    }

    public interface ILeaderboard
    {
        string id { get; set; }
        Score localUserScore { get; }
        Score[] scores { get; }
        void LoadScores(Action<bool> callback);
    }

    public class Local
    {
        protected static readonly Dictionary<string, List<Score>> boards = new Dictionary<string, List<Score>>();

        public LocalUser localUser { get; } = new LocalUser();

        public static void Clear()
        {
            boards.Clear();
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!localUser.authenticated)
            {
                callback(false);
                return;
            }
            if (!boards.TryGetValue(board, out var list))
            {
                boards[board] = list = new List<Score>();
            }
            var mine = list.FirstOrDefault(s => s.userID == localUser.id);
            if (mine == null)
            {
                list.Add(mine = new Score { userID = localUser.id, userName = localUser.userName });
            }
            mine.value = Math.Max(mine.value, score);
            DeviceLog.Write("social: score " + score + " reported to " + board);
            callback(true);
        }

        internal Score[] Ranked(string board)
        {
            if (!boards.TryGetValue(board, out var list))
            {
                return new Score[0];
            }
            var ranked = list.OrderByDescending(s => s.value).ToArray();
            for (int i = 0; i < ranked.Length; i++)
            {
                ranked[i].rank = i + 1;
            }
            return ranked;
        }

        public ILeaderboard CreateLeaderboard()
        {
            return new Leaderboard { platform = this };
        }

        private class Leaderboard : ILeaderboard
        {
            internal Local platform;

            public string id { get; set; }
            public Score localUserScore { get; private set; }
            public Score[] scores { get; private set; }

            public void LoadScores(Action<bool> callback)
            {
                if (!platform.localUser.authenticated)
                {
                    callback(false);
                    return;
                }
                scores = platform.Ranked(id);
                localUserScore = scores.FirstOrDefault(s => s.userID == platform.localUser.id) ?? new Score { userID = platform.localUser.id };
                callback(true);
            }
        }
    }
}
