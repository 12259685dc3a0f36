/*
 * Checks the start-up sequence. The three-line quote is shown and hidden, and the title menu comes
 * up with musics[0] playing on source1. Settings are written to WADS/settings and reapplied on the
 * next start, and an unreadable settings file is replaced with defaults.
 */
using System.IO;
using TMPro;
using UnityEngine;
using Xunit;

public class StartupTests : SceneTest
{
    [Fact]
    public void StartUpShowsTheQuoteThenTheMainMenuWithTheTitleMusic()
    {
        Scene scene = StartUp();

        Assert.Equal("Every page is a door,", scene.quote[0].text);
        Assert.Equal("every door a question,", scene.quote[1].text);
        Assert.Equal("every question a key.", scene.quote[2].text);
        // By the time the title screen has taken input, the quote and the logo are already hidden.
        Assert.False(scene.quote[0].gameObject.activeSelf);
        Assert.False(scene.screenManager.logo.activeSelf);
        Assert.Equal(new[] { "Play", "Options", "Credits", "Exit" },
            scene.titleScreen.pageLeft.menuItems.ConvertAll(m => m.GetComponent<TextMeshProUGUI>().text));
        Assert.True(scene.titleScreen.pageLeft.gameObject.activeInHierarchy);
        Assert.True(scene.musicPlayer.source1.isPlaying);
        Assert.Same(scene.musicPlayer.musics[0], scene.musicPlayer.source1.clip);
        // The settings file is written at start-up even when no settings were changed.
        Assert.True(File.Exists(dataPath + "/WADS/settings"));
    }

    [Fact]
    public void TheQuotesLastLineFadesInAndOutWithTheSecond()
    {
        // Builds and starts the scene without StartUp, so frames can be watched while the quote is
        // still on screen.
        Scene scene = Scene.Build();
        scene.Start();

        Assert.True(Frames.RunUntil(() => scene.quote[1].gameObject.activeSelf && scene.quote[1].color.a == 1));
        Assert.True(scene.quote[2].gameObject.activeSelf);
        // The third line is already at full alpha when the second reaches it, and it hides in the
        // same frame as the second.
        Assert.Equal(1, scene.quote[2].color.a);
        Assert.True(Frames.RunUntil(() => !scene.quote[1].gameObject.activeSelf));
        Assert.False(scene.quote[2].gameObject.activeSelf);
    }

    [Fact]
    public void SecondStartAppliesTheSettingsSavedByTheFirst()
    {
        Scene first = StartUp();
        // Full screen gives a width of 1920 by default. Turning full screen off in the settings
        // gives 1280 on the next start.
        Assert.Equal(1920, Screen.width);
        first.optionsPage.Settings().language = 1;
        first.optionsPage.Settings().fullScreenOn = false;
        first.optionsPage.SaveCurrentSettings();
        Restart();

        Scene second = StartUp();

        Assert.Equal(1, second.optionsPage.GetLanguageIndex());
        // Language index 1 changes both the quote and the menu text.
        Assert.Equal("Ogni pagina è una porta,", second.quote[0].text);
        Assert.Equal("Gioca", second.titleScreen.pageLeft.menuItems[0].GetComponent<TextMeshProUGUI>().text);
        Assert.Equal(1280, Screen.width);
        Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
    }

    [Fact]
    public void UnreadableSettingsFileIsReplacedByDefaults()
    {
        Directory.CreateDirectory(dataPath + "/WADS");
        File.WriteAllText(dataPath + "/WADS/settings", "{ broken");

        Scene scene = StartUp();

        // After the broken file, the music volume is back to 0.5 and full screen is on.
        Assert.Equal(0.5f, scene.optionsPage.GetMusicVolume());
        Assert.True(scene.optionsPage.Settings().fullScreenOn);
        // The broken file is overwritten with the default settings in JSON.
        Assert.Contains("\"fullScreenOn\":true", File.ReadAllText(dataPath + "/WADS/settings"));
    }
}
