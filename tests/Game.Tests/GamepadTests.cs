/*
 * Drives the game with a simulated XInput gamepad instead of the mouse, checking focus, the
 * on-screen pointer, menu and page navigation, tab changes, item and hand drags, and the fallback
 * to the mouse when the pad is removed. Each test first writes a settings file that chooses the
 * gamepad and adds the device, and only then starts the scene, so the choice is already there at
 * start-up. Push holds the left stick and then centres it, Press taps a button across two frames,
 * and TurnHand holds Use while the stick points at an angle. The asserts read ControllerManager's
 * current target, the pointer and the game's own state.
 */
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.XInput;
using UnityEngine.UI;
using Xunit;

public class GamepadTests : GameTest
{
    /// <summary>
    /// The device added by PlugInAndChooseTheGamepad; every helper below acts on it, so that method
    /// must run before any of them.
    /// </summary>
    Gamepad pad;

    /// <summary>
    /// A gamepad plugged in and chosen as the input in the saved settings, before the start.
    /// </summary>
    void PlugInAndChooseTheGamepad()
    {
        Directory.CreateDirectory(dataPath + "/WADS");
        // Settings with input 1, which these tests treat as the gamepad: once the pad is removed
        // the file holds input 0 and the gamepad is off. tutorialOn is false here as well.
        File.WriteAllText(dataPath + "/WADS/settings", "{\"volumeValue\":0.5,\"sfxVolume\":0.5,\"fullScreenOn\":true,\"tutorialOn\":false,\"input\":1,\"language\":0}");
        pad = InputSystem.AddDevice<XInputController>();
    }

    void Press(ButtonControl button)
    {
        // Press and release land in separate frames, so the button is down for one frame step.
        button.Press();
        Frames.Step();
        button.Release();
        Frames.Step();
    }

    void Push(Vector2 direction)
    {
        // Holds the direction for 0.3 seconds, then centres the stick for 0.2, so consecutive
        // calls are separated by a neutral stick.
        pad.leftStick.Set(direction);
        Frames.Run(0.3f);
        pad.leftStick.Set(Vector2.zero);
        Frames.Run(0.2f);
    }

    static TextMeshProUGUI Label(GameObject item)
    {
        return item.GetComponent<TextMeshProUGUI>();
    }

    [Fact]
    public void WithTheGamepadChosenTheTitleScreenGetsFocusAndThePointer()
    {
        PlugInAndChooseTheGamepad();

        Scene scene = StartUp();

        Assert.True(ControllerManager.IsGamepadEnabled());
        Assert.Same(scene.titleScreen.gameObject, ControllerManager.currentTarget);
        Assert.True(scene.controllerManager.pointer.activeSelf);
        GameObject play = scene.titleScreen.pageLeft.menuItems[0];
        Assert.Equal(FontStyles.Underline, Label(play).fontStyle);
        // The pointer sits 20 units below the focused item's position.
        Assert.Equal(play.transform.position - Vector3.up * 20, scene.controllerManager.pointer.transform.position);
        Assert.False(Cursor.visible);
    }

    [Fact]
    public void TheStickAndOkOnTheMainMenuOpenTheSaveSlots()
    {
        PlugInAndChooseTheGamepad();
        Scene scene = StartUp();
        GameObject options = scene.titleScreen.pageLeft.menuItems[1];

        // One push down moves focus from Play to Options (menu item 1), and one push up returns to
        // Play before OK is pressed.
        Push(new Vector2(0, -0.9f));
        Assert.Equal(FontStyles.Underline, Label(options).fontStyle);
        Assert.Equal(options.transform.position - Vector3.up * 20, scene.controllerManager.pointer.transform.position);
        Push(new Vector2(0, 0.9f));
        Press(pad.buttonSouth);
        Assert.True(Frames.RunUntil(() => scene.fileSelectionPage.texts[2].activeSelf && !scene.inputManager.IsInputDisabled()));

        Assert.Equal(TitlePageType.FILE_SELECTION, scene.titleScreen.currentPage);
        Assert.Equal("Empty", Label(scene.fileSelectionPage.texts[0]).text);
    }

    [Fact]
    public void TheStickAndOkOnTheLeftPageFollowAChoice()
    {
        PlugInAndChooseTheGamepad();
        NewGame(false);
        Assert.Same(game.pageLeft.gameObject, ControllerManager.currentTarget);

        Push(new Vector2(0, -0.9f));
        Press(pad.buttonSouth);
        Settle();

        Assert.Equal(11, game.gameScreen.CurrentParagraphIndex());
    }

    [Fact]
    public void APageButtonOnTheGamepadChangesTheTab()
    {
        PlugInAndChooseTheGamepad();
        ReachTheCartographer();
        Go("The chest");
        PressActionButton();
        Assert.Equal(PageType.ITEMS, game.gameScreen.CurrentPage());

        // The left trigger moves from the items tab to the maps tab: map 0's scroll shows and the
        // item icons hide.
        Press(pad.leftTrigger);
        Settle();

        Assert.Equal(PageType.MAPS, game.gameScreen.CurrentPage());
        Assert.True(game.maps[0].scrollMiddle.gameObject.activeSelf);
        Assert.False(game.itemIconsManager.icons[0].gameObject.activeSelf);
    }

