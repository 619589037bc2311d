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
        Assert.Null(PlayerPrefs.GetString("RECORD_Classic", null));
        Assert.Contains(DeviceLog.Take(), l => l == "social: score 108 reported to YOUR_CLASSIC_LEADERBOARD_ID");

        Do("wait 6");
        Assert.Equal("game + end screen", Player.Screen());
        Assert.Equal("108", TextOf("EndScore"));
        Assert.True(Engine.AllObjects().First(go => go.name == "NewHighScore").activeSelf);

        Do("click Retry");
        Assert.Equal("game", Player.Screen());
        Assert.Equal(2, Board.listAllTile.Count);
        Assert.Equal(0, ScoreTracker.Instance.Score);
        Assert.Equal("108", TextOf("Best"));
    }

    [Fact]
    public void CrownAddsItsCoinsAndSkippingTheTargetFliesThemToTheBar()
    {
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
}
