using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// Per-paragraph save state; every flag defaults to false.
/// </summary>
[System.Serializable]
public class ParagraphPersistentData
{
    public bool actionsExecuted;
    public bool shown;
    public bool hidden;

    public ParagraphPersistentData(bool actionsExecuted = false, bool shown = false, bool hidden = false)
    {
        this.actionsExecuted = actionsExecuted;
        this.shown = shown;
        this.hidden = hidden;
    }
}

[System.Serializable]
public class MapLocationPersistentData
{
    public bool visible;
    public bool roomVisible;
    public bool unknown;
    public int paragraphIndex;

    /// <summary>
    /// New locations default to visible.
    /// </summary>
    public MapLocationPersistentData(int paragraphIndex, bool visible = true, bool roomVisible = false, bool unknown = false)
    {
        this.paragraphIndex = paragraphIndex;
        this.visible = visible;
        this.roomVisible = roomVisible;
        this.unknown = unknown;
    }
}

/// <summary>
/// The whole save game, written with BinaryFormatter, so every field type must be serializable.
/// paragraphs follows the order Resources.LoadAll returns in Init.
/// </summary>
[System.Serializable]
public class WAD
{
    public List<ParagraphPersistentData> paragraphs; // current state of all paragraphs; shown, actions executed (must match order of ParagraphData in JSON)
    public int currentParagraphIndex;
    public List<UpdatedParagraphs> updatedParagraphs; // to store the updated paragraphs when an action is executed
    public List<UpdatedParagraphs> visionParagraphs; // to store the paragraphs when an OccultVision happens
    public List<Action> delayedActions; // for storing delayed actions, to be executed later
    public List<List<MapLocationPersistentData>> mapLocations; // all maps locations and their current state; visible, roomVisible, unknown
    public PageType currentPage; // current page; text or map
    public int currentMapIndex; // the current map displayed on the map page
    public int currentLocationIndex; // the last location displayed on the map page
    public int currentCrown; // the current crown overall
    public int numErrors; // the final score of errors
    public int numIntuitions; // the final score of intuitions
    public int numRevelations; // the final score of revelations
    public int numNotes; // the number of notes collected
    public List<int> maps;
    public List<int> items;
    public List<int> ingredients;
    public List<int> occultPowers;
    public List<int> notes;
    public List<int> spirits;
    public List<int> powers;
    public List<int> usedItems;
    public List<int> shownParagraphs; // paragraphs shown (to display number of paragraphs when ending the game)
    public List<string> tutorialDisplayed; // tutorials displayed
    public List<int> helpsDisplayed;
    public DateTime gameStarted;
}

public class WadManager : MonoBehaviour
{
    [HideInInspector] public WAD wad;
    /// <summary>
    /// Save file paths; currentSlot and every index passed in point into this array.
    /// </summary>
    string[] slots = new string[3];
    int currentSlot;
    
    /// <summary>
    /// Creates the save folder and, when it holds no .wad files, three empty ones. Slot order
    /// follows what Directory.GetFiles returns.
    /// </summary>
    public void InitSlots()
    {
        // create wad dir
        if(!Directory.Exists(GetWadPath()))
        {
            Directory.CreateDirectory(GetWadPath());
        }

        // get wads
        slots = Directory.GetFiles(GetWadPath(), "*.wad");

        // A zero-length file marks an unused slot; IsFileEmpty and GetFileDate rely on it.
        if(slots.Length == 0)
        {
            // create 3 default slots
            slots = new string[3];

            for(int i = 0; i < 3; i++)
            {
                string slot = CreateFileName();
                File.Create(slot).Close();

                slots[i] = slot;
            }
            // Re-read so slots lists the files as found on disk, like the branch above.
            slots = Directory.GetFiles(GetWadPath(), "*.wad");
        }
    }

    public static string GetWadPath()
    {
        return Application.persistentDataPath + "/WADS";
    }

    /// <summary>
    /// Each call yields a new GUID name; no file is created here.
    /// </summary>
    public string CreateFileName()
    {
        return GetWadPath() + string.Format("/{0}.wad", Guid.NewGuid());
    }

    public void SetCurrentSlot(int index)
    {
        currentSlot = index;
    }

    /// <summary>
    /// Resets state for a new game. Paragraph state starts from each ParagraphData's hidden flag,
    /// and currentLocationIndex is -1 before any location is shown.
    /// </summary>
    public void Init()
    {
        wad.paragraphs = new List<ParagraphPersistentData>();
        ParagraphData[] pd = Resources.LoadAll<ParagraphData>("Paragraphs");
        for(int i = 0; i < pd.Length; i++)
        {
            wad.paragraphs.Add(new ParagraphPersistentData(false, false, pd[i].hidden));
        }

        wad.currentParagraphIndex = 0;
        wad.currentCrown = 0;
        wad.updatedParagraphs = new List<UpdatedParagraphs>();
        wad.visionParagraphs = new List<UpdatedParagraphs>();
        wad.delayedActions = new List<Action>();
        wad.mapLocations = new List<List<MapLocationPersistentData>>();
        wad.currentPage = PageType.UNDEFINED;
        wad.currentMapIndex = 0;
        wad.currentLocationIndex = -1;

        wad.numErrors = 0;
        wad.numIntuitions = 0;
        wad.numRevelations = 0;
        wad.numNotes = 0;

        wad.maps = new List<int>();
        wad.items = new List<int>();
        wad.notes = new List<int>();
        wad.ingredients = new List<int>();
        wad.occultPowers = new List<int>();
        wad.spirits = new List<int>();
        wad.powers = new List<int>();
        wad.usedItems = new List<int>();
        wad.shownParagraphs = new List<int>();

        wad.tutorialDisplayed = new List<string>();
        wad.helpsDisplayed = new List<int>();

        wad.gameStarted = DateTime.Now;
    }

    /// <summary>
    /// The slot file must already exist, since FileMode.Open does not create it.
    /// </summary>
    public void Save()
    {
        BinaryFormatter formatter = new BinaryFormatter();
        FileStream stream = File.Open(slots[currentSlot], FileMode.Open);
        formatter.Serialize(stream, wad);
        stream.Close();
    }

    /// <summary>
    /// Truncates to zero length, which marks the slot empty.
    /// </summary>
    public void ResetFile(int index)
    {
        FileStream stream = File.Open(slots[index], FileMode.Open);
        stream.SetLength(0);
        stream.Close();
    }

    /// <summary>
    /// null for an empty slot, otherwise the last write time in local short date and time format.
    /// </summary>
    public string GetFileDate(int index)
    {
        string path = slots[index];
        if(IsFileEmpty(path))
        {
            return null;
        }

        DateTime dt = File.GetLastWriteTime(path);

        return dt.ToShortDateString() + " " + dt.ToShortTimeString();
    }

    public bool IsFileEmpty(int index)
    {
        string path = slots[index];
        return IsFileEmpty(path);
    }

    public bool IsFileEmpty(string path)
    {
        FileInfo info = new FileInfo(path);
        return info.Length == 0;
    }

    /// <summary>
    /// WadBinder resolves types while reading. An empty slot cannot be deserialized, so check
    /// IsFileEmpty first.
    /// </summary>
    public void Load(int index)
    {
        BinaryFormatter formatter = new BinaryFormatter();
        formatter.Binder = new WadBinder();
        using (FileStream stream = File.Open(slots[index], FileMode.Open))
        {
            wad = (WAD)formatter.Deserialize(stream);
        }
    }
}
