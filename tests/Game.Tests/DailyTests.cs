using System;
using System.Collections.Generic;
using System.Linq;
using Firebase.Database;
using UnityEngine;
using Xunit;

public class DailyTests : TestPlayer
{
    /// <summary>
    /// A full board with no empty cell: the one LeftArrow merge leaves no move, so the game ends at
    /// once with 108 points, as the end-game tests also expect.
    /// </summary>
    private const string NearEnd = "2 4 2 4;4 2 4 2;2 4 2 8;4 2 8 8";

    /// <summary>
    /// Indexed by DayOfWeek, so slot 0 is Sunday's map and slot 6 is Saturday's.
    /// </summary>
    private static readonly string[] DefaultWeek = { "m0008", "m0019", "m0015", "m0007", "m0007", "m0013", "m0011" };

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TodaysMapIsTheNewUsersOnTheFirstDayElseTheWeeks(bool newUser)
    {
        SaveBoard("Classic", ".", newUser: newUser);
        Launch();
        // On the first day a new user gets the "newUser" map instead of the weekday's one.
        string expected = newUser ? "newUser" : DefaultWeek[(int)DateTime.Now.DayOfWeek];
        Assert.Equal(expected, Game.todayChallenge.currentChallenge.mapID);
        Assert.True(Game.todayChallenge.button.interactable);
        Assert.Matches(@"^\d\d:\d\d:\d\d$", TextOf("DailyTime"));
        Assert.Equal("80", TextOf("DailyPrizeCoins"));
    }

    [Fact]
    public void AMapForTodaysDateOverridesTheWeek()
    {
        SaveBoard("Classic", ".");
        Launch(1, () =>
        {
            var firebase = FirebaseManager.Instance;
            // Renames the D28082017 slot to today's date in ddMMyyyy form, so the map stored under
            // that slot counts as today's.
            var ids = (string[])typeof(FirebaseManager).GetField("mapIdNames", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(firebase);
            ids[(int)FirebaseManager.MapID.D28082017] = DateTime.Now.ToString("ddMMyyyy");
            // A copy of m0011 with its own id, so the assertion can tell the override apart from
            // any weekly map.
            var map = JsonUtility.FromJson<MapSetting>(Scenes.Map("m0011"));
            map.mapID = "override";
            firebase.mapContents = firebase.mapContents.Append(new FirebaseManager.MapContents
            {
                mapID = FirebaseManager.MapID.D28082017,
                mapSettings = JsonUtility.ToJson(map)
            }).ToArray();
        });
        Assert.Equal("override", Game.todayChallenge.currentChallenge.mapID);
    }

    [Fact]
    public void ChallengePlayedToItsEndIsReportedAndRanked()
    {
        // A rival at 500 puts the player's 108 in second place.
        FirebaseDatabase.DefaultInstance.GetReference("daily_leaderboard_for_new_user/other").SetRawJsonValueAsync("{\"id\":\"other\",\"userName\":\"Ann\",\"highScore\":500}");
        SaveBoard("newUser", NearEnd, newUser: true);
        Launch();
        Do("click Daily");
        Assert.Equal("game + target", Player.Screen());
        Do("click Play", "key LeftArrow", "wait 6");

        var id = Data.playerInfo.id;
        var entry = (Dictionary<string, object>)FirebaseDatabase.DefaultInstance.GetReference("daily_leaderboard_for_new_user/" + id).GetValueAsync().Result.Value;
        // Numbers read back from the database come back as long, hence 108L.
        Assert.Equal(108L, entry["highScore"]);
        Assert.Equal(2, Data.playerInfo.rank);
        Assert.Equal("New high score: 108! You are #2 today.", TextOf("EndChatText"));

        // Leaving after a retry asks whether to be told of the next challenge; Yes sets notify to
        // 1 and creates the user's record.
        Do("click Retry", "key Escape");
        Assert.Contains(DeviceLog.Take(), l => l.StartsWith("dialog: Today's challenge - Do you want to be told"));
        Do("answer Yes");
        Assert.Equal(1, Data.playerInfo.notify);
        Assert.True(FirebaseDatabase.DefaultInstance.GetReference("users/" + id).GetValueAsync().Result.Exists);
    }

    [Fact]
    public void ChallengeEndedTheNextDayIsReportedToTheBoardOfYesterday()
    {
        SaveBoard("newUser", NearEnd, newUser: true);
        Launch();
        Do("click Daily", "click Play");
        // Moving the install time and the start day back one day makes the challenge look as if it
        // began yesterday, and it ends today.
        Data.timeInstallGame -= 24 * 3600;
        FirebaseManager.Instance.dayStartChallenge = DateTime.Now.AddDays(-1).Day;
        Do("key LeftArrow", "wait 6");

        var entry = (Dictionary<string, object>)FirebaseDatabase.DefaultInstance.GetReference("daily_leaderboard_for_new_user/" + Data.playerInfo.id).GetValueAsync().Result.Value;
        Assert.Equal(108L, entry["highScore"]);
    }

    [Fact]
    public void LeaderboardListsTheTopScoresAndCountsThePlayers()
    {
        // Two scores above 108 and one below, so the player is #3 of 4.
        foreach (var (name, score) in new[] { ("Ann", 500), ("Bob", 300), ("Cat", 50) })
        {
            FirebaseDatabase.DefaultInstance.GetReference("daily_leaderboard_for_new_user/" + name)
                .SetRawJsonValueAsync("{\"id\":\"" + name + "\",\"userName\":\"" + name + "\",\"highScore\":" + score + "}");
        }
        SaveBoard("newUser", NearEnd, newUser: true);
        Launch();
        Do("click Daily", "click Play", "key LeftArrow", "wait 6", "click DailyLeaderboard");

        // Only active rows hold an entry.
        var items = Game.dailyLeaderboard.allRankingItem.Where(i => i.gameObject.activeSelf).ToList();
        Assert.Equal(new[] { "Ann", "Bob", "You", "Cat" }, items.Select(i => i.txtName.text));
        Assert.Equal(new[] { "#1", "#2", "#3", "#4" }, items.Select(i => i.txtRank.text));
        Assert.Equal("Top 4 of 4 players", TextOf("TopPlayers"));
        // The player's own row repeats the rank shown in the list.
        Assert.Equal("#3", Game.dailyLeaderboard.rankItemOfPlayer.txtRank.text);
    }
}
