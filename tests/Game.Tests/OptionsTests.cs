/*
 * Tests the options reached from the title screen's second menu item: audio, video, game, input,
 * controls, language and gallery. Each sub-menu is opened by clicking its named text and left
 * through the return button. Saved re-reads the settings file to check what was written. The input
 * and gallery tests also change global state first, adding an XInput device or recording
 * illustrations in GlobalDataManager.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.XInput;
using UnityEngine.UI;
using Xunit;

public class OptionsTests : GameTest
{
    OptionsPage options;

    /// <summary>
    /// Same start as OpenSlotZero, but it clicks menu item 1 and stops once the options list shows.
    /// </summary>
    void OpenOptions()
    {
        game = GameScene.Build();
        game.Start();
        Assert.True(Frames.RunUntil(() => !game.scene.screenManager.fadingScreen.activeSelf && !game.scene.inputManager.IsInputDisabled()));
        options = game.scene.optionsPage;
        game.scene.titleScreen.pageLeft.menuItems[1].GetComponent<TextItem>().Click();
        Settle();
        Assert.True(options.texts[0].gameObject.activeSelf);
    }

    void OpenSubMenu(string name)
    {
        // Sub-menus are found by the GameObject name of their text, not by the label that is
        // displayed.
        options.texts.First(t => t.name == name).GetComponent<TextItem>().Click();
        Settle();
    }

    void Return()
    {
        options.returnButton.GetComponent<Icon>().Click();
        Settle();
    }

    Settings Saved()
    {
        // The file is read fresh on each call, so the result reflects the file as written at that
        // moment.
        return JsonUtility.FromJson<Settings>(File.ReadAllText(options.GetSettingsFullName()));
    }

    [Fact]
    public void AudioSlidersSetTheVolumesAndAreSaved()
    {
        OpenOptions();
        OpenSubMenu("Audio");
        Slider[] sliders = options.audioMenu.GetComponentsInChildren<Slider>();
        Assert.Equal("Music", options.audioMenu.GetComponentsInChildren<TextMeshProUGUI>()[1].text);

        // A press at (1660, 640) on the music slider gives 0.8, and a drag to (1440, 540) on the
        // effects slider gives 0.25. Both volumes apply at once and are in the file after Return.
        sliders[0].OnPointerDown(new PointerEventData(EventSystem.current) { position = new Vector2(1660, 640) });
        sliders[1].OnDrag(new PointerEventData(EventSystem.current) { position = new Vector2(1440, 540) });
        game.scene.titleScreen.pageLeft.menuItems[0].GetComponent<TextItem>().Select();

        Assert.Equal(0.8f, game.scene.musicPlayer.source1.volume);
        Assert.Equal(0.25f, game.scene.root.GetComponentInChildren<SfxsPlayer>().source.volume);
        Return();
        Assert.Equal(0.8f, Saved().volumeValue);
        Assert.Equal(0.25f, Saved().sfxVolume);
        Assert.True(options.texts[0].gameObject.activeSelf);
    }

    [Fact]
    public void VideoSwitchesChangeTheScreenModeAndAreSaved()
    {
        OpenOptions();
        OpenSubMenu("Video");
        SwitchButton[] switches = options.videoMenu.GetComponentsInChildren<SwitchButton>();

        // Switch 1 gives a window 1280 wide, and switch 0 gives exclusive full screen at 1920. The
        // windowed choice is saved on Return.
        switches[1].Click();
        Assert.Equal(1280, Screen.width);
        Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
        Return();
        Assert.False(Saved().fullScreenOn);

        OpenSubMenu("Video");
        switches[0].Click();
        Assert.Equal(1920, Screen.width);
        Assert.Equal(FullScreenMode.ExclusiveFullScreen, Screen.fullScreenMode);
    }

    [Fact]
    public void TheTutorialSwitchTurnsTutorialsOff()
    {
        OpenOptions();
        OpenSubMenu("Game");
        options.gameMenu.GetComponentsInChildren<SwitchButton>()[1].Click();
        Return();

        Assert.False(Saved().tutorialOn);
        // Once tutorials are off, reloading the tutorial manager yields no data for the MAP
        // tutorial.
        game.tutorialManager.Load();
        Assert.Null(game.tutorialManager.GetTutorialData("MAP"));
    }

    [Fact]
    public void TheInputPopupSwitchesToAPresentGamepadAndBack()
    {
        OpenOptions();
        OpenSubMenu("Input");
        TextMeshProUGUI[] labels = options.inputMenu.GetComponentsInChildren<TextMeshProUGUI>();
        // With no gamepad present, the gamepad label is greyed out and clicking it opens no popup.
        Assert.Equal(options.disabledColor, labels[2].color);
        labels[2].GetComponent<TextItem>().Click();
        Assert.False(game.scene.popup.gameObject.activeSelf);
        Return();

        // Once an XInput device exists, the label is enabled on the next visit and clicking it
        // asks for confirmation. OK saves input 1 and shows the pointer.
        InputSystem.AddDevice<XInputController>();
        OpenSubMenu("Input");
        Assert.Equal(options.enabledColor, labels[2].color);
        labels[2].GetComponent<TextItem>().Click();
        Assert.True(game.scene.popup.gameObject.activeSelf);
        Assert.Equal("Change the input device?", game.scene.popup.text.GetComponent<TextMeshProUGUI>().text);
        game.scene.popup.okButton.GetComponent<Icon>().Click();
        Settle();

        Assert.Equal(1, Saved().input);
        Assert.True(ControllerManager.IsGamepadEnabled());
        Assert.True(game.scene.controllerManager.pointer.activeSelf);

        // Label 1 switches back to the mouse the same way, saving input 0 and leaving input
        // enabled.
        labels[1].GetComponent<TextItem>().Click();
        game.scene.popup.okButton.GetComponent<Icon>().Click();
        Settle();
        Assert.Equal(0, Saved().input);
        Assert.False(ControllerManager.IsGamepadEnabled());
        Assert.False(game.scene.inputManager.IsInputDisabled());
    }

    [Fact]
    public void TheControlsPopupListsTheControls()
    {
        OpenOptions();
        OpenSubMenu("Input");
        options.controlsButton.GetComponentInChildren<TextItem>().Click();

        Assert.True(game.scene.controlsPopup.gameObject.activeSelf);
        Assert.Equal("Control 3", game.scene.controlsPopup.texts[3].text);
        game.scene.controlsPopup.closeButton.GetComponent<Icon>().Click();
        Assert.False(game.scene.controlsPopup.gameObject.activeSelf);
        // Closing the controls popup leaves input enabled.
        Assert.False(game.scene.inputManager.IsInputDisabled());
    }

    [Fact]
    public void SwitchingTheLanguageRetextsTheMenusAndIsSaved()
    {
        OpenOptions();
        OpenSubMenu("Language");
        TextMeshProUGUI current = options.languageMenu.GetComponentsInChildren<TextMeshProUGUI>()[1];
        Assert.Equal("English", current.text);

        // Language icon 0 switches to Italian and icon 1 back to English. Menus in both the
        // options and the title screen are retexted at once, and the index is saved on Return.
        options.languageMenu.GetComponentsInChildren<Icon>()[0].Click();

        Assert.Equal("Italiano", current.text);
        Assert.Equal("Gioco", options.texts[2].text);
        Assert.Equal("Gioca", game.scene.titleScreen.pageLeft.menuItems[0].GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("Lingua", options.languageMenu.GetComponentsInChildren<TextMeshProUGUI>()[0].text);
        Return();
        Assert.Equal(1, Saved().language);

        OpenSubMenu("Language");
        options.languageMenu.GetComponentsInChildren<Icon>()[1].Click();
        Assert.Equal("English", current.text);
        Assert.Equal("Play", game.scene.titleScreen.pageLeft.menuItems[0].GetComponent<TextMeshProUGUI>().text);
    }

    [Fact]
    public void TheGalleryShowsUnlockedIllustrationsAndTheFourteenthSeenGrantsKudos()
    {
        // The data directory is created before any illustration is recorded.
        Directory.CreateDirectory(dataPath + "/WADS");
        OpenOptions();
        // Illustrations 3 and 13 are unlocked and 0 to 12 are marked seen, so 13 is the only
        // unlocked one not yet seen.
        GlobalDataManager.AddIllustration(3);
        GlobalDataManager.AddIllustration(13);
        for (int i = 0; i < 13; i++)
        {
            GlobalDataManager.AddIllustrationSeen(i);
        }
        OpenSubMenu("Gallery");
        Illustration[] illustrations = options.galleryMenu.GetComponentsInChildren<Illustration>(true);

        // An unlocked illustration shows the page's sprite for its index, while a locked one (4)
        // shows none.
        Assert.Same(game.pageLeft.illustrationSprites[3], illustrations[3].GetComponent<Image>().sprite);
        Assert.Null(illustrations[4].GetComponent<Image>().sprite);
        Assert.False(GlobalDataManager.HasIllustrationSeen(13));

        // Opening illustration 13 marks it seen, the fourteenth seen, and grants the achievement
        // checked below.
        illustrations[13].Click();
        Settle();

        Assert.True(options.illustrationFrameMenu.activeSelf);
        Assert.Same(game.pageLeft.illustrationSprites[13], options.illustrationFrameMenu.GetComponentInChildren<ZoomableIllustration>().GetComponent<Image>().sprite);
        Assert.True(GlobalDataManager.HasIllustrationSeen(13));
        Assert.True(GlobalDataManager.HasAchievement("KUDOS_TO_ALEX_SAMPLE"));

        // The gallery's own return button goes back to the gallery, not to the options list.
        options.galleryReturnButton.GetComponent<Icon>().Click();
        Settle();
        Assert.True(options.galleryMenu.activeSelf);
    }
}
