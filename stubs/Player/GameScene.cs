// Stand-in for the part of the engine's scene that is not written: the game screen, its pages, the
// right page's managers, the puzzles and the help, added to the start-up's Scene.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Scene;

/// <summary>
/// Adds to the player's scene the objects the game screen reaches (standing in for the part of the
/// engine's scene that is not written), wired as GameScreen and its pages expect.
/// </summary>
public class GameScene
{
    public Scene scene;
    public GameScreen gameScreen;
    public GameScreenPageLeft pageLeft;
    public GameScreenPageRight pageRight;
    public PlayerState playerState;
    public TutorialManager tutorialManager;
    public HelpManager helpManager;
    public ItemIconsManager itemIconsManager;
    public IngredientIconsManager ingredientIconsManager;
    public NoteTextsManager noteTextsManager;
    public SpiritTextsManager spiritTextsManager;
    public BlendsManager blendsManager;
    public Clock clock;
    public EvocationPlanetManager evocationPlanet;
    public EvocationTowerManager evocationTower;
    public EvocationNameManager evocationName;
    public EvocationSealManager evocationSeal;
    public Map[] maps;

    public static GameScene Build()
    {
        GameScene game = new GameScene();
        Scene scene = game.scene = Scene.Build();
        GameObject screen = scene.gameScreen;
        GameObject managers = Node("Game Managers", scene.root);
        game.playerState = managers.AddComponent<PlayerState>();
        managers.AddComponent<DB>();
        managers.AddComponent<ScoreManager>();
        game.tutorialManager = managers.AddComponent<TutorialManager>();

        game.gameScreen = screen.AddComponent<GameScreen>();
        game.gameScreen.dropCapManager = screen.AddComponent<DropCapManager>();
        game.gameScreen.fadeManager = scene.root.GetComponentInChildren<FadeManager>(true);
        game.gameScreen.inputManager = scene.inputManager;
        game.gameScreen.paragraphHighlight = Picture("Paragraph Highlight", screen, false, 480, 540).gameObject;
        Picture("Over Paragraph", game.gameScreen.paragraphHighlight, false);
        game.gameScreen.blendHighlight = Picture("Blend Highlight", screen, false, 480, 540).gameObject;
        game.gameScreen.towersHighlight = Picture("Towers Highlight", screen, false, 480, 540).gameObject;

        BuildLeftPage(game, screen);
        BuildRightPage(game, screen);
        game.gameScreen.itemIconsManager = game.itemIconsManager;
        game.gameScreen.ingredientIconsManager = game.ingredientIconsManager;
        game.gameScreen.noteTextsManager = game.noteTextsManager;
        game.gameScreen.spiritTextsManager = game.spiritTextsManager;
        game.gameScreen.pageLeft = game.pageLeft;
        game.gameScreen.pageRight = game.pageRight;

        game.helpManager = Add<HelpManager>("Help", screen);
        game.helpManager.popup = Picture("Help Popup", game.helpManager.gameObject, false, 960, 540).gameObject;
        game.helpManager.background = Picture("Help Background", game.helpManager.gameObject, false, 960, 540).gameObject;
        game.helpManager.title = Text("Help Title", game.helpManager.popup, true, 0, 150);
        game.helpManager.description = Text("Help Text", game.helpManager.popup, true, 0, 0);
        game.helpManager.left = Button("Intuition", game.helpManager.popup, game.helpManager.gameObject, "LeftClicked", true, -100, -150).gameObject;
        game.helpManager.right = Button("Revelation", game.helpManager.popup, game.helpManager.gameObject, "RightClicked", true, 100, -150).gameObject;
        game.helpManager.close = Button("Close", game.helpManager.popup, game.helpManager.gameObject, "Close", true, 250, 150).gameObject;
        game.pageRight.topButtonIcons[0].GetComponent<Icon>().target = game.helpManager.gameObject;
        scene.inputManager.backgrounds.Add(game.helpManager.background);
        return game;
    }

