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
    private readonly string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    protected readonly StringWriter Output = new StringWriter();
    protected Player Player;

    protected TestPlayer()
    {
        Application.persistentDataPath = folder;
        Engine.Reset();
        Debug.Errors.Clear();
        DeviceLog.Take();
    }

    /// <summary>Starts the game as a new process would: scene 0, then scene 1.</summary>
    protected void Launch(int seed = 1)
    {
        typeof(IAPController).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(IAPController).GetField("m_StoreExtensionProvider", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        UnityEngine.Random.InitState(seed);
        Player = new Player(Output);
        Player.Launch();
    }

    /// <summary>Quits and starts again on the same save folder.</summary>
    protected void Relaunch()
    {
        Engine.Shutdown();
        Engine.Reset();
    }

    protected void Do(params string[] commands)
    {
        foreach (var command in commands)
        {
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
        return Engine.AllObjects().First(go => go.name == name).GetComponent<Text>().text;
    }

    /// <summary>Starts a new player's game in a mode, the first-time question answered.</summary>
    protected void StartMode(string mode, int seed = 1)
    {
        Launch(seed);
        Do("click Yes", "click " + mode, "click Play");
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
