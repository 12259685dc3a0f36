/*
 * Drives the options screen: it loads and saves a settings object as JSON in a file under the wad
 * path, binds it to sliders and switch buttons, and moves between the options list, its audio,
 * video, game, input and language submenus, the gallery and a single-illustration frame. Each move
 * is a coroutine that fills a FadeInfo with the visible menu's objects, fades them out, updates
 * state, refills it with the next menu's objects and fades in. Load must run before Show or any
 * handler that reads settings or the cached widgets. With a gamepad, Update reads the sticks while
 * ControllerManager targets this object, moves the selection among uiItems and hands focus to the
 * left page when nothing lies further left.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using System.IO;
using TMPro;

public class OptionsPage : MonoBehaviour
{
    /// <summary>
    /// Faded on both screens; Show, Hide and FillOptionMenuFadingObjects add one of the two lists
    /// below depending on titleScreen.
    /// </summary>
    public List<GameObject> fadingObjects;
    public List<GameObject> gameScreenOnlyGameObjects;
    public List<GameObject> titleScreenOnlyGameObjects;
    public GameObject audioMenu;
    public GameObject videoMenu;
    public GameObject gameMenu;
    public GameObject inputMenu;
    public GameObject languageMenu;
    public GameObject galleryMenu;
    public GameObject illustrationFrameMenu;
    public GameObject returnButton;
    public GameObject galleryReturnButton;
    public GameObject planets;
    public GameObject controlsPopup;
    public GameObject controlsPopupSwitch;
    public GameObject controlsButton;
    /// <summary>
    /// The gamepad entry's text colour also acts as its availability flag: InputMenuItemSelected
    /// and InputMenuItemClicked react only when the colour equals enabledColor.
    /// </summary>
    public Color enabledColor;
    public Color disabledColor;
    /// <summary>
    /// Each on/off pair is the first and second SwitchButton under its menu, in hierarchy order,
    /// and together they mirror one boolean in settings.
    /// </summary>
    private SwitchButton fullscreenOn;
    private SwitchButton fullscreenOff;
    private SwitchButton tutorialOn;
    private SwitchButton tutorialOff;
    private Slider music;
    private Slider sfx;
    private TextMeshProUGUI mouseText;
    private TextMeshProUGUI gamepadText;
    private TextMeshProUGUI currentLanguageText;
    /// <summary>
    /// First Icon under the language menu, used as the default gamepad focus there.
    /// </summary>
    private Icon nextLanguage;
    public TextMeshProUGUI mainMenuText;
    /// <summary>
    /// Entry i shows options[i]. GetUiItemWithFocus also relies on the order audio, video, game,
    /// input, language, gallery for indices 0 to 5.
    /// </summary>
    public List<TextMeshProUGUI> texts;
    /// <summary>
    /// Mirrors settings.language and wraps around in SelectNextLanguage and SelectPreviousLanguage.
    /// </summary>
    private int currentLanguage;
    private bool titleScreen;
    private Settings settings;
    /// <summary>
    /// The clicked option entry stays bold during its fade because OptionItemUnselected skips it
    /// until UnsetCurrentOptionItem runs.
    /// </summary>
    private GameObject currentOptionItem;
    /// <summary>
    /// Mouse or gamepad text currently treated as chosen; it stays highlighted and is set
    /// tentatively while the confirmation popup is open.
    /// </summary>
    private GameObject currentInputMenuItem;
    private Illustration currentIllustration;
    /// <summary>
    /// Holds the last illustration passed to UnsetCurrentIllustration, so gamepad focus returns to
    /// it in the gallery; GetUiItemWithFocus clears it once used.
    /// </summary>
    private Illustration illustrationToUnselect;
    /// <summary>
    /// Keeps the main menu label bold after a click; Show resets it.
    /// </summary>
    private bool mainMenuClicked;

    // Make UiItems accessible to controller
    private GameObject selectedUiItem;  // Currently selected UiItem
    /// <summary>
    /// Candidates for directional gamepad navigation in Update and GamepadGetFocus.
    /// </summary>
    public List<GameObject> uiItems;  // List of all UI items

    void Awake()
    {
    }

    public Settings Settings()
    {
        // Null until Load has run.
        return settings;
    }

    public int GetSavedInput()
    {
        return settings.input;
    }

    public string GetSettingsPath()
    {
        return WadManager.GetWadPath();
    }

    public string GetSettingsFullName()
    {
        // The settings file sits beside the wad data, in the directory WadManager reports.
        return GetSettingsPath() + "/settings";
    }

    /// <summary>
    /// Must run before Show and every handler below. Widgets are looked up by child index with
    /// inactive children included, so hierarchy order matters: the music slider is the first Slider
    /// under audioMenu and the sfx slider the second.
    /// </summary>
    public void Load()
    {
        GlobalDataManager.Load();

        settings = new Settings();
        music = audioMenu.GetComponentsInChildren<Slider>(true)[0];
        sfx = audioMenu.GetComponentsInChildren<Slider>(true)[1];
        fullscreenOn = videoMenu.GetComponentsInChildren<SwitchButton>(true)[0];
        fullscreenOff = videoMenu.GetComponentsInChildren<SwitchButton>(true)[1];
        tutorialOn = gameMenu.GetComponentsInChildren<SwitchButton>(true)[0];
        tutorialOff = gameMenu.GetComponentsInChildren<SwitchButton>(true)[1];

        // Index 1 because index 0 is the language menu title, which SetSubMenuLocalizedTexts
        // writes separately.
        currentLanguageText = languageMenu.GetComponentsInChildren<TextMeshProUGUI>(true)[1];

        // Indices 1 and 2 are the same texts that SetSubMenuLocalizedTexts fills with options[12]
        // and options[13].
        mouseText = inputMenu.GetComponentsInChildren<TextMeshProUGUI>(true)[1];
        gamepadText = inputMenu.GetComponentsInChildren<TextMeshProUGUI>(true)[2];

        nextLanguage = languageMenu.GetComponentsInChildren<Icon>(true)[0];

        // With no file, an empty one is created, defaults are applied and written straight away.
        if (!File.Exists(GetSettingsFullName()))
        {
            // Closes the FileStream that File.Create returns, so the handle is released before
            // SaveCurrentSettings writes the file.
            File.Create(GetSettingsFullName()).Close();
            Init();
            SaveCurrentSettings();
        }
        else
        {
            Settings loadedSettings = null;
            // Malformed JSON makes JsonUtility throw ArgumentException. It is caught so that, like
            // a null result, it falls through to restoring defaults and overwriting the file.
            try
            {
                loadedSettings = JsonUtility.FromJson<Settings>(File.ReadAllText(GetSettingsFullName()));
            }
            catch (System.ArgumentException)
            {
            }
            if (loadedSettings == null)
            {
                Init();
                SaveCurrentSettings();
                // Returning here skips the JSONManager label below; Init has already set the label
                // from the localized texts.
                return;
            }
            settings = loadedSettings;

            music.value = settings.volumeValue;
            sfx.value = settings.sfxVolume;

            // One button takes the stored flag and its partner takes the negation, so exactly one
            // of the pair starts selected.
            fullscreenOn.Init(settings.fullScreenOn);
            fullscreenOff.Init(!settings.fullScreenOn);

            tutorialOn.Init(settings.tutorialOn ? true : false);
            tutorialOff.Init(settings.tutorialOn ? false : true);

            currentLanguage = GetLanguageIndex();
            currentLanguageText.text = FindObjectOfType<JSONManager>().GetLanguageName(currentLanguage);
        }
    }

    /// <summary>
    /// Writes defaults to settings and widgets together: both volumes 0.5, fullscreen on, tutorial
    /// on, mouse input, and a language taken from the system language.
    /// </summary>
    private void Init()
    {
        settings.volumeValue = music.value = 0.5f;
        settings.sfxVolume = sfx.value = 0.5f;

        settings.fullScreenOn = true;
        fullscreenOn.Init(true);
        fullscreenOff.Init(false);

        settings.tutorialOn = true;
        tutorialOn.Init(true);
        tutorialOff.Init(false);

        settings.input = (int)DeviceType.MOUSE;

        // Italian maps to index 1, the two Chinese variants and Russian map through the Language
        // enum, and any other system language falls back to index 0.
        if (Application.systemLanguage == SystemLanguage.Italian)
        {
            settings.language = 1;
        }
        else if (Application.systemLanguage == SystemLanguage.ChineseSimplified)
        {
            settings.language = (int)Language.SIMPLIFIED_CHINESE;
        }
        else if (Application.systemLanguage == SystemLanguage.ChineseTraditional)
        {
            settings.language = (int)Language.TRADITIONAL_CHINESE;
        }
        else if (Application.systemLanguage == SystemLanguage.Russian)
        {
            settings.language = (int)Language.CYRILLIC;
        }
        else
        {
            settings.language = 0;
        }
        currentLanguage = GetLanguageIndex();
        currentLanguageText.text = FindObjectOfType<LocalizableTextsManager>().GetLanguageLocalizableTexts(currentLanguage).options[16];
    }

    /// <summary>
    /// Localizes the labels before activating the object, so the first visible frame is already in
    /// the current language. The main menu label is reset because mainMenuClicked is cleared first.
    /// </summary>
    public IEnumerator Show(bool titleScreen)
    {
        SetLocalizedTexts();

        mainMenuClicked = false;
        MainMenuTextUnselected();

        gameObject.SetActive(true);

        // The first argument is the direction that later code flips through fadeIn; true means
        // this fade shows the objects.
        FadeInfo fadeInfo = new FadeInfo(true, 0.25f, true);
        fadeInfo.fadingObjects.AddRange(fadingObjects);

        this.titleScreen = titleScreen;
        if (!titleScreen)
        {
            // On the game screen the right page ornament of TitleScreen fades in along with the
            // options.
            fadeInfo.fadingObjects.Add(FindObjectOfType<TitleScreen>().pageRight.ornament);
            fadeInfo.fadingObjects.AddRange(gameScreenOnlyGameObjects);
        }
        else
        {
            fadeInfo.fadingObjects.AddRange(titleScreenOnlyGameObjects);
        }

        // Yielding on the nested coroutine makes a caller that waits on Show resume only after the
        // fade has finished.
        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
    }

    /// <summary>
    /// Adds the objects of whichever menu is visible to the caller's FadeInfo without starting a
    /// fade. Menus are checked in a fixed order and the first active one wins; with none active,
    /// the options list itself is used, the same as FillOptionMenuFadingObjects.
    /// </summary>
    public void Hide(FadeInfo fadeInfo)
    {
        if (audioMenu.activeSelf)
        {
            FillSubMenuFadingObjects(audioMenu, fadeInfo);
        }
        else if (videoMenu.activeSelf)
        {
            FillSubMenuFadingObjects(videoMenu, fadeInfo);
        }
        else if (gameMenu.activeSelf)
        {
            FillSubMenuFadingObjects(gameMenu, fadeInfo);
        }
        else if (inputMenu.activeSelf)
        {
            FillSubMenuFadingObjects(inputMenu, fadeInfo);
        }
        else if (languageMenu.activeSelf)
        {
            FillSubMenuFadingObjects(languageMenu, fadeInfo);
        }
        else if (galleryMenu.activeSelf)
        {
            // The generic fill is used for the gallery here, so every image is added, including
            // slots without a sprite, along with planets and returnButton.
            FillSubMenuFadingObjects(galleryMenu, fadeInfo);
            fadeInfo.fadingObjects.Add(galleryReturnButton);
        }
        else if (illustrationFrameMenu.activeSelf)
        {
            FillIllustrationFrameMenuFadingObjects(fadeInfo);
            fadeInfo.fadingObjects.Add(galleryReturnButton);
        }
        else
        {
            fadeInfo.fadingObjects.AddRange(fadingObjects);
            if (!titleScreen)
            {
                fadeInfo.fadingObjects.AddRange(gameScreenOnlyGameObjects);
            }
            else
            {
                fadeInfo.fadingObjects.AddRange(titleScreenOnlyGameObjects);
            }
        }
    }

    /// <summary>
    /// The hover sound plays only when the entry turns bold, so repeated Select messages on a
    /// highlighted entry stay silent. Sizes: 46 highlighted, 40 normal.
    /// </summary>
    public void OptionItemSelected(GameObject optionItem)
    {
        TextMeshProUGUI textMeshProUGUI = optionItem.GetComponent<TextMeshProUGUI>();

        if (textMeshProUGUI.fontStyle != FontStyles.Bold)
        {
            FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.MOUSE_ENTER);
        }

        textMeshProUGUI.fontStyle = FontStyles.Bold;
        textMeshProUGUI.fontSize = 46;
    }

    public void OptionItemUnselected(GameObject optionItem)
    {
        // The clicked entry keeps its highlight while its submenu fades in, and a null item is
        // ignored.
        if (currentOptionItem == optionItem || optionItem == null)
        {
            return;
        }

        TextMeshProUGUI textMeshProUGUI = optionItem.GetComponent<TextMeshProUGUI>();
        textMeshProUGUI.fontStyle = FontStyles.Normal;
        textMeshProUGUI.fontSize = 40;
    }

    /// <summary>
    /// Requires a non-null currentOptionItem; ShowSubMenu calls it only after the fade-out, so the
    /// reset is not seen.
    /// </summary>
    private void UnsetCurrentOptionItem()
    {
        TextMeshProUGUI textMeshProUGUI = currentOptionItem.GetComponent<TextMeshProUGUI>();
        textMeshProUGUI.fontStyle = FontStyles.Normal;
        textMeshProUGUI.fontSize = 40;
        currentOptionItem = null;
    }

    /// <summary>
    /// Chooses the submenu by the entry's GameObject name. An unmatched name still plays the sound
    /// and becomes the current entry but opens nothing.
    /// </summary>
    public void OptionItemClicked(GameObject optionItem)
    {
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.POPUP_OPEN);
        currentOptionItem = optionItem;
        if (optionItem.name == "Audio")
        {
            StartCoroutine(ShowSubMenu(audioMenu));
        }
        else if (optionItem.name == "Video")
        {
            StartCoroutine(ShowSubMenu(videoMenu));
        }
        else if (optionItem.name == "Game")
        {
            StartCoroutine(ShowSubMenu(gameMenu));
        }
        else if (optionItem.name == "Input")
        {
            // The gamepad entry is recoloured for the gamepad connected right now. A stored
            // gamepad choice with none connected falls back to mouse in memory only, and is
            // written to disk at the next save.
            if (UnityEngine.InputSystem.Gamepad.current != null)
            {
                gamepadText.color = enabledColor;
            }
            else
            {
                gamepadText.color = disabledColor;
                if (settings.input == (int)DeviceType.GAMEPAD)
                {
                    settings.input = (int)DeviceType.MOUSE;
                }
            }
            // The entry for the stored choice becomes current, so InputMenuItemUnselected keeps it
            // bold.
            currentInputMenuItem = settings.input == (int)DeviceType.MOUSE ? mouseText.gameObject : gamepadText.gameObject;
            StartCoroutine(ShowSubMenu(inputMenu));
        }
        else if (optionItem.name == "Language")
        {
            StartCoroutine(ShowSubMenu(languageMenu));
        }
        else if (optionItem.name == "Gallery")
        {
            StartCoroutine(ShowSubMenu(galleryMenu));
        }
    }

    /// <summary>
    /// Runs in two phases on one FadeInfo. Hide collects the visible menu, which fades out; then
    /// the submenu is prepared and its objects fade in. Gamepad focus is set only after both fades.
    /// </summary>
    private IEnumerator ShowSubMenu(GameObject subMenu)
    {
        if (ControllerManager.IsGamepadEnabled())
        {
            FindObjectOfType<ControllerManager>().SetPointerVisible(false);
        }

        FadeInfo fadeInfo = new FadeInfo(false, 0.25f, true);
        Hide(fadeInfo);
        // The gallery has its own return button, so leaving the options list for it also fades out
        // the ornament and the shared returnButton.
        if (subMenu == galleryMenu)
        {
            fadeInfo.fadingObjects.Add(FindObjectOfType<TitleScreen>().pageRight.ornament);
            fadeInfo.fadingObjects.Add(returnButton);
        }
        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));

        UnsetCurrentOptionItem();

        SetSubMenuLocalizedTexts(subMenu);

        if (subMenu == inputMenu)
        {
            // Highlights the stored input choice with the input menu's sizes, 32 bold against 28
            // normal, before the menu becomes visible.
            mouseText.fontSize = settings.input == (int)DeviceType.MOUSE ? 32 : 28;
            mouseText.fontStyle = settings.input == (int)DeviceType.MOUSE ? FontStyles.Bold : FontStyles.Normal;
            gamepadText.fontSize = settings.input == (int)DeviceType.GAMEPAD ? 32 : 28;
            gamepadText.fontStyle = settings.input == (int)DeviceType.GAMEPAD ? FontStyles.Bold : FontStyles.Normal;
        }

        // Reuses the same FadeInfo, flipping it to a fade-in and emptying its list before
        // refilling.
        fadeInfo.fadeIn = true;
        fadeInfo.fadingObjects.Clear();
        if (subMenu == galleryMenu)
        {
            // Clears a selection left over from a previous gallery visit, which also records it in
            // illustrationToUnselect for gamepad focus.
            if (currentIllustration != null)
            {
                UnsetCurrentIllustration();
            }
            // False means galleryReturnButton is included, since it was hidden while the options
            // list showed.
            FillGalleryMenuFadingObjects(false, fadeInfo);
        }
        else
        {
            FillSubMenuFadingObjects(subMenu, fadeInfo);
        }
        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));

        if (ControllerManager.IsGamepadEnabled())
        {
            GamepadGetFocus(null, false, null);
        }
    }

    /// <summary>
    /// Picks the layout by the submenu's GameObject name. Text indices follow child order, and
    /// index 0 is always the title in the title font. The game menu reuses options[9] and
    /// options[10], the same strings as the second and third video menu items.
    /// </summary>
    private void SetSubMenuLocalizedTexts(GameObject subMenu)
    {
        LocalizableTexts localizableTexts = FindObjectOfType<LocalizableTextsManager>().GetLocalizableTexts();
        TMP_FontAsset localizableMenuItemFont = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.MENU_ITEM);
        TMP_FontAsset localizableTitleFont = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.TITLE);

        TextMeshProUGUI[] subMenuTexts = subMenu.GetComponentsInChildren<TextMeshProUGUI>(true);
        if (subMenu.name == "Audio Menu")
        {
            subMenuTexts[0].text = localizableTexts.options[0];
            subMenuTexts[0].font = localizableTitleFont;
            subMenuTexts[1].text = localizableTexts.options[6];
            subMenuTexts[1].font = localizableMenuItemFont;
            subMenuTexts[2].text = localizableTexts.options[7];
            subMenuTexts[2].font = localizableMenuItemFont;
        }
        else if (subMenu.name == "Video Menu")
        {
            subMenuTexts[0].text = localizableTexts.options[1];
            subMenuTexts[0].font = localizableTitleFont;
            subMenuTexts[1].text = localizableTexts.options[8];
            subMenuTexts[1].font = localizableMenuItemFont;
            subMenuTexts[2].text = localizableTexts.options[9];
            subMenuTexts[2].font = localizableMenuItemFont;
            subMenuTexts[3].text = localizableTexts.options[10];
            subMenuTexts[3].font = localizableMenuItemFont;
        }
        else if (subMenu.name == "Game Menu")
        {
            subMenuTexts[0].text = localizableTexts.options[2];
            subMenuTexts[0].font = localizableTitleFont;
            subMenuTexts[1].text = localizableTexts.options[11];
            subMenuTexts[1].font = localizableMenuItemFont;
            subMenuTexts[2].text = localizableTexts.options[9];
            subMenuTexts[2].font = localizableMenuItemFont;
            subMenuTexts[3].text = localizableTexts.options[10];
            subMenuTexts[3].font = localizableMenuItemFont;
        }
        else if (subMenu.name == "Input Menu")
        {
            subMenuTexts[0].text = localizableTexts.options[3];
            subMenuTexts[0].font = localizableTitleFont;
            subMenuTexts[1].text = localizableTexts.options[12];
            subMenuTexts[1].font = localizableMenuItemFont;
            subMenuTexts[2].text = localizableTexts.options[13];
            subMenuTexts[2].font = localizableMenuItemFont;
            subMenuTexts[3].text = localizableTexts.options[15];
            subMenuTexts[3].font = localizableMenuItemFont;
        }
        else if (subMenu.name == "Language Menu")
        {
            subMenuTexts[0].text = localizableTexts.options[4];
            subMenuTexts[0].font = localizableTitleFont;
            // The language label shows options[16] from the current texts, in the font chosen for
            // the current language.
            currentLanguageText.text = FindObjectOfType<LocalizableTextsManager>().GetLocalizableTexts().options[16];
            currentLanguageText.font = FindObjectOfType<LocalizableTextsManager>().GetLanguageSelectionFont(currentLanguage);
        }
        else if (subMenu.name == "Gallery Menu")
        {
            subMenuTexts[0].text = localizableTexts.options[5];
            subMenuTexts[0].font = localizableTitleFont;
        }
    }

    private void FillOptionMenuFadingObjects(FadeInfo fadeInfo)
    {
        fadeInfo.fadingObjects.AddRange(fadingObjects);
        if (!titleScreen)
        {
            fadeInfo.fadingObjects.AddRange(gameScreenOnlyGameObjects);
        }
        else
        {
            fadeInfo.fadingObjects.AddRange(titleScreenOnlyGameObjects);
        }
    }

    /// <summary>
    /// Assigns each gallery slot its sprite first: slot i gets illustrationSprites[i] from
    /// GameScreenPageLeft if GlobalDataManager reports it owned, otherwise no sprite. Only images
    /// with a sprite are then faded, so a slot that is not owned stays invisible. For example, if
    /// illustration 3 is missing, slot 3 gets null and is skipped.
    /// </summary>
    private void FillGalleryMenuFadingObjects(bool ignoreGalleryReturnButton, FadeInfo fadeInfo)
    {
        Illustration[] illustrations = galleryMenu.GetComponentsInChildren<Illustration>(true);
        for (int illustration = 0; illustration < illustrations.Length; illustration++)
        {
            if (GlobalDataManager.HasIllustration(illustration))
            {
                illustrations[illustration].GetComponent<Image>().sprite = FindObjectOfType<GameScreenPageLeft>().illustrationSprites[illustration];
            }
            else
            {
                illustrations[illustration].GetComponent<Image>().sprite = null;
            }
        }
        // Scans every Image under the gallery, not only the illustrations, so any decoration with
        // a sprite is faded too.
        Image[] galleryImages = galleryMenu.GetComponentsInChildren<Image>(true);
        for (int image = 0; image < galleryImages.Length; image++)
        {
            if (galleryImages[image].sprite != null)
            {
                fadeInfo.fadingObjects.Add(galleryImages[image].gameObject);
            }
        }
        TextMeshProUGUI[] galleryTexts = galleryMenu.GetComponentsInChildren<TextMeshProUGUI>(true);
        for (int text = 0; text < galleryTexts.Length; text++)
        {
            fadeInfo.fadingObjects.Add(galleryTexts[text].gameObject);
        }
        // Callers pass true when the illustration frame is involved, because the frame shows the
        // same return button and it should stay visible.
        if (!ignoreGalleryReturnButton)
        {
            fadeInfo.fadingObjects.Add(galleryReturnButton);
        }
    }

    /// <summary>
    /// Adds every Image and text under the submenu, inactive ones included. Planets are left out
    /// only for the input menu, and the shared return button is always added.
    /// </summary>
    private void FillSubMenuFadingObjects(GameObject subMenu, FadeInfo fadeInfo)
    {
        Image[] subMenuImages = subMenu.GetComponentsInChildren<Image>(true);
        for (int image = 0; image < subMenuImages.Length; image++)
        {
            fadeInfo.fadingObjects.Add(subMenuImages[image].gameObject);
        }
        TextMeshProUGUI[] subMenuTexts = subMenu.GetComponentsInChildren<TextMeshProUGUI>(true);
        for (int text = 0; text < subMenuTexts.Length; text++)
        {
            fadeInfo.fadingObjects.Add(subMenuTexts[text].gameObject);
        }
        if (subMenu != inputMenu)
        {
            fadeInfo.fadingObjects.Add(planets);
        }
        fadeInfo.fadingObjects.Add(returnButton);
    }

    /// <summary>
    /// Only an entry in enabledColor reacts, so a disconnected gamepad entry neither highlights nor
    /// plays the hover sound.
    /// </summary>
    private void InputMenuItemSelected(GameObject inputMenuItem)
    {
        TextMeshProUGUI textMeshProUGUI = inputMenuItem.GetComponent<TextMeshProUGUI>();

        if (textMeshProUGUI.color == enabledColor)
        {
            if (textMeshProUGUI.fontStyle != FontStyles.Bold)
            {
                FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.MOUSE_ENTER);
            }
            textMeshProUGUI.fontSize = 32;
            textMeshProUGUI.fontStyle = FontStyles.Bold;
        }
    }

    /// <summary>
    /// The current choice keeps its highlight when the pointer leaves it.
    /// </summary>
    private void InputMenuItemUnselected(GameObject inputMenuItem)
    {
        TextMeshProUGUI textMeshProUGUI = inputMenuItem.GetComponent<TextMeshProUGUI>();

        if (currentInputMenuItem == inputMenuItem)
        {
            return;
        }

        textMeshProUGUI.fontSize = 28;
        textMeshProUGUI.fontStyle = FontStyles.Normal;
    }

    /// <summary>
    /// Resets only the style. currentInputMenuItem keeps its value, and PopupInputCancel reassigns
    /// it straight after.
    /// </summary>
    private void UnsetCurrentInputMenuItem()
    {
        TextMeshProUGUI textMeshProUGUI = currentInputMenuItem.GetComponent<TextMeshProUGUI>();

        textMeshProUGUI.fontSize = 28;
        textMeshProUGUI.fontStyle = FontStyles.Normal;
    }

    /// <summary>
    /// Clicking the current choice does nothing. Otherwise an enabled entry becomes the tentative
    /// choice and an OK/Cancel popup asks for confirmation.
    /// </summary>
    private void InputMenuItemClicked(GameObject inputMenuItem)
    {
        if (currentInputMenuItem == inputMenuItem)
        {
            return;
        }

        TextMeshProUGUI textMeshProUGUI = inputMenuItem.GetComponent<TextMeshProUGUI>();
        LocalizableTexts localizableTexts = FindObjectOfType<LocalizableTextsManager>().GetLocalizableTexts();
        if (textMeshProUGUI.color == enabledColor)
        {
            // Set before the popup so PopupInputOk can read the chosen device; PopupInputCancel
            // restores it from settings.input.
            currentInputMenuItem = inputMenuItem;
            PopupOptions options = default(PopupOptions);
            options.title = localizableTexts.popupInputTitle;
            options.text = localizableTexts.popupInputText;
            options.alignment = TextAlignmentOptions.Center;
            options.type = PopupType.OK_AND_CANCEL;
            // The popup is given this object and the method names PopupInputOk and
            // PopupInputCancel for its two buttons.
            options.target1 = gameObject;
            options.message1 = "PopupInputOk";
            options.target2 = gameObject;
            options.message2 = "PopupInputCancel";
            Popup popup = FindObjectOfType<Popup>(true);
	    popup.gameObject.SetActive(true);
            popup.Show(options);
        }
    }

    private void ControlsItemSelected(GameObject controlsItem)
    {
        TextMeshProUGUI textMeshProUGUI = controlsItem.GetComponent<TextMeshProUGUI>();

        if (textMeshProUGUI.fontStyle != FontStyles.Bold)
        {
            FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.MOUSE_ENTER);
        }
        textMeshProUGUI.fontStyle = FontStyles.Bold;
        textMeshProUGUI.fontSize = 32;
    }

    private void ControlsItemUnselected(GameObject controlsItem)
    {
        TextMeshProUGUI textMeshProUGUI = controlsItem.GetComponent<TextMeshProUGUI>();
        textMeshProUGUI.fontStyle = FontStyles.Normal;
        textMeshProUGUI.fontSize = 28;
    }

    /// <summary>
    /// Applies the confirmed choice. The other entry is unselected explicitly, because
    /// InputMenuItemUnselected skips the current one. ControllerManager is switched between mouse
    /// and gamepad, and the choice is saved at once, unlike the other options, which are saved on
    /// return.
    /// </summary>
    private void PopupInputOk()
    {
        InputMenuItemUnselected(currentInputMenuItem == mouseText.gameObject ? gamepadText.gameObject : mouseText.gameObject);
        settings.input = (currentInputMenuItem == mouseText.gameObject ? (int)DeviceType.MOUSE : (int)DeviceType.GAMEPAD);
        if (settings.input == (int)DeviceType.MOUSE)
        {
            FindObjectOfType<ControllerManager>().DisableGamepad();
            FindObjectOfType<ControllerManager>().EnableMouse();
        }
        else
        {
            FindObjectOfType<ControllerManager>().DisableMouse();
            FindObjectOfType<ControllerManager>().EnableGamepad();
            // With the gamepad now active, focus starts on the gamepad entry just chosen.
            GamepadGetFocus(gamepadText.gameObject, false, null);
        }
        SaveCurrentSettings();
    }

    /// <summary>
    /// Unhighlights the tentative entry and restores the one matching the saved input.
    /// </summary>
    private void PopupInputCancel()
    {
        UnsetCurrentInputMenuItem();
        currentInputMenuItem = settings.input == (int)DeviceType.MOUSE ? mouseText.gameObject : gamepadText.gameObject;
    }

    /// <summary>
    /// Copies widget state into settings. Only the "on" button of each pair is read, since the pair
    /// is kept mutually exclusive. Input and language already live in settings and are written as
    /// they are.
    /// </summary>
    public void Save()
    {
        settings.volumeValue = GetMusicVolume();
        settings.sfxVolume = GetSfxVolume();

        settings.fullScreenOn = fullscreenOn.IsSelected();
        settings.tutorialOn = tutorialOn.IsSelected();

        SaveCurrentSettings();
    }

    public void SaveCurrentSettings()
    {
        // Overwrites the whole file with the current settings serialized by JsonUtility.
        File.WriteAllText(GetSettingsFullName(), JsonUtility.ToJson(settings));
    }

    public void SetWindowed()
    {
        // Windowed mode uses a fixed 1280x720; SetFullscreen uses 1920x1080 exclusive.
        Screen.SetResolution(1280, 720, false);
        Screen.fullScreenMode = FullScreenMode.Windowed;
    }

    public void SetFullscreen()
    {
        Screen.SetResolution(1920, 1080, true);
        Screen.fullScreenMode = FullScreenMode.ExclusiveFullScreen;
    }

    private void OpenControlsPopup()
    {
        controlsPopup.GetComponent<ControlsPopup>().Show();
    }

    private void ClickReturn()
    {
        StartCoroutine(ClickReturnCoroutine());
    }

    private void ClickGalleryReturn()
    {
        StartCoroutine(ClickGalleryReturnCoroutine());
    }

    /// <summary>
    /// Saves first, so changes persist whichever menu is open. With a submenu visible, it fades
    /// that submenu out and the options list back in, then focuses the list entry for the submenu
    /// just left. With none visible, it hands off to GameScreen.HideOptions and ends without
    /// fading.
    /// </summary>
    private IEnumerator ClickReturnCoroutine()
    {
        if (ControllerManager.IsGamepadEnabled())
        {
            FindObjectOfType<ControllerManager>().SetPointerVisible(false);
        }
        Save();
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.POPUP_CLOSE);

        FadeInfo fadeInfo = new FadeInfo(false, 0.25f, true);
        GameObject activeMenu;
        if (audioMenu.activeSelf)
        {
            FillSubMenuFadingObjects(audioMenu, fadeInfo);
            activeMenu = audioMenu;
        }
        else if (videoMenu.activeSelf)
        {
            FillSubMenuFadingObjects(videoMenu, fadeInfo);
            activeMenu = videoMenu;
        }
        else if (gameMenu.activeSelf)
        {
            FillSubMenuFadingObjects(gameMenu, fadeInfo);
            activeMenu = gameMenu;
        }
        else if (inputMenu.activeSelf)
        {
            FillSubMenuFadingObjects(inputMenu, fadeInfo);
            activeMenu = inputMenu;
        }
        else if (languageMenu.activeSelf)
        {
            FillSubMenuFadingObjects(languageMenu, fadeInfo);
            activeMenu = languageMenu;
        }
        else
        {
            FindObjectOfType<GameScreen>().HideOptions(null);
            yield break;
        }
        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));

        fadeInfo.fadeIn = true;
        fadeInfo.fadingObjects.Clear();
        FillOptionMenuFadingObjects(fadeInfo);
        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));

        if (ControllerManager.IsGamepadEnabled())
        {
            // Passing the menu just left makes GetUiItemWithFocus pick its list entry, e.g.
            // leaving the input menu focuses texts[3].
            GamepadGetFocus(null, false, activeMenu);
        }
    }

    /// <summary>
    /// Going back from the gallery returns to the options list with the ornament. Going back from
    /// the illustration frame unsets the illustration and returns to the gallery, leaving out the
    /// return button, which the frame already shows.
    /// </summary>
    private IEnumerator ClickGalleryReturnCoroutine()
    {
        if (ControllerManager.IsGamepadEnabled())
        {
            FindObjectOfType<ControllerManager>().SetPointerVisible(false);
        }
        Save();
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.POPUP_CLOSE);

        FadeInfo fadeInfo = new FadeInfo(false, 0.25f, true);
        bool showingGalleryMenu = galleryMenu.activeSelf;
        if (showingGalleryMenu)
        {
            FillGalleryMenuFadingObjects(false, fadeInfo);
        }
        else
        {
            FillIllustrationFrameMenuFadingObjects(fadeInfo);
        }
        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));

        fadeInfo.fadeIn = true;
        fadeInfo.fadingObjects.Clear();
        if (showingGalleryMenu)
        {
            fadeInfo.fadingObjects.Add(FindObjectOfType<TitleScreen>().pageRight.ornament);
            FillOptionMenuFadingObjects(fadeInfo);
        }
        else
        {
            UnsetCurrentIllustration();
            FillGalleryMenuFadingObjects(true, fadeInfo);
        }

        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));

        if (ControllerManager.IsGamepadEnabled())
        {
            // From the frame, the gallery becomes active and GetUiItemWithFocus returns the
            // illustration just closed, found through illustrationToUnselect; from the gallery,
            // previousMenu selects texts[5].
            GamepadGetFocus(null, false, showingGalleryMenu ? galleryMenu : illustrationFrameMenu);
        }
    }

    public void MusicVolumeChanged()
    {
        // Pushes the slider value to MusicPlayer as it changes, so the new volume is heard before
        // it is saved.
        FindObjectOfType<MusicPlayer>().SetVolume(GetMusicVolume());
    }

    public void SfxVolumeChanged()
    {
    }

    public float GetMusicVolume()
    {
        return music.value;
    }

    public float GetSfxVolume()
    {
        return sfx.value;
    }

    public int GetLanguageIndex()
    {
        return settings.language;
    }

    /// <summary>
    /// Records the selection before the show coroutine starts, so IsCurrentIllustration holds
    /// during the transition.
    /// </summary>
    public void ClickIllustration(Illustration illustration)
    {
        SetCurrentIllustration(illustration);
        StartCoroutine(ShowIllustration(illustration));
    }

    /// <summary>
    /// Adds the frame's images, skipping the input hint that does not match the current device and
    /// any image carrying a Mask. Only the first text under the frame is added.
    /// </summary>
    private void FillIllustrationFrameMenuFadingObjects(FadeInfo fadeInfo)
    {
        Image[] illustrationFrameMenuImages = illustrationFrameMenu.GetComponentsInChildren<Image>(true);
        for (int image = 0; image < illustrationFrameMenuImages.Length; image++)
        {
            if (illustrationFrameMenuImages[image].gameObject.name == "Gamepad Icon" && !ControllerManager.IsGamepadEnabled())
            {
                continue;
            }
            if (illustrationFrameMenuImages[image].gameObject.name == "Mouse Icon" && ControllerManager.IsGamepadEnabled())
            {
                continue;
            }
            if (illustrationFrameMenuImages[image].GetComponent<Mask>() == null)
            {
                fadeInfo.fadingObjects.Add(illustrationFrameMenuImages[image].gameObject);
            }
        }
        fadeInfo.fadingObjects.Add(illustrationFrameMenu.GetComponentInChildren<TextMeshProUGUI>(true).gameObject);
    }

    public void SetCurrentIllustration(Illustration illustration)
    {
        currentIllustration = illustration;
    }

    /// <summary>
    /// Requires a current illustration. It is kept in illustrationToUnselect so gamepad focus can
    /// come back to it, and it is told to Unselect.
    /// </summary>
    public void UnsetCurrentIllustration()
    {
        illustrationToUnselect = currentIllustration;
        currentIllustration = null;
        illustrationToUnselect.Unselect();
    }

    public bool IsCurrentIllustration(Illustration illustration)
    {
        return currentIllustration == illustration;
    }

    /// <summary>
    /// Records the illustration as seen under its index among the active Illustration children.
    /// When that call returns 14, an achievement is added. Then the gallery fades out, keeping the
    /// return button, the frame gets the illustration's sprite at minimum zoom, and the frame fades
    /// in.
    /// </summary>
    public IEnumerator ShowIllustration(Illustration illustration)
    {
        if (ControllerManager.IsGamepadEnabled())
        {
            FindObjectOfType<ControllerManager>().SetPointerVisible(false);
        }

        Illustration[] illustrations = galleryMenu.GetComponentsInChildren<Illustration>();
        for (int illustrationIndex = 0; illustrationIndex < illustrations.Length; illustrationIndex++)
        {
            if (illustrations[illustrationIndex] == illustration && GlobalDataManager.AddIllustrationSeen(illustrationIndex) == 14)
            {
                GlobalDataManager.AddAchievement("KUDOS_TO_ALEX_SAMPLE");
            }
        }

        FadeInfo fadeInfo = new FadeInfo(false, 0.25f, true);
        FillGalleryMenuFadingObjects(true, fadeInfo);
        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));

        fadeInfo.fadeIn = true;
        fadeInfo.fadingObjects.Clear();
        ZoomableIllustration zoomableIllustration = illustrationFrameMenu.GetComponentInChildren<ZoomableIllustration>(true);
        zoomableIllustration.GetComponent<Image>().sprite = illustration.GetComponent<Image>().sprite;
        zoomableIllustration.SetMinZoom();
        FillIllustrationFrameMenuFadingObjects(fadeInfo);
        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));

        if (ControllerManager.IsGamepadEnabled())
        {
            GamepadGetFocus(null, false, null);
        }
    }

    /// <summary>
    /// Same hover pattern as the option entries, with sizes 36 highlighted and 30 normal.
    /// </summary>
    private void MainMenuTextSelected()
    {
        if (mainMenuText.fontStyle != FontStyles.Bold)
        {
            FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.MOUSE_ENTER);
        }
        mainMenuText.fontStyle = FontStyles.Bold;
        mainMenuText.fontSize = 36;
    }

    private void MainMenuTextUnselected()
    {
        // After a click the label stays highlighted while the title screen is shown.
        if (!mainMenuClicked)
        {
            mainMenuText.fontStyle = FontStyles.Normal;
            mainMenuText.fontSize = 30;
        }
    }

    private void MainMenuTextClicked()
    {
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.POPUP_OPEN);
        mainMenuClicked = true;
        StartCoroutine(FindObjectOfType<GameScreen>().ShowTitleScreen());
    }

    /// <summary>
    /// Entry i gets options[i], so texts must not hold more entries than options. The main menu
    /// label uses options[14].
    /// </summary>
    private void SetLocalizedTexts()
    {
        LocalizableTexts localizableTexts = FindObjectOfType<LocalizableTextsManager>().GetLocalizableTexts();
        TMP_FontAsset localizableFont = FindAnyObjectByType<LocalizableTextsManager>().GetLocalizableFont(FontId.MENU_ITEM);
        for (int text = 0; text < texts.Count; text++)
        {
            texts[text].text = localizableTexts.options[text];
            texts[text].font = localizableFont;
        }
        mainMenuText.text = localizableTexts.options[14];
        mainMenuText.font = localizableFont;
    }

    /// <summary>
    /// Relabels the title screen's left page entries from mainMenu[i], so a language change also
    /// shows behind the options.
    /// </summary>
    private void ShowLocalizedMenuTexts()
    {
        LocalizableTexts localizableTexts = FindObjectOfType<LocalizableTextsManager>().GetLocalizableTexts();
        TMP_FontAsset localizableFont = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.MENU_ITEM);
        List<GameObject> menuItems = FindObjectOfType<TitleScreen>().pageLeft.menuItems;
        for (int item = 0; item < menuItems.Count; item++)
        {
            menuItems[item].GetComponent<TextMeshProUGUI>().text = localizableTexts.mainMenu[item];
            menuItems[item].GetComponent<TextMeshProUGUI>().font = localizableFont;
        }
    }

    /// <summary>
    /// Steps forward with wrap-around: with 5 languages, index 4 becomes 5, which equals the count
    /// and resets to 0. The choice goes to settings and JSONManager, then every visible label is
    /// relocalized. It reaches disk only at the next save.
    /// </summary>
    private void SelectNextLanguage()
    {
        currentLanguage++;
        if (currentLanguage == JSONManager.GetNumLanguages())
         {
             currentLanguage = 0;
         }
        currentLanguageText.text = FindObjectOfType<JSONManager>().GetLanguageName(currentLanguage);
        currentLanguageText.font = FindObjectOfType<LocalizableTextsManager>().GetLanguageSelectionFont(currentLanguage);
        settings.language = currentLanguage;
        JSONManager.SetCurrentLanguage(currentLanguage);

        SetLocalizedTexts();
        SetSubMenuLocalizedTexts(languageMenu);
        ShowLocalizedMenuTexts();
    }

    private void SelectPreviousLanguage()
    {
        // Steps back with wrap-around: index 0 becomes -1, which resets to the last index, count -
        // 1.
        currentLanguage--;
        if (currentLanguage == -1)
         {
             currentLanguage = JSONManager.GetNumLanguages() - 1;
         }
        currentLanguageText.text = FindObjectOfType<JSONManager>().GetLanguageName(currentLanguage);
        currentLanguageText.font = FindObjectOfType<LocalizableTextsManager>().GetLanguageSelectionFont(currentLanguage);
        settings.language = currentLanguage;
        JSONManager.SetCurrentLanguage(currentLanguage);

        SetLocalizedTexts();
        SetSubMenuLocalizedTexts(languageMenu);
        ShowLocalizedMenuTexts();
    }

    /// <summary>
    /// Recolours only while the input menu is visible; otherwise OptionItemClicked recolours the
    /// entry the next time the menu opens.
    /// </summary>
    public void GamepadControllerAdded()
    {
        if (inputMenu.activeSelf)
        {
            gamepadText.color = enabledColor;
        }
    }

    /// <summary>
    /// Falls back to mouse and saves, guarded because this can arrive before Load has created
    /// settings.
    /// </summary>
    public void GamepadControllerRemoved()
    {
        if (settings != null)
        {
            settings.input = (int)DeviceType.MOUSE;
            SaveCurrentSettings();
        }
        if (inputMenu.activeSelf)
        {
            gamepadText.color = disabledColor;
            // If the gamepad entry was the current choice, the mouse entry is selected and the
            // PopupInputOk path runs without a popup, switching ControllerManager to mouse.
            if (currentInputMenuItem == gamepadText.gameObject)
            {
                currentInputMenuItem = mouseText.gameObject;
                InputMenuItemSelected(currentInputMenuItem);
                PopupInputOk();
            }
        }
    }

    /// <summary>
    /// Chooses the pointer target by the item's component. Handles and switch buttons are offset
    /// right by half their rect width, icons and illustrations use their position, and text items
    /// sit 20 units below. Any other item leaves the target at Vector3.zero.
    /// </summary>
    private IEnumerator UpdatePointer(bool animate)
    {
        Vector3 pointerDestination = Vector3.zero;

        if (selectedUiItem.GetComponent<Handle>() != null)
        {
            pointerDestination = selectedUiItem.transform.position + Vector3.right * selectedUiItem.GetComponent<RectTransform>().rect.width * 0.5f;
        }
        else if (selectedUiItem.GetComponent<SwitchButton>() != null)
        {
            pointerDestination = selectedUiItem.transform.position + Vector3.right * selectedUiItem.GetComponent<RectTransform>().rect.width * 0.5f;
        }
        else if (selectedUiItem.GetComponent<Icon>() != null || selectedUiItem.GetComponent<Illustration>() != null)
        {
            pointerDestination = selectedUiItem.transform.position;
        }
        else if (selectedUiItem.GetComponent<TextItem>() != null)
        {
            pointerDestination = selectedUiItem.transform.position - Vector3.up * 20;
        }

        if (animate)
        {
            // When animated, Select is sent only after the pointer arrives; the immediate branch
            // leaves sending Select to the caller.
            yield return StartCoroutine(FindObjectOfType<ControllerManager>().AnimatePointer(pointerDestination));
            selectedUiItem.SendMessage("Select");
        }
        else
        {
            FindObjectOfType<ControllerManager>().MovePointer(pointerDestination);
        }
    }

    /// <summary>
    /// Returns the default focus for the visible menu. In the gallery this is the illustration last
    /// closed, or the first one, or the return button when the first slot is inactive. With only
    /// the options list showing, it returns the entry for previousMenu, with index 0 when that is
    /// null or unmatched.
    /// </summary>
    private GameObject GetUiItemWithFocus(GameObject previousMenu = null)
    {
        if (audioMenu.activeSelf)
        {
            return music.GetComponentInChildren<Handle>().gameObject;
        }
        else if (videoMenu.activeSelf)
        {
            return fullscreenOn.gameObject;
        }
        else if (gameMenu.activeSelf)
        {
            return tutorialOn.gameObject;
        }
        else if (inputMenu.activeSelf)
        {
            return mouseText.gameObject;
        }
        else if (languageMenu.activeSelf)
        {
            return nextLanguage.gameObject;
        }
        else if (galleryMenu.activeSelf)
        {
            Illustration[] illustrations = galleryMenu.GetComponentsInChildren<Illustration>(true);
            if (illustrations[0].gameObject.activeSelf)
            {
		int indexIllustrationToSelect;
                if (illustrationToUnselect == null)
                {
                    indexIllustrationToSelect = 0;
                }
                else
                {
                    // Read once and then cleared, so a later visit to the gallery starts again at
                    // the first illustration.
                    indexIllustrationToSelect = System.Array.IndexOf(illustrations, illustrationToUnselect);
                }
                illustrationToUnselect = null;
                return illustrations[indexIllustrationToSelect].gameObject;
            }
            else
            {
                return galleryReturnButton;
            }
        }
        else if (illustrationFrameMenu.activeSelf)
        {
            return galleryReturnButton;
        }

        int index = 0;
        if (previousMenu == audioMenu)
        {
            index = 0;
        }
        else if (previousMenu == videoMenu)
        {
            index = 1;
        }
        else if (previousMenu == gameMenu)
        {
            index = 2;
        }
        else if (previousMenu == inputMenu)
        {
            index = 3;
        }
        else if (previousMenu == languageMenu)
        {
            index = 4;
        }
        else if (previousMenu == galleryMenu)
        {
            index = 5;
        }

        return texts[index].gameObject;
    }

    /// <summary>
    /// Takes ControllerManager's target so Update starts handling input here. An explicit item wins
    /// over the menu default. Without animation, Select is sent at once and the pointer jumps; with
    /// animation, UpdatePointer sends Select when it arrives.
    /// </summary>
    public void GamepadGetFocus(GameObject itemWithFocus = null, bool animate = false, GameObject previousMenu = null)
    {
        ControllerManager.currentTarget = gameObject;
        FindObjectOfType<ControllerManager>().SetPointerVisible(true);
        if (itemWithFocus != null)
        {
            selectedUiItem = itemWithFocus;
        }
        else
        {
            selectedUiItem = GetUiItemWithFocus(previousMenu);
        }

        if (animate)
        {
            StartCoroutine(UpdatePointer(true));
        }
        else
        {
            selectedUiItem.SendMessage("Select");
            StartCoroutine(UpdatePointer(false));
        }
    }

    /// <summary>
    /// Entry point when another page passes focus here: takes the nearest item in uiItems in the
    /// given direction from fromUiItem, or the menu default if there is none.
    /// </summary>
    public void GamepadGetFocus(Vector2 direction, GameObject fromUiItem)
    {
        ControllerManager.currentTarget = gameObject;

        selectedUiItem = ControllerManager.GetNearestUiItem(direction, fromUiItem, uiItems);
        if (selectedUiItem == null)
        {
            selectedUiItem = GetUiItemWithFocus(null);
        }
        StartCoroutine(UpdatePointer(true));
    }

    private void GamepadRestore()
    {
        if (ControllerManager.IsGamepadEnabled())
        {
            GamepadGetFocus(null, false, null);
        }
    }

    /// <summary>
    /// Hides the pointer before clicking a text item, except the two input entries. Click is sent
    /// with DontRequireReceiver, so items without a Click handler raise no error.
    /// </summary>
    private void GamepadOk()
    {
        if (selectedUiItem.GetComponent<TextMeshProUGUI>() != null && selectedUiItem != mouseText.gameObject && selectedUiItem != gamepadText.gameObject)
        {
            FindObjectOfType<ControllerManager>().SetPointerVisible(false);
        }
        selectedUiItem.SendMessage("Click", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Acts only while a return button is visible: it unselects the current item, then clicks
    /// returnButton, or galleryReturnButton if that is the one showing.
    /// </summary>
    private void GamepadCancel()
    {
        if (returnButton.activeSelf || galleryReturnButton.activeSelf)
        {
            selectedUiItem.SendMessage("Unselect");
            if (returnButton.activeSelf)
            {
                returnButton.SendMessage("Click", SendMessageOptions.DontRequireReceiver);
            }
            else if (galleryReturnButton.activeSelf)
            {
                galleryReturnButton.SendMessage("Click", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    void Update()
    {
        // Nothing is read while InputManager reports input disabled, and the gamepad branch runs
        // only while this object is ControllerManager's target.
        if (FindObjectOfType<InputManager>().IsInputDisabled(false) == true)
        {
            return;
        }

        if (ControllerManager.IsGamepadEnabled() && ControllerManager.currentTarget == gameObject)
        {
            // Right stick
            if (Gamepad.current.rightStick.value != Vector2.zero)
            {
                // The right stick moves the focused slider by its x value times deltaTime, e.g.
                // half deflection at 60 fps adds about 0.0083 per frame. The return skips left
                // stick handling for that frame.
                if (selectedUiItem == music.GetComponentInChildren<Handle>(true).gameObject)
                {
                    music.value = music.value + Gamepad.current.rightStick.value.x * Time.deltaTime;
                    StartCoroutine(UpdatePointer(false)); // Update pointer
                    return;
                }
                else if (selectedUiItem == sfx.GetComponentInChildren<Handle>(true).gameObject)
                {
                    sfx.value = sfx.value + Gamepad.current.rightStick.value.x * Time.deltaTime;
                    StartCoroutine(UpdatePointer(false)); // Update pointer
                    return;
                }
                else if (illustrationFrameMenu.activeSelf)
                {
                    // In the illustration frame the right stick pans the scroll view, lerping its
                    // normalized position toward position plus stick by deltaTime.
                    ScrollRect scrollRect = illustrationFrameMenu.GetComponentInChildren<ScrollRect>(true);
                    Vector2 normalizedPosition = scrollRect.normalizedPosition;
                    illustrationFrameMenu.GetComponentInChildren<ScrollRect>().normalizedPosition = Vector2.Lerp(normalizedPosition, normalizedPosition + Gamepad.current.rightStick.value, Time.deltaTime);
                    return;
                }
            }

            // Left stick
            Vector2 leftStickValue = Gamepad.current.leftStick.value;
            // Normalizing turns any deflection into a unit direction. SkipFrame throttles repeats
            // while the stick is held, and releasing it resets the timer so the next push moves at
            // once.
            Vector2 leftStickInput = leftStickValue.normalized;

            if (leftStickInput != Vector2.zero)
            {
                if (ControllerManager.SkipFrame())
                {
                    return;
                }
            }
            else
            {
                ControllerManager.ResetTimer();
                return;
            }

            GameObject nextUiItem = ControllerManager.GetNearestUiItem(leftStickInput, selectedUiItem, uiItems);

            if (nextUiItem != null)
            {
                selectedUiItem.SendMessage("Unselect");
                selectedUiItem = nextUiItem;
                StartCoroutine(UpdatePointer(true)); // Update pointer
            }
            else
            {
                // With no item further in that direction, a push to the left unselects the current
                // item and passes focus to the left page: TitleScreen on the title screen,
                // otherwise GameScreenPageLeft.
                if (ControllerManager.IsLeftDirection(leftStickInput))
                {
                    selectedUiItem.SendMessage("Unselect");
                    if (titleScreen)
                    {
                        FindObjectOfType<TitleScreen>().GamepadGetFocus(leftStickInput, selectedUiItem);
                    }
                    else
                    {
                        FindObjectOfType<GameScreenPageLeft>().GamepadGetFocus(leftStickInput, selectedUiItem);
                    }
                }
            }
        }
    }

}
