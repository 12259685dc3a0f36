using System;
using System.Globalization;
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
        CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("en-US");
        Frames.Reset();
        Directory.CreateDirectory(dataPath);
        Application.persistentDataPath = dataPath;
    }

    /// <summary>
    /// Loads the scene and plays frames until the start-up has brought the title screen up.
    /// </summary>
    protected Scene StartUp()
    {
        Scene scene = Scene.Build();
        scene.Start();
        Xunit.Assert.True(Frames.RunUntil(() => !scene.screenManager.fadingScreen.activeSelf && !scene.inputManager.IsInputDisabled()));
        Frames.Run(0.1f);
        return scene;
    }

    /// <summary>
    /// Ends this run of the game, as quitting the player would, keeping the persistentDataPath.
    /// </summary>
    protected void Restart()
    {
        Xunit.Assert.Empty(Frames.errors);
        Frames.Reset();
    }

    public void Dispose()
    {
        Xunit.Assert.Empty(Frames.errors);
        Frames.Reset();
        Directory.Delete(dataPath, true);
    }
}
