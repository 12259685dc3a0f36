using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Gives each test a fresh stand-in world and its own persistentDataPath.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString());

    protected SceneTest()
    {
        Frames.Reset();
        Directory.CreateDirectory(dataPath);
        Application.persistentDataPath = dataPath;
    }

    public void Dispose()
    {
        Frames.Reset();
        Directory.Delete(dataPath, true);
    }
}
