/*
 * Runs the two-page book screen of the game. The left page shows the current paragraph one text
 * page at a time, with its special element, its choices or its action button. The right page shows
 * one of five tabs (maps, items, ingredients, notes, spirits) or the options page. Init builds the
 * paragraph table from the current JSON text and the ParagraphData assets, then Load copies saved
 * progress from the WadManager's wad. Moving to a paragraph runs its immediate actions and chains
 * HideParagraph into ShowParagraph; the rewarding actions run only in PageButtonPressed, which
 * changes state first and then animates each change on the right page. Nearly every coroutine
 * reads and writes currentPage, currentMapIndex, paragraphTextIndex and the update, vision and
 * delayed-action lists, so the animations assume they run one after another.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class GameScreen : MonoBehaviour
{
    /// <summary>
    /// Scene references that nothing in this class assigns, so they have to be wired in the scene.
    /// pageLeft holds the paragraph text, choices, selectors and special-element objects. pageRight
    /// holds the tab buttons, frames, title and map arrows. Each manager fills and fades the
    /// content of one right-page tab.
    /// </summary>
    public GameScreenPageLeft pageLeft;
    public GameScreenPageRight pageRight;
    public DropCapManager dropCapManager;
    public ItemIconsManager itemIconsManager;
    public IngredientIconsManager ingredientIconsManager;
    public NoteTextsManager noteTextsManager;
    public SpiritTextsManager spiritTextsManager;
    public FadeManager fadeManager;
    public InputManager inputManager;
    /// <summary>
    /// Indexed by map number. The same number indexes db.maps, the wad's mapLocations lists and
    /// currentMapIndex. Map 4 gets its own handling throughout: the second ornament and frame, a
    /// background panned to the current location, and no ingredients button.
    /// </summary>
    public Map[] maps;

    public GameObject paragraphHighlight;
    public GameObject blendHighlight;
    public GameObject towersHighlight;

    /// <summary>
    /// Filled by ShowOptions with the right-page objects it fades out. HideOptionsCoroutine fades
    /// the same list back in, so it has to stay untouched between those two calls.
    /// </summary>
    public List<GameObject> objectsToRestore = new List<GameObject>();
    /// <summary>
    /// Active tab-button icons, plus any active outline, captured by ShowOptions. UpdatePage and
    /// SwitchPage fade them back in when the player leaves the options page because the content
    /// changed.
    /// </summary>
    private List<GameObject> pageButtonIconsToRestore = new List<GameObject>();

    /// <summary>
    /// Lookup table by paragraph number, with 288 slots created in Init. Every slot gets a
    /// Paragraph object, and the slots with data are then replaced, so indexing a paragraph number
    /// in range never yields null.
    /// </summary>
    Paragraph[] paragraphs;
    /// <summary>
    /// The paragraph on the left page. Only Load, SetCurrentParagraph and
    /// ShowParagraphSelectedByMap set it, and ResetGameScreen nulls it. Most methods read it
    /// without a null check.
    /// </summary>
    Paragraph currentParagraph;
    /// <summary>
    /// The right-page tab on screen. Several coroutines set the new value before they await
    /// HidePage, which is why HidePage takes the old page as an argument. PageUpdateEnded uses its
    /// int value to index pageRight.pageButtonIcons, so MAPS to SPIRITS have to match tab buttons 0
    /// to 4.
    /// </summary>
    PageType currentPage;

    /// <summary>
    /// Sprites loaded from Resources/PageButtons. ShowActionButton uses them in triples: two
    /// sprites passed to Icon.SetIcons and one for the disabled icon, at indices 0 to 20.
    /// </summary>
    Sprite[] pageButtonIcons;
    /// <summary>
    /// Pending update markers. Each entry is a list of paragraph numbers: visiting the first one
    /// removes the entry, and the last one is the paragraph placed on a map location, where the
    /// update icon appears. Load assigns the wad's own list, so changes here also change the wad's
    /// list.
    /// </summary>
    List<UpdatedParagraphs> updatedParagraphs;
    /// <summary>
    /// Same structure as updatedParagraphs, but the entries drive each map's single vision icon and
    /// the vision icon beside a choice.
    /// </summary>
    List<UpdatedParagraphs> visionParagraphs;
    /// <summary>
    /// Actions that could not take effect yet: a one-argument vision whose paragraph sits on no
    /// map, or a CHANGE_MAP_LOCATION for a paragraph no location holds. They are appended to the
    /// current paragraph's actions when it carries EXECUTE_DELAYED_ACTIONS.
    /// </summary>
    List<Action> delayedActions;
    /// <summary>
    /// Paragraph numbers whose last text page has been displayed, without duplicates.
    /// Paragraph.shown is a separate flag, set when the player leaves a paragraph or when
    /// ChangeMapLocation targets it.
    /// </summary>
    List<int> shownParagraphs;

    /// <summary>
    /// Set by UpdatePage when a tab button fades in for the first time. PageButtonPressed then
    /// looks for that tab's tutorial and clears the flag only if tutorial data came back.
    /// </summary>
    bool pageAdded;
    
    /// <summary>
    /// Height of the left page in canvas units. ShowChoices stacks the choices upward so that the
    /// last one ends at this bottom edge.
    /// </summary>
    const float pageHeight = 740;
    /// <summary>
    /// X position of choice texts, computed in Init as the paragraph text's x plus the selector's
    /// width plus 5.
    /// </summary>
    float choiceTextX;
    /// <summary>
    /// X position of the paragraph text. ChoiceSelected places the selector here, to the left of
    /// the choice.
    /// </summary>
    float paragraphTextX;
    /// <summary>
    /// Height of one choice line, taken from the first choice text in Init and used as the row step
    /// in ShowChoices.
    /// </summary>
    float choiceTextHeight;
    /// <summary>
    /// Index of the text page shown within currentParagraph.pages. It is reset to 0 each time a new
    /// paragraph is set.
    /// </summary>
    int paragraphTextIndex = 0;
    /// <summary>
    /// Vertical gap in canvas units left below the text before a special element or the action
    /// button.
    /// </summary>
    public float specialElementOffset = 30;

    /// <summary>
    /// The map shown on the right page. Load sets it from the wad and ResetGameScreen sets it to
    /// -1.
    /// </summary>
    int currentMapIndex;
    /// <summary>
    /// The tab that was open when ShowOptions ran. HideOptionsCoroutine puts it back into
    /// currentPage.
    /// </summary>
    PageType pageToRestore;

    /// <summary>
    /// Snapshots each map location's flags as the scene sets them. Init seeds a fresh wad from
    /// these snapshots rather than from mapLocations, which Load later overwrites with saved
    /// values.
    /// </summary>
    void Awake()
    {
        for (int i = 0; i < maps.Length; ++i)
        {
            // The snapshot holds new MapLocation objects, not references to the live ones, so
            // later changes to mapLocations leave it intact.
            maps[i].initialMapLocations = new MapLocation[maps[i].mapLocations.Length];
            for (int j = 0; j < maps[i].mapLocations.Length; ++j)
            {
                maps[i].initialMapLocations[j] = new MapLocation();
                maps[i].initialMapLocations[j].paragraphIndex = maps[i].mapLocations[j].paragraphIndex;
                maps[i].initialMapLocations[j].unknown = maps[i].mapLocations[j].unknown;
                maps[i].initialMapLocations[j].visible = maps[i].mapLocations[j].visible;
                maps[i].initialMapLocations[j].roomVisible = maps[i].mapLocations[j].roomVisible;
                // stayUnknown is snapshotted here but is not among the fields written to the wad
                // or read back from it.
                maps[i].initialMapLocations[j].stayUnknown = maps[i].mapLocations[j].stayUnknown;
            }
        }
    }
    void Update()
    {
    }
    public int CurrentMapIndex()
    {
        return currentMapIndex;
    }

    public Map CurrentMap()
    {
        return maps[currentMapIndex];
    }

    /// <summary>
    /// Reads shownParagraphs, so it turns true only once the paragraph's last text page has been
    /// displayed, not when the paragraph is merely entered.
    /// </summary>
    public bool IsParagraphShown(int index)
    {
        return shownParagraphs.Contains(index);
    }

    /// <summary>
    /// Has to run before the screen is shown. It resets the player state, loads the DB, drop-cap
    /// sprites, planets table, tutorials and help, builds the paragraph table, creates the wad's
    /// defaults on a fresh save, applies the save through Load, and measures the layout ShowChoices
    /// needs.
    /// </summary>
    public void Init()
    {
        // PlayerState is reset before Load appends the saved maps, items and other entries to its
        // lists.
        FindObjectOfType<PlayerState>().Reset();
        FindObjectOfType<DB>().Load();
        dropCapManager.LoadSprites();
        LoadPlanetsTable();
        FindObjectOfType<TutorialManager>().Load();
        FindObjectOfType<HelpManager>().Load();
        // Takes the title and page strings of every paragraph in the current JSON. textDatas[i] is
        // later paired with paragraphDatas[i] by position, so the JSON order and the order of the
        // loaded ParagraphData assets have to agree.
        TextData[] textDatas = new TextData[JSONManager.currentJson.paragraphs.Count];
        for (int i = 0; i < textDatas.Length; ++i)
        {
            textDatas[i] = new TextData();
            textDatas[i].title = JSONManager.currentJson.paragraphs[i].title;
            textDatas[i].pages = JSONManager.currentJson.paragraphs[i].pages;
        }
        ParagraphData[] paragraphDatas = Resources.LoadAll<ParagraphData>("Data/Paragraphs");
        shownParagraphs = new List<int>();
        // 288 slots. Every slot is filled first, so paragraph numbers without ParagraphData still
        // index an object.
        paragraphs = new Paragraph[258 + 30];
        for (int i = 0; i < paragraphs.Length; ++i)
        {
            paragraphs[i] = new Paragraph(-1);
        }
        // Each page string is either plain text or a directive starting with '#'. A directive is
        // split on '#': for example '#illustration#3' gives "", "illustration", "3", so split[2]
        // is the argument.
        for (int i = 0; i < paragraphDatas.Length; ++i)
        {
            int paragraphIndex = paragraphDatas[i].index;
            paragraphs[paragraphIndex] = new Paragraph(-1);
            paragraphs[paragraphIndex].pages = new List<ParagraphPage>();
            for (int j = 0; j < textDatas[i].pages.Count; ++j)
            {
                // '#blends' has to match exactly. This branch, and the circle, table, map and four
                // evocation branches, end page parsing with break, so any later page strings of
                // the paragraph are dropped.
                if (textDatas[i].pages[j] == "#blends")
                {
                    ParagraphPage page = new ParagraphPage();
                    page.specialElement = SpecialElementType.BLENDS;
                    paragraphs[paragraphIndex].pages.Add(page);
                    break;
                }
                else if (textDatas[i].pages[j].StartsWith("#inscription"))
                {
                    ParagraphPage page = new ParagraphPage();
                    page.specialElement = SpecialElementType.INSCRIPTION;
                    // The third part minus its first character becomes the inscription:
                    // '#inscription# Text' yields ' Text' and then 'Text'. Parsing goes on with
                    // the next page string.
                    page.inscriptionText = textDatas[i].pages[j].Split('#')[2].Remove(0, 1);
                    paragraphs[paragraphIndex].pages.Add(page);
                }
                else if (textDatas[i].pages[j].StartsWith("#circle"))
                {
                    ParagraphPage page = new ParagraphPage();
                    page.specialElement = SpecialElementType.CIRCLE;
                    paragraphs[paragraphIndex].pages.Add(page);
                    break;
                }
                else if (textDatas[i].pages[j].StartsWith("#table"))
                {
                    ParagraphPage page = new ParagraphPage();
                    page.specialElement = SpecialElementType.TABLE;
                    paragraphs[paragraphIndex].pages.Add(page);
                    break;
                }
                else if (textDatas[i].pages[j].StartsWith("#map"))
                {
                    ParagraphPage page = new ParagraphPage();
                    page.specialElement = SpecialElementType.MAP;
                    paragraphs[paragraphIndex].pages.Add(page);
                    break;
                }
                else if (textDatas[i].pages[j].StartsWith("#illustration"))
                {
                    ParagraphPage page = new ParagraphPage();
                    page.specialElement = SpecialElementType.ILLUSTRATION;
                    string[] split = textDatas[i].pages[j].Split('#');
                    // The illustration index is stored in the filler field, and ShowParagraph
                    // reads it there. Parsing goes on.
                    page.filler = int.Parse(split[2]);
                    paragraphs[paragraphIndex].pages.Add(page);
                }
                else if (textDatas[i].pages[j].StartsWith("#evocation_planet"))
                {
                    ParagraphPage page = new ParagraphPage();
                    page.specialElement = SpecialElementType.EVOCATION_PLANET;
                    paragraphs[paragraphIndex].pages.Add(page);
                    break;
                }
                else if (textDatas[i].pages[j].StartsWith("#evocation_tower"))
                {
                    ParagraphPage page = new ParagraphPage();
                    page.specialElement = SpecialElementType.EVOCATION_TOWER;
                    paragraphs[paragraphIndex].pages.Add(page);
                    break;
                }
                else if (textDatas[i].pages[j].StartsWith("#evocation_name"))
                {
                    ParagraphPage page = new ParagraphPage();
                    page.specialElement = SpecialElementType.EVOCATION_NAME;
                    paragraphs[paragraphIndex].pages.Add(page);
                    break;
                }
                else if (textDatas[i].pages[j].StartsWith("#evocation_seal"))
                {
                    ParagraphPage page = new ParagraphPage();
                    page.specialElement = SpecialElementType.EVOCATION_SEAL;
                    paragraphs[paragraphIndex].pages.Add(page);
                    break;
                }
                else if (!textDatas[i].pages[j].StartsWith("#"))
                {
                    ParagraphPage page = new ParagraphPage();
                    page.text = textDatas[i].pages[j];
                    // Only looks ahead when a next string exists, so the last page string never
                    // takes a directive.
                    if (j < textDatas[i].pages.Count - 1)
                    {
                        string next = textDatas[i].pages[j + 1];
                        if (next.StartsWith("#"))
                        {
                            string[] split = next.Split('#');
                            // '#text#caption' sets the special text. An optional fourth part is a
                            // height: '#text#Hi#42.5' gives specialText 'Hi' and
                            // dropCapTextBottomHeight 42.5.
                            if (split[1] == "text")
                            {
                                page.specialText = split[2];
                                if (split.Length > 3)
                                {
                                    // Parsed with the en-US culture, so '.' works as the decimal
                                    // separator whatever the machine's locale.
                                    page.dropCapTextBottomHeight = Convert.ToSingle(split[3], new CultureInfo("en-US"));
                                }
                            }
                            if (split[1] == "planets_table")
                            {
                                page.specialElement = SpecialElementType.PLANETS_TABLE;
                            }
                            // '#filler#2#30' selects filler sprite 2 and a height of 30.
                            if (split[1] == "filler")
                            {
                                page.specialElement = SpecialElementType.FILLER;
                                page.filler = int.Parse(split[2]);
                                if (split.Length > 3)
                                {
                                    page.dropCapTextBottomHeight = Convert.ToSingle(split[3], new CultureInfo("en-US"));
                                }
                            }
                            // Here the height is the third part: '#clock#12' gives 12.
                            if (split[1] == "clock")
                            {
                                page.specialElement = SpecialElementType.CLOCK;
                                if (split.Length > 2)
                                {
                                    page.dropCapTextBottomHeight = Convert.ToSingle(split[2], new CultureInfo("en-US"));
                                }
                            }
                        }
                    }
                    paragraphs[paragraphIndex].pages.Add(page);
                }
            }
            // The index comes from the asset, so it equals the slot number used above.
            paragraphs[paragraphIndex].index = paragraphDatas[i].index;
            paragraphs[paragraphIndex].title = textDatas[i].title;
            paragraphs[paragraphIndex].choices = new List<Choice>();
            for (int j = 0; j < paragraphDatas[i].choices.Count; ++j)
            {
                // Choice labels start empty and are filled in the next pass, once every paragraph
                // has its title.
                paragraphs[paragraphIndex].choices.Add(new Choice(paragraphDatas[i].choices[j], ""));
            }
            paragraphs[paragraphIndex].actions = new List<Action>();
            paragraphs[paragraphIndex].actions.AddRange(paragraphDatas[i].actions);
            paragraphs[paragraphIndex].puzzle = paragraphDatas[i].puzzle;
            paragraphs[paragraphIndex].oneShot = paragraphDatas[i].oneShot;
            paragraphs[paragraphIndex].hidden = paragraphDatas[i].hidden;
            paragraphs[paragraphIndex].lockMap = paragraphDatas[i].lockMap;
            paragraphs[paragraphIndex].voiceOverIndex = paragraphDatas[i].voiceOverIndex;
        }
        // Second pass: a choice is labelled with the title of the paragraph it leads to, which is
        // only available after the first pass.
        for (int i = 0; i < paragraphs.Length; ++i)
        {
            if (paragraphs[i] != null)
            {
                for (int j = 0; j < paragraphs[i].choices.Count; ++j)
                {
                    paragraphs[i].choices[j].name = paragraphs[paragraphs[i].choices[j].paragraphIndex].title;
                }
            }
        }
        // An empty paragraph list marks a wad that was never filled. Then one entry per slot (288)
        // is created, each carrying the paragraph's hidden flag, and every map location is seeded
        // from the Awake snapshot. Load depends on these lists covering all paragraphs and all
        // locations.
        WadManager wadManager = FindObjectOfType<WadManager>();
        if (wadManager.wad.paragraphs.Count == 0)
        {
            for (int i = 0; i < paragraphs.Length; i++)
            {
                // Two false flags plus the paragraph's hidden flag from its data.
                wadManager.wad.paragraphs.Add(new ParagraphPersistentData(false, false, paragraphs[i].hidden));
            }
            for (int i = 0; i < maps.Length; i++)
            {
                wadManager.wad.mapLocations.Add(new List<MapLocationPersistentData>());
                for (int j = 0; j < maps[i].mapLocations.Length; ++j)
                {
                    wadManager.wad.mapLocations[i].Add(new MapLocationPersistentData(maps[i].initialMapLocations[j].paragraphIndex, maps[i].initialMapLocations[j].visible, maps[i].initialMapLocations[j].roomVisible, maps[i].initialMapLocations[j].unknown));
                }
            }
        }
        // Load needs the paragraph table and the wad defaults built above.
        Load();
        // The icon managers are initialised after Load, so they start from the restored inventory.
        // Item icons start out draggable.
        itemIconsManager.Init();
        itemIconsManager.SetDraggable(true);
        ingredientIconsManager.Init();
        spiritTextsManager.Init();
        spiritTextsManager.SetDraggable(true);
        pageButtonIcons = Resources.LoadAll<Sprite>("PageButtons");
        // Measurements cached for ShowChoices and ChoiceSelected. With a paragraph text x of 40
        // and a selector width of 20, choice texts start at 65.
        TextMeshProUGUI choiceText = pageLeft.paragraphText.GetComponent<TextMeshProUGUI>();
        paragraphTextX = choiceText.rectTransform.anchoredPosition.x;
        choiceTextX = paragraphTextX + pageLeft.choiceSelector.GetComponent<RectTransform>().rect.width + 5;
        choiceTextHeight = pageLeft.choicesTexts[0].GetComponent<RectTransform>().rect.height;

    }
    /// <summary>
    /// Called with three dial indices. Only sun 4, moon 4, venus 10 has an effect: it hides the
    /// gamepad pointer, plays the lock sound and moves to the paragraph named by the Clock
    /// component. Any other combination does nothing.
    /// </summary>
    public IEnumerator CheckZodiacCombination(int sunIndex, int moonIndex, int venusIndex)
    {
        if (sunIndex == 4 && moonIndex == 4 && venusIndex == 10)
        {
            if (ControllerManager.IsGamepadEnabled())
            {
                FindObjectOfType<ControllerManager>().SetPointerVisible(false);
            }
            FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.LOCK);
            Clock clock = pageLeft.clock.GetComponent<Clock>();
            // Waits for the whole paragraph change, so the caller resumes after the new
            // paragraph's immediate actions and transition have started.
            yield return StartCoroutine(FindObjectOfType<GameScreen>().SetCurrentParagraph(clock.paragraphToUnlock));
        }
    }
    public int CurrentParagraphTextIndex()
    {
        return paragraphTextIndex;
    }
    public int CurrentParagraphIndex()
    {
        return currentParagraph.index;
    }
    /// <summary>
    /// True only for the last page of the given paragraph. With 3 pages, only index 2 qualifies.
    /// </summary>
    public bool IsLastTextParagraph(int paragraphIndex, int textParagraphIndex)
    {
        return textParagraphIndex == paragraphs[paragraphIndex].pages.Count - 1;
    }
    /// <summary>
    /// Fills both copies of the planets table, on the left page and on the notes page, with the
    /// same localized text. Children are addressed by index as a grid: 0, 8, 16 and 24 are column
    /// headers in the title font, and 1–7, 9–15, 17–23 and 25–31 hold seven entries each in the
    /// normal font. Each table therefore needs at least 32 children in this order.
    /// </summary>
    void LoadPlanetsTable()
    {
        PlanetsTableData jsonPlanetsTable = JSONManager.currentJson.planetsTable;
        Transform pageLeftPlanetsTable = pageLeft.planetsTable.transform;
        Transform pageRightPlanetsTable = FindObjectOfType<NoteTextsManager>().planetsTable.transform;
        TMP_FontAsset titleFont = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.TITLE);
        TMP_FontAsset boldFont = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.NORMAL);

        pageLeftPlanetsTable.GetChild(0).GetComponent<TextMeshProUGUI>().text = jsonPlanetsTable.planet;
        pageLeftPlanetsTable.GetChild(0).GetComponent<TextMeshProUGUI>().font = titleFont;
        pageRightPlanetsTable.GetChild(0).GetComponent<TextMeshProUGUI>().text = jsonPlanetsTable.planet;
        pageRightPlanetsTable.GetChild(0).GetComponent<TextMeshProUGUI>().font = titleFont;

        pageLeftPlanetsTable.GetChild(8).GetComponent<TextMeshProUGUI>().text = jsonPlanetsTable.metal;
        pageLeftPlanetsTable.GetChild(8).GetComponent<TextMeshProUGUI>().font = titleFont;
        pageRightPlanetsTable.GetChild(8).GetComponent<TextMeshProUGUI>().text = jsonPlanetsTable.metal;
        pageRightPlanetsTable.GetChild(8).GetComponent<TextMeshProUGUI>().font = titleFont;

        pageLeftPlanetsTable.GetChild(16).GetComponent<TextMeshProUGUI>().text = jsonPlanetsTable.color;
        pageLeftPlanetsTable.GetChild(16).GetComponent<TextMeshProUGUI>().font = titleFont;
        pageRightPlanetsTable.GetChild(16).GetComponent<TextMeshProUGUI>().text = jsonPlanetsTable.color;
        pageRightPlanetsTable.GetChild(16).GetComponent<TextMeshProUGUI>().font = titleFont;

        pageLeftPlanetsTable.GetChild(24).GetComponent<TextMeshProUGUI>().text = jsonPlanetsTable.exaltation;
        pageLeftPlanetsTable.GetChild(24).GetComponent<TextMeshProUGUI>().font = titleFont;
        pageRightPlanetsTable.GetChild(24).GetComponent<TextMeshProUGUI>().text = jsonPlanetsTable.exaltation;
        pageRightPlanetsTable.GetChild(24).GetComponent<TextMeshProUGUI>().font = titleFont;

        // Child i takes array slot i - 1, and the later loops use i - 9, i - 17 and i - 25. Each
        // JSON array needs at least seven entries.
        for (int i = 1; i <= 7; ++i)
        {
            pageLeftPlanetsTable.GetChild(i).GetComponent<TextMeshProUGUI>().text = jsonPlanetsTable.planets[i - 1];
            pageLeftPlanetsTable.GetChild(i).GetComponent<TextMeshProUGUI>().font = boldFont;
            pageRightPlanetsTable.GetChild(i).GetComponent<TextMeshProUGUI>().text = jsonPlanetsTable.planets[i - 1];
            pageRightPlanetsTable.GetChild(i).GetComponent<TextMeshProUGUI>().font = boldFont;
        }

        for (int i = 9; i <= 15; ++i)
        {
            pageLeftPlanetsTable.GetChild(i).GetComponent<TextMeshProUGUI>().text = jsonPlanetsTable.metals[i - 9];
            pageLeftPlanetsTable.GetChild(i).GetComponent<TextMeshProUGUI>().font = boldFont;
            pageRightPlanetsTable.GetChild(i).GetComponent<TextMeshProUGUI>().text = jsonPlanetsTable.metals[i - 9];
            pageRightPlanetsTable.GetChild(i).GetComponent<TextMeshProUGUI>().font = boldFont;
        }

        for (int i = 17; i <= 23; ++i)
        {
            pageLeftPlanetsTable.GetChild(i).GetComponent<TextMeshProUGUI>().text = jsonPlanetsTable.colors[i - 17];
            pageLeftPlanetsTable.GetChild(i).GetComponent<TextMeshProUGUI>().font = boldFont;
            pageRightPlanetsTable.GetChild(i).GetComponent<TextMeshProUGUI>().text = jsonPlanetsTable.colors[i - 17];
            pageRightPlanetsTable.GetChild(i).GetComponent<TextMeshProUGUI>().font = boldFont;
        }

        for (int i = 25; i <= 31; ++i)
        {
            pageLeftPlanetsTable.GetChild(i).GetComponent<TextMeshProUGUI>().text = jsonPlanetsTable.exaltations[i - 25];
            pageLeftPlanetsTable.GetChild(i).GetComponent<TextMeshProUGUI>().font = boldFont;
            pageRightPlanetsTable.GetChild(i).GetComponent<TextMeshProUGUI>().text = jsonPlanetsTable.exaltations[i - 25];
            pageRightPlanetsTable.GetChild(i).GetComponent<TextMeshProUGUI>().font = boldFont;
        }
    }
    /// <summary>
    /// Copies the wad into runtime state. Saved inventory is stored as DB indices, which are looked
    /// up in the DB and appended to PlayerState. The update, vision and delayed lists are taken by
    /// reference, not copied.
    /// </summary>
    void Load()
    {
        WadManager wadManager = FindObjectOfType<WadManager>();
        // vengono caricati prima dei numeri di locazione per evitare inconsistenze tra i numeri 
        // di paragrafo salvati nel wad e i numeri di paragrafo iniziali dei segnalibri. La stessa 
        // cosa va fatta per gli oggetti, le polveri sottili, gli spiriti e tutto quello legato al 
        // salvataggio in config
        for (int i = 0; i < wadManager.wad.paragraphs.Count; ++i)
        {
            ParagraphPersistentData paragraphPersistentData = wadManager.wad.paragraphs[i];
            // A paragraph whose actions already ran gets an empty action list, so its action
            // button never comes back. Save derives this flag from the list being empty.
            if (paragraphPersistentData.actionsExecuted)
            {
                paragraphs[i].actions.Clear();
            }
            paragraphs[i].shown = paragraphPersistentData.shown;
            paragraphs[i].hidden = paragraphPersistentData.hidden;
            // Paragraph 3 is made visible on every load, whatever the save says.
            if (i == 3)
            {
                paragraphs[i].hidden = false;
            }
        }
        currentPage = wadManager.wad.currentPage;
        // The saved paragraph number indexes the table built in Init.
        currentParagraph = paragraphs[wadManager.wad.currentParagraphIndex];
        updatedParagraphs = wadManager.wad.updatedParagraphs;
        visionParagraphs = wadManager.wad.visionParagraphs;
        delayedActions = wadManager.wad.delayedActions;
        currentMapIndex = wadManager.wad.currentMapIndex;
        // Needs a wad list for every map with an entry for every location, as Init creates on a
        // fresh save.
        for (int i = 0; i < maps.Length; i++)
        {
            for (int j = 0; j < maps[i].mapLocations.Length; ++j)
            {
                maps[i].mapLocations[j].paragraphIndex = wadManager.wad.mapLocations[i][j].paragraphIndex;
                maps[i].mapLocations[j].visible = wadManager.wad.mapLocations[i][j].visible;
                maps[i].mapLocations[j].roomVisible = wadManager.wad.mapLocations[i][j].roomVisible;
                maps[i].mapLocations[j].unknown = wadManager.wad.mapLocations[i][j].unknown;
            }
        }
        // Only the current map gets its saved current location. Other maps keep the value they
        // already had.
        maps[currentMapIndex].currentLocationIndex = wadManager.wad.currentLocationIndex;
        // The true argument lets FindObjectOfType also find the tower manager while its object is
        // inactive.
        FindObjectOfType<EvocationTowerManager>(true).currentCrownIndex = wadManager.wad.currentCrown;
        PlayerState playerState = FindObjectOfType<PlayerState>();
        TutorialManager tutorialManager = FindObjectOfType<TutorialManager>();
        DB db = FindObjectOfType<DB>();
        // Each saved index is looked up in the matching DB array, so a save only works with a DB
        // whose entries keep the same positions.
        for (int i = 0; i < wadManager.wad.maps.Count; ++i)
        {
            playerState.maps.Add(db.maps[wadManager.wad.maps[i]]);
        }
        for (int i = 0; i < wadManager.wad.items.Count; ++i)
        {
            playerState.items.Add(db.items[wadManager.wad.items[i]]);
        }
        for (int i = 0; i < wadManager.wad.ingredients.Count; ++i)
        {
            playerState.ingredients.Add(db.ingredients[wadManager.wad.ingredients[i]]);
        }
        for (int i = 0; i < wadManager.wad.occultPowers.Count; ++i)
        {
            playerState.occultPowers.Add(db.occultPowers[wadManager.wad.occultPowers[i]]);
        }
        for (int i = 0; i < wadManager.wad.notes.Count; ++i)
        {
            playerState.notes.Add(db.notes[wadManager.wad.notes[i]]);
        }
        for (int i = 0; i < wadManager.wad.spirits.Count; ++i)
        {
            playerState.spirits.Add(db.spirits[wadManager.wad.spirits[i]]);
        }
        for (int i = 0; i < wadManager.wad.powers.Count; ++i)
        {
            playerState.powers.Add(db.powers[wadManager.wad.powers[i]]);
        }
        // Used items are stored as plain numbers and copied directly, without a DB lookup.
        for (int i = 0; i < wadManager.wad.usedItems.Count; ++i)
        {
            playerState.usedItems.Add(wadManager.wad.usedItems[i]);
        }
        for (int i = 0; i < wadManager.wad.tutorialDisplayed.Count; ++i)
        {
            tutorialManager.tutorialDataDisplayed.Add(wadManager.wad.tutorialDisplayed[i]);
        }
        for (int i = 0; i < wadManager.wad.shownParagraphs.Count; ++i)
        {
            shownParagraphs.Add(wadManager.wad.shownParagraphs[i]);
        }
    }
    /// <summary>
    /// Writes runtime state into the wad and calls WadManager.Save. ShowSelectors calls it on the
    /// last text page of every paragraph except paragraph 0.
    /// </summary>
    void Save()
    {
        WadManager wadManager = FindObjectOfType<WadManager>();
        for (int i = 0; i < paragraphs.Length; ++i)
        {
            ParagraphPersistentData paragraphPersistentData = wadManager.wad.paragraphs[i];
            // actionsExecuted is true exactly when the action list is empty, which is the state
            // PageUpdateEnded and UnlockParagraphWithItem leave behind.
            paragraphPersistentData.actionsExecuted = paragraphs[i].actions.Count == 0;
            paragraphPersistentData.shown = paragraphs[i].shown;
            paragraphPersistentData.hidden = paragraphs[i].hidden;
        }
        // The saved page is always MAPS, whichever tab is on screen.
        wadManager.wad.currentPage = PageType.MAPS;
        wadManager.wad.currentParagraphIndex = currentParagraph.index;
        // These are the same list objects Load took from the wad, so the wad ends up pointing at
        // them again.
        wadManager.wad.updatedParagraphs = updatedParagraphs;
        wadManager.wad.visionParagraphs = visionParagraphs;
        wadManager.wad.delayedActions = delayedActions;
        wadManager.wad.currentMapIndex = currentMapIndex;
        for (int i = 0; i < maps.Length; i++)
        {
            for (int j = 0; j < maps[i].mapLocations.Length; ++j)
            {
                wadManager.wad.mapLocations[i][j].paragraphIndex = maps[i].mapLocations[j].paragraphIndex;
                wadManager.wad.mapLocations[i][j].visible = maps[i].mapLocations[j].visible;
                wadManager.wad.mapLocations[i][j].roomVisible = maps[i].mapLocations[j].roomVisible;
                wadManager.wad.mapLocations[i][j].unknown = maps[i].mapLocations[j].unknown;
            }
        }
        wadManager.wad.currentLocationIndex = maps[currentMapIndex].currentLocationIndex;
        wadManager.wad.currentCrown = FindObjectOfType<EvocationTowerManager>(true).currentCrownIndex;
        DB db = FindObjectOfType<DB>();
        PlayerState playerState = FindObjectOfType<PlayerState>();
        TutorialManager tutorialManager = FindObjectOfType<TutorialManager>();
        // Each index list is cleared and rebuilt from PlayerState, storing every entry's DB index
        // for Load to look up again.
        wadManager.wad.maps.Clear();
        wadManager.wad.items.Clear();
        wadManager.wad.ingredients.Clear();
        wadManager.wad.occultPowers.Clear();
        wadManager.wad.notes.Clear();
        wadManager.wad.spirits.Clear();
        wadManager.wad.powers.Clear();
        wadManager.wad.usedItems.Clear();
        wadManager.wad.tutorialDisplayed.Clear();
        wadManager.wad.shownParagraphs.Clear();
        for (int i = 0; i < playerState.maps.Count; ++i)
        {
            wadManager.wad.maps.Add(playerState.maps[i].index);
        }
        for (int i = 0; i < playerState.items.Count; ++i)
        {
            wadManager.wad.items.Add(playerState.items[i].index);
        }
        for (int i = 0; i < playerState.ingredients.Count; ++i)
        {
            wadManager.wad.ingredients.Add(playerState.ingredients[i].index);
        }
        for (int i = 0; i < playerState.occultPowers.Count; ++i)
        {
            wadManager.wad.occultPowers.Add(playerState.occultPowers[i].index);
        }
        for (int i = 0; i < playerState.notes.Count; ++i)
        {
            wadManager.wad.notes.Add(playerState.notes[i].index);
        }
        for (int i = 0; i < playerState.spirits.Count; ++i)
        {
            wadManager.wad.spirits.Add(playerState.spirits[i].index);
        }
        for (int i = 0; i < playerState.powers.Count; ++i)
        {
            wadManager.wad.powers.Add(playerState.powers[i].index);
        }
        for (int i = 0; i < playerState.usedItems.Count; ++i)
        {
            wadManager.wad.usedItems.Add(playerState.usedItems[i]);
        }
        for (int i = 0; i < tutorialManager.tutorialDataDisplayed.Count; ++i)
        {
            wadManager.wad.tutorialDisplayed.Add(tutorialManager.tutorialDataDisplayed[i]);
        }
        for (int i = 0; i < shownParagraphs.Count; ++i)
        {
            wadManager.wad.shownParagraphs.Add(shownParagraphs[i]);
        }
        wadManager.Save();
    }
    /// <summary>
    /// Swaps the right page for the options page. It saves the open tab in pageToRestore, sets
    /// currentPage to OPTIONS, fades out everything visible on the right page while recording it,
    /// shows OptionsPage and gives it gamepad focus when a gamepad is in use.
    /// </summary>
    public IEnumerator ShowOptions()
    {
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.POPUP_OPEN);
        pageToRestore = currentPage;
        currentPage = PageType.OPTIONS;

        FadeInfo fadeInfo = new FadeInfo(false, 0.25f, true);
        Image[] images = pageRight.gameObject.GetComponentsInChildren<Image>();
        TextMeshProUGUI[] texts = pageRight.gameObject.GetComponentsInChildren<TextMeshProUGUI>();
        pageButtonIconsToRestore.Clear();
        // Only the tab icons active now are recorded, together with an active outline, so the same
        // set comes back later.
        for (int i = 0; i < pageRight.pageButtonIcons.Count; i++)
        {
            if (pageRight.pageButtonIcons[i].activeSelf)
            {
                pageButtonIconsToRestore.Add(pageRight.pageButtonIcons[i]);
                if (pageRight.pageButtonIcons[i].GetComponent<PageButton>().outline.activeSelf)
                {
                    pageButtonIconsToRestore.Add(pageRight.pageButtonIcons[i].GetComponent<PageButton>().outline);
                }
            }
        }
        objectsToRestore.Clear();
        // Images with a sprite and no Mask component, plus every text, are faded.
        // GetComponentsInChildren without arguments skips inactive objects, so whatever was hidden
        // stays out of both the fade and the restore.
        for (int i = 0; i < images.Length; ++i)
        {
            if (images[i].GetComponent<Mask>() == null && images[i].sprite != null)
            {
                objectsToRestore.Add(images[i].gameObject);
            }
        }
        for (int i = 0; i < texts.Length; ++i)
        {
            objectsToRestore.Add(texts[i].gameObject);
        }
        fadeInfo.fadingObjects.AddRange(objectsToRestore);
        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));

        OptionsPage optionsPage = FindObjectOfType<OptionsPage>(true);
        yield return StartCoroutine(optionsPage.Show(false));
        if (ControllerManager.IsGamepadEnabled())
        {
            optionsPage.GamepadGetFocus();
        }
    }
    /// <summary>
    /// With a null fadeInfo it runs the full restore coroutine. Otherwise it only adds the options
    /// page's fade-out to the caller's fadeInfo, which is how HidePage(OPTIONS) folds it into its
    /// own fade.
    /// </summary>
    public void HideOptions(FadeInfo fadeInfo)
    {
        if (fadeInfo == null)
        {
            StartCoroutine(HideOptionsCoroutine());
            return;
        }
        FindObjectOfType<OptionsPage>().Hide(fadeInfo);
    }
    /// <summary>
    /// Puts currentPage back first. It then fades out the options page together with the title
    /// screen's right ornament, and afterwards fades objectsToRestore back in. Gamepad focus goes
    /// to the second top button.
    /// </summary>
    public IEnumerator HideOptionsCoroutine()
    {
        currentPage = pageToRestore;

        FadeInfo fadeInfo = new FadeInfo(false, 0.25f, true);
        FindObjectOfType<OptionsPage>().Hide(fadeInfo);
        fadeInfo.fadingObjects.Add(FindObjectOfType<TitleScreen>().pageRight.ornament);
        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
        fadeInfo = new FadeInfo(true, 0.25f, true);
        fadeInfo.fadingObjects.Clear();
        fadeInfo.fadingObjects.AddRange(objectsToRestore);
        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
        if (ControllerManager.IsGamepadEnabled())
        {
            FindObjectOfType<GameScreenPageRight>().GamepadGetFocus(pageRight.topButtonIcons[1]);
        }
    }
    /// <summary>
    /// Empties the game state after leaving a game: it unmarks every tab button, resets the current
    /// map and special-element managers, and clears the shared lists, which are the wad's own
    /// lists. Afterwards currentParagraph is null and currentMapIndex is -1, so anything that reads
    /// them has to wait until state is loaded again.
    /// </summary>
    void ResetGameScreen()
    {
        for (int i = 0; i < pageRight.pageButtonIcons.Count; ++i)
        {
            pageRight.pageButtonIcons[i].GetComponent<PageButton>().UnsetCurrent();
        }
        // Runs while currentMapIndex still names a real map, before it is set to -1 below.
        maps[currentMapIndex].ResetMap();
        currentParagraph = null;
        currentPage = PageType.UNDEFINED;
        updatedParagraphs.Clear();
        visionParagraphs.Clear();
        delayedActions.Clear();
        shownParagraphs.Clear();
        // Tutorial history is cleared too, so every tutorial can appear again in the next game.
        FindObjectOfType<TutorialManager>().tutorialDataDisplayed.Clear();
        paragraphTextIndex = 0;
        currentMapIndex = -1;
        FindObjectOfType<NoteTextsManager>(true).Reset();
        FindObjectOfType<BlendsManager>(true).Reset();
        FindObjectOfType<Clock>(true).Reset();
        FindObjectOfType<SpiritTextsManager>(true).Reset();
        FindObjectOfType<EvocationPlanetManager>(true).Reset();
        FindObjectOfType<EvocationTowerManager>(true).Reset();
        FindObjectOfType<EvocationNameManager>(true).Reset();
        FindObjectOfType<EvocationSealManager>(true).Reset();
    }
    /// <summary>
    /// The fade runs first, while the game's objects are still in place, and the reset follows once
    /// the title screen is showing.
    /// </summary>
    public IEnumerator ShowTitleScreen()
    {
        yield return StartCoroutine(ShowTitleScreenCoroutine());
        ResetGameScreen();
    }
    void ShowScoreScreen()
    {
        // Spegnimento dei vari elementi delle due colonne di c.1
        // Page left
        Image[] images = pageLeft.gameObject.GetComponentsInChildren<Image>();
        TextMeshProUGUI[] texts = pageLeft.gameObject.GetComponentsInChildren<TextMeshProUGUI>();
        for (int i = 0; i < images.Length; ++i)
        {
            if (images[i].GetComponent<Mask>() == null && images[i].sprite != null)
            {
                images[i].gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < texts.Length; ++i)
        {
            texts[i].gameObject.SetActive(false);
        }
        // Page right
        images = pageRight.gameObject.GetComponentsInChildren<Image>();
        texts = pageRight.gameObject.GetComponentsInChildren<TextMeshProUGUI>();
        for (int i = 0; i < images.Length; ++i)
        {
            if (images[i].GetComponent<Mask>() == null && images[i].sprite != null)
            {
                images[i].gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < texts.Length; ++i)
        {
            texts[i].gameObject.SetActive(false);
        }
        // Options page
        images = FindObjectOfType<OptionsPage>().gameObject.GetComponentsInChildren<Image>();
        texts = FindObjectOfType<OptionsPage>().gameObject.GetComponentsInChildren<TextMeshProUGUI>();
        for (int i = 0; i < images.Length; ++i)
        {
            if (images[i].GetComponent<Mask>() == null && images[i].sprite != null)
            {
                images[i].gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < texts.Length; ++i)
        {
            texts[i].gameObject.SetActive(false);
        }
        // The dark variant depends on the current paragraph (216 or 257), so it has to be read
        // before ResetGameScreen nulls currentParagraph.
        bool darkVariant = currentParagraph.index == 216 || currentParagraph.index == 257;
        ResetGameScreen();
        WAD wad = FindObjectOfType<WadManager>().wad;
        // The score page receives the wad's error, intuition and revelation counters, read after
        // the reset, plus the sphere the ScoreManager picks for this variant.
        int sphereIndex = FindObjectOfType<ScoreManager>().GetSphere(darkVariant);
        StartCoroutine(FindObjectOfType<TitleScreen>().ShowScorePage(wad.numErrors, wad.numIntuitions, wad.numRevelations, darkVariant, sphereIndex));
        if (ControllerManager.IsGamepadEnabled())
        {
            FindObjectOfType<TitleScreen>().GamepadGetFocus();
        }
    }
    /// <summary>
    /// Unlike ShowOptions, this collects every unmasked image, with or without a sprite. The left
    /// page, the options page and the title ornament fade out together, then TitleScreen.Show is
    /// awaited.
    /// </summary>
    public IEnumerator ShowTitleScreenCoroutine()
    {
        FadeInfo fadeInfo = new FadeInfo(false, 0.25f, true);
        Image[] images = pageLeft.gameObject.GetComponentsInChildren<Image>();
        TextMeshProUGUI[] texts = pageLeft.gameObject.GetComponentsInChildren<TextMeshProUGUI>();
        fadeInfo.fadingObjects.Clear();
        for (int i = 0; i < images.Length; ++i)
        {
            if (images[i].GetComponent<Mask>() == null)
            {
                fadeInfo.fadingObjects.Add(images[i].gameObject);
            }
        }
        for (int i = 0; i < texts.Length; ++i)
        {
            fadeInfo.fadingObjects.Add(texts[i].gameObject);
        }
        FindObjectOfType<OptionsPage>().Hide(fadeInfo);
        fadeInfo.fadingObjects.Add(FindObjectOfType<TitleScreen>().pageRight.ornament);
        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
        yield return StartCoroutine(FindObjectOfType<TitleScreen>().Show());
    }
    /// <summary>
    /// Opens the book. It fades in the left ornament (the second one for map 4) and either the
    /// right page or, when showPageRight is false, the title screen's spheres. It then marks the
    /// maps tab current, picks the music and shows the first text page of currentParagraph.
    /// </summary>
    public IEnumerator Show(bool showPageRight)
    {
        FadeInfo fadeInfo = new FadeInfo(true, 1f, true);
        pageLeft.gameObject.SetActive(true);
        // currentMapIndex has to be valid before this runs, since it chooses the ornament.
        fadeInfo.fadingObjects.Add(pageLeft.pageOrnaments[currentMapIndex == 4 ? 1 : 0]);

        if (showPageRight)
        {
            ShowRightPageAtStart(fadeInfo);
        }
        else
        {
            FindObjectOfType<TitleScreen>().ShowSpheres(fadeInfo);
        }

        yield return StartCoroutine(fadeManager.Fade(fadeInfo));

        // The right page always opens on maps, so tab button 0 is forced current after the fade.
        if (showPageRight)
        {
            pageRight.pageButtonIcons[0].GetComponent<PageButton>().buttonsGroup.Unselect();
            pageRight.pageButtonIcons[0].GetComponent<RadioButton>().ForceSetCurrent(true, false);
        }

        // Music: paragraph 0 or owning map 0 gives track 1, and owning map 1 gives track 2.
        // Failing those, paragraph 148 gives track 2 while 269 is visible, paragraph 151 gives
        // track 1 while 259 is visible, and everything else gives track 3. The map checks come
        // first, so they win over the paragraph checks.
        if (currentParagraph.index == 0)
        {
            StartCoroutine(FindObjectOfType<MusicPlayer>().Play(1));
        }
        else
        {
            if (FindObjectOfType<PlayerState>().HasMap(0))
            {
                StartCoroutine(FindObjectOfType<MusicPlayer>().Play(1));
            }
            else if (FindObjectOfType<PlayerState>().HasMap(1))
            {
                StartCoroutine(FindObjectOfType<MusicPlayer>().Play(2));
            }
            else if (currentParagraph.index == 148 && !paragraphs[269].hidden)
            {
                StartCoroutine(FindObjectOfType<MusicPlayer>().Play(2));
            }
            else if (currentParagraph.index == 151 && !paragraphs[259].hidden)
            {
                StartCoroutine(FindObjectOfType<MusicPlayer>().Play(1));
            }
            else
            {
                StartCoroutine(FindObjectOfType<MusicPlayer>().Play(3));
            }
        }
        // Always starts at text page 0, whatever paragraphTextIndex holds.
        yield return StartCoroutine(ShowParagraph(0));
    }
    /// <summary>
    /// Adds the right page's frame, button slots and top buttons to fadeInfo without running a fade
    /// itself. Once a page has been set (currentPage not UNDEFINED), it also lays out the maps tab:
    /// title, tab buttons for collections that are not empty, and the current map with its
    /// locations, rooms, update icons and vision icon.
    /// </summary>
    void ShowRightPageAtStart(FadeInfo fadeInfo)
    {
        pageRight.gameObject.SetActive(true);
        fadeInfo.fadingObjects.Add(pageRight.frames[currentMapIndex == 4 ? 1 : 0]);
        fadeInfo.fadingObjects.Add(pageRight.frameBackground);
        fadeInfo.fadingObjects.AddRange(pageRight.topButtonSlots);
        fadeInfo.fadingObjects.AddRange(pageRight.topButtonIcons);
        fadeInfo.fadingObjects.AddRange(pageRight.pageButtonSlots);
        if (currentPage != PageType.UNDEFINED)
        {
            LocalizableTexts localizableTexts = FindObjectOfType<LocalizableTextsManager>().GetLocalizableTexts();
            pageRight.pageTitle.GetComponent<TextMeshProUGUI>().text = localizableTexts.titles[0];
            pageRight.pageTitle.GetComponent<TextMeshProUGUI>().font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.TITLE);
            fadeInfo.fadingObjects.Add(pageRight.pageTitle);
            fadeInfo.fadingObjects.Add(pageRight.pageButtonIcons[0]);
            PlayerState playerState = FindObjectOfType<PlayerState>();
            // The items tab appears while any item is owned or any item has been used.
            if (playerState.items.Count > 0 || playerState.usedItems.Count > 0)
            {
                fadeInfo.fadingObjects.Add(pageRight.pageButtonIcons[1]);
            }
            // Se siamo nella mappa del labirinto non fa testo che c'è un ingrediente o una polvere sottile, il suo 
            // sfondo non viene mostrato (esplicitamente) e il suo bottono tanto meno
            if (playerState.ingredients.Count > 0 || playerState.HasItem(9))
            {
                if (currentMapIndex != 4)
                {
                    fadeInfo.fadingObjects.Add(pageRight.pageButtonIcons[2]);
                }
            }
            // Se siamo nella mappa del labirinto il bottone delle note viene mostrato comunque
            if (playerState.notes.Count > 0 || currentMapIndex == 4)
            {
                fadeInfo.fadingObjects.Add(pageRight.pageButtonIcons[3]);
            }
            if (playerState.spirits.Count > 0)
            {
                fadeInfo.fadingObjects.Add(pageRight.pageButtonIcons[4]);
            }
            DB db = FindObjectOfType<DB>();
            // The map is initialised with its DB name and reset to minimum zoom before it is
            // shown.
            maps[currentMapIndex].Init(db.maps[currentMapIndex].name);
            maps[currentMapIndex].background.GetComponent<Zoomable>().SetMinZoom();
            fadeInfo.fadingObjects.Add(maps[currentMapIndex].scrollLeftSide.gameObject);
            fadeInfo.fadingObjects.Add(maps[currentMapIndex].scrollMiddle.gameObject);
            fadeInfo.fadingObjects.Add(maps[currentMapIndex].scrollRightSide.gameObject);
            fadeInfo.fadingObjects.Add(maps[currentMapIndex].scrollText.gameObject);
            if (maps[currentMapIndex].background.GetComponent<Image>().sprite != null)
            {
                fadeInfo.fadingObjects.Add(maps[currentMapIndex].background);
            }
            // -1 means this map has no current location, so no marker is shown.
            if (maps[currentMapIndex].currentLocationIndex != -1)
            {
                fadeInfo.fadingObjects.Add(maps[currentMapIndex].currentLocationIcon);
                maps[currentMapIndex].SetCurrentLocation(maps[currentMapIndex].currentLocationIndex, true);
                // For map 4 the background is shifted so the current location sits at the centre
                // of the background's parent. The screen-space gap is rescaled to a 1920×1080
                // reference canvas: 100 pixels on a 3840-wide screen become 50 units.
                if (currentMapIndex == 4)
                {
                    Map labyrinth = maps[currentMapIndex];
                    Vector3 distance = labyrinth.background.transform.parent.position - labyrinth.backgrounds[labyrinth.currentLocationIndex].transform.position;
                    distance = new Vector3(1920 * distance.x / Screen.width, 1080 * distance.y / Screen.height);
                    RectTransform backgroundRectTransform = labyrinth.background.GetComponent<RectTransform>();
                    backgroundRectTransform.localPosition += distance;
                }
            }
            // Enabling all locations and then disabling the others leaves only the current
            // location clickable, until a paragraph unlocks the map.
            maps[currentMapIndex].EnableAllLocations();
            maps[currentMapIndex].DisableUncurrentLocations();
            for (int i = 0; i < maps[currentMapIndex].mapLocations.Length; ++i)
            {
                if (maps[currentMapIndex].mapLocations[i].visible)
                {
                    fadeInfo.fadingObjects.Add(maps[currentMapIndex].highlights[i]);
                    fadeInfo.fadingObjects.Add(maps[currentMapIndex].backgrounds[i]);
                }
                if (maps[currentMapIndex].mapLocations[i].roomVisible)
                {
                    // Rooms fade in only for locations whose rooms are flagged visible, which is
                    // independent of the location's own visible flag.
                    for (int j = 0; j < maps[currentMapIndex].mapLocations[i].rooms.Count; ++j)
                    {
                        fadeInfo.fadingObjects.Add(maps[currentMapIndex].mapLocations[i].rooms[j]);
                    }
                }
            }
            // Mostro solo quelle visibili
            if (updatedParagraphs.Count > 0)
            {
                // Only markers whose last paragraph sits on this map get an icon, and the object
                // UpdateIcon returns is what fades in.
                List<int> locations = GetUpdatedLocationsOnMap(currentMapIndex);
                if (locations.Count > 0)
                {
                    for (int i = 0; i < locations.Count; ++i)
                    {
                        fadeInfo.fadingObjects.Add(maps[currentMapIndex].UpdateIcon(locations[i]));
                    }
                }
            }
            if (visionParagraphs.Count > 0 && IsVisionParagraphOnMap(currentMapIndex))
            {
                fadeInfo.fadingObjects.Add(maps[currentMapIndex].visionIcon);
            }
        }
        // Map arrows are added last, following FadeMapSelectors' rules.
        FadeMapSelectors(fadeInfo);
    }
    /// <summary>
    /// True if any pending update entry reports the paragraph, as
    /// UpdatedParagraphs.IsUpdatedParagraph decides.
    /// </summary>
    bool IsUpdatedParagraph(int paragraphIndex)
    {
        for (int i = 0; i < updatedParagraphs.Count; ++i)
        {
            if (updatedParagraphs[i].IsUpdatedParagraph(paragraphIndex))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Returns the first entry that contains the paragraph at any position, or null. ShowChoices
    /// calls it only after IsUpdatedParagraph has returned true.
    /// </summary>
    UpdatedParagraphs GetUpdatedParagraphs(int paragraphIndex)
    {
        for (int i = 0; i < updatedParagraphs.Count; ++i)
        {
            if (updatedParagraphs[i].paragraphIndexes.Contains(paragraphIndex))
            {
                return updatedParagraphs[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Same test with a position argument passed through to UpdatedParagraphs. HideParagraph calls
    /// it with position 0.
    /// </summary>
    bool IsUpdatedParagraph(int paragraphIndex, int position)
    {
        for (int i = 0; i < updatedParagraphs.Count; ++i)
        {
            if (updatedParagraphs[i].IsUpdatedParagraph(paragraphIndex, position))
            {
                return true;
            }
        }
        return false;
    }
    bool IsVisionParagraph(int paragraphIndex)
    {
        for (int i = 0; i < visionParagraphs.Count; ++i)
        {
            if (visionParagraphs[i].IsUpdatedParagraph(paragraphIndex))
            {
                return true;
            }
        }
        return false;
    }
    bool IsVisionParagraph(int paragraphIndex, int position)
    {
        for (int i = 0; i < visionParagraphs.Count; ++i)
        {
            if (visionParagraphs[i].IsUpdatedParagraph(paragraphIndex, position))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Vision counterpart of GetUpdatedParagraphs: the first entry containing the paragraph, or
    /// null.
    /// </summary>
    UpdatedParagraphs GetVisionParagraphs(int paragraphIndex)
    {
        for (int i = 0; i < visionParagraphs.Count; ++i)
        {
            if (visionParagraphs[i].paragraphIndexes.Contains(paragraphIndex))
            {
                return visionParagraphs[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Scans maps in order and returns [mapIndex, locationIndex] for the first location holding the
    /// paragraph, or null. A paragraph at location 3 of map 1 gives [1, 3]. Because
    /// ChangeMapLocation rewrites location paragraphs, the result follows the current layout.
    /// </summary>
    List<int> GetMapAndLocationByParagraphIndex(int paragraphIndex)
    {
        List<int> mapAndLocation = new List<int>();
        for (int i = 0; i < maps.Length; i++)
        {
            for (int j = 0; j < maps[i].mapLocations.Length; j++)
            {
                if (maps[i].mapLocations[j].paragraphIndex == paragraphIndex)
                {
                    mapAndLocation.Add(i);
                    mapAndLocation.Add(j);
                    return mapAndLocation;
                }
            }
        }
        return null;
    }
    /// <summary>
    /// Tests each entry's last paragraph, the one placed on a map, to see whether any pending
    /// update belongs to mapIndex.
    /// </summary>
    bool IsUpdatedParagraphOnMap(int mapIndex)
    {
        for (int i = 0; i < updatedParagraphs.Count; ++i)
        {
            int paragraphIndex = updatedParagraphs[i].paragraphIndexes[updatedParagraphs[i].paragraphIndexes.Count - 1];
            List<int> mapAndLocation = GetMapAndLocationByParagraphIndex(paragraphIndex);
            if (mapAndLocation != null && mapAndLocation[0] == mapIndex)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Location indices on mapIndex that have a pending update. Entries whose last paragraph is on
    /// no map are skipped, and two entries ending on the same location give that index twice.
    /// </summary>
    List<int> GetUpdatedLocationsOnMap(int mapIndex)
    {
        List<int> locations = new List<int>();
        for (int i = 0; i < updatedParagraphs.Count; ++i)
        {
            int paragraphIndex = updatedParagraphs[i].paragraphIndexes[updatedParagraphs[i].paragraphIndexes.Count - 1];
            List<int> mapAndLocation = GetMapAndLocationByParagraphIndex(paragraphIndex);
            if (mapAndLocation != null && mapAndLocation[0] == mapIndex)
            {
                locations.Add(mapAndLocation[1]);
            }
        }
        return locations;
    }
    bool IsVisionParagraphOnMap(int mapIndex)
    {
        for (int i = 0; i < visionParagraphs.Count; ++i)
        {
            List<int> mapAndLocation = GetMapAndLocationByParagraphIndex(visionParagraphs[i].paragraphIndexes[visionParagraphs[i].paragraphIndexes.Count - 1]);
            if (mapAndLocation != null && mapAndLocation[0] == mapIndex)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Removes at most one entry: the first whose first paragraph is the one just entered. This is
    /// how visiting a paragraph clears the update it was waiting for.
    /// </summary>
    void RemoveUpdatedParagraphs(int paragraphIndex)
    {
        int index = -1;
        for (int i = 0; i < updatedParagraphs.Count; ++i)
        {
            if (updatedParagraphs[i].paragraphIndexes[0] == paragraphIndex)
            {
                index = i;
                break;
            }
        }
        if (index != -1)
        {
            updatedParagraphs.RemoveAt(index);
        }
    }
    /// <summary>
    /// Matches on the last paragraph, the one at the map location. RemoveMapLocation uses it so a
    /// removed location stops showing its update.
    /// </summary>
    void RemoveUpdatedLocationParagraphs(int paragraphIndex)
    {
        int index = -1;
        for (int i = 0; i < updatedParagraphs.Count; ++i)
        {
            if (updatedParagraphs[i].paragraphIndexes[updatedParagraphs[i].paragraphIndexes.Count - 1] == paragraphIndex)
            {
                index = i;
                break;
            }
        }
        if (index != -1)
        {
            updatedParagraphs.RemoveAt(index);
        }
    }
    /// <summary>
    /// Vision counterpart of RemoveUpdatedParagraphs, matching on the first paragraph.
    /// </summary>
    void RemoveVisionParagraphs(int paragraphIndex)
    {
        int index = -1;
        for (int i = 0; i < visionParagraphs.Count; ++i)
        {
            if (visionParagraphs[i].paragraphIndexes[0] == paragraphIndex)
            {
                index = i;
                break;
            }
        }
        if (index != -1)
        {
            visionParagraphs.RemoveAt(index);
        }
    }
    /// <summary>
    /// Counts choices whose target is not a one-shot paragraph already shown. It does not look at
    /// the hidden flag, which GetVisibleChoices does. ShowParagraph uses it only to choose between
    /// ShowChoices and ShowSelectors.
    /// </summary>
    int NumVisibleChoices()
    {
        int numVisibleChoices = 0;
        for (int i = 0; i < currentParagraph.choices.Count; ++i)
        {
            Paragraph choiceParagraph = paragraphs[currentParagraph.choices[i].paragraphIndex];
            if (!choiceParagraph.oneShot || !choiceParagraph.shown)
            {
                numVisibleChoices++;
            }
        }
        return numVisibleChoices;
    }
    /// <summary>
    /// Lists choices whose target is not hidden and is not a shown one-shot, in currentParagraph's
    /// order. ShowChoices and ChoiceClicked both rely on this order to link text slots to choices.
    /// </summary>
    List<Choice> GetVisibleChoices()
    {
        List<Choice> visibleChoices = new List<Choice>();
        for (int i = 0; i < currentParagraph.choices.Count; ++i)
        {
            Paragraph choiceParagraph = paragraphs[currentParagraph.choices[i].paragraphIndex];
            if (!choiceParagraph.oneShot || !choiceParagraph.shown)
            {
                if (!choiceParagraph.hidden)
                {
                    visibleChoices.Add(currentParagraph.choices[i]);
                }
            }
        }
        return visibleChoices;
    }
    /// <summary>
    /// Does nothing when the page is already current. Otherwise currentPage changes before the old
    /// page fades out, so SwitchPage fills the new one, and the right-page frame is restored when
    /// coming from OPTIONS.
    /// </summary>
    IEnumerator ShowPage(PageType pageType, bool showUpdateIcon = true, bool showVisionIcon = true)
    {
        if (pageType != currentPage)
        {
            PageType previousPage = currentPage;
            currentPage = pageType;
            yield return StartCoroutine(HidePage(previousPage));
            yield return StartCoroutine(SwitchPage(showUpdateIcon, showVisionIcon, previousPage == PageType.OPTIONS));
        }
    }
    /// <summary>
    /// Applies one action's state change when the action button is pressed, before any animation.
    /// PageButtonPressed then animates the same actions from the updated state. Types not listed
    /// here change nothing at this stage.
    /// </summary>
    void ExecuteActionOnPageButtonPressed(Action action)
    {
        PlayerState playerState = FindObjectOfType<PlayerState>();
        DB db = FindObjectOfType<DB>();
        switch (action.type)
        {
            case ActionType.ADD_MAP:
                {
                    // Quando si forza il passaggio da una mappa all'isola o all'eridanum dalla mappa del Labirinto
                    // (falso /indovino), occorre svuotare la lista delle mappe
                    if (action.arguments[0] == 1 || action.arguments[0] == 4)
                    {
                        playerState.maps.Clear();
                    }
                    // Appended after any clearing, so for map 1 or 4 the new map becomes the only
                    // one owned.
                    playerState.maps.Add(db.maps[action.arguments[0]]);
                }
                break;
            case ActionType.ADD_ITEM:
                {
                    playerState.items.Add(db.items[action.arguments[0]]);
                }
                break;
            // The new item goes into the old one's slot and the old one, pushed to index + 1, is
            // removed, which keeps the slot order. [A,B,C] with B replaced by D gives [A,D,B,C]
            // and then [A,D,C]. The old item has to be owned.
            case ActionType.REPLACE_ITEM:
                {
                    int index = playerState.items.IndexOf(db.items[action.arguments[0]]);
                    playerState.items.Insert(index, db.items[action.arguments[1]]);
                    playerState.items.RemoveAt(index + 1);
                }
                break;
            case ActionType.ADD_NOTE:
                {
                    playerState.notes.Add(db.notes[action.arguments[0]]);
                    // numNotes lives in the wad and is never lowered in this class, so the
                    // achievement fires when the count reaches exactly 17.
                    ++FindObjectOfType<WadManager>().wad.numNotes;
                    if (FindObjectOfType<WadManager>().wad.numNotes == 17)
                    {
                        GlobalDataManager.AddAchievement("SCHOLAR");
                    }
                }
                break;
            case ActionType.ADD_SPIRIT:
                {
                    playerState.spirits.Add(db.spirits[action.arguments[0]]);
                }
                break;
            case ActionType.ADD_POWER:
                {
                    playerState.powers.Add(db.powers[action.arguments[0]]);
                }
                break;
            case ActionType.ADD_INGREDIENT:
                {
                    // ADD_INGREDIENT and ADD_OCCULT_POWER may carry several DB indices, and every
                    // one is added.
                    for (int i = 0; i < action.arguments.Count; ++i)
                    {
                        playerState.ingredients.Add(db.ingredients[action.arguments[i]]);
                    }
                    // The same test follows both ingredient and occult-power gains, so whichever
                    // gain completes 4 powers and 9 ingredients triggers the achievement.
                    if (playerState.occultPowers.Count == 4 && playerState.ingredients.Count == 9)
                    {
                        GlobalDataManager.AddAchievement("NATURAL_MAGICIAN");
                    }
                }
                break;
            case ActionType.ADD_OCCULT_POWER:
                {
                    for (int i = 0; i < action.arguments.Count; ++i)
                    {
                        playerState.occultPowers.Add(db.occultPowers[action.arguments[i]]);
                    }
                    if (playerState.occultPowers.Count == 4 && playerState.ingredients.Count == 9)
                    {
                        GlobalDataManager.AddAchievement("NATURAL_MAGICIAN");
                    }
                }
                break;
            // These three types are handled together. The target paragraph, argument 0, is made
            // visible now, and an update or vision marker may be recorded.
            // SHOW_HIDDEN_PARAGRAPH_IF lists condition paragraphs, then -1, then normal arguments:
            // [12, 30, -1, 50, 60] needs 12 and 30 shown and then acts as SHOW_HIDDEN_PARAGRAPH
            // [50, 60]. An unshown condition returns with no effect.
            case ActionType.SHOW_HIDDEN_PARAGRAPH:
            case ActionType.SHOW_VISION_PARAGRAPH:
            case ActionType.SHOW_HIDDEN_PARAGRAPH_IF:
                {
                    // Works on a copy, so the stored action keeps its original type and arguments.
                    Action newAction = new Action(action.type);
                    newAction.arguments.AddRange(action.arguments);
                    if (action.type == ActionType.SHOW_HIDDEN_PARAGRAPH_IF)
                    {
                        for (int i = 0; i < action.arguments.Count; ++i)
                        {
                            if (action.arguments[i] != -1)
                            {
                                if (!paragraphs[action.arguments[i]].shown)
                                {
                                    return;
                                }
                            }
                            else
                            {
                                newAction.type = ActionType.SHOW_HIDDEN_PARAGRAPH;
                                newAction.arguments.RemoveRange(0, i + 1);
                                break;
                            }
                        }
                    }
                    paragraphs[newAction.arguments[0]].hidden = false;
                    bool isWaitingForUpdateOrVision = false;
                    // With two or more arguments, a marker is recorded only if the last argument
                    // sits on a visible map location and the paragraph in argument 1 has already
                    // been shown. The marker lists all the arguments.
                    if (newAction.arguments.Count > 1)
                    {
                        List<int> mapAndLocation = GetMapAndLocationByParagraphIndex(newAction.arguments[newAction.arguments.Count - 1]);
                        // Mostro gli aggiornamenti solo su mappe ammesse dal pg
                        if (mapAndLocation != null && maps[mapAndLocation[0]].mapLocations[mapAndLocation[1]].visible)
                        {
                            isWaitingForUpdateOrVision = paragraphs[newAction.arguments[1]].shown;
                        }
                    }
                    else if (newAction.type == ActionType.SHOW_VISION_PARAGRAPH)
                    {
                        // Non abbiamo secondo paragrafo ma il paragrafo sulla mappa
                        isWaitingForUpdateOrVision = GetMapAndLocationByParagraphIndex(newAction.arguments[0]) != null;
                        // A one-argument vision whose paragraph is on no map is queued in
                        // delayedActions as the original action. If the paragraph is on a map, a
                        // one-element vision marker is recorded instead.
                        if (!isWaitingForUpdateOrVision)
                        {
                            delayedActions.Add(action);
                        }
                    }
                    // SHOW_HIDDEN_PARAGRAPH, including a reduced _IF, goes to the update list, and
                    // a vision goes to the vision list. The local variable shadows the field,
                    // hence this.updatedParagraphs.
                    if (isWaitingForUpdateOrVision)
                    {
                        UpdatedParagraphs updatedParagraphs = new UpdatedParagraphs();
                        updatedParagraphs.paragraphIndexes.AddRange(newAction.arguments);
                        if (newAction.type == ActionType.SHOW_HIDDEN_PARAGRAPH)
                        {
                            this.updatedParagraphs.Add(updatedParagraphs);
                        }
                        else
                        {
                            visionParagraphs.Add(updatedParagraphs);
                        }
                    }
                }
                break;
        }
    }
    void ChangeMapLocation(Action action)
    {
        // Rewires the location that holds argument 0 so that it opens argument 1. For example, a
        // location holding 40 with action [40, 41] will open 41.
        List<int> mapAndLocation = GetMapAndLocationByParagraphIndex(action.arguments[0]);
        if (mapAndLocation != null)
        {
            // An update entry that contains the old paragraph has its last element retargeted, so
            // the pending update follows the location to its new paragraph.
            UpdatedParagraphs updatedParagraphs = GetUpdatedParagraphs(maps[mapAndLocation[0]].mapLocations[mapAndLocation[1]].paragraphIndex);
            if (updatedParagraphs != null)
            {
                updatedParagraphs.paragraphIndexes[updatedParagraphs.paragraphIndexes.Count - 1] = action.arguments[1];
            }
            maps[mapAndLocation[0]].mapLocations[mapAndLocation[1]].paragraphIndex = action.arguments[1];
            // Il fatto di mettere ad "visibile" una locazione non implica che il paragrafo relativo venga
            // mostrato. Nel nostro caso va già messo a "visibile" anche l'altro paragrafo
            paragraphs[action.arguments[1]].shown = true;
        }
        else
        {
            // When no location holds argument 0, the action is queued once for a later
            // EXECUTE_DELAYED_ACTIONS.
            if (!delayedActions.Contains(action))
            {
                delayedActions.Add(action);
            }
        }
    }
    /// <summary>
    /// Called when the right item is used on the current puzzle paragraph. The item is recorded as
    /// used, one-shot items below index 14 are removed, location reveals and shows apply at once,
    /// the action list is cleared, and the puzzle's target paragraph becomes current with its
    /// sound.
    /// </summary>
    public void UnlockParagraphWithItem()
    {
        PlayerState playerState = FindAnyObjectByType<PlayerState>();
        DB db = FindAnyObjectByType<DB>();
        // Indices below 14 are treated as DB item indices whose data says whether they are
        // one-shot. Larger ones are only recorded as used.
        if (currentParagraph.puzzle.itemIndex < 14)
        {
            ItemData removedItem = db.items[currentParagraph.puzzle.itemIndex];
            if (removedItem.oneShot)
            {
                playerState.items.Remove(removedItem);
                itemIconsManager.Refresh();
                FadeInfo fadeInfo = new FadeInfo(true, 0.25f, true);
                // After Refresh, icons for owned items that are still inactive are faded in.
                for (int i = 0; i < playerState.items.Count; ++i)
                {
                    if (!itemIconsManager.GetIcons()[i].gameObject.activeSelf)
                    {
                        fadeInfo.fadingObjects.Add(itemIconsManager.GetIcons()[i].gameObject);
                    }
                }
                StartCoroutine(fadeManager.Fade(fadeInfo));
            }
            playerState.usedItems.Add(removedItem.index);
        }
        else
        {
            playerState.usedItems.Add(currentParagraph.puzzle.itemIndex);
        }
        if (currentParagraph.actions.Count > 0)
        {
            for (int i = 0; i < currentParagraph.actions.Count; ++i)
            {
                Action action = currentParagraph.actions[i];
                if (action.type == ActionType.REVEAL_LOCATION)
                {
                    // La locazione da rivelare è sempre visibile (condizione prima di usare un oggetto in paragrafo)
                    maps[currentMapIndex].mapLocations[action.arguments[0]].unknown = false;
                    maps[currentMapIndex].highlights[action.arguments[0]].GetComponent<MapButton>().ShowHighlight(true);
                }
                else if (action.type == ActionType.SHOW_LOCATIONS)
                {
                    // The location and its rooms become visible. Unless argument 1 is -1, the
                    // location also becomes selectable and current.
                    maps[currentMapIndex].mapLocations[action.arguments[0]].visible = maps[currentMapIndex].mapLocations[action.arguments[0]].roomVisible = true;
                    if (action.arguments[1] != -1)
                    {
                        maps[currentMapIndex].SetLocationSelectable(action.arguments[0]);
                        maps[currentMapIndex].SetCurrentLocation(action.arguments[0], false);
                    }
                }
            }
            // Clearing stops NeedToShowActionButton and PageButtonPressed from running these
            // actions again, and Save will record them as executed.
            currentParagraph.actions.Clear();
        }
        // The sound is picked by the puzzle's target paragraph, before the move to it starts.
        PlayParagraphSound(currentParagraph.puzzle.paragraphIndex);
        StartCoroutine(SetCurrentParagraph(currentParagraph.puzzle.paragraphIndex));
    }
    /// <summary>
    /// Returns false when the current paragraph has no puzzle. For itemIndex below 14 the argument
    /// is a slot in the player's item list and that slot's DB index is compared; otherwise the
    /// argument is compared as is. Slot 2 holding DB item 7 matches a puzzle expecting 7.
    /// </summary>
    public bool CanUseItemWithParagraph(int itemIndex)
    {
        PlayerState playerState = FindObjectOfType<PlayerState>();
        if (currentParagraph.puzzle == null)
        {
            return false;
        }
        else
        {
            if (itemIndex < 14)
            {
                return currentParagraph.puzzle.itemIndex == playerState.items[itemIndex].index;
            }
            else
            {
                return currentParagraph.puzzle.itemIndex == itemIndex;
            }
        }
    }
    /// <summary>
    /// itemIndex is a slot in the player's item list, not a DB index.
    /// </summary>
    public bool IsItemOneShot(int itemIndex)
    {
        return FindObjectOfType<PlayerState>().items[itemIndex].oneShot;
    }
    /// <summary>
    /// Switches on the clicked object's name, so the tab objects have to be named exactly Maps,
    /// Items, Ingredients, Notes and Spirits. The open sound plays only when the tab actually
    /// changes.
    /// </summary>
    void PageButtonSelected(object button)
    {
        switch (((GameObject)button).name)
        {
            case "Maps":
                {
                    if (currentPage != PageType.MAPS)
                    {
                        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.POPUP_OPEN);
                    }
                    StartCoroutine(ShowPage(PageType.MAPS));
                }
                break;
            case "Items":
                {
                    if (currentPage != PageType.ITEMS)
                    {
                        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.POPUP_OPEN);
                    }
                    StartCoroutine(ShowPage(PageType.ITEMS));
                }
                break;
            case "Ingredients":
                {
                    if (currentPage != PageType.INGREDIENTS)
                    {
                        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.POPUP_OPEN);
                    }
                    StartCoroutine(ShowPage(PageType.INGREDIENTS));
                }
                break;
            case "Notes":
                {
                    if (currentPage != PageType.NOTES)
                    {
                        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.POPUP_OPEN);
                    }
                    StartCoroutine(ShowPage(PageType.NOTES));
                }
                break;
            case "Spirits":
                {
                    if (currentPage != PageType.SPIRITS)
                    {
                        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.POPUP_OPEN);
                    }
                    StartCoroutine(ShowPage(PageType.SPIRITS));
                }
                break;
        }
    }
    /// <summary>
    /// Returns true at the first action that still needs a button press. Skipped: SHOW_LOCATIONS on
    /// a location already visible, removals of locations already gone or whose condition paragraph
    /// is unshown, hides and map-location changes (applied on entry), and reveals of invisible
    /// locations. Any type not skipped, such as ADD_ITEM, needs the button.
    /// </summary>
    bool NeedToShowActionButton()
    {
        bool showActionButton = false;
        for (int i = 0; i < currentParagraph.actions.Count; ++i)
        {
            Action action = currentParagraph.actions[i];
            if (action.type == ActionType.SHOW_LOCATIONS && maps[currentMapIndex].mapLocations[action.arguments[0]].visible)
            {
                continue;
            }
            else if (action.type == ActionType.REMOVE_MAP_LOCATION && !maps[currentMapIndex].mapLocations[action.arguments[0]].visible)
            {
                continue;
            }
            else if (action.type == ActionType.REMOVE_MAP_LOCATION_IF && (!maps[currentMapIndex].mapLocations[action.arguments[1]].visible || !paragraphs[action.arguments[0]].shown))
            {
                continue;
            }
            else if (action.type == ActionType.HIDE_PARAGRAPH || action.type == ActionType.HIDE_PARAGRAPH_IF || action.type == ActionType.CHANGE_MAP_LOCATION)
            {
                continue;
            }
            else if (action.type == ActionType.REVEAL_LOCATION && !maps[currentMapIndex].mapLocations[action.arguments[0]].visible)
            {
                continue;
            }
            else if (action.type == ActionType.SHOW_HIDDEN_PARAGRAPH || action.type == ActionType.SHOW_VISION_PARAGRAPH || action.type == ActionType.SHOW_HIDDEN_PARAGRAPH_IF)
            {
                // For the show-paragraph family, the button is needed only when the revealed
                // paragraph leads to one the player has already seen. A single-argument show never
                // needs it.
                if (action.type == ActionType.SHOW_HIDDEN_PARAGRAPH_IF)
                {
                    // _IF form: an unshown condition before -1 sets showActionButton, and that
                    // makes this branch skip the action. After -1, hidden paragraphs that were
                    // never shown are counted, and the argument that many places after the
                    // separator has to be shown. [12, -1, 50, 60] with 12 shown, 50 hidden and
                    // unshown, and 60 shown gives a count of 1, tests 60 and returns true.
                    int numHiddenParagraphs = 0;
                    bool startCounting = true;
                    int paragraphIfStartIndex = 0;
                    for (int j = 0; j < action.arguments.Count; ++j)
                    {
                        if (action.arguments[j] == -1)
                        {
                            startCounting = false;
                            paragraphIfStartIndex = j + 1;
                            continue;
                        }
                        if (startCounting)
                        {
                            if (!paragraphs[action.arguments[j]].shown)
                            {
                                showActionButton = true;
                                break;
                            }
                        }
                        else
                        {
                            if (paragraphs[action.arguments[j]].hidden && !paragraphs[action.arguments[j]].shown)
                            {
                                ++numHiddenParagraphs;
                            }
                        }
                    }
                    if (showActionButton || numHiddenParagraphs == 0)
                    {
                        continue;
                    }
                    if (paragraphs[action.arguments[paragraphIfStartIndex + numHiddenParagraphs]].shown)
                    {
                        return true;
                    }
                    else
                    {
                        continue;
                    }
                }
                if (action.arguments.Count == 1)
                {
                    continue;
                }
                else
                {
                    // Counts the hidden paragraphs among all arguments and tests the one at that
                    // position. [50, 60, 70] with only 50 hidden gives a count of 1 and tests 60,
                    // so the button appears only once 60 has been shown.
                    int numOfConsecutiveHiddenParagraphs = 0;
                    for (int j = 0; j < action.arguments.Count; ++j)
                    {
                        if (paragraphs[action.arguments[j]].hidden)
                        {
                            ++numOfConsecutiveHiddenParagraphs;
                        }
                    }
                    Paragraph testingParagraph = paragraphs[action.arguments[numOfConsecutiveHiddenParagraphs]];
                    if (!testingParagraph.shown)
                    {
                        continue;
                    }
                }
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// Plays a fixed sound for certain puzzle target paragraphs. Paragraph 131 sounds only while
    /// paragraph 246 is visible, and unlisted paragraphs stay silent.
    /// </summary>
    void PlayParagraphSound(int paragraphIndex)
    {
        SfxsPlayer.AudioClipId audioClipId = SfxsPlayer.AudioClipId.NONE;
        switch (paragraphIndex)
        {
            case 108: audioClipId = SfxsPlayer.AudioClipId.AXE; break;
            case 109: audioClipId = SfxsPlayer.AudioClipId.COPPER_JUG; break;
            case 123: audioClipId = SfxsPlayer.AudioClipId.BRAZIER; break;
            case 97: audioClipId = SfxsPlayer.AudioClipId.PLIERS; break;
            case 110: audioClipId = SfxsPlayer.AudioClipId.KNIFE; break;
            case 100:
            case 117: audioClipId = SfxsPlayer.AudioClipId.KEY; break;
            case 89:
            case 120: audioClipId = SfxsPlayer.AudioClipId.ACID; break;
            case 140: audioClipId = SfxsPlayer.AudioClipId.LIQUID_POUR; break;
            case 131: if (!paragraphs[246].hidden) audioClipId = SfxsPlayer.AudioClipId.ARROW; break;
            case 138: audioClipId = SfxsPlayer.AudioClipId.OINTMENT; break;
            case 139: audioClipId = SfxsPlayer.AudioClipId.POTION; break;
            case 218: // Torre della percezione
            case 220: // Torre della chiaroveggenza
            case 224:
            case 228:
            case 232:
            case 240: audioClipId = SfxsPlayer.AudioClipId.MIRROR; break;
            case 105: // Pianeta
            case 197:
            case 207:
            case 235:
            case 242: audioClipId = SfxsPlayer.AudioClipId.EVOCATION; break;
        }
        if (audioClipId != SfxsPlayer.AudioClipId.NONE)
        {
            FindObjectOfType<SfxsPlayer>().Play(audioClipId);
        }
    }
    /// <summary>
    /// Fades in one text page of currentParagraph with its special element. On the last page it
    /// then decides what follows: action button, choices or page selectors, map locking, a tutorial
    /// popup, and recording the paragraph in shownParagraphs. Except with Chinese or Russian fonts,
    /// the first page opens with a drop-cap sprite for its first letter.
    /// </summary>
    IEnumerator ShowParagraph(int paragraphTextIndex)
    {
        if (paragraphTextIndex == 0)
        {
            if (currentParagraph.index == 151 || currentParagraph.index == 148)
            {
                GlobalDataManager.AddAchievement("LABYRINTH");
            }
        }
        TextMeshProUGUI dropCapTextTop = pageLeft.dropCapTextTop.GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI dropCapTextBottom = pageLeft.dropCapTextBottom.GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI paragraphText0 = pageLeft.paragraphText.GetComponent<TextMeshProUGUI>();
        FadeInfo fadeInfo = new FadeInfo(true, 0.5f, true);
        // Text is set up only when the paragraph's first page has text. Pages built from a single
        // directive, such as '#blends', have none, so only their special element appears.
        if (currentParagraph.pages[0].text != null)
        {
            if (paragraphTextIndex == 0)
            {
                // cinese, russo e difettoso
                if (!FindObjectOfType<LocalizableTextsManager>().IsChineseFont() && !FindObjectOfType<LocalizableTextsManager>().IsRussianFont())
                {
                    // The sprite is picked by the first character, and that character is removed
                    // from the text: 'Once' shows an 'O' sprite followed by 'nce'.
                    pageLeft.dropCap.GetComponent<Image>().sprite = dropCapManager.GetSprite(currentParagraph.pages[0].text[0]);
                    dropCapTextTop.text = currentParagraph.pages[paragraphTextIndex].text.Remove(0, 1);
                    dropCapTextTop.font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.NORMAL);
                    dropCapTextTop.fontStyle = FontStyles.Bold;
                    fadeInfo.fadingObjects.Add(pageLeft.dropCap);
                    fadeInfo.fadingObjects.Add(pageLeft.dropCapTextTop);
                    fadeInfo.fadingObjects.Add(pageLeft.dropCapTextBottom);
                }
                else
                {
                    paragraphText0.text = currentParagraph.pages[paragraphTextIndex].text;
                    paragraphText0.font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.NORMAL);
                    paragraphText0.fontStyle = FindObjectOfType<LocalizableTextsManager>().IsChineseFont() ? FontStyles.Normal : FontStyles.Bold;
                    paragraphText0.lineSpacing = FindObjectOfType<LocalizableTextsManager>().GetLineSpacing();
                    fadeInfo.fadingObjects.Add(pageLeft.paragraphText);
                }
                // Music for paragraphs 148 and 151 is re-picked on entry, with the same conditions
                // as in Show.
                if (currentParagraph.index == 148 && !paragraphs[269].hidden)
                {
                    StartCoroutine(FindObjectOfType<MusicPlayer>().Play(2));
                }
                else if (currentParagraph.index == 151 && !paragraphs[259].hidden)
                {
                    StartCoroutine(FindObjectOfType<MusicPlayer>().Play(1));
                }
            }
            else
            {
                paragraphText0.text = currentParagraph.pages[paragraphTextIndex].text;
                paragraphText0.font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.NORMAL);
                paragraphText0.fontStyle = FindObjectOfType<LocalizableTextsManager>().IsChineseFont() ? FontStyles.Normal : FontStyles.Bold;
                paragraphText0.lineSpacing = FindObjectOfType<LocalizableTextsManager>().GetLineSpacing();
                fadeInfo.fadingObjects.Add(pageLeft.paragraphText);
            }
        }
        ParagraphPage paragraphPage = currentParagraph.pages[paragraphTextIndex];
        // offsetY is the distance from the top down to where a special element goes: the text's
        // anchored y, plus the page's stored height or, on later pages with none, the text's
        // preferred height, plus specialElementOffset. A y of -120, a height of 300 and an offset
        // of 30 give 450, so elements sit at y -450.
        float offsetY;
        if (paragraphTextIndex == 0)
        {
            // cinese, russo e difettoso
            if (!FindObjectOfType<LocalizableTextsManager>().IsChineseFont() && !FindObjectOfType<LocalizableTextsManager>().IsRussianFont())
            {
                offsetY = Mathf.Abs(dropCapTextBottom.GetComponent<RectTransform>().anchoredPosition.y) + paragraphPage.dropCapTextBottomHeight + specialElementOffset;
            }
            else
            {
                offsetY = Mathf.Abs(paragraphText0.rectTransform.anchoredPosition.y) + paragraphPage.dropCapTextBottomHeight + specialElementOffset;
            }
        }
        // l'aggiunta di dropCapTextBottomHeight è per garantire abbastanza spazio tra parte superiore delle clessidre e parte 
        // inferiore dell'ultimo rigo di testo (utile anche solo per alzare il dyslexic degli elementi speciali)
        else if (paragraphPage.dropCapTextBottomHeight == 0)
        {
            offsetY = Mathf.Abs(paragraphText0.rectTransform.anchoredPosition.y) + paragraphText0.preferredHeight + specialElementOffset;
        }
        else
        {
            offsetY = Mathf.Abs(paragraphText0.rectTransform.anchoredPosition.y) + paragraphPage.dropCapTextBottomHeight + specialElementOffset;
        }
        // The special text uses the menu font and sits at offsetY below the page text.
        if (paragraphPage.specialText != "")
        {
            pageLeft.specialText.GetComponent<TextMeshProUGUI>().text = currentParagraph.pages[paragraphTextIndex].specialText;
            pageLeft.specialText.GetComponent<TextMeshProUGUI>().font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.MENU_ITEM);
            pageLeft.specialText.GetComponent<TextMeshProUGUI>().lineSpacing =  FindObjectOfType<LocalizableTextsManager>().GetLineSpacing();
            RectTransform rectTransform = pageLeft.specialText.GetComponent<RectTransform>();
            rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, -offsetY);
            fadeInfo.fadingObjects.Add(pageLeft.specialText);
        }
        // Each table cell is its own object, so every child is faded along with the table.
        if (paragraphPage.specialElement == SpecialElementType.PLANETS_TABLE)
        {
            RectTransform rectTransform = pageLeft.planetsTable.GetComponent<RectTransform>();
            rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, -offsetY);
            fadeInfo.fadingObjects.Add(pageLeft.planetsTable);
            for (int i = 0; i < pageLeft.planetsTable.transform.childCount; ++i)
            {
                fadeInfo.fadingObjects.Add(pageLeft.planetsTable.transform.GetChild(i).gameObject);
            }
        }
        if (paragraphPage.specialElement == SpecialElementType.FILLER)
        {
            // SetNativeSize resizes the filler to its sprite, so each filler keeps its own
            // dimensions.
            pageLeft.filler.GetComponent<Image>().sprite = pageLeft.fillerSprites[paragraphPage.filler];
            pageLeft.filler.GetComponent<Image>().SetNativeSize();
            RectTransform rectTransform = pageLeft.filler.GetComponent<RectTransform>();
            rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, -offsetY);
            fadeInfo.fadingObjects.Add(pageLeft.filler);
        }
        if (paragraphPage.specialElement == SpecialElementType.ILLUSTRATION)
        {
            pageLeft.illustration.GetComponentInChildren<Image>().sprite = pageLeft.illustrationSprites[paragraphPage.filler];
            // The shown illustration's index is passed to GlobalDataManager.AddIllustration.
            GlobalDataManager.AddIllustration(paragraphPage.filler);
            fadeInfo.fadingObjects.Add(pageLeft.illustration);
            fadeInfo.fadingObjects.Add(pageLeft.illustration.transform.parent.gameObject);
        }
        // Blends need the ingredients tab: the right page switches there if needed and its button
        // is marked current. Ingredient icons then become draggable and item icons stop being
        // draggable, which HideParagraph reverses.
        if (paragraphPage.specialElement == SpecialElementType.BLENDS)
        {
            pageLeft.blends.GetComponent<BlendsManager>().Init();
            pageLeft.blends.GetComponent<BlendsManager>().FadeIn(fadeInfo);
            if (currentPage != PageType.INGREDIENTS)
            {
                yield return StartCoroutine(ShowPage(PageType.INGREDIENTS));
                pageRight.pageButtonIcons[2].GetComponent<RadioButton>().ForceSetCurrent(true, false);
            }
            FindObjectOfType<ItemIconsManager>().SetDraggable(false);
            FindObjectOfType<IngredientIconsManager>().SetDraggable(true);
        }
        if (paragraphPage.specialElement == SpecialElementType.CLOCK)
        {
            // The clock is reinitialised each time its page appears and adds its own objects to
            // the fade.
            pageLeft.clock.GetComponent<Clock>().Init();
            pageLeft.clock.GetComponent<Clock>().Fade(fadeInfo);
        }
        if (paragraphPage.specialElement == SpecialElementType.CIRCLE)
        {
            fadeInfo.fadingObjects.Add(pageLeft.circle);
            // The circle's caption is localized title 12, in the title font.
            pageLeft.circle.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = FindObjectOfType<LocalizableTextsManager>().GetLocalizableTexts().titles[12];
            pageLeft.circle.transform.GetChild(0).GetComponent<TextMeshProUGUI>().font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.TITLE);
            fadeInfo.fadingObjects.Add(pageLeft.circle.transform.GetChild(0).gameObject);
        }
        if (paragraphPage.specialElement == SpecialElementType.TABLE)
        {
            pageLeft.table.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = FindObjectOfType<LocalizableTextsManager>().GetLocalizableTexts().titles[7];
            pageLeft.table.transform.GetChild(0).GetComponent<TextMeshProUGUI>().font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.TITLE);
            fadeInfo.fadingObjects.Add(pageLeft.table);
            fadeInfo.fadingObjects.Add(pageLeft.table.transform.GetChild(0).gameObject);
            // 0 italiano
            // 1 inglese
            // 2 spagnolo
            // 3 tedesco
            // 4 russo
            Transform selectedLanguageTable = null;
            // Child 1 is the default table, and children 2, 3 and 4 serve simplified Chinese,
            // traditional Chinese and Cyrillic. Only the text cells of the chosen table fade in.
            if (FindObjectOfType<OptionsPage>().Settings().language == (int)Language.SIMPLIFIED_CHINESE)
            {
                selectedLanguageTable = pageLeft.table.transform.GetChild(2);
            }
            else if (FindObjectOfType<OptionsPage>().Settings().language == (int)Language.TRADITIONAL_CHINESE)
            {
                selectedLanguageTable = pageLeft.table.transform.GetChild(3);
            }
            else if (FindObjectOfType<OptionsPage>().Settings().language == (int)Language.CYRILLIC)
            {
                selectedLanguageTable = pageLeft.table.transform.GetChild(4);
            }
            else
            {
                selectedLanguageTable = pageLeft.table.transform.GetChild(1);
            }
            // Cells are found two levels down, inside each column. Children without a
            // TextMeshProUGUI are left out.
            foreach (Transform column in selectedLanguageTable)
            {
                foreach (Transform cell in column)
                {
                    if (cell.GetComponent<TextMeshProUGUI>() != null)
                    {
                        fadeInfo.fadingObjects.Add(cell.gameObject);
                    }
                }
            }
        }
        if (paragraphPage.specialElement == SpecialElementType.MAP)
        {
            // The map element's caption is localized title 6.
            pageLeft.map.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = FindObjectOfType<LocalizableTextsManager>().GetLocalizableTexts().titles[6];
            pageLeft.map.transform.GetChild(0).GetComponent<TextMeshProUGUI>().font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.TITLE);
            fadeInfo.fadingObjects.Add(pageLeft.map);
            fadeInfo.fadingObjects.Add(pageLeft.map.transform.GetChild(0).gameObject);
        }
        if (paragraphPage.specialElement == SpecialElementType.INSCRIPTION)
        {
            // The inscription keeps the text parsed in Init and uses the same font rules as the
            // paragraph text.
            pageLeft.inscriptionText.GetComponent<TextMeshProUGUI>().text = currentParagraph.pages[paragraphTextIndex].inscriptionText;
            pageLeft.inscriptionText.GetComponent<TextMeshProUGUI>().font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.NORMAL);
            pageLeft.inscriptionText.GetComponent<TextMeshProUGUI>().fontStyle = FindObjectOfType<LocalizableTextsManager>().IsChineseFont() ? FontStyles.Normal : FontStyles.Bold;
            pageLeft.inscriptionText.GetComponent<TextMeshProUGUI>().lineSpacing = FindObjectOfType<LocalizableTextsManager>().GetLineSpacing();
            fadeInfo.fadingObjects.Add(pageLeft.inscriptionText);
        }
        if (paragraphPage.specialElement == SpecialElementType.EVOCATION_PLANET)
        {
            // The evocation managers reinitialise each time their page appears and add their own
            // objects to the fade.
            EvocationPlanetManager evocationPlanetManager = pageLeft.evocationPlanet.GetComponent<EvocationPlanetManager>();
            evocationPlanetManager.Init();
            evocationPlanetManager.Fade(fadeInfo);
        }
        if (paragraphPage.specialElement == SpecialElementType.EVOCATION_TOWER)
        {
            EvocationTowerManager evocationTowerManager = pageLeft.evocationTower.GetComponent<EvocationTowerManager>();
            evocationTowerManager.Init();
            evocationTowerManager.Fade(fadeInfo);
        }
        if (paragraphPage.specialElement == SpecialElementType.EVOCATION_NAME)
        {
            // Only the name element is activated explicitly. HideParagraph and
            // UnlockEvocationNameParagraphCoroutine deactivate it again after fading it out.
            pageLeft.evocationName.SetActive(true);
            pageLeft.evocationName.GetComponent<EvocationNameManager>().Init();
            pageLeft.evocationName.GetComponent<EvocationNameManager>().Fade(fadeInfo);
        }
        if (paragraphPage.specialElement == SpecialElementType.EVOCATION_SEAL)
        {
            pageLeft.evocationSeal.GetComponent<EvocationSealManager>().Init();
            pageLeft.evocationSeal.GetComponent<EvocationSealManager>().Fade(fadeInfo);
        }
        // Everything collected above fades in together before the end-of-paragraph handling.
        yield return StartCoroutine(fadeManager.Fade(fadeInfo));
        // The following only runs once the last text page is on screen.
        if (paragraphTextIndex == currentParagraph.pages.Count - 1)
        {
            // Non devo tenere conto di quelli su questa pagina, li ho visti finendo di vederli
            if (currentParagraph.index == 247 && paragraphs[156].shown && paragraphs[262].shown || (currentParagraph.index == 156 && paragraphs[262].shown &&
                !maps[1].mapLocations[3].visible || currentParagraph.index == 262 && paragraphs[156].shown && !maps[1].mapLocations[3].visible))
            {
                GlobalDataManager.AddAchievement("VISIONARY");
            }
            // If the button is needed or the paragraph has lockMap, only the current location
            // stays clickable and the map arrows hide. Otherwise all locations and arrows are
            // enabled.
            bool showActionButton = NeedToShowActionButton();
            if (showActionButton || currentParagraph.lockMap)
            {
                maps[currentMapIndex].DisableUncurrentLocations();
                DisableMapSelectors();
            }
            else if (!currentParagraph.lockMap)
            {
                maps[currentMapIndex].EnableAllLocations();
                EnableMapSelectors();
            }
            if (showActionButton)
            {
                yield return StartCoroutine(ShowActionButton());
            }
            else
            {
                // With no visible choices, only the page selectors appear.
                if (NumVisibleChoices() > 0)
                {
                    yield return StartCoroutine(ShowChoices());
                }
                else
                {
                    yield return StartCoroutine(ShowSelectors());
                }
            }
            if (ControllerManager.IsGamepadEnabled())
            {
                pageLeft.GamepadGetFocus();
            }
            // At most one tutorial is picked, in this priority. Paragraph 88 shows USE only after
            // FND has been displayed. The tower uses MAR on paragraph 283 and BUE elsewhere, and
            // paragraphs 2, 5 and 8 show HLP only once. A null result shows nothing.
            TutorialData tutorialData = null;
            if (currentParagraph.index == 88 && FindObjectOfType<TutorialManager>().IsTutorialDisplayed("FND"))
            {
                tutorialData = FindObjectOfType<TutorialManager>().GetTutorialData("USE");
            }
            else if (paragraphPage.specialElement == SpecialElementType.BLENDS)
            {
                tutorialData = FindObjectOfType<TutorialManager>().GetTutorialData("BLN");
            }
            else if (paragraphPage.specialElement == SpecialElementType.CLOCK)
            {
                if (ControllerManager.IsGamepadEnabled())
                {
                    tutorialData = FindObjectOfType<TutorialManager>().GetTutorialData("CLK_GPD");
                }
                else
                {
                    tutorialData = FindObjectOfType<TutorialManager>().GetTutorialData("CLK");
                }
            }
            else if (paragraphPage.specialElement == SpecialElementType.EVOCATION_PLANET)
            {
                tutorialData = FindObjectOfType<TutorialManager>().GetTutorialData("ORI");
            }
            else if (paragraphPage.specialElement == SpecialElementType.EVOCATION_TOWER)
            {
                if (currentParagraph.index == 283)
                {
                    tutorialData = FindObjectOfType<TutorialManager>().GetTutorialData("MAR");
                }
                else
                {
                    tutorialData = FindObjectOfType<TutorialManager>().GetTutorialData("BUE");
                }
            }
            else if (paragraphPage.specialElement == SpecialElementType.EVOCATION_SEAL)
            {
                tutorialData = FindObjectOfType<TutorialManager>().GetTutorialData("IPO");
            }
            else if (paragraphPage.specialElement == SpecialElementType.EVOCATION_NAME)
            {
                tutorialData = FindObjectOfType<TutorialManager>().GetTutorialData("ZEP");
            }
            else if (currentParagraph.index == 2 || currentParagraph.index == 5 || currentParagraph.index == 8)
            {
                if (!FindObjectOfType<TutorialManager>().IsTutorialDisplayed("HLP"))
                {
                    tutorialData = FindObjectOfType<TutorialManager>().GetTutorialData("HLP");
                }
            }
            if (tutorialData != null)
            {
                Popup popup = FindObjectOfType<Popup>(true);
                popup.gameObject.SetActive(true);
                popup.Show(new PopupOptions { title = tutorialData.title, text = tutorialData.description, alignment = TextAlignmentOptions.Center, 
                    type  = PopupType.OK, target1 = null, message1 = "", target2 = null, message2 = "" });  
            }
            // The paragraph is recorded only after its last page has been displayed, and never
            // twice.
            if (!shownParagraphs.Contains(currentParagraph.index))
            {
                shownParagraphs.Add(currentParagraph.index);
            }
        }
        else
        {
            // Any page that is not the last means at least two pages, so the map is locked to the
            // current location until the player reaches the end.
            if (currentParagraph.pages.Count > 1 || currentParagraph.lockMap)
            {
                maps[currentMapIndex].DisableUncurrentLocations();
                DisableMapSelectors();
            }
            
            // Started without waiting; it shows the arrows for moving between text pages.
            StartCoroutine(ShowSelectors());
            if (ControllerManager.IsGamepadEnabled())
            {
                pageLeft.GamepadGetFocus();
            }
        }
    }
    public void UnlockEvocationTowerParagraph(int paragraph)
    {
        StartCoroutine(UnlockEvocationTowerParagraphCoroutine(paragraph));
    }
    /// <summary>
    /// Fades out the tower element with the evocation sound, then moves to the given paragraph. The
    /// FadeInfo is built as a fade-in and then switched to a fade-out.
    /// </summary>
    IEnumerator UnlockEvocationTowerParagraphCoroutine(int paragraph)
    {
        FadeInfo fadeInfo = new FadeInfo(true, 0.5f, true);
        fadeInfo.fadeIn = false;
        FindObjectOfType<EvocationTowerManager>().Fade(fadeInfo);
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.EVOCATION);
        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
        StartCoroutine(SetCurrentParagraph(paragraph));
    }
    public void UnlockEvocationNameParagraph(int paragraph)
    {
        StartCoroutine(UnlockEvocationNameParagraphCoroutine(paragraph));
    }
    /// <summary>
    /// Same as the tower version, but the name element is also deactivated after the fade, since
    /// ShowParagraph activates it explicitly.
    /// </summary>
    IEnumerator UnlockEvocationNameParagraphCoroutine(int paragraph)
    {
        FadeInfo fadeInfo = new FadeInfo(true, 0.5f, true);
        fadeInfo.fadeIn = false;
        FindObjectOfType<EvocationNameManager>().Fade(fadeInfo);
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.EVOCATION);
        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
        pageLeft.evocationName.SetActive(false);
        StartCoroutine(SetCurrentParagraph(paragraph));
    }
    public void UnlockEvocationSealParagraph(int paragraph)
    {
        StartCoroutine(UnlockEvocationSealParagraphCoroutine(paragraph));
    }
    /// <summary>
    /// Same as the tower version for the seal element.
    /// </summary>
    IEnumerator UnlockEvocationSealParagraphCoroutine(int paragraph)
    {
        FadeInfo fadeInfo = new FadeInfo(true, 0.5f, true);
        fadeInfo.fadeIn = false;
        FindObjectOfType<EvocationSealManager>().Fade(fadeInfo);
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.EVOCATION);
        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
        StartCoroutine(SetCurrentParagraph(paragraph));
    }
    /// <summary>
    /// Places the action button below whatever the current page shows and picks its sprites from
    /// the first action's type. The position uses the laid-out text bounds rather than
    /// ShowParagraph's stored heights. Tables, the map and inscriptions replace the text-based
    /// offset with their own bottom edge, and the planets table adds its height below the text.
    /// </summary>
    IEnumerator ShowActionButton()
    {
        TextMeshProUGUI dropCapTextTop = pageLeft.dropCapTextTop.GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI dropCapTextBottom = pageLeft.dropCapTextBottom.GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI paragraphText0 = pageLeft.paragraphText.GetComponent<TextMeshProUGUI>();
        float offsetY;
        if (paragraphTextIndex == 0 && !FindObjectOfType<LocalizableTextsManager>().IsChineseFont() && !FindObjectOfType<LocalizableTextsManager>().IsRussianFont())
        {
            // With the drop-cap bottom text at y -100, top-text bounds of 80, a bottom preferred
            // height of 200 and an offset of 30, the button goes to y -410.
            offsetY = Mathf.Abs(dropCapTextBottom.GetComponent<RectTransform>().anchoredPosition.y) + dropCapTextTop.textBounds.size.y + dropCapTextBottom.preferredHeight + specialElementOffset;
        }
        else
        {
            offsetY = Mathf.Abs(paragraphText0.rectTransform.anchoredPosition.y) + paragraphText0.textBounds.size.y + specialElementOffset;
        }
        // The planets table sits below the text, so its height plus another gap is added.
        if (currentParagraph.pages[paragraphTextIndex].specialElement == SpecialElementType.PLANETS_TABLE)
        {
            offsetY += pageLeft.planetsTable.GetComponent<RectTransform>().sizeDelta.y + specialElementOffset;
        }
        if (currentParagraph.pages[paragraphTextIndex].specialElement == SpecialElementType.TABLE)
        {
            RectTransform tableRectTransform = pageLeft.table.GetComponent<RectTransform>();
            offsetY = Mathf.Abs(tableRectTransform.anchoredPosition.y) + tableRectTransform.sizeDelta.y + specialElementOffset;
        }
        if (currentParagraph.pages[paragraphTextIndex].specialElement == SpecialElementType.MAP)
        {
            RectTransform mapRectTransform = pageLeft.map.GetComponent<RectTransform>();
            offsetY = Mathf.Abs(mapRectTransform.anchoredPosition.y) + mapRectTransform.sizeDelta.y + specialElementOffset;
        }
        if (currentParagraph.pages[paragraphTextIndex].specialElement == SpecialElementType.INSCRIPTION)
        {
            TextMeshProUGUI inscriptionText = pageLeft.inscriptionText.GetComponent<TextMeshProUGUI>();
            offsetY = Mathf.Abs(inscriptionText.GetComponent<RectTransform>().anchoredPosition.y) + inscriptionText.textBounds.size.y + specialElementOffset;
        }
        // The button is built from three children found by name: Icon, DisabledIcon and Slot.
        GameObject icon = pageLeft.pageButton.transform.Find("Icon").gameObject;
        GameObject disabledIcon = pageLeft.pageButton.transform.Find("DisabledIcon").gameObject;
        GameObject slot = pageLeft.pageButton.transform.Find("Slot").gameObject;
        Vector3 originalPosition = pageLeft.pageButton.GetComponent<RectTransform>().anchoredPosition;
        pageLeft.pageButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(originalPosition.x, -offsetY);
        // Only actions[0] decides the look, so the first action in the data sets the button's
        // category. Types not listed keep whatever sprites were set before.
        switch (currentParagraph.actions[0].type)
        {
            case ActionType.ADD_MAP:
            case ActionType.SHOW_HIDDEN_PARAGRAPH:
            case ActionType.SHOW_LOCATIONS:
            case ActionType.MOVE_TO_LOCATION:
            case ActionType.REVEAL_LOCATION:
            case ActionType.REMOVE_MAP_LOCATION:
            case ActionType.SHOW_HIDDEN_PARAGRAPH_IF:
            case ActionType.REMOVE_MAP_LOCATION_IF:
                icon.GetComponent<Icon>().SetIcons(pageButtonIcons[0], pageButtonIcons[1]);
                disabledIcon.GetComponent<Image>().sprite = pageButtonIcons[2];
                break;
            case ActionType.ADD_ITEM:
            case ActionType.REPLACE_ITEM:
                icon.GetComponent<Icon>().SetIcons(pageButtonIcons[3], pageButtonIcons[4]);
                disabledIcon.GetComponent<Image>().sprite = pageButtonIcons[5];
                break;
            case ActionType.ADD_INGREDIENT:
            case ActionType.ADD_OCCULT_POWER:
                icon.GetComponent<Icon>().SetIcons(pageButtonIcons[6], pageButtonIcons[7]);
                disabledIcon.GetComponent<Image>().sprite = pageButtonIcons[8];
                break;
            case ActionType.ADD_NOTE:
                icon.GetComponent<Icon>().SetIcons(pageButtonIcons[9], pageButtonIcons[10]);
                disabledIcon.GetComponent<Image>().sprite = pageButtonIcons[11];
                break;
            case ActionType.ADD_SPIRIT:
            case ActionType.ADD_POWER:
                icon.GetComponent<Icon>().SetIcons(pageButtonIcons[12], pageButtonIcons[13]);
                disabledIcon.GetComponent<Image>().sprite = pageButtonIcons[14];
                break;
            case ActionType.END_GAME:
                // Endings 2 and 3 use the last triple. Endings 0 and 1, and any non-ending
                // paragraph, use the one before it.
                if (GetFinal() >= 2)
                {
                    icon.GetComponent<Icon>().SetIcons(pageButtonIcons[18], pageButtonIcons[19]);
                    disabledIcon.GetComponent<Image>().sprite = pageButtonIcons[20];
                }
                else
                {
                    icon.GetComponent<Icon>().SetIcons(pageButtonIcons[15], pageButtonIcons[16]);
                    disabledIcon.GetComponent<Image>().sprite = pageButtonIcons[17];
                }
                break;
        }
        // Only the icon and its slot fade in. The disabled icon is shown later, in
        // PageButtonPressed.
        FadeInfo fadeInfo = new FadeInfo(true, 0.5f, true);
        fadeInfo.fadingObjects.Add(icon);
        fadeInfo.fadingObjects.Add(slot);
        yield return StartCoroutine(fadeManager.Fade(fadeInfo));
    }
    /// <summary>
    /// Maps the paragraph that ends the game to an ending number from 0 to 3, used for the button
    /// icon, achievements and GlobalDataManager.AddEnding. Any other paragraph gives -1.
    /// </summary>
    int GetFinal()
    {
        // "Titolo solare"
        if (currentParagraph.index == 259)
        {
            return 0;
        }
        // "Titolo oscuro"
        if (currentParagraph.index == 257)
        {
            return 1;
        }
        // "Argento e oro"
        if (currentParagraph.index == 269)
        {
            return 2;
        }
        // "Cielo esteriore"
        if (currentParagraph.index == 216)
        {
            return 3;
        }
        return -1;
    }
    /// <summary>
    /// Shows the maps tab at minimum zoom, or resets the zoom if it is already shown (map 4 keeps
    /// its zoom). Then it plays the reveal on the map, telling it whether the location is the
    /// current one.
    /// </summary>
    IEnumerator RevealMapLocation(int locationIndex)
    {
        if (currentPage != PageType.MAPS)
        {
            maps[currentMapIndex].background.GetComponent<Zoomable>().SetMinZoom();
            yield return StartCoroutine(ShowPage(PageType.MAPS));
        }
        else
        {
            if (currentMapIndex != 4)
            {
                yield return StartCoroutine(maps[currentMapIndex].background.GetComponent<Zoomable>().ResetToMinZoom(false));
            }
        }
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.FADING);
        yield return StartCoroutine(maps[currentMapIndex].RevealLocation(locationIndex, CurrentLocationIndex() == locationIndex));
    }
    /// <summary>
    /// Runs when the action button is pressed. It first applies every action's state change, then
    /// fades the button to its disabled look, then animates each action in order, awaiting each
    /// one. Finally it unlocks or locks the map, shows any tutorial and ends with PageUpdateEnded.
    /// END_GAME stops the sequence.
    /// </summary>
    IEnumerator PageButtonPressed()
    {
        for (int i = 0; i < currentParagraph.actions.Count; ++i)
        {
            // All state changes happen before any animation, so each animation already sees the
            // final inventory and map state.
            ExecuteActionOnPageButtonPressed(currentParagraph.actions[i]);
        }

        // Nasconde il bottone premuto prima di eseguire le azioni della pagina per evitare inconsistenze
        // (ad esempio quando ad una pagina si perdono contemporaneamente sia la mappa che l'oggetto sacerdotessa
        // e quando si preme il bottone associato alla perdita dell'oggetto e poi si visita la mappa compare ancora
        // il bottone disabilitato).
        GameObject disabledIcon = pageLeft.pageButton.transform.Find("DisabledIcon").gameObject;
        disabledIcon.gameObject.SetActive(true);
        // il colore del disabledIcon può modificarsi quando il pg preme su buttonIcon
        // quando il disabledIcon va in fade ci si accorge che è nero fino a questo momento
        Color originalDisabledIconColor = disabledIcon.GetComponent<Image>().color;
        disabledIcon.GetComponent<Image>().color = new Color(originalDisabledIconColor.r, originalDisabledIconColor.g, originalDisabledIconColor.b, 1);
        // Created with a duration of 0.5 and then shortened to 0.25.
        FadeInfo fadeInfo = new FadeInfo(false, 0.5f, true);
        fadeInfo.duration = 0.25f;
        Icon icon = pageLeft.pageButton.transform.Find("Icon").gameObject.GetComponent<Icon>();
        fadeInfo.fadingObjects.Add(icon.gameObject);
        icon.Unselect();
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.MOUSE_CLICK);
        yield return StartCoroutine(fadeManager.Fade(fadeInfo));

        // Location indices already animated during this press, so two actions ending on the same
        // location animate once. Only the location index is stored, not its map.
        List<int> updatedLocations = new List<int>();
        for (int i = 0; i < currentParagraph.actions.Count; ++i)
        {
            switch (currentParagraph.actions[i].type)
            {
                case ActionType.ADD_MAP:
                    {
                        yield return StartCoroutine(AddMap(currentParagraph.actions[i].arguments[0]));
                    }
                    break;
                case ActionType.ADD_ITEM:
                    {
                        yield return StartCoroutine(AddItem(currentParagraph.actions[i].arguments[0]));
                    }
                    break;
                // REPLACE_ITEM animates the new item, argument 1.
                case ActionType.REPLACE_ITEM:
                    {
                        yield return StartCoroutine(AddItem(currentParagraph.actions[i].arguments[1]));
                    }
                    break;
                case ActionType.ADD_INGREDIENT:
                case ActionType.ADD_OCCULT_POWER:
                    {
                        // One call handles all the indices of the action; the type tells
                        // ingredients from occult powers.
                        yield return StartCoroutine(AddIngredients(currentParagraph.actions[i].arguments, currentParagraph.actions[i].type));
                    }
                    break;
                case ActionType.ADD_NOTE:
                    {
                        // AddNote needs no index: it animates the last note in the player's list.
                        yield return StartCoroutine(AddNote());
                    }
                    break;
                case ActionType.ADD_SPIRIT:
                    {
                        yield return StartCoroutine(AddSpirit(currentParagraph.actions[i].arguments[0]));
                    }
                    break;
                case ActionType.ADD_POWER:
                    {
                        yield return StartCoroutine(AddPower(currentParagraph.actions[i].arguments[0]));
                    }
                    break;
                // The _IF form is reduced as in ExecuteActionOnPageButtonPressed. An unshown
                // condition breaks out of this case with no animation.
                case ActionType.SHOW_HIDDEN_PARAGRAPH:
                case ActionType.SHOW_HIDDEN_PARAGRAPH_IF:
                    {
                        Action newAction = new Action(currentParagraph.actions[i].type);
                        newAction.arguments.AddRange(currentParagraph.actions[i].arguments);
                        if (newAction.type == ActionType.SHOW_HIDDEN_PARAGRAPH_IF)
                        {
                            bool isWaitingForUpdate = false;
                            for (int j = 0; j < newAction.arguments.Count; ++j)
                            {
                                if (newAction.arguments[j] != -1)
                                {
                                    if (!paragraphs[newAction.arguments[j]].shown)
                                    {
                                        isWaitingForUpdate = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    newAction.type = ActionType.SHOW_HIDDEN_PARAGRAPH;
                                    newAction.arguments.RemoveRange(0, j + 1);
                                    break;
                                }
                            }
                            if (isWaitingForUpdate)
                            {
                                break;
                            }
                        }
                        // An update animates only when every argument after the first is now
                        // visible and the last one sits on a visible map location not already
                        // animated.
                        List<int> arguments = newAction.arguments;
                        bool hasParagraphRevealed = true;
                        if (arguments.Count > 1)
                        {
                            for (int j = 1; j < arguments.Count; ++j)
                            {
                                if (paragraphs[arguments[j]].hidden)
                                {
                                    hasParagraphRevealed = false;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            hasParagraphRevealed = false;
                        }
                        if (hasParagraphRevealed)
                        {
                            List<int> mapAndLocation = GetMapAndLocationByParagraphIndex(arguments[arguments.Count - 1]);
                            // Mostro gli aggiornamenti solo su mappe ammesse dal pg e se non li ho già mostrati
                            if (mapAndLocation != null && maps[mapAndLocation[0]].mapLocations[mapAndLocation[1]].visible && !updatedLocations.Contains(mapAndLocation[1]))
                            {
                                updatedLocations.Add(mapAndLocation[1]);
                                yield return StartCoroutine(ShowHiddenParagraph(arguments[arguments.Count - 1]));
                            }
                        }
                    }
                    break;
                case ActionType.SHOW_VISION_PARAGRAPH:
                    {
                        List<int> arguments = currentParagraph.actions[i].arguments;
                        List<int> mapAndLocation = GetMapAndLocationByParagraphIndex(arguments[arguments.Count - 1]);
                        // A vision animates only if some pending vision entry belongs to the map
                        // that holds the revealed paragraph.
                        if (mapAndLocation != null)
                        {
                            // Mostro gli aggiornamenti solo se li sto visitando sulla mappa su cui si trova il paragrafo da svelare
                            if (IsVisionParagraphOnMap(mapAndLocation[0]))
                            {
                                yield return StartCoroutine(ShowHiddenParagraph(arguments[arguments.Count - 1]));
                            }
                        }
                    }
                    break;
                // Arguments are location indices followed by one value: -1 means no move,
                // otherwise a position in that index list for the new current location. [3, 5, 1]
                // shows locations 3 and 5 and moves to 5.
                case ActionType.SHOW_LOCATIONS:
                    {
                        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.FADING);
                        List<int> indexes = new List<int>();
                        for (int j = 0; j < currentParagraph.actions[i].arguments.Count - 1; ++j)
                        {
                            indexes.Add(currentParagraph.actions[i].arguments[j]);
                        }
                        yield return StartCoroutine(AddMapLocation(indexes, currentParagraph.actions[i].arguments[indexes.Count]));
                    }
                    break;
                case ActionType.MOVE_TO_LOCATION:
                    {
                        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.FADING);
                        yield return StartCoroutine(MoveToLocation(currentParagraph.actions[i].arguments[0]));
                    }
                    break;
                // Reveal and removal animate only on visible locations.
                case ActionType.REVEAL_LOCATION:
                    {
                        if (maps[currentMapIndex].mapLocations[currentParagraph.actions[i].arguments[0]].visible)
                        {
                            yield return StartCoroutine(RevealMapLocation(currentParagraph.actions[i].arguments[0]));
                        }
                    }
                    break;
                case ActionType.REMOVE_MAP_LOCATION:
                    {
                        if (maps[currentMapIndex].mapLocations[currentParagraph.actions[i].arguments[0]].visible)
                        {
                            yield return StartCoroutine(RemoveMapLocation(currentParagraph.actions[i].arguments[0]));
                        }
                    }
                    break;
                // Removes the location in argument 1 once the paragraph in argument 0 has been
                // shown.
                case ActionType.REMOVE_MAP_LOCATION_IF:
                    {
                        if (paragraphs[currentParagraph.actions[i].arguments[0]].shown)
                        {
                            yield return StartCoroutine(RemoveMapLocation(currentParagraph.actions[i].arguments[1]));
                        }
                    }
                    break;
                // yield break skips the map unlock, tutorials and PageUpdateEnded, because the
                // game has ended.
                case ActionType.END_GAME:
                    {
                        yield return (StartCoroutine(EndGame()));
                        yield break;
                    }
            }
        }

        // Map locking follows only lockMap here, since the button has now been used.
        if (!currentParagraph.lockMap)
        {
            maps[currentMapIndex].EnableAllLocations();
            EnableMapSelectors();
        }
        else
        {
            maps[currentMapIndex].DisableUncurrentLocations();
            DisableMapSelectors();
        }

        TutorialData tutorialData = null;
        Popup popup = FindObjectOfType<Popup>(true);
        // A tab button that appeared during this press shows that tab's tutorial, with gamepad
        // variants for maps, items and ingredients.
        if (pageAdded)
        {
            switch (currentPage)
            {
                case PageType.MAPS: { tutorialData = FindObjectOfType<TutorialManager>().GetTutorialData(ControllerManager.IsGamepadEnabled() ? "MAP_GPD" : "MAP"); } break;
                case PageType.ITEMS: { tutorialData = FindObjectOfType<TutorialManager>().GetTutorialData(ControllerManager.IsGamepadEnabled() ? "ITE_GPD" : "ITE"); } break;
                case PageType.INGREDIENTS: { tutorialData = FindObjectOfType<TutorialManager>().GetTutorialData(ControllerManager.IsGamepadEnabled() ? "ING_GPD" : "ING"); } break;
                case PageType.NOTES: { tutorialData = FindObjectOfType<TutorialManager>().GetTutorialData(ControllerManager.IsGamepadEnabled() ? "NOT" : "NOT"); } break;
                case PageType.SPIRITS: { tutorialData = FindObjectOfType<TutorialManager>().GetTutorialData(ControllerManager.IsGamepadEnabled() ? "SPI" : "SPI"); } break;
            }
            if (tutorialData != null)
            {
                popup.gameObject.SetActive(true);
                PopupOptions popupOptions = new PopupOptions();
                FillTutorialOptions(tutorialData, out popupOptions);
                popup.Show(popupOptions);
                pageAdded = false;
            }
        }

        // Paragraph 88 shows USE, or USE_GPD with a gamepad, once item 0 is owned, and FND
        // otherwise.
        if (currentParagraph.index == 88)
        {
            PlayerState playerState = FindObjectOfType<PlayerState>();
            tutorialData = FindObjectOfType<TutorialManager>().GetTutorialData((playerState.HasItem(0)) ? (ControllerManager.IsGamepadEnabled() ? "USE_GPD" : "USE") : "FND");
            if (tutorialData != null)
            {
                popup.gameObject.SetActive(true);
                PopupOptions popupOptions = new PopupOptions();
                FillTutorialOptions(tutorialData, out popupOptions);
                popup.Show(popupOptions);
            }
        }
        // Aggiunta una polvere sottile
        if (FindObjectOfType<PlayerState>().powers.Count > 0)
        {
            // Asked for after every press while any power is owned. A null result shows no popup.
            tutorialData = FindObjectOfType<TutorialManager>().GetTutorialData("POW");
            if (tutorialData != null)
            {
                popup.gameObject.SetActive(true);
                PopupOptions popupOptions = new PopupOptions();
                FillTutorialOptions(tutorialData, out popupOptions);
                popup.Show(popupOptions);
            }
        }
        // Awaited last, so choices or selectors appear after every animation and popup.
        yield return StartCoroutine(PageUpdateEnded());
    }
    /// <summary>
    /// PopupOptions is passed as out and built field by field, so every field is assigned here even
    /// when the value is empty or null.
    /// </summary>
    void FillTutorialOptions(TutorialData tutorialData, out PopupOptions popupOptions)
    {
        popupOptions.title = tutorialData.title;
        popupOptions.text = tutorialData.description;
        popupOptions.alignment = TextAlignmentOptions.Center;
        popupOptions.type = PopupType.OK;
        popupOptions.target1 = null;
        popupOptions.message1 = "";
        popupOptions.target2 = null;
        popupOptions.message2 = "";
    }
    /// <summary>
    /// Grants the end-of-game achievements, records the ending, runs the credits with the gamepad
    /// pointer hidden, then switches to the score screen.
    /// </summary>
    IEnumerator EndGame()
    {
        // Granted only while paragraph 204 has never been marked shown.
        if (!paragraphs[204].shown)
        {
            GlobalDataManager.AddAchievement("PURE_FROM_PROLOGUE_TO_EPILOGUE");
        }
        Debug.Log(DateTime.Now.Subtract(FindObjectOfType<WadManager>().wad.gameStarted).TotalMinutes);
        // Elapsed time is measured from the wad's gameStarted; under 20 minutes grants the
        // achievement.
        if (DateTime.Now.Subtract(FindObjectOfType<WadManager>().wad.gameStarted).TotalMinutes < 20)
        {
            GlobalDataManager.AddAchievement("SPEED_RUNNER");
        }
        // Endings 0 and 2 with item 12 still owned grant the achievement.
        if (GetFinal() == 0 || GetFinal() == 2)
        {
            if (FindObjectOfType<PlayerState>().HasItem(12))
            {
                GlobalDataManager.AddAchievement("PURE_IN_BODY_AND_SOUL");
            }
        }
        // AddEnding's return value is compared with 4, the number of endings GetFinal can yield.
        if (GlobalDataManager.AddEnding(GetFinal()) == 4)
        {
            GlobalDataManager.AddAchievement("ALL_ENDINGS");
        }
        if (ControllerManager.IsGamepadEnabled())
        {
            FindObjectOfType<ControllerManager>().SetPointerVisible(false);
        }
        FindObjectOfType<CreditsManager>(true).Init();
        yield return StartCoroutine(FindObjectOfType<CreditsManager>(true).Scroll());
        if (ControllerManager.IsGamepadEnabled())
        {
            FindObjectOfType<ControllerManager>().SetPointerVisible(true);
        }
        ShowScoreScreen();
    }
    /// <summary>
    /// Shows the demo title, switches every game and options visual off without a fade, shows the
    /// title screen, resets the game state and hides the demo title again.
    /// </summary>
    IEnumerator EndDemo()
    {
        if (ControllerManager.IsGamepadEnabled())
        {
            FindObjectOfType<ControllerManager>().SetPointerVisible(false);
        }
        CreditsManager creditsManager = FindObjectOfType<CreditsManager>(true);
        creditsManager.Init();
        yield return StartCoroutine(creditsManager.ShowDemoTitle());
        Image[] images = pageLeft.gameObject.GetComponentsInChildren<Image>();
        TextMeshProUGUI[] texts = pageLeft.gameObject.GetComponentsInChildren<TextMeshProUGUI>();
        for (int i = 0; i < images.Length; ++i)
        {
            if (images[i].GetComponent<Mask>() == null && images[i].sprite != null)
            {
                images[i].gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < texts.Length; ++i)
        {
            texts[i].gameObject.SetActive(false);
        }
        images = pageRight.gameObject.GetComponentsInChildren<Image>();
        texts = pageRight.gameObject.GetComponentsInChildren<TextMeshProUGUI>();
        for (int i = 0; i < images.Length; ++i)
        {
            if (images[i].GetComponent<Mask>() == null && images[i].sprite != null)
            {
                images[i].gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < texts.Length; ++i)
        {
            texts[i].gameObject.SetActive(false);
        }
        images = FindObjectOfType<OptionsPage>().gameObject.GetComponentsInChildren<Image>();
        texts = FindObjectOfType<OptionsPage>().gameObject.GetComponentsInChildren<TextMeshProUGUI>();
        for (int i = 0; i < images.Length; ++i)
        {
            if (images[i].GetComponent<Mask>() == null && images[i].sprite != null)
            {
                images[i].gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < texts.Length; ++i)
        {
            texts[i].gameObject.SetActive(false);
        }
        yield return StartCoroutine(FindObjectOfType<TitleScreen>().Show());
        ResetGameScreen();
        yield return StartCoroutine(creditsManager.HideTitle());
        if (ControllerManager.IsGamepadEnabled())
        {
            FindObjectOfType<TitleScreen>().GamepadGetFocus();
        }
    }
    /// <summary>
    /// Lays the visible choices out bottom-aligned on the left page and fades them in one by one,
    /// each followed by its update or vision icon when one applies, then shows the selectors. Text
    /// slot i holds choice i, so there have to be at least as many slots in pageLeft.choicesTexts
    /// as visible choices.
    /// </summary>
    IEnumerator ShowChoices(bool enableAfterFade = true)
    {
        List<TextMeshProUGUI> choicesTexts = new List<TextMeshProUGUI>();
        List<Choice> visibleChoices = GetVisibleChoices();
        for (int i = 0; i < visibleChoices.Count; ++i)
        {
            choicesTexts.Add(pageLeft.choicesTexts[i].GetComponent<TextMeshProUGUI>());
        }
        float totalHeight = 0;
        FadeInfo fadeInfo = new FadeInfo(true, 0.5f, true);
        PlayerState playerState = FindObjectOfType<PlayerState>();
        for (int i = 0; i < visibleChoices.Count; ++i)
        {
            choicesTexts[i].text = visibleChoices[i].name;
            choicesTexts[i].font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.NORMAL);
            // The total height grows by one fixed line per choice, whatever the text length.
            totalHeight += choiceTextHeight;
        }
        // Bottom alignment: 3 choices of height 40 put the first at 740 - 120 = 620 below the top,
        // then 660 and 700.
        float choiceTop = pageHeight - totalHeight;
        int[] updatedChoices = new int[2];
        updatedChoices[0] = updatedChoices[1] = -1;
        for (int i = 0; i < visibleChoices.Count; ++i)
        {
            choicesTexts[i].rectTransform.anchoredPosition = new Vector3(choiceTextX, -choiceTop);
            // Each text box is sized to its preferred width, so the icons below can sit just after
            // the visible text.
            choicesTexts[i].rectTransform.sizeDelta = new Vector2(choicesTexts[i].preferredWidth, choiceTextHeight);
            fadeInfo.fadingObjects.Clear();
            fadeInfo.fadingObjects.Add(pageLeft.choicesTexts[i]);
            fadeInfo.duration = 0.25f;
            // Only the last fade of the list carries enableAfterFade, and only when the caller
            // asked for it.
            fadeInfo.enableAfterFade = i == visibleChoices.Count - 1 && enableAfterFade;
            yield return StartCoroutine(fadeManager.Fade(fadeInfo));

            if (IsUpdatedParagraph(visibleChoices[i].paragraphIndex))
            {
                UpdatedParagraphs updatedParagraphs = GetUpdatedParagraphs(visibleChoices[i].paragraphIndex);
                // There are two update icons. A choice gets one only if its entry has more than
                // one paragraph and does not contain a choice already marked, so choices sharing
                // an entry show a single icon. The icon sits 5 units right of the text, at its
                // vertical middle.
                if (updatedParagraphs.paragraphIndexes.Count > 1 && !updatedParagraphs.paragraphIndexes.Contains(updatedChoices[0]) && !updatedParagraphs.paragraphIndexes.Contains(updatedChoices[1]))
                {
                    // The first marked choice takes icon 0, and any later one takes icon 1.
                    int index = updatedChoices[0] == -1 ? 0 : 1;
                    updatedChoices[index] = visibleChoices[i].paragraphIndex;
                    float offsetX = choiceTextX + choicesTexts[i].preferredWidth + 5;
                    float offsetY = choicesTexts[i].rectTransform.localPosition.y - choicesTexts[i].rectTransform.sizeDelta.y * 0.5f;
                    pageLeft.updateIcons[index].GetComponent<RectTransform>().anchoredPosition = new Vector2(offsetX, offsetY);
                    fadeInfo.fadingObjects.Clear();
                    fadeInfo.fadingObjects.Add(pageLeft.updateIcons[index]);
                    fadeInfo.enableAfterFade = i == visibleChoices.Count - 1 && enableAfterFade;
                    yield return StartCoroutine(fadeManager.Fade(fadeInfo));
                }
            }
            if (IsVisionParagraph(visibleChoices[i].paragraphIndex))
            {
                // There is a single vision icon, so a later vision choice moves it and fades it in
                // again.
                if (GetVisionParagraphs(visibleChoices[i].paragraphIndex).paragraphIndexes.Count > 1)
                {
                    float offsetX = choiceTextX + choicesTexts[i].preferredWidth + 5;
                    float offsetY = choicesTexts[i].rectTransform.localPosition.y - choicesTexts[i].rectTransform.sizeDelta.y * 0.5f;
                    pageLeft.visionIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(offsetX, offsetY);
                    fadeInfo.fadingObjects.Clear();
                    fadeInfo.fadingObjects.Add(pageLeft.visionIcon);
                    fadeInfo.enableAfterFade = i == visibleChoices.Count - 1 && enableAfterFade;
                    yield return StartCoroutine(fadeManager.Fade(fadeInfo));
                }
            }
            // Moves down one line for the next choice.
            choiceTop += choiceTextHeight;
        }
        Image selectorImage = pageLeft.choiceSelector.GetComponent<Image>();
        selectorImage.color = new Vector4(selectorImage.color.r, selectorImage.color.g, selectorImage.color.b, 1);
        yield return StartCoroutine(ShowSelectors());
    }
    /// <summary>
    /// Shows the page arrows that apply: right if a later page exists, left if an earlier one does.
    /// A single-page paragraph instead re-enables all input. On the last page of any paragraph
    /// except 0 it saves the game.
    /// </summary>
    IEnumerator ShowSelectors()
    {
        if (currentParagraph.pages.Count > 1)
        {
            FadeInfo fadeInfo = new FadeInfo(true, 0.5f, true);
            if (paragraphTextIndex < currentParagraph.pages.Count - 1)
            {
                fadeInfo.fadingObjects.Add(pageLeft.pageSelectorRight);
            }
            if (paragraphTextIndex > 0)
            {
                fadeInfo.fadingObjects.Add(pageLeft.pageSelectorLeft);
            }
            fadeInfo.duration = 0.25f;
            yield return StartCoroutine(fadeManager.Fade(fadeInfo));
        }
        else
        {
            FindObjectOfType<InputManager>().EnableAll();
        }
        if (paragraphTextIndex == currentParagraph.pages.Count - 1 && currentParagraph.index != 0)
        {
            // This is where progress is saved after each paragraph has been fully displayed.
            Save();
        }
    }
    /// <summary>
    /// Moves forward one page if there is one; on the last page it returns without doing anything.
    /// </summary>
    public void ShowNextParagraph()
    {
        if (paragraphTextIndex < currentParagraph.pages.Count - 1)
        {
            ++paragraphTextIndex;
        }
        else
        {
            return;
        }
        StartCoroutine(HideParagraph(paragraphTextIndex - 1, paragraphTextIndex));
    }
    /// <summary>
    /// Steps back one page and runs the transition from the following page to it.
    /// </summary>
    public void ShowPreviousParagraph()
    {
        if (paragraphTextIndex > 0)
        {
            --paragraphTextIndex;
        }
        StartCoroutine(HideParagraph(paragraphTextIndex + 1, paragraphTextIndex));
    }
    /// <summary>
    /// Fades out everything active on the left page, plus the map's update and vision icons
    /// belonging to currentParagraph. It then restores drag modes if blends were open, plays the
    /// page sound and starts ShowParagraph for nextParagraphIndex. The paragraphTextIndex parameter
    /// shadows the field and names the page being hidden.
    /// </summary>
    public IEnumerator HideParagraph(int paragraphTextIndex, int nextParagraphIndex)
    {
        FadeInfo fadeInfo = new FadeInfo(true, 0.5f, true);
        fadeInfo.fadeIn = false;
        // On page 0 the drop-cap objects are faded, except with Chinese or Russian fonts, which
        // used the plain text object.
        if (paragraphTextIndex == 0)
        {
            // cinese, russo e difettoso
            if (FindObjectOfType<LocalizableTextsManager>().IsChineseFont() || FindObjectOfType<LocalizableTextsManager>().IsRussianFont())
            {
                fadeInfo.fadingObjects.Add(pageLeft.paragraphText);
            }
            else
            {
                fadeInfo.fadingObjects.Add(pageLeft.dropCap);
                fadeInfo.fadingObjects.Add(pageLeft.dropCapTextTop);
                fadeInfo.fadingObjects.Add(pageLeft.dropCapTextBottom);
            }
        }
        else
        {
            fadeInfo.fadingObjects.Add(pageLeft.paragraphText);
        }
        // Every element is checked for being active, so hiding works whatever the previous page
        // showed.
        if (pageLeft.specialText.activeSelf)
        {
            fadeInfo.fadingObjects.Add(pageLeft.specialText);
        }
        if (pageLeft.planetsTable.activeSelf)
        {
            fadeInfo.fadingObjects.Add(pageLeft.planetsTable);
            for (int i = 0; i < pageLeft.planetsTable.transform.childCount; ++i)
            {
                fadeInfo.fadingObjects.Add(pageLeft.planetsTable.transform.GetChild(i).gameObject);
            }
        }
        if (pageLeft.filler.activeSelf)
        {
            fadeInfo.fadingObjects.Add(pageLeft.filler);
        }
        if (pageLeft.illustration.activeSelf)
        {
            fadeInfo.fadingObjects.Add(pageLeft.illustration);
            fadeInfo.fadingObjects.Add(pageLeft.illustration.transform.parent.gameObject);
        }
        // Whether blends were open is stored before the fade and used for the cleanup after it.
        bool hideBlendsPage = pageLeft.blends.activeSelf;
        if (hideBlendsPage)
        {
            pageLeft.blends.GetComponent<BlendsManager>().FadeOut(fadeInfo);
        }
        if (pageLeft.clock.activeSelf)
        {
            pageLeft.clock.GetComponent<Clock>().Fade(fadeInfo);
        }
        if (pageLeft.inscriptionText.activeSelf)
        {
            fadeInfo.fadingObjects.Add(pageLeft.inscriptionText);
        }
        if (pageLeft.circle.activeSelf)
        {
            fadeInfo.fadingObjects.Add(pageLeft.circle);
            fadeInfo.fadingObjects.Add(pageLeft.circle.transform.GetChild(0).gameObject);
        }
        if (pageLeft.table.activeSelf)
        {
            fadeInfo.fadingObjects.Add(pageLeft.table);
            fadeInfo.fadingObjects.Add(pageLeft.table.transform.GetChild(0).gameObject);
            Transform selectedLanguageTable = null;
            if (FindObjectOfType<OptionsPage>().Settings().language == (int)Language.SIMPLIFIED_CHINESE)
            {
                selectedLanguageTable = pageLeft.table.transform.GetChild(2);
            }
            else if (FindObjectOfType<OptionsPage>().Settings().language == (int)Language.TRADITIONAL_CHINESE)
            {
                selectedLanguageTable = pageLeft.table.transform.GetChild(3);
            }
            else if (FindObjectOfType<OptionsPage>().Settings().language == (int)Language.CYRILLIC)
            {
                selectedLanguageTable = pageLeft.table.transform.GetChild(4);
            }
            else
            {
                selectedLanguageTable = pageLeft.table.transform.GetChild(1);
            }
            foreach (Transform column in selectedLanguageTable)
            {
                foreach (Transform cell in column)
                {
                    if (cell.GetComponent<TextMeshProUGUI>() != null)
                    {
                        fadeInfo.fadingObjects.Add(cell.gameObject);
                    }
                }
            }
        }
        if (pageLeft.map.activeSelf)
        {
            fadeInfo.fadingObjects.Add(pageLeft.map);
            fadeInfo.fadingObjects.Add(pageLeft.map.transform.GetChild(0).gameObject);
        }
        if (pageLeft.evocationPlanet.activeSelf)
        {
            pageLeft.evocationPlanet.GetComponent<EvocationPlanetManager>().Fade(fadeInfo);
        }
        if (pageLeft.evocationTower.activeSelf)
        {
            pageLeft.evocationTower.GetComponent<EvocationTowerManager>().Fade(fadeInfo);
        }
        if (pageLeft.evocationName.activeSelf)
        {
            pageLeft.evocationName.GetComponent<EvocationNameManager>().Fade(fadeInfo);
        }
        if (pageLeft.evocationSeal.activeSelf)
        {
            pageLeft.evocationSeal.GetComponent<EvocationSealManager>().Fade(fadeInfo);
        }
        // The action button's parts fade only if its slot is showing.
        GameObject slot = pageLeft.pageButton.transform.Find("Slot").gameObject;
        GameObject icon = pageLeft.pageButton.transform.Find("Icon").gameObject;
        GameObject disabledIcon = pageLeft.pageButton.transform.Find("DisabledIcon").gameObject;
        if (slot.activeSelf)
        {
            fadeInfo.fadingObjects.Add(slot);
            fadeInfo.fadingObjects.Add(icon);
            fadeInfo.fadingObjects.Add(disabledIcon);
        }
        for (int i = 0; i < pageLeft.choicesTexts.Count; ++i)
        {
            if (pageLeft.choicesTexts[i].activeSelf)
            {
                fadeInfo.fadingObjects.Add(pageLeft.choicesTexts[i]);
            }
        }
        if (pageLeft.choiceSelector.activeSelf)
        {
            fadeInfo.fadingObjects.Add(pageLeft.choiceSelector);
        }
        if (pageLeft.updateIcons[0].activeSelf)
        {
            fadeInfo.fadingObjects.Add(pageLeft.updateIcons[0]);
        }
        if (pageLeft.updateIcons[1].activeSelf)
        {
            fadeInfo.fadingObjects.Add(pageLeft.updateIcons[1]);
        }
        if (pageLeft.visionIcon.activeSelf)
        {
            fadeInfo.fadingObjects.Add(pageLeft.visionIcon);
        }
        if (pageLeft.pageSelectorLeft.activeSelf)
        {
            fadeInfo.fadingObjects.Add(pageLeft.pageSelectorLeft);
        }
        if (pageLeft.pageSelectorRight.activeSelf)
        {
            fadeInfo.fadingObjects.Add(pageLeft.pageSelectorRight);
        }
        // HideParagraph starts before SetCurrentParagraph and ShowParagraphSelectedByMap remove
        // the markers of the paragraph being entered. Because StartCoroutine runs this collection
        // at once, the icons are collected while those markers still exist.
        if (currentPage == PageType.MAPS)
        {
            if (IsUpdatedParagraph(currentParagraph.index, 0))
            {
                UpdatedParagraphs updatedParagraphs = GetUpdatedParagraphs(currentParagraph.index);
                GameObject updateIcon = maps[currentMapIndex].GetUpdateIcon(updatedParagraphs.paragraphIndexes[updatedParagraphs.paragraphIndexes.Count - 1]);
                if (updateIcon != null && updateIcon.activeSelf)
                {
                    fadeInfo.fadingObjects.Add(updateIcon);
                }
            }
            if (maps[currentMapIndex].visionIcon != null)
            {
                if (IsVisionParagraph(currentParagraph.index, 0))
                {
                    fadeInfo.fadingObjects.Add(maps[currentMapIndex].visionIcon);
                }
            }
        }
        // The whole left page fades out in 0.25 s.
        fadeInfo.duration = 0.25f;
        yield return StartCoroutine(fadeManager.Fade(fadeInfo));
        // The name element is deactivated explicitly, since ShowParagraph activated it explicitly.
        if (pageLeft.evocationName.activeSelf)
        {
            pageLeft.evocationName.SetActive(false);
        }
        // Ingredients dropped in the blends are removed, and shown again on the right if the
        // ingredients tab is open. Item icons become draggable again, undoing ShowParagraph.
        if (hideBlendsPage)
        {
            BlendsManager blendsManager = pageLeft.blends.GetComponent<BlendsManager>();
            if (currentPage != PageType.INGREDIENTS)
            {
                blendsManager.RemoveIngredientsAfterFadeOut();
            }
            else
            {
                blendsManager.RemoveAndShowIngredientsAfterFadeOut();
            }
            FindObjectOfType<IngredientIconsManager>().SetDraggable(false);
            FindObjectOfType<ItemIconsManager>().SetDraggable(true);
        }
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.PAGE_SWITCH);
        // ShowParagraph is started without waiting, so callers regain control once the fade-out
        // ends.
        StartCoroutine(ShowParagraph(nextParagraphIndex));
    }
    /// <summary>
    /// Adds arrows to other owned maps when more than one map is owned and the current map is not
    /// disabled. Map 1 gets a right arrow. Map 2 gets a left arrow, plus a right one when three or
    /// more maps are owned. Map 3 gets a left arrow, and maps 0 and 4 get none.
    /// </summary>
    void FadeMapSelectors(FadeInfo fadeInfo)
    {
        PlayerState playerState = FindObjectOfType<PlayerState>();
        if (playerState.maps.Count > 1 && !maps[currentMapIndex].IsDisabled())
        {
            switch (currentMapIndex)
            {
                case 1:
                    {
                        fadeInfo.fadingObjects.Add(pageRight.mapSelectorRight);
                    }
                    break;
                case 2:
                    {
                        fadeInfo.fadingObjects.Add(pageRight.mapSelectorLeft);
                        if (playerState.maps.Count > 2)
                        {
                            fadeInfo.fadingObjects.Add(pageRight.mapSelectorRight);
                        }
                    }
                    break;
                case 3:
                    {
                        fadeInfo.fadingObjects.Add(pageRight.mapSelectorLeft);
                    }
                    break;
                default:
                    {
                    }
                    break;
            }
        }
    }
    /// <summary>
    /// Same rules as FadeMapSelectors, but it activates the arrows directly, only while the maps
    /// tab is shown, and without the IsDisabled check.
    /// </summary>
    void EnableMapSelectors()
    {
        if (currentPage != PageType.MAPS)
        {
            return;
        }
        PlayerState playerState = FindObjectOfType<PlayerState>();
        if (playerState.maps.Count > 1)
        {
            switch (currentMapIndex)
            {
                case 1:
                    {
                        pageRight.mapSelectorRight.SetActive(true);
                    }
                    break;
                case 2:
                    {
                        pageRight.mapSelectorLeft.SetActive(true);
                        if (playerState.maps.Count > 2)
                        {
                            pageRight.mapSelectorRight.SetActive(true);
                        }
                    }
                    break;
                case 3:
                    {
                        pageRight.mapSelectorLeft.SetActive(true);
                    }
                    break;
                default:
                    {
                    }
                    break;
            }
        }
    }
    /// <summary>
    /// Both arrows go off regardless of the page.
    /// </summary>
    void DisableMapSelectors()
    {
        pageRight.mapSelectorLeft.SetActive(false);
        pageRight.mapSelectorRight.SetActive(false);
    }
    /// <summary>
    /// No bounds check; the arrow rules above expose only neighbours that exist. The target map's
    /// locations are enabled before the switch.
    /// </summary>
    public IEnumerator ShowNextMap()
    {
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.POPUP_OPEN);
        maps[currentMapIndex + 1].EnableAllLocations();
        yield return StartCoroutine(SwitchMap(currentMapIndex + 1, true, true));
        if (ControllerManager.IsGamepadEnabled())
        {
            pageRight.UpdateMapSelector(true);
        }
    }
    public IEnumerator ShowPreviousMap()
    {
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.POPUP_OPEN);
        maps[currentMapIndex - 1].EnableAllLocations();
        yield return StartCoroutine(SwitchMap(currentMapIndex - 1, true, true));
        if (ControllerManager.IsGamepadEnabled())
        {
            pageRight.UpdateMapSelector(false);
        }
    }
    /// <summary>
    /// Fades out the current map, deactivates it, switches currentMapIndex, initialises the new map
    /// and fades in its scroll, background, arrows, visible locations, current-location icon and,
    /// if requested, its update and vision icons.
    /// </summary>
    public IEnumerator SwitchMap(int index, bool showUpdateIcon = true, bool showVisionIcon = true)
    {
        FadeInfo fadeInfo = new FadeInfo(false, 0.5f, true);
        HideMap(fadeInfo);
        fadeInfo.duration = 0.25f;
        yield return StartCoroutine(fadeManager.Fade(fadeInfo));

        // The old map is deactivated while currentMapIndex still points at it, since every map
        // access goes through that index.
        maps[currentMapIndex].gameObject.SetActive(false);
        currentMapIndex = index;

        DB db = FindObjectOfType<DB>();
        maps[currentMapIndex].Init(db.maps[currentMapIndex].name);
        fadeInfo.fadingObjects.Clear();
        fadeInfo.fadingObjects.Add(maps[currentMapIndex].scrollLeftSide.gameObject);
        fadeInfo.fadingObjects.Add(maps[currentMapIndex].scrollMiddle.gameObject);
        fadeInfo.fadingObjects.Add(maps[currentMapIndex].scrollRightSide.gameObject);
        fadeInfo.fadingObjects.Add(maps[currentMapIndex].scrollText.gameObject);
        if (maps[currentMapIndex].background.GetComponent<Image>().sprite != null)
        {
            fadeInfo.fadingObjects.Add(maps[currentMapIndex].background);
        }
        FadeMapSelectors(fadeInfo);

        for (int i = 0; i < maps[currentMapIndex].highlights.Length; ++i)
        {
            if (maps[currentMapIndex].mapLocations[i].visible)
            {
                fadeInfo.fadingObjects.Add(maps[currentMapIndex].highlights[i]);
                fadeInfo.fadingObjects.Add(maps[currentMapIndex].backgrounds[i]);
            }
        }
        if (maps[currentMapIndex].currentLocationIndex != -1)
        {
            fadeInfo.fadingObjects.Add(maps[currentMapIndex].currentLocationIcon);
        }

        // Update icons are added only for markers whose last paragraph sits on the new map.
        if (updatedParagraphs.Count > 0 && showUpdateIcon)
        {
            for (int i = 0; i < updatedParagraphs.Count; ++i)
            {
                int paragraphIndex = updatedParagraphs[i].paragraphIndexes[updatedParagraphs[i].paragraphIndexes.Count - 1];
                List<int> mapAndLocation = GetMapAndLocationByParagraphIndex(paragraphIndex);
                if (mapAndLocation != null && mapAndLocation[0] == currentMapIndex)
                {
                    GameObject updateIcon = maps[currentMapIndex].GetUpdateIcon(paragraphIndex);
                    fadeInfo.fadingObjects.Add(updateIcon);
                }
            }
        }
        if (visionParagraphs.Count > 0 && showVisionIcon)
        {
            // Nella nuova mappa mostro l'icona di visione solo se mi riguarda
            if (IsVisionParagraphOnMap(currentMapIndex))
            {
                fadeInfo.fadingObjects.Add(maps[currentMapIndex].visionIcon);
            }
        }
        fadeInfo.fadeIn = true;
        fadeInfo.duration = 0.25f;
        yield return StartCoroutine(fadeManager.Fade(fadeInfo));
    }
    /// <summary>
    /// Animates gaining a map. For maps other than 4 it fades out the open tab or the current map,
    /// unsets the old map's current location and switches to the new map with no current location.
    /// Map 4 runs EnteringLabirinth with location 0 as current. UpdatePage then fades in the maps
    /// tab, and maps 1 and 4 start their music.
    /// </summary>
    public IEnumerator AddMap(int index)
    {
        bool pageChanged = false;
        // Captured before currentPage changes, so the right-page frame is restored when the gain
        // happened from the options page.
        bool restoreRightPage = currentPage == PageType.OPTIONS;
        if (index != 4)
        {
            if (index == 1)
            {
                GlobalDataManager.AddAchievement("ISLAND");
            }
            if (currentPage != PageType.UNDEFINED)
            {
                if (currentPage != PageType.MAPS)
                {
                    pageChanged = true;
                    PageType previousPage = currentPage;
                    currentPage = PageType.MAPS;
                    yield return StartCoroutine(HidePage(previousPage));
                }
                else
                {
                    // Already on maps: only the map contents fade out, and the title stays.
                    pageChanged = false;
                    FadeInfo fadeInfo = new FadeInfo(false, 0.5f, true);
                    HideMap(fadeInfo);
                    yield return StartCoroutine(fadeManager.Fade(fadeInfo));
                }
            }
            else
            {
                // Nothing is on the right page yet, so there is nothing to hide.
                pageChanged = true;
                currentPage = PageType.MAPS;
            }
            maps[currentMapIndex].UnsetCurrentLocation();
            currentMapIndex = index;
            // The new map starts with no current location.
            maps[currentMapIndex].currentLocationIndex = -1;
        }
        else
        {
            GlobalDataManager.AddAchievement("PALACE");
            maps[index].currentLocationIndex = 0;
            maps[index].SetLocationSelectable(0);
            maps[index].SetCurrentLocation(0, false);
            yield return StartCoroutine(EnteringLabirinth());
            pageChanged = true;
            currentPage = PageType.MAPS;
        }
        // enableAfterFade is true here, unlike the other gains.
        yield return StartCoroutine(UpdatePage(ActionType.ADD_MAP, pageChanged, restoreRightPage, true));
        switch (index)
        {
            case 1: { StartCoroutine(FindObjectOfType<MusicPlayer>().Play(2)); } break;
            case 4: { StartCoroutine(FindObjectOfType<MusicPlayer>().Play(3)); } break;
        }
    }
    /// <summary>
    /// Pans the background so the given location sits at the centre of the background's parent,
    /// rescaling the screen-space gap to 1920×1080 and handing the target to
    /// Zoomable.MoveToPosition. It is called only while map 4 is current.
    /// </summary>
    IEnumerator MoveMapToLocation(int locationIndex)
    {
        Map labyrinth = maps[currentMapIndex];
        Vector3 distance = labyrinth.background.transform.parent.position - labyrinth.backgrounds[locationIndex].transform.position;
        distance = new Vector3(1920 * distance.x / Screen.width, 1080 * distance.y / Screen.height);
        yield return StartCoroutine(labyrinth.background.GetComponent<Zoomable>().MoveToPosition(labyrinth.background.GetComponent<RectTransform>().localPosition + distance));
    }
    /// <summary>
    /// Makes the given locations and their rooms visible and fades them in on the maps tab;
    /// locations not flagged unknown show their highlight first. If moveToLocationIndex is not -1,
    /// it is a position in indexes, and that location becomes current, with the marker fading out
    /// and back in around the move.
    /// </summary>
    IEnumerator AddMapLocation(List<int> indexes, int moveToLocationIndex)
    {
        Map map = maps[currentMapIndex];
        if (currentPage != PageType.MAPS)
        {
            maps[currentMapIndex].background.GetComponent<Zoomable>().SetMinZoom();
            yield return StartCoroutine(ShowPage(PageType.MAPS));
        }
        else
        {
            if (currentMapIndex != 4)
            {
                yield return StartCoroutine(maps[currentMapIndex].background.GetComponent<Zoomable>().ResetToMinZoom(false));
            }
        }
        for (int i = 0; i < indexes.Count; ++i)
        {
            // Flags are set before the fade, so anything reading them during the animation already
            // sees the locations.
            map.mapLocations[indexes[i]].visible = map.mapLocations[indexes[i]].roomVisible = true;
        }
        FadeInfo fadeInfo = new FadeInfo(true, 0.5f, true);
        for (int i = 0; i < indexes.Count; ++i)
        {
            if (!map.mapLocations[indexes[i]].unknown)
            {
                map.highlights[indexes[i]].GetComponent<MapButton>().ShowHighlight(false);
            }
            fadeInfo.fadingObjects.Add(map.backgrounds[indexes[i]]);
            fadeInfo.fadingObjects.Add(map.highlights[indexes[i]]);
            for (int j = 0; j < map.mapLocations[indexes[i]].rooms.Count; ++j)
            {
                GameObject room = map.mapLocations[indexes[i]].rooms[j];
                // Only rooms still inactive are faded, leaving those already visible alone.
                if (!room.activeSelf)
                {
                    fadeInfo.fadingObjects.Add(room);
                }
            }
        }
        fadeInfo.duration = 0.25f;
        yield return StartCoroutine(fadeManager.Fade(fadeInfo));
        if (moveToLocationIndex != -1)
        {
            // Spegnimento di current location
            fadeInfo.fadeIn = false;
            fadeInfo.fadingObjects.Clear();
            fadeInfo.fadingObjects.Add(map.currentLocationIcon);
            fadeInfo.duration = 0.25f;
            yield return StartCoroutine(fadeManager.Fade(fadeInfo));

            map.SetLocationSelectable(indexes[moveToLocationIndex]);
            map.SetCurrentLocation(indexes[moveToLocationIndex], false);
            if (currentMapIndex == 4)
            {
                // On map 4 the view also pans to the new current location.
                yield return StartCoroutine(MoveMapToLocation(indexes[moveToLocationIndex]));
            }
            // Accensione di current location
            fadeInfo.fadeIn = true;
            fadeInfo.fadingObjects.Clear();
            fadeInfo.fadingObjects.Add(map.currentLocationIcon);
            fadeInfo.duration = 0.25f;
            yield return StartCoroutine(fadeManager.Fade(fadeInfo));
        }
    }
    /// <summary>
    /// Fades out a location with its highlight, background, update icon if any, and the
    /// current-location marker if it is the current one. It drops the location's update marker,
    /// removes the location from the map and re-enables all input.
    /// </summary>
    IEnumerator RemoveMapLocation(int mapLocationIndex)
    {
        if (currentPage != PageType.MAPS)
        {
            maps[currentMapIndex].background.GetComponent<Zoomable>().SetMinZoom();
            yield return StartCoroutine(ShowPage(PageType.MAPS));
        }
        else
        {
            if (currentMapIndex != 4)
            {
                yield return StartCoroutine(maps[currentMapIndex].background.GetComponent<Zoomable>().ResetToMinZoom(false));
            }
        }

        FadeInfo fadeInfo = new FadeInfo(true, 0.5f, true);
        fadeInfo.fadeIn = false;
        // The current-location marker fades only when the removed location is the current one, and
        // RemoveCurrentLocation is used in that case below.
        if (CurrentLocationIndex() == mapLocationIndex)
        {
            fadeInfo.fadingObjects.Add(maps[currentMapIndex].currentLocationIcon);
        }
        fadeInfo.fadingObjects.Add(maps[currentMapIndex].highlights[mapLocationIndex]);
        fadeInfo.fadingObjects.Add(maps[currentMapIndex].backgrounds[mapLocationIndex]);
        GameObject updateIcon = maps[currentMapIndex].GetUpdateIcon(maps[currentMapIndex].mapLocations[mapLocationIndex].paragraphIndex);
        // Può capitare che un paragrafo che ha un "aggiornamento" su una locazione visibile, rimozione effettuata su una locazione invisibile del proprio 
        // paragrafo successivo perdendo l'icona dell'aggiornamento, si rendano quindi necessari dei controlli sulla presenza dell'icona
        if (updateIcon != null)
        {
            fadeInfo.fadingObjects.Add(updateIcon);
        }
        // Dopo il fade out, quando la locazione non avrà più un'icona di aggiornamento, questo non verrà più mostrato
        RemoveUpdatedLocationParagraphs(maps[currentMapIndex].mapLocations[mapLocationIndex].paragraphIndex);
        fadeInfo.duration = 0.25f;
        yield return StartCoroutine(fadeManager.Fade(fadeInfo));
        if (CurrentLocationIndex() == mapLocationIndex)
        {
            maps[currentMapIndex].RemoveCurrentLocation();
        }
        else
        {
            maps[currentMapIndex].RemoveLocation(mapLocationIndex);
        }
        FindObjectOfType<InputManager>().EnableAll();
    }
    /// <summary>
    /// Fades in the update icon and/or the vision icon for the revealed paragraph on the given map,
    /// each with its own sound. It fades nothing if the paragraph has no marker.
    /// </summary>
    IEnumerator ShowUpdateAndVisionIcon(int hiddenParagraphMapIndex, int hiddenParagraphIndex, bool enableAfterFade = true)
    {
        FadeInfo fadeInfo = new FadeInfo(true, 0.5f, false);
        if (IsUpdatedParagraph(hiddenParagraphIndex))
        {
            FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.FADING);
            fadeInfo.fadingObjects.Add(maps[hiddenParagraphMapIndex].GetUpdateIcon(hiddenParagraphIndex));
        }
        if (IsVisionParagraph(hiddenParagraphIndex))
        {
            FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.MIRROR);
            fadeInfo.fadingObjects.Add(maps[hiddenParagraphMapIndex].visionIcon);
        }
        yield return StartCoroutine(fadeManager.Fade(fadeInfo));
    }
    /// <summary>
    /// Shows where a newly revealed paragraph appears. On the current map, the maps tab is shown or
    /// the view reset (map 4 pans to the location) and the icon fades in. On another map, that map
    /// is shown with its locations disabled, the icon appears, and after one second the previous
    /// map returns. Callers pass only paragraphs that sit on a map.
    /// </summary>
    IEnumerator ShowHiddenParagraph(int hiddenParagraphIndex)
    {
        // Può essere currentMapIndex o la mappa del paragrafo che mostra il paragrafo nascosto
        int currentLocationMapIndex = currentMapIndex;
        List<int> hiddenParagraphMapAndLocation = GetMapAndLocationByParagraphIndex(hiddenParagraphIndex);
        // When true, the page switch hides update icons and shows vision icons, otherwise the
        // reverse, so this paragraph's icon can fade in separately afterwards.
        bool isUpdatedParagraphOnCurrentMap = IsUpdatedParagraph(hiddenParagraphIndex);
        // Se un paragrafo viene visitato e si apre il la mappa, questa può anche non essere corretta
        if (currentPage != PageType.MAPS)
        {
            if (hiddenParagraphMapAndLocation[0] == currentMapIndex)
            {
                // Mostro l'aggiornamento solo dopo aver mostrato la pagina corrente perché se risolvo un paragrafo da sotto
                // captali o occhio tardo con un aggiornamento, questo non dev'essere visibile finché non si visita la mappa
                yield return StartCoroutine(ShowPage(PageType.MAPS, !isUpdatedParagraphOnCurrentMap, isUpdatedParagraphOnCurrentMap));
                // Se sono in mappa labirinto allora fa effetto
                if (currentMapIndex == 4 && maps[currentMapIndex].currentLocationIndex != hiddenParagraphMapAndLocation[1])
                {
                    yield return StartCoroutine(MoveMapToLocation(hiddenParagraphMapAndLocation[1]));
                }
                yield return StartCoroutine(ShowUpdateAndVisionIcon(hiddenParagraphMapAndLocation[0], hiddenParagraphIndex));
            }
            else
            {
                // currentMapIndex is switched first so the maps tab opens on the paragraph's map.
                // The saved index is switched back after the pause.
                currentMapIndex = hiddenParagraphMapAndLocation[0];
                CurrentMap().DisableAllLocations();
                yield return StartCoroutine(ShowPage(PageType.MAPS, !isUpdatedParagraphOnCurrentMap, isUpdatedParagraphOnCurrentMap));
                yield return StartCoroutine(ShowUpdateAndVisionIcon(hiddenParagraphMapAndLocation[0], hiddenParagraphIndex));
                yield return new WaitForSeconds(1);
                yield return SwitchMap(currentLocationMapIndex);
            }
        }
        else
        {
            if (hiddenParagraphMapAndLocation[0] == currentMapIndex)
            {
                // Se sono in mappa labirinto allora fa effetto
                if (currentMapIndex == 4)
                {
                    yield return StartCoroutine(MoveMapToLocation(hiddenParagraphMapAndLocation[1]));
                }
                else
                {
                    yield return StartCoroutine(maps[currentMapIndex].background.GetComponent<Zoomable>().ResetToMinZoom(false));
                }
                yield return StartCoroutine(ShowUpdateAndVisionIcon(hiddenParagraphMapAndLocation[0], hiddenParagraphIndex));
            }
            else
            {
                maps[hiddenParagraphMapAndLocation[0]].DisableAllLocations();
                yield return SwitchMap(hiddenParagraphMapAndLocation[0], !isUpdatedParagraphOnCurrentMap, isUpdatedParagraphOnCurrentMap);
                // L'aggiornamento va mostrato dopo quanto vado a vedere l'aggiornamento di un paragrafo che non mi riguarda ma sta su quella mappa
                yield return StartCoroutine(ShowUpdateAndVisionIcon(hiddenParagraphMapAndLocation[0], hiddenParagraphIndex));
                // Input stays off during the one-second pause before switching back.
                FindObjectOfType<InputManager>().DisableAll();
                yield return new WaitForSeconds(1);
                yield return SwitchMap(currentLocationMapIndex);
            }
        }
    }
    /// <summary>
    /// Refreshes the item icons. If another tab is open it switches to items through UpdatePage,
    /// which fades the newest icon in last. On the items tab it fades in the icon whose DB index
    /// matches, the last match if there are several.
    /// </summary>
    IEnumerator AddItem(int itemIndex)
    {
        itemIconsManager.Refresh();
        if (currentPage != PageType.ITEMS)
        {
            PageType previousPage = currentPage;
            currentPage = PageType.ITEMS;
            yield return StartCoroutine(HidePage(previousPage));
            // Restores the right-page frame if the gain happened from the options page.
            yield return StartCoroutine(UpdatePage(ActionType.ADD_ITEM, true, previousPage == PageType.OPTIONS, false));
        }
        else
        {
            int index = -1;
            PlayerState playerState = FindObjectOfType<PlayerState>();
            for (int i = 0; i < playerState.items.Count; ++i)
            {
                if (playerState.items[i].index == itemIndex)
                {
                    index = i;
                }
            }
            FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.FADING);
            FadeInfo fadeInfo = new FadeInfo(true, 0.5f, true);
            fadeInfo.fadingObjects.Add(itemIconsManager.GetIcons()[index].gameObject);
            yield return StartCoroutine(fadeManager.Fade(fadeInfo));
        }
    }
    /// <summary>
    /// Same pattern for ingredients or occult powers, chosen by type. On the open tab it fades in
    /// every owned icon whose DB index is in the list.
    /// </summary>
    IEnumerator AddIngredients(List<int> ingredientIndexes, ActionType type)
    {
        ingredientIconsManager.Refresh();
        if (currentPage != PageType.INGREDIENTS)
        {
            PageType previousPage = currentPage;
            currentPage = PageType.INGREDIENTS;
            yield return StartCoroutine(HidePage(previousPage));
            yield return StartCoroutine(UpdatePage(type, true, previousPage == PageType.OPTIONS, false));
        }
        else
        {
            PlayerState playerState = FindObjectOfType<PlayerState>();
            FadeInfo fadeInfo = new FadeInfo(true, 0.5f, true);
            if (type == ActionType.ADD_INGREDIENT)
            {
                for (int i = 0; i < ingredientIndexes.Count; ++i)
                {
                    for (int j = 0; j < playerState.ingredients.Count; ++j)
                    {
                        if (playerState.ingredients[j].index == ingredientIndexes[i])
                        {
                            fadeInfo.fadingObjects.Add(ingredientIconsManager.ingredientIcons[j].gameObject);
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < ingredientIndexes.Count; ++i)
                {
                    for (int j = 0; j < playerState.occultPowers.Count; ++j)
                    {
                        if (playerState.occultPowers[j].index == ingredientIndexes[i])
                        {
                            fadeInfo.fadingObjects.Add(ingredientIconsManager.occultPowerIcons[j].gameObject);
                        }
                    }
                }
            }
            FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.FADING);
            yield return StartCoroutine(fadeManager.Fade(fadeInfo));
        }
    }
    /// <summary>
    /// Refreshes the notes. If a note's description is open, it is closed and the list shown again
    /// before the newest note, the last one in the list, fades in.
    /// </summary>
    IEnumerator AddNote()
    {
        noteTextsManager.Refresh(true);
        Debug.Log(currentPage);
        if (currentPage != PageType.NOTES)
        {
            PageType previousPage = currentPage;
            currentPage = PageType.NOTES;
            yield return StartCoroutine(HidePage(previousPage));
            yield return StartCoroutine(UpdatePage(ActionType.ADD_NOTE, true, previousPage == PageType.OPTIONS, false));
        }
        else
        {
            if (FindObjectOfType<NoteTextsManager>().IsShowingDescription())
            {
                FadeInfo fadeInfo = new FadeInfo(false, 0.25f, true);
                FindObjectOfType<NoteTextsManager>().HideDescription(fadeInfo);
                yield return StartCoroutine(fadeManager.Fade(fadeInfo));
                yield return StartCoroutine(FindObjectOfType<NoteTextsManager>().ShowTexts(false));
            }
            FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.FADING);
            PlayerState playerState = FindObjectOfType<PlayerState>();
            FadeInfo fadeInfo2 = new FadeInfo(true, 0.5f, true);
            fadeInfo2.fadingObjects.Add(noteTextsManager.GetTexts()[playerState.notes.Count - 1].gameObject);
            yield return StartCoroutine(fadeManager.Fade(fadeInfo2));
        }
    }
    /// <summary>
    /// Spirit texts are indexed by DB index, not by list position, so spiritIndex picks its text
    /// directly. An open spirit sheet is closed first.
    /// </summary>
    IEnumerator AddSpirit(int spiritIndex)
    {
        spiritTextsManager.Refresh();
        if (currentPage != PageType.SPIRITS)
        {
            PageType previousPage = currentPage;
            currentPage = PageType.SPIRITS;
            yield return StartCoroutine(HidePage(previousPage));
            yield return StartCoroutine(UpdatePage(ActionType.ADD_SPIRIT, true, previousPage == PageType.OPTIONS, false));
        }
        else
        {
            if (FindObjectOfType<SpiritTextsManager>().IsShowingSheet())
            {
                FadeInfo fadeInfo = new FadeInfo(false, 0.25f, true);
                FindObjectOfType<SpiritTextsManager>().HideSheet(fadeInfo);
                yield return StartCoroutine(fadeManager.Fade(fadeInfo));
                yield return StartCoroutine(FindObjectOfType<SpiritTextsManager>().ShowTexts(false));
            }
            PlayerState playerState = FindObjectOfType<PlayerState>();
            FadeInfo fadeInfo2 = new FadeInfo(true, 0.5f, true);
            fadeInfo2.fadingObjects.Add(spiritTextsManager.texts[spiritIndex].gameObject);
            yield return StartCoroutine(fadeManager.Fade(fadeInfo2));
        }
    }
    /// <summary>
    /// Same as AddSpirit, with power icons indexed by DB index.
    /// </summary>
    IEnumerator AddPower(int powerIndex)
    {
        spiritTextsManager.Refresh();
        if (currentPage != PageType.SPIRITS)
        {
            PageType previousPage = currentPage;
            currentPage = PageType.SPIRITS;
            yield return StartCoroutine(HidePage(previousPage));
            yield return StartCoroutine(UpdatePage(ActionType.ADD_POWER, true, previousPage == PageType.OPTIONS, false));
        }
        else
        {
            if (FindObjectOfType<SpiritTextsManager>().IsShowingSheet())
            {
                FadeInfo fadeInfo = new FadeInfo(false, 0.25f, true);
                FindObjectOfType<SpiritTextsManager>().HideSheet(fadeInfo);
                yield return StartCoroutine(fadeManager.Fade(fadeInfo));
                yield return StartCoroutine(FindObjectOfType<SpiritTextsManager>().ShowTexts(false));
            }
            PlayerState playerState = FindObjectOfType<PlayerState>();
            FadeInfo fadeInfo2 = new FadeInfo(true, 0.5f, true);
            fadeInfo2.fadingObjects.Add(spiritTextsManager.icons[powerIndex].gameObject);
            yield return StartCoroutine(fadeManager.Fade(fadeInfo2));
        }
    }
    /// <summary>
    /// Fades out the current-location marker and brings it back at the location holding
    /// paragraphIndex. If that location is on another map, it switches maps, sets the location
    /// current and locks the map to it. On the same map the marker just fades out and in again.
    /// </summary>
    IEnumerator MoveToLocation(int paragraphIndex)
    {
        if (currentPage != PageType.MAPS)
        {
            maps[currentMapIndex].background.GetComponent<Zoomable>().SetMinZoom();
            yield return StartCoroutine(ShowPage(PageType.MAPS));
        }
        FadeInfo fadeInfo = new FadeInfo(true, 0.5f, true);
        // Spegnimento di current location
        fadeInfo.fadeIn = false;
        fadeInfo.fadingObjects.Add(maps[currentMapIndex].currentLocationIcon);
        fadeInfo.duration = 0.25f;
        yield return StartCoroutine(fadeManager.Fade(fadeInfo));

        int mapIndex = GetMapByLocation(paragraphIndex);
        if (mapIndex == currentMapIndex)
        {
            fadeInfo.fadeIn = true;
            fadeInfo.fadingObjects.Clear();
            fadeInfo.fadingObjects.Add(maps[currentMapIndex].currentLocationIcon);
            fadeInfo.duration = 0.25f;
            yield return StartCoroutine(fadeManager.Fade(fadeInfo));
        }
        else
        {
            maps[currentMapIndex].UnsetCurrentLocation();
            yield return SwitchMap(mapIndex);
            maps[currentMapIndex].SetCurrentLocation(GetLocationIndex(currentMapIndex, paragraphIndex), false);
            maps[currentMapIndex].EnableAllLocations();
            maps[currentMapIndex].DisableUncurrentLocations();
            // Accensione di current location
            fadeInfo.fadeIn = true;
            fadeInfo.fadingObjects.Clear();
            fadeInfo.fadingObjects.Add(maps[currentMapIndex].currentLocationIcon);
            fadeInfo.duration = 0.25f;
            yield return StartCoroutine(fadeManager.Fade(fadeInfo));
        }
    }
    /// <summary>
    /// Closes a button press. The paragraph's actions are cleared so they never run again, and the
    /// tab for currentPage is marked current. Then choices or selectors appear, and the left page
    /// takes gamepad focus when no active Popup is found.
    /// </summary>
    IEnumerator PageUpdateEnded()
    {
        currentParagraph.actions.Clear();
        pageRight.pageButtonIcons[(int)currentPage].GetComponent<RadioButton>().ForceSetCurrent(false, false);



        // Tests the raw choice count, not the visible count.
        if (currentParagraph.choices.Count > 0)
        {
            yield return StartCoroutine(ShowChoices());
        }
        else
        {
            yield return StartCoroutine(ShowSelectors());
        }
        if (ControllerManager.IsGamepadEnabled() && FindObjectOfType<Popup>() == null)
        {
            pageLeft.GamepadGetFocus();
        }
    }
    /// <summary>
    /// Collects everything visible on the current map into fadeInfo without fading it: scroll,
    /// background with a sprite, active arrows, the marker, visible update and vision icons, and
    /// visible locations and rooms.
    /// </summary>
    void HideMap(FadeInfo fadeInfo)
    {
        fadeInfo.fadingObjects.Add(maps[currentMapIndex].scrollLeftSide.gameObject);
        fadeInfo.fadingObjects.Add(maps[currentMapIndex].scrollMiddle.gameObject);
        fadeInfo.fadingObjects.Add(maps[currentMapIndex].scrollRightSide.gameObject);
        fadeInfo.fadingObjects.Add(maps[currentMapIndex].scrollText.gameObject);
        if (maps[currentMapIndex].background.GetComponent<Image>().sprite != null)
        {
            fadeInfo.fadingObjects.Add(maps[currentMapIndex].background);
        }
        if (pageRight.mapSelectorLeft.activeSelf)
        {
            fadeInfo.fadingObjects.Add(pageRight.mapSelectorLeft);
        }
        if (pageRight.mapSelectorRight.activeSelf)
        {
            fadeInfo.fadingObjects.Add(pageRight.mapSelectorRight);
        }
        if (maps[currentMapIndex].currentLocationIcon.activeSelf)
        {
            fadeInfo.fadingObjects.Add(maps[currentMapIndex].currentLocationIcon);
        }
        if (updatedParagraphs.Count > 0)
        {
            List<GameObject> updateIcons = maps[currentMapIndex].GetVisibleUpdateIcons();
            if (updateIcons.Count > 0)
            {
                fadeInfo.fadingObjects.AddRange(updateIcons);
            }
        }
        if (visionParagraphs.Count > 0)
        {
            if (maps[currentMapIndex].visionIcon != null)
            {
                if (maps[currentMapIndex].visionIcon.activeSelf)
                {
                    fadeInfo.fadingObjects.Add(maps[currentMapIndex].visionIcon);
                }
            }
        }
        for (int i = 0; i < maps[currentMapIndex].mapLocations.Length; ++i)
        {
            if (maps[currentMapIndex].mapLocations[i].visible)
            {
                fadeInfo.fadingObjects.Add(maps[currentMapIndex].highlights[i]);
                fadeInfo.fadingObjects.Add(maps[currentMapIndex].backgrounds[i]);
            }
            if (maps[currentMapIndex].mapLocations[i].roomVisible)
            {
                if (maps[currentMapIndex].mapLocations[i].rooms.Count > 0)
                {
                    for (int j = 0; j < maps[currentMapIndex].mapLocations[i].rooms.Count; ++j)
                    {
                        fadeInfo.fadingObjects.Add(maps[currentMapIndex].mapLocations[i].rooms[j]);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Fades out a tab's title and contents in 0.25 s. A fadeInfo from the caller is extended
    /// rather than replaced.
    /// </summary>
    IEnumerator HidePage(PageType page, FadeInfo fadeInfo = null)
    {
        if (fadeInfo == null)
        {
            fadeInfo = new FadeInfo(false, 0.5f, true);
        }
        PlayerState playerState = FindObjectOfType<PlayerState>();
        switch (page)
        {
            case PageType.MAPS:
                {
                    fadeInfo.fadingObjects.Add(pageRight.pageTitle);
                    HideMap(fadeInfo);
                }
                break;
            case PageType.ITEMS:
                {
                    fadeInfo.fadingObjects.Add(pageRight.pageTitle);
                    fadeInfo.fadingObjects.AddRange(itemIconsManager.GetSlots());
                    fadeInfo.fadingObjects.AddRange(itemIconsManager.GetOrnaments());
                    for (int i = 0; i < playerState.items.Count; ++i)
                    {
                        fadeInfo.fadingObjects.Add(itemIconsManager.GetIcons()[i].gameObject);
                    }
                }
                break;
            case PageType.INGREDIENTS:
                {
                    fadeInfo.fadingObjects.Add(pageRight.pageTitle);
                    fadeInfo.fadingObjects.AddRange(ingredientIconsManager.slots);
                    fadeInfo.fadingObjects.AddRange(ingredientIconsManager.ornaments);
                    fadeInfo.fadingObjects.Add(ingredientIconsManager.divider);
                    for (int i = 0; i < playerState.ingredients.Count; ++i)
                    {
                        // Icons sitting in the blends stay in place on the left page.
                        if (!FindObjectOfType<BlendsManager>(true).IsIngredientIconInBlends(ingredientIconsManager.ingredientIcons[i]))
                        {
                            fadeInfo.fadingObjects.Add(ingredientIconsManager.ingredientIcons[i].gameObject);
                        }
                    }
                    for (int i = 0; i < playerState.occultPowers.Count; ++i)
                    {
                        if (!FindObjectOfType<BlendsManager>(true).IsIngredientIconInBlends(ingredientIconsManager.occultPowerIcons[i]))
                        {
                            fadeInfo.fadingObjects.Add(ingredientIconsManager.occultPowerIcons[i].gameObject);
                        }
                    }
                }
                break;
            case PageType.NOTES:
                {
                    fadeInfo.fadingObjects.Add(pageRight.pageTitle);
                    for (int i = 0; i < playerState.notes.Count; ++i)
                    {
                        if (noteTextsManager.GetTexts()[i].gameObject.activeSelf)
                        {
                            fadeInfo.fadingObjects.Add(noteTextsManager.GetTexts()[i].gameObject);
                        }
                    }
                    fadeInfo.fadingObjects.AddRange(noteTextsManager.GetDividers());
                    if (noteTextsManager.IsShowingDescription())
                    {
                        // An open note description fades out with the list.
                        noteTextsManager.HideDescription(fadeInfo);
                    }
                }
                break;
            case PageType.SPIRITS:
                {
                    fadeInfo.fadingObjects.Add(pageRight.pageTitle);
                    for (int i = 0; i < playerState.spirits.Count; ++i)
                    {
                        fadeInfo.fadingObjects.Add(spiritTextsManager.texts[playerState.spirits[i].index].gameObject);
                    }
                    for (int i = 0; i < playerState.powers.Count; ++i)
                    {
                        fadeInfo.fadingObjects.Add(spiritTextsManager.icons[playerState.powers[i].index].gameObject);
                    }
                    fadeInfo.fadingObjects.AddRange(spiritTextsManager.dividers);
                    if (spiritTextsManager.IsShowingSheet())
                    {
                        spiritTextsManager.HideSheet(fadeInfo);
                    }
                }
                break;
            case PageType.OPTIONS:
                {
                    // HideOptions with a fadeInfo only adds the options page to this fade.
                    HideOptions(fadeInfo);
                    fadeInfo.fadingObjects.Add(FindObjectOfType<TitleScreen>().pageRight.ornament);
                }
                break;
        }
        fadeInfo.duration = 0.25f;
        yield return StartCoroutine(fadeManager.Fade(fadeInfo));
    }
    /// <summary>
    /// Scripted move into map 4, with input disabled after every fade. Items, then ingredients and
    /// occult powers (their tab button too), then notes are each shown, faded out and cleared. The
    /// ornament and frame swap to their second versions, currentMapIndex becomes 4, the second set
    /// of note dividers fades in, the items tab returns, and map 4's background is centred before
    /// the items page hides.
    /// </summary>
    IEnumerator EnteringLabirinth()
    {
        FindObjectOfType<InputManager>().DisableAll();
        PlayerState playerState = FindObjectOfType<PlayerState>();
        // Oggetti
        if (currentPage != PageType.ITEMS)
        {
            pageRight.pageButtonIcons[1].GetComponent<RadioButton>().ForceSetCurrent(true, false);
            yield return StartCoroutine(ShowPage(PageType.ITEMS));
        }
        FadeInfo fadeInfo = new FadeInfo(true, 0.5f, true);
        fadeInfo.fadeIn = false;
        fadeInfo.duration = 0.5f;
        for (int i = 0; i < itemIconsManager.icons.Length; ++i)
        {
            fadeInfo.fadingObjects.Add(itemIconsManager.icons[i].gameObject);
        }
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.FADING);
        yield return StartCoroutine(fadeManager.Fade(fadeInfo));
        FindObjectOfType<InputManager>().DisableAll();
        yield return new WaitForSeconds(0.25f);
        // Lists are cleared only after their icons have faded out.
        playerState.items.Clear();
        // Ingredienti
        pageRight.pageButtonIcons[2].GetComponent<RadioButton>().ForceSetCurrent(true, false);
        yield return StartCoroutine(ShowPage(PageType.INGREDIENTS));
        fadeInfo.fadingObjects.Clear();
        for (int i = 0; i < ingredientIconsManager.ingredientIcons.Length; ++i)
        {
            fadeInfo.fadingObjects.Add(ingredientIconsManager.ingredientIcons[i].gameObject);
        }
        for (int i = 0; i < ingredientIconsManager.occultPowerIcons.Length; ++i)
        {
            fadeInfo.fadingObjects.Add(ingredientIconsManager.occultPowerIcons[i].gameObject);
        }
        fadeInfo.fadingObjects.Add(pageRight.pageButtonIcons[2]);
        fadeInfo.fadingObjects.Add(ingredientIconsManager.divider.gameObject);
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.FADING);
        yield return StartCoroutine(fadeManager.Fade(fadeInfo));
        FindObjectOfType<InputManager>().DisableAll();
        yield return new WaitForSeconds(0.25f);
        playerState.ingredients.Clear();
        playerState.occultPowers.Clear();
        // The ingredients tab button goes away with its contents.
        pageRight.pageButtonIcons[2].SetActive(false);

        // Note
        pageRight.pageButtonIcons[3].GetComponent<RadioButton>().ForceSetCurrent(true, false);
        yield return StartCoroutine(ShowPage(PageType.NOTES));
        fadeInfo.fadingObjects.Clear();
        for (int i = 0; i < noteTextsManager.GetTexts().Length; ++i)
        {
            fadeInfo.fadingObjects.Add(noteTextsManager.GetTexts()[i].gameObject);
        }
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.FADING);
        yield return StartCoroutine(fadeManager.Fade(fadeInfo));
        FindObjectOfType<InputManager>().DisableAll();
        yield return new WaitForSeconds(0.25f);
        playerState.notes.Clear();

        // Fuga verso il Labirinto
        fadeInfo.duration = 1;
        fadeInfo.fadingObjects.Clear();
        fadeInfo.fadingObjects.Add(pageLeft.pageOrnaments[0]);
        fadeInfo.fadingObjects.Add(pageRight.frames[0]);
        fadeInfo.fadingObjects.Add(pageRight.frameBackground);
        fadeInfo.fadingObjects.Add(pageRight.pageTitle);
        for (int i = 0; i < noteTextsManager.dividers.Length; ++i)
        {
            fadeInfo.fadingObjects.Add(noteTextsManager.dividers[i].gameObject);
        }
        yield return StartCoroutine(fadeManager.Fade(fadeInfo));
        // The switch to map 4 happens between the two frame fades, so UpdatePage and SwitchPage
        // pick the second frame from here on.
        currentMapIndex = 4;
        fadeInfo.fadeIn = true;
        fadeInfo.duration = 1;
        fadeInfo.fadingObjects.Clear();
        fadeInfo.fadingObjects.Add(pageLeft.pageOrnaments[1]);
        fadeInfo.fadingObjects.Add(pageRight.frames[1]);
        fadeInfo.fadingObjects.Add(pageRight.frameBackground);
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.FADING);
        yield return StartCoroutine(fadeManager.Fade(fadeInfo));
        FindObjectOfType<InputManager>().DisableAll();
        yield return new WaitForSeconds(1f);
        // Dissolvenza divisori verso enigma + svuotamento titolo
        fadeInfo.duration = 0.5f;
        fadeInfo.fadingObjects.Clear();
        fadeInfo.fadingObjects.Add(pageRight.pageTitle);
        for (int i = 0; i < noteTextsManager.labirinthDividers.Length; ++i)
        {
            fadeInfo.fadingObjects.Add(noteTextsManager.labirinthDividers[i].gameObject);
        }
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.FADING);
        yield return StartCoroutine(fadeManager.Fade(fadeInfo));
        FindObjectOfType<InputManager>().DisableAll();
        yield return new WaitForSeconds(1f);
        // Oggetti
        pageRight.pageButtonIcons[1].GetComponent<RadioButton>().ForceSetCurrent(true, false);
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.FADING);
        yield return StartCoroutine(ShowPage(PageType.ITEMS));
        // Item icons are made draggable again for the new map.
        itemIconsManager.SetDraggable(true);
        FindObjectOfType<InputManager>().DisableAll();
        yield return new WaitForSeconds(1f);

        // Palazzo
        Map labyrinth = maps[4];
        // Centres map 4's background on location 0, which AddMap set as current before this ran.
        Vector3 distance = labyrinth.background.transform.parent.position - labyrinth.backgrounds[labyrinth.currentLocationIndex].transform.position;
        distance = new Vector3(1920 * distance.x / Screen.width, 1080 * distance.y / Screen.height);
        RectTransform backgroundRectTransform = labyrinth.background.GetComponent<RectTransform>();
        backgroundRectTransform.localPosition += distance;
        yield return StartCoroutine(HidePage(PageType.ITEMS));
    }
    /// <summary>
    /// Fades in the tab named by currentPage after a gain. First the title (when the page changed,
    /// and always for notes and spirits) and the tab button if it was hidden, which sets pageAdded.
    /// Then the existing contents, and last the new entry alone with a sound. New entries are
    /// assumed to be at the end of PlayerState's lists.
    /// </summary>
    IEnumerator UpdatePage(ActionType type, bool pageChanged, bool restoreRightPage, bool enableAfterFade)
    {
        PlayerState playerState = FindAnyObjectByType<PlayerState>();
        FadeInfo fadeInfo = new FadeInfo(true, 0.5f, true);
        fadeInfo.enableAfterFade = enableAfterFade;
        // After a gain made from the options page, the right-page frame and the saved tab buttons
        // join the first fade.
        if (restoreRightPage)
        {
            fadeInfo.fadingObjects.Add(pageRight.frames[currentMapIndex == 4 ? 1 : 0]);
            fadeInfo.fadingObjects.Add(pageRight.frameBackground);
            fadeInfo.fadingObjects.AddRange(pageRight.topButtonSlots);
            fadeInfo.fadingObjects.AddRange(pageRight.topButtonIcons);
            fadeInfo.fadingObjects.AddRange(pageRight.pageButtonSlots);
            fadeInfo.fadingObjects.AddRange(pageButtonIconsToRestore);
        }
        LocalizableTexts localizableTexts = FindObjectOfType<LocalizableTextsManager>().GetLocalizableTexts();
        switch (currentPage)
        {
            case PageType.MAPS:
                {
                    if (pageChanged)
                    {
                        pageRight.pageTitle.GetComponent<TextMeshProUGUI>().text = localizableTexts.titles[0];
                        pageRight.pageTitle.GetComponent<TextMeshProUGUI>().font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.TITLE);
                        fadeInfo.fadingObjects.Add(pageRight.pageTitle);
                    }
                    if (!pageRight.pageButtonIcons[0].activeSelf)
                    {
                        fadeInfo.fadingObjects.Add(pageRight.pageButtonIcons[0]);
                        pageAdded = true;
                    }
                    yield return StartCoroutine(fadeManager.Fade(fadeInfo));
                    DB db = FindObjectOfType<DB>();
                    // The maps tab fades in three stages: title and button, then scroll,
                    // background and arrows over 1 s, then locations, rooms, marker and update and
                    // vision icons.
                    maps[currentMapIndex].Init(db.maps[currentMapIndex].name);
                    fadeInfo.fadingObjects.Clear();
                    fadeInfo.fadingObjects.Add(maps[currentMapIndex].scrollLeftSide.gameObject);
                    fadeInfo.fadingObjects.Add(maps[currentMapIndex].scrollMiddle.gameObject);
                    fadeInfo.fadingObjects.Add(maps[currentMapIndex].scrollRightSide.gameObject);
                    fadeInfo.fadingObjects.Add(maps[currentMapIndex].scrollText.gameObject);
                    if (maps[currentMapIndex].background.GetComponent<Image>().sprite != null)
                    {
                        fadeInfo.fadingObjects.Add(maps[currentMapIndex].background);
                    }
                    FadeMapSelectors(fadeInfo);
                    fadeInfo.duration = 1;
                    yield return StartCoroutine(fadeManager.Fade(fadeInfo));
                    fadeInfo.fadingObjects.Clear();
                    for (int i = 0; i < maps[currentMapIndex].mapLocations.Length; ++i)
                    {
                        if (maps[currentMapIndex].mapLocations[i].visible)
                        {
                            fadeInfo.fadingObjects.Add(maps[currentMapIndex].highlights[i]);
                            fadeInfo.fadingObjects.Add(maps[currentMapIndex].backgrounds[i]);
                        }
                        if (maps[currentMapIndex].mapLocations[i].roomVisible)
                        {
                            if (maps[currentMapIndex].mapLocations[i].rooms.Count > 0)
                            {
                                fadeInfo.fadingObjects.AddRange(maps[currentMapIndex].mapLocations[i].rooms);
                            }
                        }
                    }
                    if (maps[currentMapIndex].currentLocationIndex != -1)
                    {
                        fadeInfo.fadingObjects.Add(maps[currentMapIndex].currentLocationIcon);
                    }
                    List<int> locations = GetUpdatedLocationsOnMap(currentMapIndex);
                    if (locations.Count > 0)
                    {
                        for (int i = 0; i < locations.Count; ++i)
                        {
                            fadeInfo.fadingObjects.Add(maps[currentMapIndex].UpdateIcon(locations[i]));
                        }
                    }
                    if (visionParagraphs.Count > 0)
                    {
                        if (IsVisionParagraphOnMap(currentMapIndex))
                        {
                            fadeInfo.fadingObjects.Add(maps[currentMapIndex].visionIcon);
                        }
                    }
                    FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.FADING);
                    yield return StartCoroutine(fadeManager.Fade(fadeInfo));
                }
                break;
            case PageType.ITEMS:
                {
                    if (pageChanged)
                    {
                        pageRight.pageTitle.GetComponent<TextMeshProUGUI>().text = localizableTexts.titles[1];
                        pageRight.pageTitle.GetComponent<TextMeshProUGUI>().font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.TITLE);
                        fadeInfo.fadingObjects.Add(pageRight.pageTitle);
                    }
                    if (!pageRight.pageButtonIcons[1].activeSelf)
                    {
                        fadeInfo.fadingObjects.Add(pageRight.pageButtonIcons[1]);
                        pageAdded = true;
                    }
                    yield return StartCoroutine(fadeManager.Fade(fadeInfo));
                    fadeInfo.fadingObjects.Clear();
                    fadeInfo.fadingObjects.AddRange(itemIconsManager.GetSlots());
                    fadeInfo.fadingObjects.AddRange(itemIconsManager.GetOrnaments());
                    itemIconsManager.Refresh();
                    // All items but the last fade in with the slots, and the newest follows alone:
                    // with 4 items, icons 0–2 come first and icon 3 after.
                    for (int i = 0; i < playerState.items.Count - 1; ++i)
                    {
                        fadeInfo.fadingObjects.Add(itemIconsManager.GetIcons()[i].gameObject);
                    }
                    yield return StartCoroutine(fadeManager.Fade(fadeInfo));
                    fadeInfo.fadingObjects.Clear();
                    fadeInfo.fadingObjects.Add(itemIconsManager.GetIcons()[playerState.items.Count - 1].gameObject);
                    FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.FADING);
                    yield return StartCoroutine(fadeManager.Fade(fadeInfo));
                    yield return new WaitForSeconds(0.25f);
                }
                break;
            case PageType.INGREDIENTS:
                {
                    if (pageChanged)
                    {
                        pageRight.pageTitle.GetComponent<TextMeshProUGUI>().text = localizableTexts.titles[2];
                        pageRight.pageTitle.GetComponent<TextMeshProUGUI>().font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.TITLE);
                        fadeInfo.fadingObjects.Add(pageRight.pageTitle);
                    }
                    if (!pageRight.pageButtonIcons[2].activeSelf)
                    {
                        fadeInfo.fadingObjects.Add(pageRight.pageButtonIcons[2]);
                        pageAdded= true;
                    }
                    yield return StartCoroutine(fadeManager.Fade(fadeInfo));
                    fadeInfo.fadingObjects.Clear();
                    fadeInfo.fadingObjects.AddRange(ingredientIconsManager.slots);
                    fadeInfo.fadingObjects.AddRange(ingredientIconsManager.ornaments);
                    fadeInfo.fadingObjects.Add(ingredientIconsManager.divider);
                    ingredientIconsManager.Refresh();
                    // GetAction finds the first action of this type on the current paragraph, and
                    // its argument count says how many entries are new. 7 ingredients after a
                    // 2-argument action means 5 old icons fade with the slots, then icons 5 and 6
                    // fade in alone.
                    Action action = GetAction(type);
                    if (type == ActionType.ADD_INGREDIENT)
                    {
                        // New ingredients are taken to be at the end of the list, as many as the
                        // action added.
                        int numAlreadyOwnIngredients = playerState.ingredients.Count - action.arguments.Count;
                        for (int i = 0; i < numAlreadyOwnIngredients; ++i)
                        {
                            fadeInfo.fadingObjects.Add(ingredientIconsManager.ingredientIcons[i].gameObject);
                        }
                        for (int i = 0; i < playerState.occultPowers.Count; ++i)
                        {
                            fadeInfo.fadingObjects.Add(ingredientIconsManager.occultPowerIcons[i].gameObject);
                        }
                        yield return StartCoroutine(fadeManager.Fade(fadeInfo));
                        fadeInfo.fadingObjects.Clear();
                        for (int i = numAlreadyOwnIngredients; i < playerState.ingredients.Count; ++i)
                        {
                            fadeInfo.fadingObjects.Add(ingredientIconsManager.ingredientIcons[i].gameObject);
                        }
                        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.FADING);
                        yield return StartCoroutine(fadeManager.Fade(fadeInfo));
                        yield return new WaitForSeconds(0.25f);
                    }
                    else
                    {
                        // Occult powers follow the same split, with all ingredients fading in the
                        // first stage.
                        int numAlreadyOwnIngredients = playerState.occultPowers.Count - action.arguments.Count;
                        for (int i = 0; i < numAlreadyOwnIngredients; ++i)
                        {
                            fadeInfo.fadingObjects.Add(ingredientIconsManager.occultPowerIcons[i].gameObject);
                        }
                        for (int i = 0; i < playerState.ingredients.Count; ++i)
                        {
                            fadeInfo.fadingObjects.Add(ingredientIconsManager.ingredientIcons[i].gameObject);
                        }
                        yield return StartCoroutine(fadeManager.Fade(fadeInfo));
                        fadeInfo.fadingObjects.Clear();
                        for (int i = numAlreadyOwnIngredients; i < playerState.occultPowers.Count; ++i)
                        {
                            fadeInfo.fadingObjects.Add(ingredientIconsManager.occultPowerIcons[i].gameObject);
                        }
                        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.FADING);
                        yield return StartCoroutine(fadeManager.Fade(fadeInfo));
                        yield return new WaitForSeconds(0.25f);
                    }
                }
                break;
            case PageType.NOTES:
                {
                    pageRight.pageTitle.GetComponent<TextMeshProUGUI>().text = localizableTexts.titles[3];
                    pageRight.pageTitle.GetComponent<TextMeshProUGUI>().font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.TITLE);
                    fadeInfo.fadingObjects.Add(pageRight.pageTitle);
                    if (!pageRight.pageButtonIcons[3].activeSelf)
                    {
                        fadeInfo.fadingObjects.Add(pageRight.pageButtonIcons[3]);
                        pageAdded = true;
                    }
                    yield return StartCoroutine(fadeManager.Fade(fadeInfo));
                    noteTextsManager.Refresh(false);
                    fadeInfo.fadingObjects.Clear();
                    fadeInfo.fadingObjects.AddRange(noteTextsManager.GetDividers());
                    // With a single note, only the dividers fade in before the new note.
                    if (playerState.notes.Count > 1)
                    {
                        for (int i = 0; i < playerState.notes.Count - 1; ++i)
                        {
                            fadeInfo.fadingObjects.Add(noteTextsManager.GetTexts()[i].gameObject);
                        }
                    }
                    yield return StartCoroutine(fadeManager.Fade(fadeInfo));
                    fadeInfo.fadingObjects.Clear();
                    fadeInfo.fadingObjects.Add(noteTextsManager.GetTexts()[playerState.notes.Count - 1].gameObject);
                    FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.FADING);
                    yield return StartCoroutine(fadeManager.Fade(fadeInfo));
                    yield return new WaitForSeconds(0.25f);
                }
                break;
            case PageType.SPIRITS:
                {
                    pageRight.pageTitle.GetComponent<TextMeshProUGUI>().text = localizableTexts.titles[4];
                    pageRight.pageTitle.GetComponent<TextMeshProUGUI>().font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.TITLE);
                    fadeInfo.fadingObjects.Add(pageRight.pageTitle);
                    if (!pageRight.pageButtonIcons[4].activeSelf)
                    {
                        fadeInfo.fadingObjects.Add(pageRight.pageButtonIcons[4]);
                        pageAdded = true;
                    }
                    yield return StartCoroutine(fadeManager.Fade(fadeInfo));
                    spiritTextsManager.Refresh();
                    fadeInfo.fadingObjects.Clear();
                    fadeInfo.fadingObjects.AddRange(spiritTextsManager.dividers);
                    // The new spirit is the last in the list; the DB index picks its text.
                    if (type == ActionType.ADD_SPIRIT)
                    {
                        for (int i = 0; i < playerState.powers.Count; ++i)
                        {
                            fadeInfo.fadingObjects.Add(spiritTextsManager.icons[playerState.powers[i].index].gameObject);
                        }
                        for (int i = 0; i < playerState.spirits.Count - 1; ++i)
                        {
                            fadeInfo.fadingObjects.Add(spiritTextsManager.texts[playerState.spirits[i].index].gameObject);
                        }
                        yield return StartCoroutine(fadeManager.Fade(fadeInfo));
                        fadeInfo.fadingObjects.Clear();
                        fadeInfo.fadingObjects.Add(spiritTextsManager.texts[playerState.spirits[playerState.spirits.Count - 1].index].gameObject);
                        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.FADING);
                        yield return StartCoroutine(fadeManager.Fade(fadeInfo));
                    }
                    else if (type == ActionType.ADD_POWER)
                    {
                        for (int i = 0; i < playerState.spirits.Count; ++i)
                        {
                            fadeInfo.fadingObjects.Add(spiritTextsManager.texts[playerState.spirits[i].index].gameObject);
                        }
                        for (int i = 0; i < playerState.powers.Count - 1; ++i)
                        {
                            fadeInfo.fadingObjects.Add(spiritTextsManager.icons[playerState.powers[i].index].gameObject);
                        }
                        yield return StartCoroutine(fadeManager.Fade(fadeInfo));
                        fadeInfo.fadingObjects.Clear();
                        fadeInfo.fadingObjects.Add(spiritTextsManager.icons[playerState.powers[playerState.powers.Count - 1].index].gameObject);
                        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.FADING);
                        yield return StartCoroutine(fadeManager.Fade(fadeInfo));
                    }
                    yield return new WaitForSeconds(0.25f);
                }
                break;
        }
    }
    /// <summary>
    /// Fades in the full contents of currentPage after HidePage faded out the old one, without
    /// singling out new entries. When coming back from options it also restores the right-page
    /// frame, the saved tab buttons and the current-location marker.
    /// </summary>
    IEnumerator SwitchPage(bool showUpdateIcon = true, bool showVisionIcon = true, bool restoreRightPage = false)
    {
        FadeInfo fadeInfo = new FadeInfo(true, 0.5f, true);
        PlayerState playerState = FindObjectOfType<PlayerState>();
        LocalizableTexts localizableTexts = FindObjectOfType<LocalizableTextsManager>().GetLocalizableTexts();
        if (restoreRightPage)
        {
            fadeInfo.fadingObjects.Add(pageRight.frames[currentMapIndex == 4 ? 1 : 0]);
            fadeInfo.fadingObjects.Add(pageRight.frameBackground);
            fadeInfo.fadingObjects.AddRange(pageRight.topButtonSlots);
            fadeInfo.fadingObjects.AddRange(pageRight.topButtonIcons);
            fadeInfo.fadingObjects.AddRange(pageRight.pageButtonSlots);
            fadeInfo.fadingObjects.AddRange(pageButtonIconsToRestore);
            if (maps[currentMapIndex].currentLocationIndex != -1)
            {
                fadeInfo.fadingObjects.Add(maps[currentMapIndex].currentLocationIcon);
            }
        }
        switch (currentPage)
        {
            case PageType.MAPS:
                {
                    pageRight.pageTitle.GetComponent<TextMeshProUGUI>().text = localizableTexts.titles[0];
                    pageRight.pageTitle.GetComponent<TextMeshProUGUI>().font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.TITLE);
                    fadeInfo.fadingObjects.Add(pageRight.pageTitle);
                    DB db = FindObjectOfType<DB>();
                    maps[currentMapIndex].Init(db.maps[currentMapIndex].name);
                    // The maps tab always reopens at minimum zoom.
                    maps[currentMapIndex].background.GetComponent<Zoomable>().SetMinZoom();
                    fadeInfo.fadingObjects.Add(maps[currentMapIndex].scrollLeftSide.gameObject);
                    fadeInfo.fadingObjects.Add(maps[currentMapIndex].scrollMiddle.gameObject);
                    fadeInfo.fadingObjects.Add(maps[currentMapIndex].scrollRightSide.gameObject);
                    fadeInfo.fadingObjects.Add(maps[currentMapIndex].scrollText.gameObject);
                    if (maps[currentMapIndex].background.GetComponent<Image>().sprite != null)
                    {
                        fadeInfo.fadingObjects.Add(maps[currentMapIndex].background);
                    }
                    // Arrows appear only when the map is not disabled, which ShowHiddenParagraph
                    // uses to keep them off while showing another map.
                    if (!maps[currentMapIndex].IsDisabled())
                    {
                        FadeMapSelectors(fadeInfo);
                    }
                    if (maps[currentMapIndex].currentLocationIndex != -1)
                    {
                        fadeInfo.fadingObjects.Add(maps[currentMapIndex].currentLocationIcon);
                        // Map 4 is re-centred on its current location whenever the maps tab opens.
                        if (currentMapIndex == 4)
                        {
                            Map labyrinth = maps[currentMapIndex];
                            Vector3 distance = labyrinth.background.transform.parent.position - labyrinth.backgrounds[labyrinth.currentLocationIndex].transform.position;
                            distance = new Vector3(1920 * distance.x / Screen.width, 1080 * distance.y / Screen.height);
                            RectTransform backgroundRectTransform = labyrinth.background.GetComponent<RectTransform>();
                            backgroundRectTransform.localPosition += distance;
                        }
                    }
                    for (int i = 0; i < maps[currentMapIndex].mapLocations.Length; ++i)
                    {
                        if (maps[currentMapIndex].mapLocations[i].visible)
                        {
                            fadeInfo.fadingObjects.Add(maps[currentMapIndex].highlights[i]);
                            fadeInfo.fadingObjects.Add(maps[currentMapIndex].backgrounds[i]);
                        }
                        if (maps[currentMapIndex].mapLocations[i].roomVisible)
                        {
                            if (maps[currentMapIndex].mapLocations[i].rooms.Count > 0)
                            {
                                for (int j = 0; j < maps[currentMapIndex].mapLocations[i].rooms.Count; ++j)
                                {
                                    fadeInfo.fadingObjects.Add(maps[currentMapIndex].mapLocations[i].rooms[j]);
                                }
                            }
                        }
                    }
                    // The flags passed by ShowHiddenParagraph can suppress one kind of icon here,
                    // so it can be faded in separately afterwards.
                    if (updatedParagraphs.Count > 0 && showUpdateIcon)
                    {
                        List<int> locations = GetUpdatedLocationsOnMap(currentMapIndex);
                        if (locations.Count > 0)
                        {
                            for (int i = 0; i < locations.Count; ++i)
                            {
                                fadeInfo.fadingObjects.Add(maps[currentMapIndex].UpdateIcon(locations[i]));
                            }
                        }
                    }
                    if (visionParagraphs.Count > 0 && showVisionIcon)
                    {
                        if (IsVisionParagraphOnMap(currentMapIndex))
                        {
                            fadeInfo.fadingObjects.Add(maps[currentMapIndex].visionIcon);
                        }
                    }
                    yield return StartCoroutine(fadeManager.Fade(fadeInfo));
                }
                break;
            case PageType.ITEMS:
                {
                    pageRight.pageTitle.GetComponent<TextMeshProUGUI>().text = localizableTexts.titles[1];
                    pageRight.pageTitle.GetComponent<TextMeshProUGUI>().font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.TITLE);
                    fadeInfo.fadingObjects.Add(pageRight.pageTitle);
                    fadeInfo.fadingObjects.AddRange(itemIconsManager.GetSlots());
                    fadeInfo.fadingObjects.AddRange(itemIconsManager.GetOrnaments());
                    itemIconsManager.Refresh();
                    for (int i = 0; i < playerState.items.Count; ++i)
                    {
                        fadeInfo.fadingObjects.Add(itemIconsManager.GetIcons()[i].gameObject);
                    }
                    yield return StartCoroutine(fadeManager.Fade(fadeInfo));
                }
                break;
            // Icons sitting in the blends are skipped, and the tab button fades in if it is
            // missing.
            case PageType.INGREDIENTS:
                {
                    pageRight.pageTitle.GetComponent<TextMeshProUGUI>().text = localizableTexts.titles[2];
                    fadeInfo.fadingObjects.Add(pageRight.pageTitle);
                    fadeInfo.fadingObjects.AddRange(ingredientIconsManager.slots);
                    fadeInfo.fadingObjects.AddRange(ingredientIconsManager.ornaments);
                    fadeInfo.fadingObjects.Add(ingredientIconsManager.divider);
                    if (!pageRight.pageButtonIcons[2].activeSelf)
                    {
                        fadeInfo.fadingObjects.Add(pageRight.pageButtonIcons[2]);
                    }
                    ingredientIconsManager.Refresh();
                    for (int i = 0; i < playerState.ingredients.Count; ++i)
                    {
                        if (!pageLeft.blends.GetComponent<BlendsManager>().IsIngredientIconInBlends(ingredientIconsManager.ingredientIcons[i]))
                        {
                            fadeInfo.fadingObjects.Add(ingredientIconsManager.ingredientIcons[i].gameObject);
                        }
                    }
                    for (int i = 0; i < playerState.occultPowers.Count; ++i)
                    {
                        if (!pageLeft.blends.GetComponent<BlendsManager>().IsIngredientIconInBlends(ingredientIconsManager.occultPowerIcons[i]))
                        {
                            fadeInfo.fadingObjects.Add(ingredientIconsManager.occultPowerIcons[i].gameObject);
                        }
                    }
                    yield return StartCoroutine(fadeManager.Fade(fadeInfo));
                }
                break;
            case PageType.NOTES:
                {
                    pageRight.pageTitle.GetComponent<TextMeshProUGUI>().text = localizableTexts.titles[3];
                    pageRight.pageTitle.GetComponent<TextMeshProUGUI>().font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.TITLE);
                    fadeInfo.fadingObjects.Add(pageRight.pageTitle);
                    noteTextsManager.Refresh(false);
                    fadeInfo.fadingObjects.AddRange(noteTextsManager.GetDividers());
                    for (int i = 0; i < playerState.notes.Count; ++i)
                    {
                        fadeInfo.fadingObjects.Add(noteTextsManager.GetTexts()[i].gameObject);
                    }
                    yield return StartCoroutine(fadeManager.Fade(fadeInfo));
                }
                break;
            case PageType.SPIRITS:
                {
                    pageRight.pageTitle.GetComponent<TextMeshProUGUI>().text = localizableTexts.titles[4];
                    fadeInfo.fadingObjects.Add(pageRight.pageTitle);
                    spiritTextsManager.Refresh();
                    fadeInfo.fadingObjects.AddRange(spiritTextsManager.dividers);
                    for (int i = 0; i < playerState.spirits.Count; ++i)
                    {
                        fadeInfo.fadingObjects.Add(spiritTextsManager.texts[playerState.spirits[i].index].gameObject);
                    }
                    for (int i = 0; i < playerState.powers.Count; ++i)
                    {
                        fadeInfo.fadingObjects.Add(spiritTextsManager.icons[playerState.powers[i].index].gameObject);
                    }
                    yield return StartCoroutine(fadeManager.Fade(fadeInfo));
                }
                break;
        }
    }
    public PageType CurrentPage()
    {
        return currentPage;
    }
    /// <summary>
    /// Centres the selector on the hovered choice. The offset is half the selector's height minus
    /// half a line: a selector of 60 and a line of 40 give +10 on the choice's y.
    /// </summary>
    public void ChoiceSelected(GameObject choice)
    {
        pageLeft.choiceSelector.SetActive(true);
        float offsetY = pageLeft.choiceSelector.GetComponent<RectTransform>().rect.height * 0.5f - choiceTextHeight * 0.5f;
        pageLeft.choiceSelector.GetComponent<RectTransform>().anchoredPosition = new Vector3(paragraphTextX, choice.GetComponent<RectTransform>().anchoredPosition.y + offsetY);
    }
    public void ChoiceUnselected(GameObject choice)
    {
        pageLeft.choiceSelector.SetActive(false);
    }
    /// <summary>
    /// The clicked choice is found by its displayed text, so two visible choices with the same
    /// title resolve to the first. Text that matches nothing falls back to choice 0.
    /// </summary>
    public void ChoiceClicked(GameObject choice)
    {
        List<Choice> visibleChoices = GetVisibleChoices();
        StartCoroutine(SetCurrentParagraph(visibleChoices[GetChoiceIndexByName(choice.GetComponent<TextMeshProUGUI>().text)].paragraphIndex));
    }
    int GetChoiceIndexByName(string name)
    {
        List<Choice> visibleChoices = GetVisibleChoices();
        for (int i = 0; i < visibleChoices.Count; ++i)
        {
            if (visibleChoices[i].name == name)
            {
                return i;
            }
        }
        return 0;
    }
    /// <summary>
    /// Position of the first action of the given type, or -1.
    /// </summary>
    int ActionIndex(ActionType actionType)
    {
        for (int i = 0; i < currentParagraph.actions.Count; ++i)
        {
            if (currentParagraph.actions[i].type == actionType)
            {
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// First action of the given type on the current paragraph, or null.
    /// </summary>
    Action GetAction(ActionType actionType)
    {
        for (int i = 0; i < currentParagraph.actions.Count; ++i)
        {
            if (currentParagraph.actions[i].type == actionType)
            {
                return currentParagraph.actions[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Applies the actions that take effect when a paragraph becomes current, before its text
    /// shows; the others wait for the button. With EXECUTE_DELAYED_ACTIONS present, queued actions
    /// are appended to this paragraph's list, so they also pass through the button, and the queue
    /// is emptied.
    /// </summary>
    void ExecuteActionsOnParagraphSet()
    {
        if (GetAction(ActionType.EXECUTE_DELAYED_ACTIONS) != null)
        {
            currentParagraph.actions.AddRange(delayedActions);
            delayedActions.Clear();
        }
        for (int i = 0; i < currentParagraph.actions.Count; ++i)
        {
            Action action = currentParagraph.actions[i];
            switch (action.type)
            {
                // Notes and moves take effect only when the button is pressed.
                case ActionType.ADD_NOTE: break;
                case ActionType.MOVE_TO_LOCATION: break;
                case ActionType.HIDE_PARAGRAPH:
                    {
                        for (int j = 0; j < action.arguments.Count; ++j)
                        {
                            paragraphs[action.arguments[j]].hidden = true;
                        }
                    }
                    break;
                // Conditions come before -1 and all have to be shown; at -1 every following
                // paragraph is hidden. [12, -1, 40, 41] with 12 shown hides 40 and 41.
                case ActionType.HIDE_PARAGRAPH_IF:
                    {
                        bool startStoring = true;
                        for (int j = 0; j < action.arguments.Count; ++j)
                        {
                            if (action.arguments[j] != -1)
                            {
                                if (!paragraphs[action.arguments[j]].shown)
                                {
                                    startStoring = false;
                                    break;
                                }
                            } 
                            else
                            {
                                for (int k = j + 1; k < action.arguments.Count; ++k)
                                {
                                    paragraphs[action.arguments[k]].hidden = true;
                                }
                            }
                        }
                        if (!startStoring)
                        {
                            break;
                        }
                    }
                    break;
                // After reducing the _IF form, argument 0 becomes visible now if it is the only
                // argument or if argument 1 has not been shown yet. Otherwise it waits for the
                // button press, which also records the update marker.
                case ActionType.SHOW_HIDDEN_PARAGRAPH:
                case ActionType.SHOW_HIDDEN_PARAGRAPH_IF:
                    {
                        bool startStoring = true;
                        Action newAction = new Action(action.type);
                        newAction.arguments.AddRange(action.arguments);
                        if (action.type == ActionType.SHOW_HIDDEN_PARAGRAPH_IF)
                        {
                            for (int j = 0; j < action.arguments.Count; ++j)
                            {
                                if (action.arguments[j] != -1)
                                {
                                    if (!paragraphs[action.arguments[j]].shown)
                                    {
                                        startStoring = false;
                                        break;
                                    }
                                }
                                else
                                {
                                    newAction.type = ActionType.SHOW_HIDDEN_PARAGRAPH;
                                    newAction.arguments.RemoveRange(0, j + 1);
                                    break;
                                }
                            }
                            if (!startStoring)
                            {
                                break;
                            }
                        }
                        if (newAction.arguments.Count == 1)
                        {
                            paragraphs[newAction.arguments[0]].hidden = false;
                        }
                        else
                        {
                            if (!paragraphs[newAction.arguments[1]].shown)
                            {
                                paragraphs[newAction.arguments[0]].hidden = false;
                            }
                        }
                    }
                    break;
                case ActionType.CHANGE_MAP_LOCATION:
                    {
                        ChangeMapLocation(action);
                    }
                    break;
                // A location already visible becomes current and selectable at once. continue
                // skips invisible ones, which AddMapLocation shows after the press.
                case ActionType.SHOW_LOCATIONS:
                    {
                        if (!maps[currentMapIndex].mapLocations[action.arguments[0]].visible)
                        {
                            continue;
                        }
                        maps[currentMapIndex].SetCurrentLocation(action.arguments[0], true);
                        maps[currentMapIndex].SetLocationSelectable(action.arguments[0]);
                    }
                    break;
                // The unknown flag is cleared on entry; the reveal animation waits for the press.
                case ActionType.REVEAL_LOCATION:
                    {
                        maps[currentMapIndex].mapLocations[action.arguments[0]].unknown = false;
                    } break;
            }
        }
    }
    /// <summary>
    /// Moves to another paragraph. It marks the one being left as shown, switches currentParagraph,
    /// runs its immediate actions, starts the transition from the current page to page 0 without
    /// waiting, and resets the page index. It then clears the markers this paragraph triggers.
    /// Entering paragraph 1 also replaces the title screen's right page with the game's.
    /// </summary>
    public IEnumerator SetCurrentParagraph(int currentParagraphIndex)
    {
        // The paragraph being left counts as shown here even if its last page was not reached.
        currentParagraph.shown = true;
        currentParagraph = paragraphs[currentParagraphIndex];
        ExecuteActionsOnParagraphSet();
        // HideParagraph receives the old page index before the reset on the next line.
        StartCoroutine(HideParagraph(paragraphTextIndex, 0));
        paragraphTextIndex = 0;
        if (updatedParagraphs.Count > 0)
        {
            RemoveUpdatedParagraphs(currentParagraphIndex);
        }
        if (visionParagraphs.Count > 0)
        {
            RemoveVisionParagraphs(currentParagraphIndex);
        }
        // Paragraph 1 is where the right page first appears: the title screen's right page fades
        // out and the game's fades in.
        if (currentParagraph.index == 1)
        {
            yield return StartCoroutine(FindObjectOfType<TitleScreen>().HideRightPage());
            FadeInfo fadeInfo = new FadeInfo(true, 0.25f, true);
            ShowRightPageAtStart(fadeInfo);
            StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
        }
    }
    /// <summary>
    /// First map with a current location, or -1.
    /// </summary>
    int CurrentLocationMapIndex()
    {
        for (int i = 0; i < maps.Length; ++i)
        {
            if (maps[i].currentLocationIndex != -1)
            {
                return i;
            }
        }
        return -1;
    }
    int CurrentLocationIndex()
    {
        return maps[currentMapIndex].currentLocationIndex;
    }
    /// <summary>
    /// First map whose IsLocationOnMap accepts the paragraph, or -1.
    /// </summary>
    int GetMapByLocation(int paragraphIndex)
    {
        for (int i = 0; i < maps.Length; ++i)
        {
            if (maps[i].IsLocationOnMap(paragraphIndex))
            {
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// Location on mapIndex that holds the paragraph, or -1.
    /// </summary>
    int GetLocationIndex(int mapIndex, int paragraphIndex)
    {
        for (int i = 0; i < maps[mapIndex].mapLocations.Length; ++i)
        {
            if (maps[mapIndex].mapLocations[i].paragraphIndex == paragraphIndex)
            {
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// Entry point when a map location is clicked. If the paragraph is on a different map from the
    /// one holding the current location, that location is unset and currentMapIndex follows. Unlike
    /// SetCurrentParagraph, the transition is awaited before the page index is reset and the
    /// markers removed.
    /// </summary>
    public IEnumerator ShowParagraphSelectedByMap(int paragraphIndex)
    {
        if (CurrentLocationMapIndex() != -1)
        {
            if (GetMapByLocation(paragraphIndex) != CurrentLocationMapIndex())
            {
                maps[CurrentLocationMapIndex()].UnsetCurrentLocation();
                currentMapIndex = GetMapByLocation(paragraphIndex);
            }
        }
        // The paragraph being left counts as shown only if its last page was reached.
        if (paragraphTextIndex == currentParagraph.pages.Count - 1)
        {
            currentParagraph.shown = true;
        }
        currentParagraph = paragraphs[paragraphIndex];
        ExecuteActionsOnParagraphSet();
        yield return StartCoroutine(HideParagraph(paragraphTextIndex, 0));
        paragraphTextIndex = 0;
        if (updatedParagraphs.Count > 0)
        {
            RemoveUpdatedParagraphs(currentParagraph.index);
        }
        if (visionParagraphs.Count > 0)
        {
            RemoveVisionParagraphs(currentParagraph.index);
        }
    }
    /// <summary>
    /// Casts the int to SfxsPlayer.AudioClipId, so the ids follow that enum's numbering.
    /// </summary>
    public void PlaySfx(int id)
    {
        FindObjectOfType<SfxsPlayer>().Play((SfxsPlayer.AudioClipId)id);
    }
}
