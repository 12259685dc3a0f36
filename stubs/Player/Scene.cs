// Stand-in for the engine's scene, which is not written: creates the GameObjects and components that
// the start-up and the title screen's menus reach, with their inspector fields set as the scripts
// expect (child order, object names, the method names that TextItem and Icon send).
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the objects and components that the start-up and the title menus reach under a Canvas
/// root that starts inactive, and wires their fields to each other; Start then activates that root.
/// Unlike a scene that Unity loads, the art and sound here hold no data: sprites, fonts and clips
/// are new objects that carry at most a name. Each clip's length is also set directly, 120 seconds
/// for music and 0.2 for effects, whereas in Unity AudioClip.length is read-only and comes from the
/// imported audio.
/// </summary>
public class Scene
{
    public GameObject root;
    public ScreenManager screenManager;
    public TitleScreen titleScreen;
    public OptionsPage optionsPage;
    public FileSelectionPage fileSelectionPage;
    public Popup popup;
    public ControlsPopup controlsPopup;
    public CreditsManager creditsManager;
    public ControllerManager controllerManager;
    public InputManager inputManager;
    public MusicPlayer musicPlayer;
    public WadManager wadManager;
    public GameObject gameScreen;
    public List<TextMeshProUGUI> quote = new List<TextMeshProUGUI>();

    public static GameObject Node(string name, GameObject parent, bool active = true, float x = 0, float y = 0)
    {
        GameObject gameObject = new GameObject(name);
        if (parent != null)
        {
            gameObject.transform.SetParent(parent.transform);
        }
        gameObject.transform.localPosition = new Vector3(x, y, 0);
        gameObject.SetActive(active);
        return gameObject;
    }

    public static T Add<T>(string name, GameObject parent, bool active = true, float x = 0, float y = 0) where T : Component
    {
        return Node(name, parent, active, x, y).AddComponent<T>();
    }

    public static TextMeshProUGUI Text(string name, GameObject parent, bool active = true, float x = 0, float y = 0)
    {
        TextMeshProUGUI text = Add<TextMeshProUGUI>(name, parent, active, x, y);
        text.rectTransform.sizeDelta = new Vector2(400, 50);
        return text;
    }

    /// <summary>
    /// An image showing a blank placeholder sprite, as the scene's art would.
    /// </summary>
    public static Image Picture(string name, GameObject parent, bool active = true, float x = 0, float y = 0)
    {
        Image image = Add<Image>(name, parent, active, x, y);
        image.sprite = new Sprite { name = name };
        return image;
    }

    /// <summary>
    /// A text that forwards selection and clicks to the target as prefix + "Selected", "Unselected"
    /// and "Clicked".
    /// </summary>
    public static TextItem Item(string name, GameObject parent, GameObject target, string prefix, bool active = true, float x = 0, float y = 0)
    {
        return Forwarding(Text(name, parent, active, x, y).gameObject, target, prefix);
    }

    /// <summary>
    /// Makes the object, a text or a picture, forward selection and clicks to the target as prefix +
    /// "Selected", "Unselected" and "Clicked", as the pointer's enter, exit and click reach it.
    /// </summary>
    public static TextItem Forwarding(GameObject gameObject, GameObject target, string prefix)
    {
        TextItem item = gameObject.AddComponent<TextItem>();
        item.target = target;
        item.selectMethodName = prefix + "Selected";
        item.unselectMethodName = prefix + "Unselected";
        item.clickMethodName = prefix + "Clicked";
        return item;
    }

    public static Icon Button(string name, GameObject parent, GameObject target, string clickMethodName, bool active = true, float x = 0, float y = 0)
    {
        Icon icon = Picture(name, parent, active, x, y).gameObject.AddComponent<Icon>();
        icon.icon = new Sprite();
        icon.selectedIcon = new Sprite();
        icon.target = target;
        icon.clickMethodName = clickMethodName;
        return icon;
    }

    public static T[] Many<T>(int count, System.Func<int, T> make)
    {
        return Enumerable.Range(0, count).Select(make).ToArray();
    }

