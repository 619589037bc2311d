/*
 * Tests how each special mode changes a single move. Each case resumes a saved board, sends one
 * key and checks the cells, the score and the tile numbers. In an expected layout, '?' matches any
 * cell, so only the cells the mode rule decides are pinned. Some tests read tile numbers after one
 * engine step but before Player.Settle, which separates the merge from the effects that follow it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ModeTests : TestPlayer
{
    /// <summary>
    /// The saved score is 100, so the expected score is 100 plus what the move adds. For example,
    /// Frozen's 8+8 merge gives 108, and Painter's 64+64 merge into 128 gives 164. Map ids starting
    /// with "m" are started from a map setting rather than a menu button, and m0007 uses a
    /// five-wide board.
    /// </summary>
    [Theory]
    [InlineData("Zero", "0 0 . .;4 . . .;. . . .;. . . .", "LeftArrow", "0 ? ? ?;4 ? ? ?;? ? ? ?;? ? ? ?", 100)]
    [InlineData("Zero", "2 4 2 4;4 0 4 2;2 4 2 4;4 2 4 0", "LeftArrow", "2 4 2 4;4 . 4 2;2 4 2 4;4 2 4 .", 100)]
    [InlineData("Max", "MAX MAX . .;64 . . .;. . . .;. . . .", "LeftArrow", "64 ? ? ?;64 ? ? ?;? ? ? ?;? ? ? ?", 100)]
    [InlineData("Frozen", "8* . 2 .;8* 8 . .;2 8* . .;. . . .", "LeftArrow", "8* 2 ? ?;16 ? ? ?;2 8* ? ?;? ? ? ?", 108)]
    [InlineData("Painter", "P64 64 . .;2 4 . .;8 . . .;128 . . .", "LeftArrow", "128 ? ? ?;64 64 ? ?;64 ? ? ?;128 ? ? ?", 164)]
    [InlineData("m0007", ". . 2 . .;. . . . .;. . . . .;. . . . .;4 . 2 . .", "DownArrow", "? ? . ? ?;? ? 2 ? ?;? ? # ? ?;? ? ? ? ?;4 ? 2 ? ?", 100)]
    public void ModeRulesOnAMove(string map, string before, string key, string after, int score)
    {
        Resume(map, before);
        Do("key " + key);
        AssertBoard(after);
        Assert.Equal(score, ScoreTracker.Instance.Score);
    }

    [Fact]
    public void PainterTileComesBackWhenNoneIsOnTheBoard()
    {
        Resume("Painter", "2 2 . .;. . . .;. . . .;. . . .");
        Do("key LeftArrow");
        // Assert.Single with a value checks that exactly one cell equals "P64" after the 2+2 merge
        // on a board that had no painter tile.
        Assert.Single(Cells(), "P64");
    }

    /// <summary>Numbers of the tiles right after a move, and after its effects.</summary>
    private Dictionary<TileBehaviour, int> MoveAndWatch(string key)
    {
        // One engine step applies the move. The snapshot is taken before Settle runs the follow-up
        // effects, so the caller can compare numbers against the board as the move alone left it.
        Input.Feed(System.Enum.Parse<KeyCode>(key));
        Engine.Step();
        var before = Board.listAllTile.ToDictionary(t => t, t => t.Number);
        Player.Settle();
        return before;
    }

    [Fact]
    public void UnicornMergeUpgradesAsManyTilesAsItsNumberHasLetters()
    {
        // Seed 5 fixes which tiles are chosen. The U32 absorbs the 32 and becomes 64.
        Resume("Unicorn", "U32 32 . .;2 . . .;4 . . .;8 . . .", 5);
        var before = MoveAndWatch("LeftArrow");
        var unicorn = Board.GetUnicornTile();
        Assert.Equal(64, unicorn.Number);
        // Only tiles still on the board count, and the unicorn is left out, so a tile that
        // vanished in the merge is never counted as upgraded.
        var upgraded = before.Keys.Where(t => t != unicorn && Board.listAllTile.Contains(t) && t.Number > before[t]).ToList();
        Assert.Equal(2, upgraded.Count);
    }

    [Fact]
    public void NewUnicornComesWhenNoneBelow256IsLeft()
    {
        // Seed 2 fixes the spawns. After the first two moves no cell starts with "U", and the
        // third move brings a "U2".
        Resume("Unicorn", "2 . . .;. . . .;. . . .;. . . .", 2);
        Do("key RightArrow", "key LeftArrow");
        Assert.DoesNotContain(Cells(), c => c.StartsWith("U"));
        Do("key RightArrow");
        Assert.Contains("U2", Cells());
    }

    private static bool Adjacent(TileBehaviour a, TileBehaviour b)
    {
        int i = System.Array.IndexOf(Board.allHolder, a.holder);
        int j = System.Array.IndexOf(Board.allHolder, b.holder);
        // Holders are indexed row by row on a 4-wide grid, so i / 4 is the row. For example, 5 and
        // 6 share row 1 and are neighbours, while 3 and 4 differ by 1 but sit in rows 0 and 1. A
        // difference of 4 is the cell directly above or below.
        return (i / 4 == j / 4 && System.Math.Abs(i - j) == 1) || System.Math.Abs(i - j) == 4;
    }

    [Fact]
    public void HeartsMergeAndRaiseATileAndItsNeighbour()
    {
        // Seed 3 fixes which tile the hearts raise on this full board.
        Resume("Heart", "H H 2 4;4 2 4 2;2 4 2 4;4 2 4 2", 3);
        var before = MoveAndWatch("LeftArrow");
        Assert.DoesNotContain("H", Cells());
        var raised = before.Keys.Where(t => Board.listAllTile.Contains(t) && t.Number != before[t]).ToList();
        Assert.InRange(raised.Count, 1, 2);
        // Each changed tile must have grown and now equal one of its neighbours. The score must
        // pass the saved 100.
        foreach (var t in raised)
        {
            Assert.True(t.Number > before[t]);
            Assert.Contains(Board.listAllTile, o => o != t && o.Number == t.Number && Adjacent(o, t));
        }
        Assert.True(ScoreTracker.Instance.Score > 100);
    }

    [Fact]
    public void HeartsMergingWithNoNumberTileLeftEndTheirEffect()
    {
        // With only the two hearts on the board, no numbered tile is left for them to raise. The
        // test checks that no number appears and that the game stays in Playing.
        Resume("Heart", "H H . .;. . . .;. . . .;. . . .", 21);
        Do("key LeftArrow");
        Assert.DoesNotContain(Cells(), c => c != "H" && c != ".");
        Assert.Equal(GameState.Playing, Board.state);
    }
}
