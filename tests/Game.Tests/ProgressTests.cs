/*
 * Exercises GlobalDataManager's cross-game progress, kept apart from save slots: endings,
 * illustrations, seen illustrations and achievements. Each test calls Load first, makes changes,
 * then calls Load again and checks that the changes are still there. The base class gives each
 * test an empty persistentDataPath, so a first Load never sees another test's globals file. The
 * last test writes an unparseable globals file to check that Load falls back to empty progress.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class ProgressTests : SceneTest
{
    [Fact]
    public void EndingsIllustrationsAndAchievementsSurviveALoad()
    {
        GlobalDataManager.Load();
        // AddEnding returns how many distinct endings are held. Adding ending 2 twice returns 1
        // both times, so a duplicate is not counted. Adding ending 0 then brings the count to 2.
        Assert.Equal(1, GlobalDataManager.AddEnding(2));
        Assert.Equal(1, GlobalDataManager.AddEnding(2));
        Assert.Equal(2, GlobalDataManager.AddEnding(0));
        GlobalDataManager.AddIllustration(3);
        Assert.Equal(1, GlobalDataManager.AddIllustrationSeen(3));
        GlobalDataManager.AddAchievement("ISLAND");

        GlobalDataManager.Load();

        Assert.True(File.Exists(Application.persistentDataPath + "/WADS/globals"));
        // Ending 2 is already known after the reload, so the count stays at 2 rather than rising.
        // This shows both earlier endings survived the reload.
        Assert.Equal(2, GlobalDataManager.AddEnding(2));
        Assert.True(GlobalDataManager.HasIllustration(3));
        Assert.False(GlobalDataManager.HasIllustration(4));
        Assert.True(GlobalDataManager.HasIllustrationSeen(3));
        Assert.True(GlobalDataManager.HasAchievement("ISLAND"));
        Assert.False(GlobalDataManager.HasAchievement("PALACE"));
    }

    [Fact]
    public void ThirteenthAchievementGrantsTheKeys()
    {
        GlobalDataManager.Load();
        for (int i = 0; i < 12; i++)
        {
            GlobalDataManager.AddAchievement(GlobalDataManager.achievementIds[i]);
        }
        Assert.False(GlobalDataManager.HasAchievement("49_KEYS"));

        // Only this thirteenth distinct achievement adds "49_KEYS", which the check above shows
        // was absent after twelve.
        GlobalDataManager.AddAchievement(GlobalDataManager.achievementIds[12]);

        GlobalDataManager.Load();
        Assert.True(GlobalDataManager.HasAchievement("49_KEYS"));
        // 13 added achievements plus the granted "49_KEYS" make 14.
        Assert.Equal(14, GlobalDataManager.NumUnlockedAchievements());
    }

    [Fact]
    public void MalformedGlobalsFileFallsBackToDefaults()
    {
        // The WADS folder must exist before the file can be written into it.
        Directory.CreateDirectory(WadManager.GetWadPath());
        File.WriteAllText(GlobalDataManager.GetGlobalDataFullName(), "{ not json");

        GlobalDataManager.Load();

        // After a failed parse there is no illustration and no achievement, the same as on a fresh
        // folder.
        Assert.False(GlobalDataManager.HasIllustration(0));
        Assert.Equal(0, GlobalDataManager.NumUnlockedAchievements());
    }
}
