using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays the game through its own objects: new game, continue, choices, pages and the action
/// button, as the scene's clicks would.
/// </summary>
public abstract class GameTest : SceneTest
{
    protected GameScene game;

    /// <summary>
    /// Starts up, opens the save slots from the main menu and clicks slot 0: a new game when it is
    /// empty, a continue otherwise.
    /// </summary>
    protected GameScene OpenSlotZero(bool tutorials = true)
    {
        game = GameScene.Build();
        game.Start();
        Assert.True(Frames.RunUntil(() => !game.scene.screenManager.fadingScreen.activeSelf && !game.scene.inputManager.IsInputDisabled()));
        game.scene.optionsPage.Settings().tutorialOn = tutorials;
        game.scene.titleScreen.pageLeft.menuItems[0].GetComponent<TextItem>().Click();
        Assert.True(Frames.RunUntil(() => game.scene.fileSelectionPage.texts[0].activeSelf && !game.scene.inputManager.IsInputDisabled()));
        game.scene.fileSelectionPage.texts[0].GetComponent<TextItem>().Click();
        Settle();
        return game;
    }

    protected GameScene NewGame(bool tutorials = true)
    {
        return OpenSlotZero(tutorials);
    }

    protected GameScene ContinueGame(bool tutorials = true)
    {
        Restart();
        return OpenSlotZero(tutorials);
    }

    /// <summary>
    /// Presses the paragraph's action button, as its "Icon" child's click does.
    /// </summary>
    protected void PressActionButton()
    {
        GameObject icon = game.pageLeft.pageButton.transform.Find("Icon").gameObject;
        Assert.True(icon.activeSelf);
        icon.GetComponent<Icon>().Click();
        Settle();
    }

    /// <summary>
    /// A new game read up to the paragraph whose action adds map 0, with the button pressed.
    /// </summary>
    protected void ReachTheCartographer()
    {
        NewGame(false);
        Go("The library");
        TurnPage(game.pageLeft.pageSelectorRight);
        TurnPage(game.pageLeft.pageSelectorRight);
        Go("The cartographer");
        Assert.Empty(Choices());
        PressActionButton();
    }

    protected void ReachTheGarden()
    {
        ReachTheCartographer();
        Go("The garden");
        PressActionButton();
    }

    /// <summary>
    /// A new game read up to the locked door, with the chest's and the satchel's items.
    /// </summary>
    protected void ReachTheLockedDoor()
    {
        ReachTheCartographer();
        Go("The chest");
        PressActionButton();
        Go("The satchel");
        PressActionButton();
        Go("The chest", "The locked door");
        Assert.Equal(new[] { 4, 5, 1, 3, 7 }, game.playerState.items.Select(i => i.index));
    }

    protected void Go(params string[] titles)
    {
        foreach (string title in titles)
        {
            Choose(title);
        }
    }

    /// <summary>
    /// Plays frames until input has stayed enabled for a second, the end of a chain of fades.
    /// </summary>
    protected void Settle()
    {
        float enabledFor = 0;
        Assert.True(Frames.RunUntil(() =>
        {
            enabledFor = game.scene.inputManager.IsInputDisabled() ? 0 : enabledFor + Frames.step;
            return enabledFor >= 1;
        }));
    }

    protected string[] Choices()
    {
        return game.pageLeft.choicesTexts.Where(c => c.activeSelf).Select(c => c.GetComponent<TextMeshProUGUI>().text).ToArray();
    }

    protected string LeftText()
    {
        return game.pageLeft.dropCapTextTop.activeSelf ? game.pageLeft.dropCapTextTop.GetComponent<TextMeshProUGUI>().text : game.pageLeft.paragraphText.GetComponent<TextMeshProUGUI>().text;
    }

    protected void Choose(string title)
    {
        game.pageLeft.choicesTexts.First(c => c.activeSelf && c.GetComponent<TextMeshProUGUI>().text == title).GetComponent<TextItem>().Click();
        Settle();
    }

    protected void TurnPage(GameObject selector)
    {
        selector.GetComponent<Icon>().Click();
        Settle();
    }

    protected static string Text(GameObject gameObject)
    {
        return gameObject.GetComponent<TextMeshProUGUI>().text;
    }
}