    [Fact]
    public void AnItemHeldWithUsePushedLeftAndReleasedOpensTheLockedDoor()
    {
        PlugInAndChooseTheGamepad();
        ReachTheLockedDoor();

        // Right, up, right, right brings focus to the item icons. Use is then held for a frame,
        // the stick is pushed left and Use is released, the gamepad form of a drag. The outcome
        // matches the mouse drag in ItemTests: paragraph 36, with item 1 gone.
        Push(Vector2.right);
        Push(new Vector2(0, 1));
        Push(Vector2.right);
        Push(Vector2.right);
        Assert.Same(game.itemIconsManager.gameObject, ControllerManager.currentTarget);
        pad.buttonWest.Press();
        Frames.Step();
        Push(Vector2.left);
        pad.buttonWest.Release();
        Settle();

        Assert.Equal(36, game.gameScreen.CurrentParagraphIndex());
        Assert.DoesNotContain(game.playerState.items, i => i.index == 1);
    }

    /// <summary>
    /// Holds Use on the selected hand, points the stick at the middle of the given zodiac sign
    /// until the hand has turned there, and releases Use.
    /// </summary>
    void TurnHand(int sign)
    {
        // Degrees are measured from straight up, 30 per sign plus 10. For sign 4 that is 130°, so
        // the stick is (-sin 130°, cos 130°) ≈ (-0.77, -0.64); for sign 10 it is 310°, so the
        // stick is ≈ (0.77, 0.64).
        double angle = (10 + 30 * sign) * Math.PI / 180;
        pad.buttonWest.Press();
        Frames.Step();
        pad.leftStick.Set(new Vector2((float)-Math.Sin(angle), (float)Math.Cos(angle)));
        Frames.Run(5);
        pad.leftStick.Set(Vector2.zero);
        Frames.Step();
        pad.buttonWest.Release();
        Frames.Step();
    }

    [Fact]
    public void TheStickMovesBetweenTheClocksHandsAndTurnsThemToOpenIt()
    {
        PlugInAndChooseTheGamepad();
        ReachTheGarden();
        Go("The clock room");
        Hand moon = game.clock.moon.GetComponentInChildren<Hand>();

        // The pushes between TurnHand calls move the selection from hand to hand: up then left
        // twice before turning to sign 10, left once more before sign 4, and right before the
        // second sign 4.
        Push(new Vector2(0, 0.9f));
        Push(Vector2.left);
        Push(Vector2.left);
        TurnHand(10);
        Push(Vector2.left);
        TurnHand(4);
        Push(Vector2.right);
        TurnHand(4);

        // This is checked before Settle: the moon hand still shows its selected sprite once the
        // last turn is released.
        Assert.Same(moon.selected, moon.GetComponent<Image>().sprite);
        Settle();
        Assert.Equal(58, game.gameScreen.CurrentParagraphIndex());
    }

    [Fact]
    public void UseOnASpiritsNameGrabsNothing()
    {
        PlugInAndChooseTheGamepad();
        ReachTheCartographer();
        Go("The apparition");
        PressActionButton();

        Push(Vector2.right);
        Push(Vector2.right);
        Push(new Vector2(0, 1));
        Assert.Same(game.spiritTextsManager.gameObject, ControllerManager.currentTarget);
        Press(pad.buttonWest);

        // Use on a spirit name leaves the pointer without the grab sprite.
        Assert.NotSame(game.scene.controllerManager.grabPointer, game.scene.controllerManager.pointer.GetComponent<Image>().sprite);
    }

    [Fact]
    public void RemovingTheGamepadReturnsToTheMouseAndSavesIt()
    {
        PlugInAndChooseTheGamepad();
        Scene scene = StartUp();

        InputSystem.RemoveDevice(pad);

        Assert.Null(Gamepad.current);
        Assert.False(ControllerManager.IsGamepadEnabled());
        Assert.False(scene.controllerManager.pointer.activeSelf);
        Assert.True(Cursor.visible);
        // Removing the device alone rewrites the saved input to 0, without a visit to the options.
        Assert.Equal(0, JsonUtility.FromJson<Settings>(File.ReadAllText(dataPath + "/WADS/settings")).input);
    }

    [Fact]
    public void NothingIsSentWhileInputIsDisabled()
    {
        PlugInAndChooseTheGamepad();
        Scene scene = StartUp();

        scene.inputManager.DisableAll();
        // With all input disabled, OK on the title screen neither leaves the spheres page nor
        // shows slot 0.
        Press(pad.buttonSouth);
        Frames.Run(1);

        Assert.Equal(TitlePageType.SPHERES, scene.titleScreen.currentPage);
        Assert.False(scene.fileSelectionPage.texts[0].activeSelf);
    }
}
