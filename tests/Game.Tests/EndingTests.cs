/*
 * Tests the endings and their score screen, the hint and tutorial popups and the title menu.
 * PlayTheEnding goes to an ending's paragraph, clicks the left page's action icon and waits for
 * the title's main menu to show with input enabled again. The ending tests then read the score
 * texts, the spheres sprite and the achievements in GlobalDataManager. The credits and exit tests
 * start from StartUp at the title instead of from a game.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EndingTests : GameTest
{
    /// <summary>
    /// The title's left page, which holds the score row, the spheres sprite, the main menu and the
    /// menu items.
    /// </summary>
    TitleScreenPageLeft Title()
    {
        return game.scene.titleScreen.pageLeft;
    }

    void ReachTheChest()
    {
        ReachTheCartographer();
        Go("The chest");
        PressActionButton();
    }

    void PlayTheEnding(string title)
    {
        Go(title);
        game.pageLeft.pageButton.transform.Find("Icon").GetComponent<Icon>().Click();
        // Both conditions are needed: the menu must be visible and input must no longer be
        // disabled before the tests click anything.
        Assert.True(Frames.RunUntil(() => Title().mainMenu.activeSelf && !game.scene.inputManager.IsInputDisabled(), 120));
    }

    [Fact]
    public void ACleanSolarEndingRecordsItselfAndScoresTheFixedStars()
    {
        ReachTheChest();

        PlayTheEnding("The solar ending");

        // With no errors or hints the score row reads 0, 0, 0, Off, and the spheres show sprite 8.
        Assert.Equal(new[] { "0", "0", "0", "Off" }, Title().scoreValues.Select(v => v.text));
        Assert.Equal("Score", Title().scoreTitle.text);
        Assert.Same(Title().spheresSprites[8], Title().spheres.sprite);
        Assert.True(GlobalDataManager.HasAchievement("FIXED_STARS"));
        Assert.True(GlobalDataManager.HasAchievement("THANK_YOU_FROM_THE_TEAM"));
        // The dark ending test makes the same call and gets 1, so the two endings leave different
        // records in the global data.
        Assert.Equal(2, GlobalDataManager.AddEnding(1));

        // Clicking the main menu text hides it and brings up the menu items, the first reading
        // Play.
        Title().mainMenu.GetComponent<TextItem>().Click();
        Assert.True(Frames.RunUntil(() => Title().menuItems[0].activeSelf && !game.scene.inputManager.IsInputDisabled()));
        Assert.False(Title().mainMenu.activeSelf);
        Assert.Equal("Play", Title().menuItems[0].GetComponent<TextMeshProUGUI>().text);
    }

    [Fact]
    public void ADarkEndingWithAnErrorAndHintsScoresLower()
    {
        ReachTheChest();
        // One error, one intuition and one revelation come before this ending, and the score row
        // then reads 1, 1, 1, On with sprite 6 and no FIXED_STARS.
        game.scene.root.GetComponentInChildren<ScoreManager>().AddError();
        game.pageRight.topButtonIcons[0].GetComponent<Icon>().Click();
        game.helpManager.right.GetComponent<Icon>().Click();
        game.helpManager.close.GetComponent<Icon>().Click();
        Settle();

        PlayTheEnding("The dark ending");

        Assert.Equal(new[] { "1", "1", "1", "On" }, Title().scoreValues.Select(v => v.text));
        Assert.Same(Title().spheresSprites[6], Title().spheres.sprite);
        Assert.False(GlobalDataManager.HasAchievement("FIXED_STARS"));
        Assert.Equal(1, GlobalDataManager.AddEnding(1));
    }

    [Fact]
    public void TheFourthEndingGrantsAllEndingsAndTheFallenEndingScoresDark()
    {
        ReachTheChest();
        // Endings 0 to 2 are recorded first, so the fallen ending completes the set and grants
        // ALL_ENDINGS.
        GlobalDataManager.AddEnding(0);
        GlobalDataManager.AddEnding(1);
        GlobalDataManager.AddEnding(2);

        PlayTheEnding("The fallen ending");

        Assert.True(GlobalDataManager.HasAchievement("ALL_ENDINGS"));
        Assert.Equal("On", Title().scoreValues[3].text);
        Assert.Same(Title().spheresSprites[7], Title().spheres.sprite);
    }

    [Fact]
    public void AHelpHintCountsItsIntuitionAndRevelationOnce()
    {
        ReachTheCartographer();
        WAD wad = game.scene.wadManager.wad;

        // Opening the help popup shows the first hint and counts one intuition; moving right shows
        // the second and counts one revelation.
        game.pageRight.topButtonIcons[0].GetComponent<Icon>().Click();
        Assert.True(game.helpManager.popup.activeSelf);
        Assert.Equal("Intuition", game.helpManager.title.text);
        Assert.Equal("Hint 0", game.helpManager.description.text);
        Assert.Equal(1, wad.numIntuitions);

        game.helpManager.right.GetComponent<Icon>().Click();
        Assert.Equal("Revelation", game.helpManager.title.text);
        Assert.Equal("Hint 1", game.helpManager.description.text);
        Assert.Equal(1, wad.numRevelations);
        // Going left, right again, closing and reopening must leave both counts at 1.
        game.helpManager.left.GetComponent<Icon>().Click();
        game.helpManager.right.GetComponent<Icon>().Click();
        game.helpManager.close.GetComponent<Icon>().Click();
        Assert.False(game.helpManager.popup.activeSelf);

        game.pageRight.topButtonIcons[0].GetComponent<Icon>().Click();
        game.helpManager.right.GetComponent<Icon>().Click();
        Assert.Equal(1, wad.numIntuitions);
        Assert.Equal(1, wad.numRevelations);
    }

    [Fact]
    public void ATutorialShowsOncePerGameAndNotWithTheSwitchOff()
    {
        // Tutorials are on for this new game, and opening the map shows the MAP tutorial in the
        // scene popup.
        NewGame(true);
        Go("The library");
        TurnPage(game.pageLeft.pageSelectorRight);
        TurnPage(game.pageLeft.pageSelectorRight);
        Go("The cartographer");
        game.pageLeft.pageButton.transform.Find("Icon").GetComponent<Icon>().Click();
        Assert.True(Frames.RunUntil(() => game.scene.popup.gameObject.activeSelf));
        Assert.Equal("Tutorial MAP", game.scene.popup.title.GetComponent<TextMeshProUGUI>().text);
        game.scene.popup.closeButton.GetComponent<Icon>().Click();
        Settle();
        // Closing the popup leaves no tutorial data for MAP.
        Assert.Null(game.tutorialManager.GetTutorialData("MAP"));

        // Continuing with false keeps MAP marked as displayed, and the chest marks ITE as
        // displayed without opening the popup.
        ContinueGame(false);
        Assert.True(game.tutorialManager.IsTutorialDisplayed("MAP"));
        Go("The chest");
        PressActionButton();
        Assert.False(game.scene.popup.gameObject.activeSelf);
        Assert.True(game.tutorialManager.IsTutorialDisplayed("ITE"));
    }

    [Fact]
    public void TheMainMenuTextOfTheInGameOptionsReturnsToTheTitle()
    {
        ReachTheCartographer();
        // The second top button opens the options page, which offers a main menu text during a
        // game.
        game.pageRight.topButtonIcons[1].GetComponent<Icon>().Click();
        Settle();
        Assert.True(game.scene.optionsPage.mainMenuText.gameObject.activeSelf);

        game.scene.optionsPage.mainMenuText.GetComponent<TextItem>().Click();
        Assert.True(Frames.RunUntil(() => Title().menuItems[0].activeSelf && !game.scene.inputManager.IsInputDisabled()));
        Settle();

        // Back at the title, the game's page decorations are hidden and the title shows its
        // SPHERES page.
        Assert.False(game.pageLeft.dropCapTextTop.activeSelf);
        Assert.False(game.pageRight.frames[0].activeSelf);
        Assert.Equal(TitlePageType.SPHERES, game.scene.titleScreen.currentPage);
    }

    [Fact]
    public void CreditsRollFromTheMenuAndReturnToIt()
    {
        Scene scene = StartUp();
        scene.titleScreen.pageLeft.menuItems[2].GetComponent<TextItem>().Click();
        // Credits count as running only once both the manager and its root are active.
        Assert.True(Frames.RunUntil(() => scene.creditsManager.gameObject.activeSelf && scene.creditsManager.root.gameObject.activeSelf));
        Assert.Equal("Thank you for playing", scene.creditsManager.thanks.GetComponent<TextMeshProUGUI>().text);

        // Passing 1 as the last argument makes Assert.Equal round both values to one decimal
        // place, so the thanks text must end near y 540.
        Assert.True(Frames.RunUntil(() => !scene.creditsManager.gameObject.activeSelf, 60));
        Assert.Equal(540, scene.creditsManager.thanks.position.y, 1);
        Assert.True(GlobalDataManager.HasAchievement("THANK_YOU_FROM_THE_TEAM"));
        Assert.False(scene.inputManager.IsInputDisabled());
        // After the credits the menu item is back in Normal style and input is enabled again.
        Assert.Equal(FontStyles.Normal, scene.titleScreen.pageLeft.menuItems[2].GetComponent<TextMeshProUGUI>().fontStyle);
    }

    [Fact]
    public void ExitAsksFirstCancelStaysAndOkQuits()
    {
        Scene scene = StartUp();
        bool quit = false;
        // The quitting event only sets a flag here, so the test sees whether Ok would quit the
        // application.
        Application.quitting += () => quit = true;
        TextItem exit = scene.titleScreen.pageLeft.menuItems[3].GetComponent<TextItem>();

        exit.Click();
        // One frame is stepped after the click before the popup is checked.
        Frames.Step();
        Assert.True(scene.popup.gameObject.activeSelf);
        Assert.Equal("Leave the game?", scene.popup.text.GetComponent<TextMeshProUGUI>().text);
        // Cancel closes the popup without quitting and gives input back.
        scene.popup.cancelButton.GetComponent<Icon>().Click();
        Assert.False(scene.popup.gameObject.activeSelf);
        Assert.False(quit);
        Assert.False(scene.inputManager.IsInputDisabled());

        exit.Click();
        Frames.Step();
        scene.popup.okButton.GetComponent<Icon>().Click();
        Assert.True(quit);
    }
}