    /// <summary>
    /// Builds the scene under an inactive root; Start activates it, which runs every Awake as the
    /// engine does when it loads the scene.
    /// </summary>
    public static Scene Build()
    {
        Scene scene = new Scene();
        GameObject canvas = scene.root = Node("Canvas", null, false);

        GameObject managers = Node("Managers", canvas);
        managers.AddComponent<JSONManager>();
        managers.AddComponent<LocalizableTextsManager>().fonts = Many(9, i => new TMP_FontAsset { name = "Font " + i });
        managers.AddComponent<FadeManager>();
        scene.wadManager = managers.AddComponent<WadManager>();
        scene.inputManager = managers.AddComponent<InputManager>();
        scene.inputManager.inputMask = Picture("Input Mask", managers, false).gameObject;
        scene.musicPlayer = managers.AddComponent<MusicPlayer>();
        scene.musicPlayer.source1 = Add<AudioSource>("Music Source 1", managers);
        scene.musicPlayer.source2 = Add<AudioSource>("Music Source 2", managers);
        scene.musicPlayer.musics.AddRange(Many(4, i => new AudioClip { name = "Music " + i, length = 120 }));
        scene.musicPlayer.fadeInDuration = 1;
        scene.musicPlayer.fadeOutDuration = 1;
        SfxsPlayer sfxsPlayer = managers.AddComponent<SfxsPlayer>();
        sfxsPlayer.clips = Many(27, i => new AudioClip { name = ((SfxsPlayer.AudioClipId)i).ToString(), length = 0.2f });
        sfxsPlayer.datas = Many(27, i => new SfxData { volume = 1, pitch = 1, priority = 0 });
        sfxsPlayer.source = Add<AudioSource>("Sfx Source", managers);
        sfxsPlayer.introSource = Add<AudioSource>("Intro Source", managers);

        LightingManager lighting = Add<LightingManager>("Lighting", canvas, false);
        lighting.startScale = 1;
        lighting.endScale = 1.1f;
        lighting.duration = 2;

        BuildTitleScreen(scene, canvas);
        BuildFileSelectionPage(scene, canvas);
        BuildOptionsPage(scene, canvas);
        BuildPopups(scene, canvas);
        scene.gameScreen = Node("Game Screen", canvas);

        scene.controllerManager = Add<ControllerManager>("Controller", canvas);
        scene.controllerManager.pointer = Picture("Pointer", scene.controllerManager.gameObject, false).gameObject;
        scene.controllerManager.handPointer = new Sprite();
        scene.controllerManager.grabPointer = new Sprite();

        GameObject screen = Node("Screen", canvas);
        scene.screenManager = screen.AddComponent<ScreenManager>();
        scene.screenManager.titleScreen = scene.titleScreen.gameObject;
        scene.titleScreen.screenManager = scene.screenManager;
        scene.screenManager.gameScreen = scene.gameScreen;
        scene.screenManager.splashScreen = Node("Splash Screen", screen);
        scene.screenManager.lighting = lighting.gameObject;
        scene.screenManager.quote = Node("Quote", screen, true, 960, 540);
        for (int i = 0; i < 3; i++)
        {
            scene.quote.Add(Text("Line " + i, scene.screenManager.quote, false, 0, 60 - 60 * i));
        }
        scene.screenManager.logo = Picture("Logo", screen, false, 960, 540).gameObject;
        Picture("Logo Text", scene.screenManager.logo, false);
        scene.screenManager.fadingScreen = Picture("Fading Screen", screen, false, 960, 540).gameObject;
        scene.screenManager.fadingScreen.GetComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
        return scene;
    }

    public void Start()
    {
        root.SetActive(true);
    }

