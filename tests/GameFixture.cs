using System;
using System.IO;
using BrataRen.Framework.Services;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets its own save folder and a fresh engine and service locator.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Application.persistentDataPath = dataPath;
        ServiceLocator.Shutdown();
        EngineLoop.Reset();
    }

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++) EngineLoop.Tick(GameHost.FrameSeconds);
    }

    public virtual void Dispose()
    {
        EngineLoop.Quit();
        ServiceLocator.Shutdown();
        EngineLoop.Reset();
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }
}
