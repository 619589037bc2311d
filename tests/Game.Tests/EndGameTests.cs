using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class EndGameTests : TestPlayer
{
    [Fact]
    public void GameEndsWhenNoMoveIsLeftAndRetryStartsAFreshBoard()
    {
        Resume("Classic", "2 4 2 4;4 2 4 2;2 4 2 8;4 2 8 8");
        Do("key LeftArrow");
        Assert.Equal("game + out of moves", Player.Screen());
        // Once no move is left, the saved board is removed so the finished game is not resumed.
        Assert.Null(PlayerPrefs.GetString("RECORD_Classic", null));
        // The score is reported when the moves run out, before the end screen shows.
        Assert.Contains(DeviceLog.Take(), l => l == "social: score 108 reported to YOUR_CLASSIC_LEADERBOARD_ID");

        // The end screen follows after a delay, which "wait 6" covers.
        Do("wait 6");
        Assert.Equal("game + end screen", Player.Screen());
        Assert.Equal("108", TextOf("EndScore"));
        Assert.True(Engine.AllObjects().First(go => go.name == "NewHighScore").activeSelf);

        Do("click Retry");
        Assert.Equal("game", Player.Screen());
        // Retry gives two tiles and a zero score, while the best score keeps the 108.
        Assert.Equal(2, Board.listAllTile.Count);
        Assert.Equal(0, ScoreTracker.Instance.Score);
        Assert.Equal("108", TextOf("Best"));
    }

    [Fact]
    public void CrownAddsItsCoinsAndSkippingTheTargetFliesThemToTheBar()
    {
        // 1024 + 1024 makes 2048 and a crown: 50 + 10 = 60 coins at once, but the bar shows 50
        // until the coins fly to it.
        Resume("Classic", "2 4 2 4;4 2 4 2;2 4 2 8;4 2 1024 1024", coins: 50);
        Do("key LeftArrow");
        Assert.Equal(60, Data.coin);
        Assert.Equal(1, PlayerPrefs.GetInt(GameConts.DEFAULT_CROWN + "Classic"));
        Assert.Equal("50", TextOf("CoinText"));

        Do("wait 6");
        Assert.Equal("game + target", Player.Screen());
        Assert.Equal("+10", TextOf("GoalBonusCoins1"));
        Do("click Skip");
        Assert.Equal("60", TextOf("CoinText"));
        Assert.Equal("game + end screen", Player.Screen());
    }

    [Fact]
    public void DoubleRewardAddsTheCrownsCoinsOnceForTwoTaps()
    {
        Resume("Classic", "2 4 2 4;4 2 4 2;2 4 2 8;4 2 1024 1024", coins: 50);
        Do("key LeftArrow", "wait 6");
        // Two taps one frame apart: 50 + 10 for the crown + 10 doubled = 70, so the second tap
        // adds nothing.
        Player.Click("DoubleReward");
        Engine.Step();
        Do("click DoubleReward");
        Assert.Equal(70, Data.coin);
        Assert.Equal("game + end screen", Player.Screen());
    }

    [Fact]
    public void RatingIsAskedOnRetryAfterTheFirstCrownedGameOnly()
    {
        Resume("Classic", "2 4 2 4;4 2 4 2;2 4 2 8;4 2 1024 1024");
        Do("key LeftArrow", "wait 6", "click Skip", "click Retry");
        Assert.Equal("game + rating", Player.Screen());
        Do("click Yes", "click Yes");
        Assert.Equal("game", Player.Screen());
        var log = DeviceLog.Take();
        Assert.Contains("analytics: rate_game answer=RATE", log);
        Assert.Contains("open url: market://details?id=" + GameConts.DEFAULT_PACKAGE_NAME, log);
        Relaunch();

        // A second crown raises the count to 2, and from then on Retry goes straight back to the
        // game.
        Resume("Classic", "2 4 2 4;4 2 4 2;2 4 2 8;4 2 2048 2048");
        Do("key LeftArrow", "wait 6", "click Skip", "click Retry");
        Assert.Equal(2, PlayerPrefs.GetInt(GameConts.DEFAULT_CROWN + "Classic"));
        Assert.Equal("game", Player.Screen());
    }

    [Fact]
    public void ScoreReportedAtTheEndIsWhatTheModesLeaderboardShows()
    {
        Resume("Zero", "2 4 2 4;4 2 4 2;2 4 2 8;4 2 8 8");
        Do("key LeftArrow", "wait 6");
        DeviceLog.Take();
        Do("click Leaderboard");
        Assert.Contains("leaderboard YOUR_ZERO_LEADERBOARD_ID (AllTime): #1 root 108", DeviceLog.Take());
    }

    [Fact]
    public void EndGameEventCarriesWhatWasPlayed()
    {
        Resume("Classic", "2 4 2 4;4 2 4 2;2 4 2 8;4 2 4 8");
        Do("key DownArrow", "click Undo", "click Doubler", "tile 3 2", "key LeftArrow", "wait 6", "click Share", "click Retry");
        var log = DeviceLog.Take();
        Assert.Contains("analytics: end_game map=Classic mode=Classic score=108 best_tile=16 undo_used=1 remove_used=0 x2_used=1 result_shared=1", log);
        Assert.Contains("share: Can you beat my score in today's 2048 challenge? market://details?id=com.tornelin.daily2048 (" + Path.Combine(Application.persistentDataPath, "share.png") + ")", log);
    }
}