    static void BuildTitleScreen(Scene scene, GameObject canvas)
    {
        scene.titleScreen = Add<TitleScreen>("Title Screen", canvas);
        GameObject title = scene.titleScreen.gameObject;
        TitleScreenPageLeft left = Add<TitleScreenPageLeft>("Title Left Page", title, false);
        left.title = Picture("Title", left.gameObject, true, 480, 900).gameObject;
        left.ornament = Picture("Ornament", left.gameObject, true, 480, 540).gameObject;
        string[] names = { "Play", "Options", "Credits", "Exit" };
        for (int i = 0; i < names.Length; i++)
        {
            left.menuItems.Add(Item(names[i], left.gameObject, title, "MenuItem", true, 480, 700 - 100 * i).gameObject);
            if (i > 0)
            {
                left.dividers.Add(Picture("Divider " + i, left.gameObject, true, 480, 750 - 100 * i).gameObject);
            }
        }
        left.scoreTitle = Text("Score Title", left.gameObject, false, 480, 800);
        left.spheres = Picture("Sphere", left.gameObject, false, 480, 300);
        left.spheresSprites = Many(9, i => new Sprite { name = "Sphere " + i });
        GameObject score = Node("Score", left.gameObject, false, 480, 600);
        GameObject rows = Node("Rows", score);
        for (int i = 0; i < 4; i++)
        {
            left.scoreNames.Add(Text("Score Name " + i, rows, false, -100, -60 * i));
            left.scoreValues.Add(Text("Score Value " + i, rows, false, 100, -60 * i));
        }
        left.mainMenu = Item("Main Menu", left.gameObject, title, "MainMenuText", false, 480, 150).gameObject;
        scene.titleScreen.pageLeft = left;
        scene.titleScreen.uiItems.AddRange(left.menuItems);

        TitleScreenPageRight right = Add<TitleScreenPageRight>("Title Right Page", title, false);
        right.ornament = Picture("Ornament", right.gameObject, true, 1440, 540).gameObject;
        right.spheres = Picture("Spheres", right.gameObject, true, 1440, 540).gameObject;
        scene.titleScreen.pageRight = right;
    }

    static void BuildFileSelectionPage(Scene scene, GameObject canvas)
    {
        scene.fileSelectionPage = Add<FileSelectionPage>("File Selection Page", canvas);
        GameObject page = scene.fileSelectionPage.gameObject;
        for (int i = 0; i < 3; i++)
        {
            TextItem slot = Item("Slot " + i, page, page, "MenuItem", false, 1440, 700 - 150 * i);
            scene.fileSelectionPage.texts.Add(slot.gameObject);
            scene.fileSelectionPage.buttons.Add(Button("Delete " + i, page, page, "DeleteFile", false, 1700, 700 - 150 * i).gameObject);
            scene.fileSelectionPage.dividers.Add(Picture("Divider " + i, page, false, 1440, 625 - 150 * i).gameObject);
            scene.fileSelectionPage.uiItems.Add(slot.gameObject);
            scene.fileSelectionPage.uiItems.Add(scene.fileSelectionPage.buttons[i]);
        }
    }

