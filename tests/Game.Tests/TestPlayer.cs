using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh player for one test: an empty save folder, the scenes of the start, and the
/// commands a player types.</summary>
public abstract class TestPlayer : IDisposable
{
    /// <summary>
    /// A new folder per test keeps one test's saves from being seen by another; Dispose deletes it.
    /// </summary>
    private readonly string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    protected readonly StringWriter Output = new StringWriter();
    protected Player Player;

    protected TestPlayer()
    {
        // Set before the engine is reset, so every save made from here on lands in this test's
        // folder.
        Application.persistentDataPath = folder;
        Engine.Reset();
        // Drains the device log now, and again after the clears and sign-out below, so a test
        // reads only the lines its own steps write.
        DeviceLog.Take();
        Firebase.Database.FirebaseDatabase.Clear();
        UnityEngine.SocialPlatforms.Local.Clear();
        GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
        Social.Active = new UnityEngine.SocialPlatforms.Local();
        DeviceLog.Take();
    }

    /// <summary>Starts the game as a new process would: scene 0, then scene 1.</summary>
    protected void Launch(int seed = 1, Action afterMainSceneBuilt = null)
    {
        // These store fields are static and outlive a Player, so they are cleared to make each
        // launch set up purchasing again.
        typeof(IAPController).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(IAPController).GetField("m_StoreExtensionProvider", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // A fixed seed makes random outcomes, such as the wheel's result, repeat from run to run.
        UnityEngine.Random.InitState(seed);
        Player = new Player(Output);
        Player.Launch(afterMainSceneBuilt);
    }

    /// <summary>Quits and starts again on the same save folder.</summary>
    protected void Relaunch()
    {
        // The folder is left alone, so a later Launch reads the saves this run made.
        Engine.Shutdown();
        Engine.Reset();
    }

    protected void Do(params string[] commands)
    {
        foreach (var command in commands)
        {
            // The command is the failure message, so a failed step names itself.
            Assert.True(Player.Execute(command), command);
        }
    }

    protected static GameController Game
    {
        get { return GameController.Instance; }
    }

    protected static BoardManager Board
    {
        get { return GameController.Instance.currentGameManager; }
    }

    protected static PlayerData Data
    {
        get { return PlayerDataManagement.Instance.currentData; }
    }

    protected static string TextOf(string name)
    {
        // Throws if no object has this name or it has no Text.
        return Engine.AllObjects().First(go => go.name == name).GetComponent<Text>().text;
    }

    /// <summary>Starts a new player's game in a mode, the first-time question answered.</summary>
    protected void StartMode(string mode, int seed = 1)
    {
        Launch(seed);
        Do("click Yes", "click " + mode, "click Play");
    }

    /// <summary>Saved data of a player who answered the first-time question, saw every tutorial,
    /// unlocked every mode and left a board (rows split by ';', "12*" frozen, "P64", "U32", "H", "MAX").</summary>
    protected static void SaveBoard(string mapId, string layout, int coins = 120, bool newUser = false)
    {
        PlayerPrefs.SetInt("FIRST_TIME", 1);
        foreach (GameMode mode in Enum.GetValues(typeof(GameMode)))
        {
            PlayerPrefs.SetInt("FIRST_TIME_TUTORIAL" + mode, 1);
        }
        var data = new PlayerData { coin = coins, fetched = true, enableDefaultMapForNewUser = true };
        // A new user installed one hour ago; otherwise the install time is 1, long past.
        data.timeInstallGame = newUser ? GameUtils.getCurrentTimeSecondLocalTime() - 3600 : 1;
        data.listUnlockedMode.AddRange(new[] { "Zero", "Max", "Frozen", "Unicorn", "Heart" });
        PlayerPrefs.SetString("ATAD_REYALP", JsonUtility.ToJson(data));
        var board = new BoardData();
        // Example: "2 .;P64 12*" gives Number 2, an empty tile, Painter 64 and Frozen 12, in row
        // order. "H" and "MAX" have no digits, so their value is 0.
        foreach (var cell in layout.Split(new[] { ' ', ';' }, StringSplitOptions.RemoveEmptyEntries))
        {
            // '*' is tested before 'P' and 'U', so "P8*" is Frozen with value 8.
            var type = cell == "MAX" ? TileType.Max : cell == "H" ? TileType.Heart : cell.EndsWith("*") ? TileType.Frozen
                : cell.StartsWith("P") ? TileType.Painter : cell.StartsWith("U") ? TileType.UniCorn : TileType.Number;
            var digits = cell.Trim('*', 'P', 'U');
            board.listProp.Add(cell == "." ? new TileProp() : new TileProp(int.TryParse(digits, out var n) ? n : 0, type));
        }
        PlayerPrefs.SetString("RECORD_" + mapId, JsonUtility.ToJson(board));
        PlayerPrefs.SetInt("SCORE_" + mapId, 100);
        // Written out before Launch reads it.
        PlayerPrefs.Save();
    }

    /// <summary>Plays the board SaveBoard left: a mode from its menu button, a daily map as its card starts it.</summary>
    protected void Resume(string mapId, string layout, int seed = 1, int coins = 120)
    {
        SaveBoard(mapId, layout, coins);
        Launch(seed);
        // Ids starting with "m" are daily maps, started the way a card starts them; any other id
        // is a mode button.
        if (mapId.StartsWith("m"))
        {
            Engine.Run(() => Game.mainMenuController.StartGameWithMap(JsonUtility.FromJson<MapSetting>(Scenes.Map(mapId))));
            Player.Settle();
        }
        else
        {
            Do("click " + mapId);
        }
        Do("click Play");
    }

    /// <summary>The board's cells as the start prints them, rows split by ';'.</summary>
    protected static string[] Cells()
    {
        // The first printed line is skipped and the rows are joined, so cells come in row order.
        return Player.Board().Split('\n').Skip(1).SelectMany(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToArray();
    }

    /// <summary>Asserts the board matches a layout in which '?' is any cell.</summary>
    protected static void AssertBoard(string expected)
    {
        var cells = Cells();
        var want = expected.Split(new[] { ' ', ';' }, StringSplitOptions.RemoveEmptyEntries);
        // Lengths are checked first, so the loop below never indexes past the printed cells.
        Assert.Equal(want.Length, cells.Length);
        for (int i = 0; i < want.Length; i++)
        {
            Assert.True(want[i] == "?" || want[i] == cells[i], "cell " + i + ": expected " + want[i] + " in " + string.Join(" ", cells));
        }
    }

    public void Dispose()
    {
        Engine.Reset();
        if (Directory.Exists(folder))
        {
            Directory.Delete(folder, true);
        }
    }
}
