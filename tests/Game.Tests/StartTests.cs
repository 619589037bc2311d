/*
 * Tests the launch path and the first moves: the first-time question on an empty save, the data
 * and mode states after a relaunch, the classic move by key and by swipe, the tutorial board, and
 * a board kept across a relaunch. Relaunch shuts the engine down on the same save folder, so the
 * next Launch reads what the earlier session wrote.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : TestPlayer
{
    [Fact]
    public void LaunchLoadsTheMenuWithThePlayersData()
    {
        Launch();
        Assert.Equal("menu + first time question", Player.Screen());
        Do("click Yes", "swipe left");
        Assert.Equal("menu", Player.Screen());
        // Coins are set directly, then a Classic game is entered and left before the relaunch. The
        // second launch shows 345 on the menu.
        Data.coin = 345;
        Do("click Classic", "click Play", "key Escape");
        Relaunch();

        Launch();
        Assert.Equal("menu", Player.Screen());
        Assert.Equal("345", TextOf("MenuCoinText"));
        // On the relaunched menu, Zero reads "tap to unlock" while Max reads "locked".
        Assert.Equal("tap to unlock", TextOf("ZeroState"));
        Assert.Equal("locked", TextOf("MaxState"));
    }

    [Theory]
    [InlineData("key", "LeftArrow", "UpArrow")]
    [InlineData("swipe", "left", "up")]
    public void ClassicMoveMergesTwoEqualTilesAndSpawnsOne(string command, string alongRow, string alongColumn)
    {
        StartMode("Classic", 6);
        var tiles = Board.listAllTile.Select(t => Board.allHolder.ToList().IndexOf(t.holder)).ToList();
        Assert.Equal(2, tiles.Count);
        Assert.All(Board.listAllTile, t => Assert.Equal(2, t.Number));
        // Holder index / 4 gives the row and % 4 the column. The direction is chosen along the
        // shared line so the two 2s merge.
        bool sameRow = tiles[0] / 4 == tiles[1] / 4;
        Assert.True(sameRow || tiles[0] % 4 == tiles[1] % 4, "seed 6 gives two tiles in a line");

        Do(command + " " + (sameRow ? alongRow : alongColumn));

        // After the merge, the board holds the new 4 and one spawned 2, and both the score and the
        // high score read 2.
        Assert.Equal(new[] { 2, 4 }, Board.listAllTile.Select(t => t.Number).OrderBy(n => n));
        Assert.Equal(2, ScoreTracker.Instance.Score);
        Assert.Equal(2, ScoreTracker.Instance.HighScore);
    }

    [Fact]
    public void NewPlayerGetsTheClassicRuleOverABoardThatWaitsForIt()
    {
        Launch();
        Do("click No", "click Classic");
        Assert.Equal("game + tutorial", Player.Screen());
        Assert.Equal("Swipe to move all tiles. Two equal tiles merge into their sum.", TextOf("ClassicRule"));
        // While the tutorial shows, moves leave the board unchanged. After Play, the same moves
        // change it, and entering Classic again skips the tutorial.
        var board = Player.Board();
        Do("key LeftArrow", "key UpArrow");
        Assert.Equal(board, Player.Board());

        Do("click Play", "key LeftArrow", "key UpArrow");
        Assert.NotEqual(board, Player.Board());
        Do("key Escape", "click Classic");
        Assert.Equal("game", Player.Screen());
    }

    [Theory]
    [InlineData("key Escape")]
    [InlineData("pause")]
    public void BoardTheGameSavedComesBackAfterARelaunch(string leave)
    {
        StartMode("Classic", 6);
        Do("key LeftArrow", "key UpArrow", "key RightArrow");
        var cells = Cells();
        int score = ScoreTracker.Instance.Score;
        Do(leave);
        Relaunch();

        // Leaving by Escape or by pause both keep the board. After the relaunch, clicking Classic
        // restores the cells and the score.
        Launch(2);
        Do("click Classic");
        Assert.Equal(cells, Cells());
        Assert.Equal(score, ScoreTracker.Instance.Score);
    }
}