    static void BuildOptionsPage(Scene scene, GameObject canvas)
    {
        OptionsPage options = scene.optionsPage = Add<OptionsPage>("Options Page", canvas);
        GameObject page = options.gameObject;
        string[] names = { "Audio", "Video", "Game", "Input", "Language", "Gallery" };
        for (int i = 0; i < names.Length; i++)
        {
            TextItem item = Item(names[i], page, page, "OptionItem", false, 1440, 800 - 90 * i);
            options.texts.Add(item.GetComponent<TextMeshProUGUI>());
            options.fadingObjects.Add(item.gameObject);
            options.uiItems.Add(item.gameObject);
        }
        options.enabledColor = Color.white;
        options.disabledColor = new Color(0.5f, 0.5f, 0.5f, 1);
        options.planets = Picture("Planets", page, false, 1440, 200).gameObject;
        options.returnButton = Button("Return", page, page, "ClickReturn", false, 1800, 100).gameObject;
        options.galleryReturnButton = Button("Gallery Return", page, page, "ClickGalleryReturn", false, 1800, 100).gameObject;
        options.mainMenuText = Item("Main Menu", page, page, "MainMenuText", false, 1440, 150).GetComponent<TextMeshProUGUI>();
        options.gameScreenOnlyGameObjects.Add(options.returnButton);
        options.gameScreenOnlyGameObjects.Add(options.mainMenuText.gameObject);

        options.audioMenu = Picture("Audio Menu", page, false, 1440, 540).gameObject;
        Text("Title", options.audioMenu, true, 0, 250);
        Text("Music", options.audioMenu, true, -200, 100);
        Slider music = VolumeSlider("Music Slider", options.audioMenu, 100);
        Text("Sounds", options.audioMenu, true, -200, 0);
        VolumeSlider("Sfx Slider", options.audioMenu, 0);
        music.onValueChanged.AddListener(v => page.SendMessage("MusicVolumeChanged"));

        options.videoMenu = Picture("Video Menu", page, false, 1440, 540).gameObject;
        options.gameMenu = Picture("Game Menu", page, false, 1440, 540).gameObject;
        SwitchMenu(options.videoMenu, page, "SetFullscreen", "SetWindowed");
        SwitchMenu(options.gameMenu, page, null, null);

        options.inputMenu = Picture("Input Menu", page, false, 1440, 540).gameObject;
        Text("Title", options.inputMenu, true, 0, 250);
        Item("Mouse", options.inputMenu, page, "InputMenuItem", true, 0, 100);
        Item("Gamepad", options.inputMenu, page, "InputMenuItem", true, 0, 0);
        options.controlsButton = Node("Controls", options.inputMenu, true, 0, -150);
        TextItem controls = Item("Controls Text", options.controlsButton, page, "ControlsItem", true);
        controls.clickMethodName = "OpenControlsPopup";
        Picture("Mouse Icon", options.inputMenu, true, -150, 100);
        Picture("Gamepad Icon", options.inputMenu, true, -150, 0);

        options.languageMenu = Picture("Language Menu", page, false, 1440, 540).gameObject;
        Text("Title", options.languageMenu, true, 0, 250);
        Text("Current Language", options.languageMenu, true, 0, 100);
        Button("Next Language", options.languageMenu, page, "SelectNextLanguage", true, 200, 100);
        Button("Previous Language", options.languageMenu, page, "SelectPreviousLanguage", true, -200, 100);

        options.galleryMenu = Picture("Gallery Menu", page, false, 1440, 540).gameObject;
        Text("Title", options.galleryMenu, true, 0, 250);
        for (int i = 0; i < 15; i++)
        {
            GameObject frame = Node("Illustration " + i, options.galleryMenu, true, -300 + 150 * (i % 5), 100 - 150 * (i / 5));
            Picture("Thumbnail", frame).gameObject.AddComponent<Illustration>();
        }
        options.illustrationFrameMenu = Picture("Illustration Frame", page, false, 1440, 540).gameObject;
        GameObject view = Picture("Illustration View", options.illustrationFrameMenu).gameObject;
        view.AddComponent<Mask>();
        ZoomableIllustration zoomable = Picture("Large Illustration", view).gameObject.AddComponent<ZoomableIllustration>();
        zoomable.minZoom = 0.5f;
        zoomable.maxZoom = 2;
        Picture("Gamepad Icon", options.illustrationFrameMenu, true, 300, -400);
        Picture("Mouse Icon", options.illustrationFrameMenu, true, 300, -400);
        Text("Zoom Hint", options.illustrationFrameMenu, true, 0, -400);

        options.uiItems.AddRange(options.audioMenu.GetComponentsInChildren<Handle>(true).Select(h => h.gameObject)
            .Concat(options.videoMenu.GetComponentsInChildren<SwitchButton>(true).Select(b => b.gameObject))
            .Concat(options.gameMenu.GetComponentsInChildren<SwitchButton>(true).Select(b => b.gameObject))
            .Concat(options.inputMenu.GetComponentsInChildren<TextItem>(true).Select(t => t.gameObject))
            .Concat(options.languageMenu.GetComponentsInChildren<Icon>(true).Select(i => i.gameObject))
            .Concat(options.galleryMenu.GetComponentsInChildren<Illustration>(true).Select(i => i.gameObject)));
        options.uiItems.Add(options.returnButton);
        options.uiItems.Add(options.galleryReturnButton);
    }