    public void Start()
    {
        scene.Start();
    }

    static GameObject Tooltip(string name, GameObject parent)
    {
        GameObject toolTip = Node(name, parent, false);
        Picture("Left", toolTip);
        Text("Text", Picture("Middle", toolTip).gameObject);
        Picture("Right", toolTip);
        return toolTip;
    }

    static GameObject Prompts(string name, GameObject parent)
    {
        GameObject prompts = Node(name, parent, false);
        Text("Drag", prompts);
        Text("Look", prompts);
        return prompts;
    }

    static void BuildLeftPage(GameScene game, GameObject screen)
    {
        GameObject screenObject = game.gameScreen.gameObject;
        GameScreenPageLeft left = game.pageLeft = Add<GameScreenPageLeft>("Game Left Page", screen, true, 480, 540);
        GameObject page = left.gameObject;
        left.dropCap = Picture("Drop Cap", page, false, -300, 300).gameObject;
        left.dropCapTextTop = Text("Drop Cap Text Top", page, false, 50, 300).gameObject;
        left.dropCapTextBottom = Text("Drop Cap Text Bottom", page, false, 0, -200).gameObject;
        left.paragraphText = Text("Paragraph Text", page, false, 0, -100).gameObject;
        left.specialText = Text("Special Text", page, false).gameObject;
        left.inscriptionText = Text("Inscription Text", page, false, 0, -150).gameObject;
        left.planetsTable = PlanetsTable(page);
        left.filler = Picture("Filler", page, false).gameObject;
        left.fillerSprites = Many(3, i => new Sprite { name = "Filler " + i });
        GameObject frame = Picture("Illustration Frame", page, false).gameObject;
        left.illustration = Picture("Illustration", frame, false).gameObject;
        left.illustrationSprites = Many(15, i => new Sprite { name = "Illustration " + i });
        left.circle = Picture("Circle", page, false, 0, -200).gameObject;
        Text("Circle Caption", left.circle);
        left.table = Picture("Table", page, false, 0, -200).gameObject;
        Text("Table Caption", left.table);
        for (int language = 0; language < 4; language++)
        {
            GameObject table = Node("Table " + language, left.table);
            for (int column = 0; column < 2; column++)
            {
                GameObject cells = Node("Column " + column, table);
                for (int row = 0; row < 3; row++)
                {
                    Text("Cell " + row, cells);
                }
            }
        }
        left.map = Picture("Map", page, false, 0, -200).gameObject;
        Text("Map Caption", left.map);

        left.pageButton = Node("Page Button", page, true, 0, -300);
        left.uiItems.Add(Button("Icon", left.pageButton, screenObject, "PageButtonPressed", false).gameObject);
        Picture("DisabledIcon", left.pageButton, false);
        Picture("Slot", left.pageButton, false);
        for (int i = 0; i < 8; i++)
        {
            TextItem choice = Item("Choice " + i, page, screenObject, "Choice", false);
            left.choicesTexts.Add(choice.gameObject);
            left.uiItems.Add(choice.gameObject);
        }
        left.choiceSelector = Picture("Choice Selector", page, false).gameObject;
        left.choiceSelector.GetComponent<RectTransform>().sizeDelta = new Vector2(20, 20);
        left.updateIcons = Many(2, i => Picture("Update Icon " + i, page, false).gameObject);
        left.visionIcon = Picture("Vision Icon", page, false).gameObject;
        left.pageOrnaments = Many(2, i => Picture("Ornament " + i, page, false).gameObject);
        left.pageSelectorLeft = Button("Previous Page", page, screenObject, "ShowPreviousParagraph", false, -300, -450).gameObject;
        left.pageSelectorRight = Button("Next Page", page, screenObject, "ShowNextParagraph", false, 300, -450).gameObject;
        left.uiItems.Add(left.pageSelectorLeft);
        left.uiItems.Add(left.pageSelectorRight);

        left.blends = Picture("Blends", page, false).gameObject;
        BuildBlends(game, left.blends, screenObject);
        left.clock = Picture("Clock", page, false).gameObject;
        BuildClock(game, left.clock);
        left.evocationPlanet = Picture("Evocation Planet", page, false).gameObject;
        BuildEvocationPlanet(game, left.evocationPlanet);
        left.evocationTower = Picture("Evocation Tower", page, false).gameObject;
        BuildEvocationTower(game, left.evocationTower);
        left.evocationName = Picture("Evocation Name", page, false).gameObject;
        BuildEvocationName(game, left.evocationName);
        left.evocationSeal = Picture("Evocation Seal", page, false).gameObject;
        BuildEvocationSeal(game, left.evocationSeal);
    }

