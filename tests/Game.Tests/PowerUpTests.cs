/*
 * Tests the undo, remover and doubler power-ups, and the coin and store purchases that refill
 * them. All tests use the same Classic start board. Each test resumes that board with a chosen
 * number of coins, clicks buttons by name, then reads counts from PlayerData and labels from named
 * UI text objects.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class PowerUpTests : TestPlayer
{
    /// <summary>
    /// The biggest tile is the 16 at row 2, column 2, and "tile 1 0" addresses the 8 at row 1,
    /// column 0.
    /// </summary>
    private const string Start = "2 2 4 .;8 . . .;. . 16 .;. . . 2";

    [Fact]
    public void UndoBringsBackThePreviousBoardAndScore()
    {
        Resume("Classic", Start);
        // Undo stays disabled until a move has been made.
        Assert.False(Game.gameUIController.grUndo.interactable);
        Do("key LeftArrow");
        var board = Cells();
        int score = ScoreTracker.Instance.Score;
        // Undo after the second move restores the board and score saved after the first move. The
        // count and its label both then read 2.
        Do("key RightArrow", "click Undo");
        Assert.Equal(board, Cells());
        Assert.Equal(score, ScoreTracker.Instance.Score);
        Assert.Equal(2, Data.undo);
        Assert.Equal("2", TextOf("UndoCount"));
    }

    [Fact]
    public void PastTheLimitOfUsesTheHintShowsInstead()
    {
        // Setting the per-mode use counter to the limit before launch makes Remover show the hint
        // instead. The state stays Playing and the remover count stays 3.
        PlayerPrefs.SetInt("USE_POWERUP_Classic", GameConts.MAX_POWER_UP_CAN_USE);
        Resume("Classic", Start);
        Do("click Remover");
        Assert.Equal(GameState.Playing, Board.state);
        Assert.True(Game.txtCanNotUsePowerup.enabled);
        Assert.Equal(3, Data.remover);
    }

    [Fact]
    public void RemoverRemovesTheClickedTile()
    {
        Resume("Classic", Start);
        Do("click Remover", "tile 1 0");
        AssertBoard("2 2 4 .;. . . .;. . 16 .;. . . 2");
        Assert.Equal(2, Data.remover);
    }

    [Fact]
    public void DoublerDoublesAClickedTileBelowTheBiggest()
    {
        Resume("Classic", Start);
        // Clicking the biggest tile, the 16, does nothing and leaves the game in UsingPowerUp.
        // Clicking the 8 then doubles it to 16.
        Do("click Doubler", "tile 2 2");
        Assert.Equal(GameState.UsingPowerUp, Board.state);
        Do("tile 1 0");
        AssertBoard("2 2 4 .;16 . . .;. . 16 .;. . . 2");
        Assert.Equal(2, Data.doubler);
    }

    /// <summary>
    /// With 100 coins, Buy1 costs 60 (100 to 40), gives 3 removers and returns to the game. With 40
    /// coins, nothing is bought and the game pauses to open the shop.
    /// </summary>
    [Theory]
    [InlineData(100, 40, 3, GameState.UsingPowerUp, "game")]
    [InlineData(40, 40, 0, GameState.Paused, "shop")]
    public void MiniShopSellsWithEnoughCoinsElseOpensTheShop(int coins, int coinsAfter, int removers, GameState state, string screen)
    {
        Resume("Classic", Start, coins: coins);
        // With no removers, the Remover click opens the mini shop: its count reads "+", and the
        // shop shows the current coins.
        Data.remover = 0;
        Do("click Remover");
        Assert.Equal("+", TextOf("RemoverCount"));
        Assert.Equal(coins.ToString(), TextOf("RemoverShopCoinText"));
        Assert.Equal("game + mini shop", Player.Screen());
        Player.Click("Buy1");
        // The state is read after one step but before Settle finishes the screen change, which is
        // then checked.
        Engine.Step();
        Assert.Equal(coinsAfter, Data.coin);
        Assert.Equal(removers, Data.remover);
        Assert.Equal(state, Board.state);
        Player.Settle();
        Assert.StartsWith(screen, Player.Screen());
    }

    [Fact]
    public void ShopSellsPowerUpsForCoins()
    {
        Resume("Classic", Start, coins: 150);
        Do("click Shop");
        Assert.Equal("shop", Player.Screen());
        Assert.Equal("$0.99", TextOf("CoinPackPrice"));
        // BuyUndo takes 100 of the 150 coins, and both the shop and the game coin labels show 50.
        // The later BuyDoubler with 50 coins leaves the coins unchanged and shows a
        // not-enough-coins dialog.
        Do("click BuyUndo");
        Assert.Equal(50, Data.coin);
        Assert.Equal(13, Data.undo);
        Assert.Equal("50", TextOf("ShopCoinText"));
        Assert.Equal("50", TextOf("CoinText"));
        Assert.Contains(DeviceLog.Take(), l => l.StartsWith("dialog: Purchase successful"));
        Do("answer OK", "click BuyDoubler");
        Assert.Equal(50, Data.coin);
        Assert.Contains(DeviceLog.Take(), l => l.StartsWith("dialog: not enough coins"));
    }

    [Theory]
    [InlineData(false, 50)]
    [InlineData(true, 350)]
    public void StorePacksAreGrantedOnlyWhenPaid(bool paid, int coinsAfter)
    {
        Resume("Classic", Start, coins: 50);
        Do("click Shop");
        if (paid)
        {
            // Only a paid purchase grants the pack: coins go from 50 to 350 and the analytic spend
            // reaches 1. Without payment, both stay unchanged.
            UnityPurchasing.PayNextPurchase();
        }
        Do("click CoinPack");
        Assert.Equal(coinsAfter, Data.coin);
        Assert.Equal(paid ? 1 : 0, PlayerDataManagement.Instance.currentDataForAnalytic.totalDollarSpent);
    }
}