    /// <summary>
    /// A slider 400 wide, its value 0 at the left edge and 1 at the right, with the Handle that the
    /// gamepad selects.
    /// </summary>
    static Slider VolumeSlider(string name, GameObject menu, float y)
    {
        Slider slider = Add<Slider>(name, menu, true, 100, y);
        slider.gameObject.AddComponent<Image>();
        ((RectTransform)slider.transform).sizeDelta = new Vector2(400, 40);
        Handle handle = Picture("Handle", slider.gameObject).gameObject.AddComponent<Handle>();
        handle.icon = new Sprite();
        handle.selectedIcon = new Sprite();
        ((RectTransform)handle.transform).sizeDelta = new Vector2(20, 40);
        return slider;
    }

    static void SwitchMenu(GameObject menu, GameObject page, string onMessage, string offMessage)
    {
        Text("Title", menu, true, 0, 250);
        Text("Label", menu, true, -200, 100);
        SwitchButton on = Picture("On", menu, true, 0, 100).gameObject.AddComponent<SwitchButton>();
        SwitchButton off = Picture("Off", menu, true, 150, 100).gameObject.AddComponent<SwitchButton>();
        Text("On Text", on.gameObject, true);
        Text("Off Text", off.gameObject, true);
        on.other = off;
        off.other = on;
        on.target = onMessage == null ? null : page;
        off.target = offMessage == null ? null : page;
        on.messageName = onMessage;
        off.messageName = offMessage;
    }

    static void BuildPopups(Scene scene, GameObject canvas)
    {
        scene.popup = Add<Popup>("Popup", canvas, false, 960, 540);
        GameObject popup = scene.popup.gameObject;
        scene.popup.popupBackground = Picture("Popup Background", popup).gameObject;
        scene.popup.title = Text("Title", popup, true, 0, 150).gameObject;
        scene.popup.divider = Picture("Divider", popup, true, 0, 100).gameObject;
        scene.popup.text = Text("Text", popup, true, 0, 0).gameObject;
        scene.popup.closeButton = Button("Close", popup, popup, "Close", false, 0, -150).gameObject;
        scene.popup.okButton = Button("OK", popup, popup, "Execute", false, -100, -150).gameObject;
        scene.popup.cancelButton = Button("Cancel", popup, popup, "Close", false, 100, -150).gameObject;
        scene.popup.background = Picture("Background", canvas, false, 960, 540).gameObject;

        scene.controlsPopup = Add<ControlsPopup>("Controls Popup", canvas, false, 960, 540);
        scene.controlsPopup.closeButton = Button("Close", scene.controlsPopup.gameObject, scene.controlsPopup.gameObject, "Hide", true, 300, 300).gameObject;
        scene.controlsPopup.background = Picture("Controls Background", canvas, false, 960, 540).gameObject;
        for (int i = 0; i < 8; i++)
        {
            scene.controlsPopup.texts.Add(Text("Control " + i, scene.controlsPopup.gameObject, true, 0, 200 - 50 * i));
        }
        scene.optionsPage.controlsPopup = scene.controlsPopup.gameObject;
        scene.inputManager.backgrounds.Add(scene.popup.background);
        scene.inputManager.backgrounds.Add(scene.controlsPopup.background);

        scene.creditsManager = Add<CreditsManager>("Credits", canvas, false, 960, 540);
        scene.creditsManager.gameObject.AddComponent<Image>();
        scene.creditsManager.root = Node("Credits Root", scene.creditsManager.gameObject).transform;
        GameObject block = Node("Credits Title", scene.creditsManager.root.gameObject);
        Text("Demo Title", block, false);
        Text("Credits Text", block, true, 0, -300);
        scene.creditsManager.thanks = Text("Thanks", scene.creditsManager.root.gameObject, true, 0, -1200).transform;
        scene.creditsManager.speed = 200;
    }
}