    /// <summary>
    /// Seven planets in one group that sends "SelectPlanet"; planet 5 opens paragraph 161.
    /// </summary>
    static void BuildEvocationPlanet(GameScene game, GameObject root)
    {
        EvocationPlanetManager manager = game.evocationPlanet = root.AddComponent<EvocationPlanetManager>();
        ButtonsGroup group = root.AddComponent<ButtonsGroup>();
        group.selectionTarget = root;
        group.methodName = "SelectPlanet";
        manager.toolTip = Tooltip("Planet Tooltip", root);
        manager.title = Text("Planet Title", root, true, 0, 400);
        manager.okButton = Button("Planet OK", root, root, "OkSelected", false, 0, -350).gameObject;
        manager.planets = Many(7, i =>
        {
            PageButton planet = Picture("Planet " + i, root, true, -300 + 100 * i, 0).gameObject.AddComponent<PageButton>();
            planet.icon = new Sprite();
            planet.selectedIcon = new Sprite();
            planet.buttonsGroup = group;
            return planet.gameObject;
        });
        manager.uiItems.AddRange(manager.planets);
        manager.uiItems.Add(manager.okButton);
        manager.paragraphToUnlock = 161;
    }

    /// <summary>
    /// Eight towers, 1 and 5 without spirits; each other tower holds one slot per rank (crown
    /// sprite, planet child), and its outline as the last child, which is not a slot.
    /// </summary>
    static void BuildEvocationTower(GameScene game, GameObject root)
    {
        EvocationTowerManager manager = game.evocationTower = root.AddComponent<EvocationTowerManager>();
        manager.toolTip = Tooltip("Tower Tooltip", root);
        manager.title = Text("Tower Title", root, true, 0, 400);
        manager.okButton = Button("Tower OK", root, root, "OkSelected", false, 100, -350).gameObject;
        manager.resetButton = Button("Tower Reset", root, root, "ClickReset", false, -100, -350).gameObject;
        manager.planets = Many(6, i => new Sprite { name = "Planet " + i });
        manager.selectedPlanets = Many(6, i => new Sprite { name = "Selected Planet " + i });
        manager.crowns = Many(4, i => new Sprite { name = "Crown " + i });
        manager.offsets = new float[] { 10, 8, 6, 6 };
        manager.towers = Many(8, i =>
        {
            GameObject tower = Picture("Tower " + i, root, true, -350 + 100 * i, 100).gameObject;
            if (i != 1 && i != 5)
            {
                for (int rank = 0; rank < 4; rank++)
                {
                    Image slot = Picture("Rank " + rank, tower, false);
                    slot.sprite = manager.crowns[rank];
                    Picture("Planet", slot.gameObject, false);
                    manager.uiItems.Add(slot.gameObject);
                }
            }
            return tower;
        });
        manager.outlines = Many(8, i => Picture("Tower Outline " + i, manager.towers[i], false).gameObject);
        manager.kings = new[] { 0, -1, 1, 2, 3, -1, 4, 5 };
        manager.marquis = new[] { 5, -1, 4, 3, 2, -1, 1, 0 };
        manager.princes = new[] { 1, -1, 0, 3, 2, -1, 5, 4 };
        manager.dukes = new[] { 2, -1, 3, 0, 1, -1, 4, 5 };
        manager.spiritToPlace = Picture("Spirit To Place", root, false, 0, -200).gameObject;
        Icon token = Button("Token", manager.spiritToPlace, null, "", false);
        token.gameObject.AddComponent<DraggableSpirit>();
        manager.uiItems.Add(token.gameObject);
        manager.uiItems.Add(manager.okButton);
        manager.uiItems.Add(manager.resetButton);
        manager.maraxParagraphToUnlock = 163;
        manager.buerParagraphToUnlock = 165;
    }

