/*
 * Keeps account-wide progress (endings reached, illustrations unlocked and seen, achievement
 * flags) in one static GlobalData object stored as JSON in the file "globals" under the WAD path.
 * Load must run first, because every other member reads the static field, which is null until
 * then. Each Add method writes the whole object back only when it actually changes something.
 */
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine;

/// <summary>
/// Serializable so JsonUtility can turn it into JSON; the lists hold distinct ids and the
/// achievement array follows the order of achievementIds.
/// </summary>
[Serializable]
class GlobalData
{
    public List<int> endings = new List<int>();
    public List<int> illustrations = new List<int>();
    public List<int> illustrationsSeen = new List<int>();
    /// <summary>
    /// Size 14 matches the 14 entries in achievementIds, one flag per id.
    /// </summary>
    public bool[] achievements = new bool[14];
}

public class GlobalDataManager : MonoBehaviour
{
    static GlobalData globals;
    public static string[] achievementIds = new string []{
        "THANK_YOU_FROM_THE_TEAM",
        "ISLAND",
        "PALACE",
        "LABYRINTH",
        "FIXED_STARS",
        "ALL_ENDINGS",
        "PURE_FROM_PROLOGUE_TO_EPILOGUE",
        "PURE_IN_BODY_AND_SOUL",
        "NATURAL_MAGICIAN",
        "SCHOLAR",
        "SPEED_RUNNER",
        "VISIONARY",
        "KUDOS_TO_ALEX_SAMPLE",
        "49_KEYS"
    };

    /// <summary>
    /// Adds an ending only once and returns how many distinct endings are recorded; adding an
    /// existing one returns the count unchanged without writing.
    /// </summary>
    public static int AddEnding(int ending)
    {
        if (!globals.endings.Contains(ending))
        {
            globals.endings.Add(ending);
            Save();
        }
        return globals.endings.Count;
    }

    public static void AddIllustration(int illustration)
    {
        if (!globals.illustrations.Contains(illustration))
        {
            globals.illustrations.Add(illustration);
            Save();
        }
    }

    public static bool HasIllustration(int illustration)
    {
        return globals.illustrations.Contains(illustration);
    }

    /// <summary>
    /// Same rule as AddEnding for seen illustrations: duplicates are ignored and the distinct count
    /// is returned.
    /// </summary>
    public static int AddIllustrationSeen(int illustration)
    {
        if (!globals.illustrationsSeen.Contains(illustration))
        {
            globals.illustrationsSeen.Add(illustration);
            Save();
        }
        return globals.illustrationsSeen.Count;
    }

    public static bool HasIllustrationSeen(int illustration)
    {
        return globals.illustrationsSeen.Contains(illustration);
    }

    public static string GetGlobalDataPath()
    {
        return WadManager.GetWadPath();
    }

    public static string GetGlobalDataFullName()
    {
        return GetGlobalDataPath() + "/globals";
    }

    /// <summary>
    /// Overwrites the file with the full current state each time.
    /// </summary>
    public static void Save()
    {
        string json = JsonUtility.ToJson(globals);
        File.WriteAllText(GetGlobalDataFullName(), json);
    }

    /// <summary>
    /// Starts from defaults, creates the directory and file when missing so there is always
    /// something to read, then replaces the defaults with the file's contents.
    /// </summary>
    public static void Load()
    {
        globals = new GlobalData();
        if (!Directory.Exists(GetGlobalDataPath()))
        {
            Directory.CreateDirectory(GetGlobalDataPath());
            File.Create(GetGlobalDataFullName()).Close();
            Save();
        }
        else if (!File.Exists(GetGlobalDataFullName()))
        {
            File.Create(GetGlobalDataFullName()).Close();
            Save();
        }

        string json = File.ReadAllText(GetGlobalDataFullName());
        GlobalData loaded = null;
        try
        {
            // Unreadable JSON makes FromJson throw ArgumentException; it is caught so the defaults
            // stay in place.
            loaded = JsonUtility.FromJson<GlobalData>(json);
        }
        catch (ArgumentException)
        {
        }
        if (loaded != null)
        {
            globals = loaded;
        }
    }

    /// <summary>
    /// Returns the position of the id in achievementIds, or -1 when it is not there.
    /// </summary>
    public static int GetAchievementIndex(string achievementId)
    {
        for (int i = 0; i < achievementIds.Length; i++)
        {
            if (achievementIds[i] == achievementId)
            {
                return i;
            }
        }
        return -1;
    }

    public static bool HasAchievement(string achievementId)
    {
        int index;

        index = GetAchievementIndex(achievementId);
        // Unknown ids count as not unlocked.
        return index != -1 && globals.achievements[index];
    }

    public static int NumUnlockedAchievements()
    {
        int numUnlocked = 0;

        for (int i = 0; i < globals.achievements.Length; i++)
        {
            if (globals.achievements[i])
            {
                numUnlocked++;
            }
        }

        return numUnlocked;
    }

    /// <summary>
    /// Sets an achievement once and saves; the id is expected to appear in achievementIds.
    /// </summary>
    public static void AddAchievement(string achievementId)
    {
        if (!HasAchievement(achievementId))
        {
            globals.achievements[GetAchievementIndex(achievementId)] = true;
            Save();
            // When 13 flags are set, the last id, 49_KEYS, is unlocked too; that makes 14, so the
            // nested call does not repeat this step.
            if (NumUnlockedAchievements() == 13)
            {
                AddAchievement("49_KEYS");
            }
        }
    }
}
