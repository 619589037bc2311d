using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh player for one test: an empty save folder and no objects.</summary>
public abstract class TestPlayer : IDisposable
{
    private readonly string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected TestPlayer()
    {
        Application.persistentDataPath = folder;
        Engine.Reset();
        Debug.Errors.Clear();
        DeviceLog.Take();
    }

    /// <summary>Quits and starts again on the same save folder.</summary>
    protected void Relaunch()
    {
        PlayerPrefs.Save();
        Engine.Reset();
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