    /// <summary>
    /// A Latin keyboard of 26 keys (A..Z) sending "KeyPressed", with Cancel and OK.
    /// </summary>
    static void BuildEvocationName(GameScene game, GameObject root)
    {
        EvocationNameManager manager = game.evocationName = root.AddComponent<EvocationNameManager>();
        manager.spiritName = Text("Spirit Name", root, false, 0, 300);
        manager.outline = Picture("Key Outline", root, false).gameObject;
        manager.okButton = Button("Name OK", root, root, "OkSelected", false, 100, -350).gameObject;
        manager.cancelButton = Button("Name Cancel", root, root, "CancelSelected", false, -100, -350).gameObject;
        manager.latin = Node("Latin", root);
        for (int i = 0; i < 26; i++)
        {
            TextItem key = Forwarding(Picture("Key " + (char)('A' + i), manager.latin, true, -300 + 60 * (i % 10), 100 - 60 * (i / 10)).gameObject, root, "Key");
            key.clickMethodName = "KeyPressed";
            Text("Glyph", key.gameObject).text = ((char)('A' + i)).ToString();
            manager.uiItems.Add(key.gameObject);
        }
        manager.uiItems.Add(manager.okButton);
        manager.uiItems.Add(manager.cancelButton);
        manager.simplifiedChinese = Node("Simplified Chinese", root, false);
        manager.traditionalChinese = Node("Traditional Chinese", root, false);
        manager.cyrillic = Node("Cyrillic", root, false);
        manager.paragraphToUnlock = 167;
    }

    /// <summary>
    /// A 3x3 grid of nodes (child 0 the pressed sign, child 1 the border) sending "NodeClicked", the
    /// 20 segments between them, and the Latin pattern 0, 1, 2, 5, 4.
    /// </summary>
    static void BuildEvocationSeal(GameScene game, GameObject root)
    {
        EvocationSealManager manager = game.evocationSeal = root.AddComponent<EvocationSealManager>();
        manager.title = Text("Seal Title", root, true, 0, 400);
        manager.okButton = Button("Seal OK", root, root, "OkSelected", false, 100, -350).gameObject;
        manager.resetButton = Button("Seal Reset", root, root, "ResetSelected", false, -100, -350).gameObject;
        manager.nodes = Many(9, i =>
        {
            GameObject node = Forwarding(Picture("Node " + i, root, true, -150 + 150 * (i % 3), 150 - 150 * (i / 3)).gameObject, root, "Node").gameObject;
            Picture("Pressed", node, false);
            Picture("Border", node, false);
            manager.uiItems.Add(node);
            return node;
        });
        manager.uiItems.Add(manager.okButton);
        manager.uiItems.Add(manager.resetButton);
        manager.segments = Many(20, i => Picture("Segment " + i, root, false).gameObject);
        manager.iposSealNodesLatin.AddRange(new[] { 0, 1, 2, 5, 4 });
        manager.iposSealNodesChinese.AddRange(new[] { 0, 3, 6, 7, 4 });
        manager.paragraphToUnlock = 169;
    }

    /// <summary>
    /// The mortar: slot 0 takes the occult power, slots 1 and 2 the ingredients.
    /// </summary>
    static void BuildBlends(GameScene game, GameObject blends, GameObject screenObject)
    {
        BlendsManager manager = game.blendsManager = blends.AddComponent<BlendsManager>();
        manager.slots = Many(3, i => Picture("Blend Slot " + i, blends, false, -150 + 150 * i, 0).gameObject);
        manager.outlines = Many(3, i => Picture("Blend Outline " + i, manager.slots[i], false).gameObject);
        manager.ghosts = Many(3, i => Picture("Blend Ghost " + i, manager.slots[i], false).gameObject);
        manager.okButton = Button("Blend OK", blends, blends, "CreateBlend", false, 100, -250).gameObject;
        manager.resetButton = Button("Blend Reset", blends, blends, "ResetIngredients", false, -100, -250).gameObject;
        manager.filler = Picture("Blend Filler", blends, false, 0, 200).gameObject;
        manager.title = Text("Blend Title", blends, false, 0, 400).gameObject;
        manager.uiItems.Add(manager.okButton);
        manager.uiItems.Add(manager.resetButton);
        manager.blends = new[] { new Blend { occultPower = 1, ingredients = new[] { 2, 3 }, paragraphToUnlock = 56 } };
    }

    /// <summary>
    /// Three planets, each turned by the Hand on its child, with the labels of planets 0, 1 and 5.
    /// </summary>
    static void BuildClock(GameScene game, GameObject clockObject)
    {
        Clock clock = game.clock = clockObject.AddComponent<Clock>();
        clockObject.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 600);
        GameObject Planet(string name, float angle)
        {
            GameObject planet = Node(name, clockObject);
            planet.transform.localEulerAngles = new Vector3(0, 0, angle);
            Hand hand = Picture(name + " Hand", planet, true, 0, 150).gameObject.AddComponent<Hand>();
            hand.clock = clockObject.GetComponent<RectTransform>();
            hand.selected = new Sprite();
            hand.unselected = new Sprite();
            return planet;
        }
        clock.sun = Planet("Sun", 10);
        clock.moon = Planet("Moon", -80);
        clock.venus = Planet("Venus", 70);
        clock.paragraphToUnlock = 58;
        clock.sunIcon = Text("Sun Label", clockObject, true, -200, -300);
        clock.moonIcon = Text("Moon Label", clockObject, true, 0, -300);
        clock.venusIcon = Text("Venus Label", clockObject, true, 200, -300);
    }

    static GameObject PlanetsTable(GameObject parent)
    {
        GameObject table = Picture("Planets Table", parent, false).gameObject;
        for (int i = 0; i < 32; i++)
        {
            Text("Cell " + i, table, false);
        }
        return table;
    }

    static void BuildRightPage(GameScene game, GameObject screen)
    {
        GameObject screenObject = game.gameScreen.gameObject;
        GameScreenPageRight right = game.pageRight = Add<GameScreenPageRight>("Game Right Page", screen, false, 1440, 540);
        GameObject page = right.gameObject;
        right.frames = Many(2, i => Picture("Frame " + i, page, false).gameObject);
        right.frameBackground = Picture("Frame Background", page, false).gameObject;
        right.pageTitle = Text("Page Title", page, false, 0, 450).gameObject;
        right.mapSelectorLeft = Button("Previous Map", page, screenObject, "ShowPreviousMap", false, -350, 450).gameObject;
        right.mapSelectorRight = Button("Next Map", page, screenObject, "ShowNextMap", false, 350, 450).gameObject;
        right.topButtonSlots.AddRange(Many(2, i => Picture("Top Slot " + i, page, false, 300 + 100 * i, 500).gameObject));
        right.topButtonIcons.Add(Button("Help", page, null, "ShowHelp", false, 300, 500).gameObject);
        right.topButtonIcons.Add(Button("Options", page, screenObject, "ShowOptions", false, 400, 500).gameObject);
        right.uiItems.Add(right.mapSelectorLeft);
        right.uiItems.Add(right.mapSelectorRight);
        right.uiItems.AddRange(right.topButtonIcons);
        ButtonsGroup tabs = page.AddComponent<ButtonsGroup>();
        tabs.selectionTarget = screenObject;
        tabs.methodName = "PageButtonSelected";
        string[] names = { "Maps", "Items", "Ingredients", "Notes", "Spirits" };
        for (int i = 0; i < names.Length; i++)
        {
            right.pageButtonSlots.Add(Picture(names[i] + " Slot", page, false, -400 + 200 * i, -480).gameObject);
            PageButton tab = Picture(names[i], page, false, -400 + 200 * i, -480).gameObject.AddComponent<PageButton>();
            tab.icon = new Sprite();
            tab.selectedIcon = new Sprite();
            tab.buttonsGroup = tabs;
            tab.outline = Picture("Outline", tab.gameObject, false).gameObject;
            right.pageButtonIcons.Add(tab.gameObject);
            right.uiItems.Add(tab.gameObject);
        }
        right.unknownLocation = new Sprite { name = "Unknown Location" };
        right.unknownLocationSelected = new Sprite { name = "Unknown Location Selected" };

        game.maps = game.gameScreen.maps = Many(5, i => MapPage(i, page));
        BuildItems(game, screen);
        BuildIngredients(game, screen);
        BuildNotes(game, screen);
        BuildSpirits(game, screen);
    }

    /// <summary>
    /// A map with four locations: 0, 1 and 2 visible, 2 unknown, 3 not yet shown; location i leads to
    /// paragraph 30 + 10 * map + i.
    /// </summary>
    static Map MapPage(int index, GameObject page)
    {
        Map map = Add<Map>("Map " + index, page, false);
        map.gameObject.AddComponent<Image>();
        map.GetComponent<RectTransform>().sizeDelta = new Vector2(800, 800);
        GameObject view = Add<ScrollRect>("Map View", map.gameObject).gameObject;
        GameObject content = Node("Map Content", view);
        map.background = Picture("Map Background", content).gameObject;
        map.background.GetComponent<RectTransform>().sizeDelta = new Vector2(1600, 1600);
        map.background.transform.localScale = new Vector3(0.5f, 0.5f, 1);
        map.background.AddComponent<Zoomable>();
        map.titleScroll = Node("Title Scroll", map.gameObject, false, 0, 380);
        Picture("Scroll Left", map.titleScroll);
        Text("Scroll Text", Picture("Scroll Middle", map.titleScroll).gameObject);
        Picture("Scroll Right", map.titleScroll);
        map.currentLocationIcon = Picture("Current Location", map.background, false).gameObject;
        map.visionIcon = Picture("Vision Icon", map.background, false).gameObject;
        ButtonsGroup buttons = map.gameObject.AddComponent<ButtonsGroup>();
        buttons.selectionTarget = map.gameObject;
        buttons.methodName = "MapButtonClicked";
        map.mapLocations = Many(4, i => new MapLocation
        {
            visible = i < 3,
            unknown = i == 2,
            paragraphIndex = 30 + 10 * index + i,
            monkPosition = Node("Monk " + i, map.background, true, -300 + 200 * i, 100).transform,
            rooms = new List<GameObject>()
        });
        map.highlights = Many(4, i =>
        {
            MapButton button = Picture("Location " + i, map.background, true, -300 + 200 * i, 0).gameObject.AddComponent<MapButton>();
            button.icon = new Sprite { name = "Location " + i };
            button.selectedIcon = new Sprite { name = "Location Selected " + i };
            button.buttonsGroup = buttons;
            button.background = Picture("Location Background " + i, map.background, false, -300 + 200 * i, 0).gameObject;
            button.backgroundIcon = new Sprite();
            button.outlinedBackgroundIcon = new Sprite();
            return button.gameObject;
        });
        map.backgrounds = Many(4, i => map.highlights[i].GetComponent<MapButton>().background);
        map.updateIcons = Many(4, i => new UpdateIcon { locationIndex = i, updateIcon = Picture("Update Icon " + i, map.background, false, -300 + 200 * i, 50).gameObject });
        return map;
    }

    static Icon DraggableIcon<T>(string name, GameObject slot) where T : Component
    {
        Icon icon = Button(name, slot, null, "", false);
        icon.gameObject.AddComponent<T>();
        return icon;
    }

    static void BuildItems(GameScene game, GameObject page)
    {
        ItemIconsManager items = game.itemIconsManager = Add<ItemIconsManager>("Items", page, true, 1440, 540);
        GameObject root = items.gameObject;
        items.outline = Picture("Item Outline", root, false).gameObject;
        items.slots = Many(14, i => Picture("Item Slot " + i, root, false, -300 + 150 * (i % 5), 250 - 150 * (i / 5)).gameObject);
        items.icons = Many(14, i => DraggableIcon<DraggableItem>("Item " + i, items.slots[i]));
        items.labirinthSlots = Many(4, i => Picture("Labyrinth Slot " + i, root, false, -300 + 150 * i, 250).gameObject);
        items.labirinthIcons = Many(4, i => DraggableIcon<DraggableItem>("Labyrinth Item " + i, items.labirinthSlots[i]));
        items.ornaments = Many(2, i => Picture("Item Ornament " + i, root, false).gameObject);
        items.labirinthOrnaments = Many(2, i => Picture("Labyrinth Ornament " + i, root, false).gameObject);
        items.toolTip = Tooltip("Item Tooltip", root);
        items.mouseIcons = Prompts("Item Mouse Prompts", root);
        items.gamepadIcons = Prompts("Item Gamepad Prompts", root);
        foreach (Icon icon in items.icons)
        {
            icon.GetComponent<DraggableItem>().outline = items.outline;
        }
        items.uiItems.AddRange(items.icons.Concat(items.labirinthIcons).Select(i => i.gameObject));
    }

    static void BuildIngredients(GameScene game, GameObject page)
    {
        IngredientIconsManager ingredients = game.ingredientIconsManager = Add<IngredientIconsManager>("Ingredients", page, true, 1440, 540);
        GameObject root = ingredients.gameObject;
        ingredients.outline = Picture("Ingredient Outline", root, false).gameObject;
        ingredients.slots = Many(13, i => Picture("Ingredient Slot " + i, root, false, -300 + 150 * (i % 5), 250 - 150 * (i / 5)).gameObject);
        ingredients.ingredientIcons = Many(9, i => DraggableIcon<DraggableIngredient>("Ingredient " + i, ingredients.slots[i]));
        ingredients.occultPowerIcons = Many(4, i => DraggableIcon<DraggableIngredient>("Occult Power " + i, ingredients.slots[9 + i]));
        ingredients.ornaments = Many(2, i => Picture("Ingredient Ornament " + i, root, false).gameObject);
        ingredients.divider = Picture("Ingredient Divider", root, false).gameObject;
        ingredients.toolTip = Tooltip("Ingredient Tooltip", root);
        ingredients.mouseIcons = Prompts("Ingredient Mouse Prompts", root);
        ingredients.gamepadIcons = Prompts("Ingredient Gamepad Prompts", root);
        foreach (Icon icon in ingredients.ingredientIcons.Concat(ingredients.occultPowerIcons))
        {
            icon.GetComponent<DraggableIngredient>().outline = ingredients.outline;
            ingredients.uiItems.Add(icon.gameObject);
        }
    }

    /// <summary>
    /// A text that forwards to the notes' and spirits' managers as "SelectNoteText",
    /// "UnselectNoteText" and "ClickNoteText".
    /// </summary>
    static TextMeshProUGUI NoteItem(string name, GameObject root, float y)
    {
        TextItem item = Item(name, root, root, "", false, 0, y);
        item.selectMethodName = "SelectNoteText";
        item.unselectMethodName = "UnselectNoteText";
        item.clickMethodName = "ClickNoteText";
        return item.GetComponent<TextMeshProUGUI>();
    }

    static void BuildNotes(GameScene game, GameObject page)
    {
        NoteTextsManager notes = game.noteTextsManager = Add<NoteTextsManager>("Notes", page, true, 1440, 540);
        GameObject root = notes.gameObject;
        notes.texts = Many(17, i => NoteItem("Note " + i, root, 350 - 45 * i));
        notes.labirinthTexts = Many(4, i => NoteItem("Labyrinth Note " + i, root, 350 - 45 * i));
        notes.dividers = Many(17, i => Picture("Note Divider " + i, root, false).gameObject);
        notes.labirinthDividers = Many(4, i => Picture("Labyrinth Divider " + i, root, false).gameObject);
        notes.scrollView = Add<Slider>("Note Scroll View", root, false).gameObject;
        notes.description = Text("Note Description", notes.scrollView, false);
        notes.scrollBar = Picture("Note Scroll Bar", notes.scrollView, false).gameObject;
        Handle handle = Picture("Note Handle", Node("Handle Area", notes.scrollView), false).gameObject.AddComponent<Handle>();
        handle.icon = new Sprite();
        handle.selectedIcon = new Sprite();
        notes.handle = handle.gameObject;
        notes.specialText = Text("Note Special Text", root, false);
        notes.inscriptionText = Text("Note Inscription", root, false);
        notes.returnButton = Button("Note Return", root, root, "ClickReturn", false, 350, -400).gameObject;
        notes.planetsTable = PlanetsTable(root);
        notes.table = Picture("Note Table", root, false).gameObject;
        for (int i = 0; i < 4; i++)
        {
            Text("Footnote", Node("Footnote Line", Node("Footnotes " + i, notes.table)), false);
        }
        notes.map = Picture("Note Map", root, false).gameObject;
        notes.uiItems.AddRange(notes.texts.Concat(notes.labirinthTexts).Select(t => t.gameObject));
        notes.uiItems.Add(notes.handle);
        notes.uiItems.Add(notes.returnButton);
    }

    static void BuildSpirits(GameScene game, GameObject page)
    {
        SpiritTextsManager spirits = game.spiritTextsManager = Add<SpiritTextsManager>("Spirits", page, true, 1440, 540);
        GameObject root = spirits.gameObject;
        spirits.texts = Many(6, i => NoteItem("Spirit " + i, root, 350 - 60 * i));
        spirits.dividers = Many(6, i => Picture("Spirit Divider " + i, root, false).gameObject);
        spirits.returnButton = Button("Spirit Return", root, root, "ClickReturn", false, 350, -400).gameObject;
        spirits.title = Text("Sheet Title", root, false, 0, 350);
        spirits.spiritName = Text("Sheet Name", root, false, 0, 250);
        spirits.seal = Text("Sheet Seal", root, false, 0, 200);
        spirits.planet = Text("Sheet Planet", root, false, 0, 150);
        spirits.tower = Text("Sheet Tower", root, false, 0, 100);
        spirits.power = Text("Sheet Power", root, false, 0, 50);
        spirits.note = Text("Sheet Note", root, false, 0, 0);
        spirits.sealImage = Picture("Seal Image", root, false, 0, -200).gameObject;
        spirits.sealText = Text("Seal Text", root, false, 0, -300).gameObject;
        spirits.seals = Many(7, i => new Sprite { name = "Seal " + i });
        spirits.simplifiedChineseSeals = Many(7, i => new Sprite());
        spirits.traditionalChineseSeals = Many(7, i => new Sprite());
        spirits.icons = Many(4, i => DraggableIcon<DraggablePower>("Power " + i, Picture("Power Slot " + i, root, true, -300 + 200 * i, -350).gameObject));
        foreach (Icon icon in spirits.icons)
        {
            icon.GetComponent<DraggablePower>().outline = Picture("Power Outline", icon.gameObject, false).gameObject;
        }
        spirits.uiItems.AddRange(spirits.texts.Select(t => t.gameObject).Concat(spirits.icons.Select(i => i.gameObject)));
        spirits.uiItems.Add(spirits.returnButton);
        spirits.toolTip = Tooltip("Power Tooltip", root);
        spirits.mouseIcons = Prompts("Power Mouse Prompts", root);
        spirits.gamepadIcons = Prompts("Power Gamepad Prompts", root);
    }
}
