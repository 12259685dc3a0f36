/*
 * Walks through reading the book from a new game. The tests check the drop cap, the paragraph
 * text, the order of choices, one-shot choices, paging within a long paragraph, and the special
 * elements pages can show. They also check that reaching a paragraph's last page saves the slot,
 * and that continuing restores it. Text and choices are read back through GameTest helpers after
 * each Choose or TurnPage.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class ReadingTests : GameTest
{
    [Fact]
    public void NewGameShowsThePrologueWithItsDropCapAndChoices()
    {
        NewGame();

        Assert.Equal(0, game.gameScreen.CurrentParagraphIndex());
        // The paragraph's first letter is drawn as a drop-cap sprite named after it, so the left
        // text starts from the second letter.
        Assert.Equal("O", game.pageLeft.dropCap.GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.Equal("nce upon a time the book opened by itself.", LeftText());
        Assert.Equal(new[] { "The library", "The well", "The special pages", "The table", "The drawn map" }, Choices());
        Assert.False(game.pageRight.gameObject.activeSelf);
        // On the title screen, musics[0] plays on source1 (see StartupTests). A new game moves
        // play to musics[1] on source2.
        Assert.Same(game.scene.musicPlayer.musics[1], game.scene.musicPlayer.source2.clip);
    }

    [Fact]
    public void FollowingAChoiceShowsItsParagraphAndAOneShotChoiceGoesOnceShown()
    {
        NewGame();

        Choose("The well");

        Assert.Equal(11, game.gameScreen.CurrentParagraphIndex());
        Assert.Equal("ater echoes far below.", LeftText());
        Assert.Equal(new[] { "The prologue", "The library" }, Choices());
        Assert.False(game.pageRight.gameObject.activeSelf);

        Choose("The prologue");

        // "The well" was followed once and is now gone from the prologue's five choices, leaving
        // four in their original order.
        Assert.Equal(new[] { "The library", "The special pages", "The table", "The drawn map" }, Choices());
    }

    [Fact]
    public void PagesTurnBothWaysAndChoicesWaitForTheLastPage()
    {
        NewGame();
        Choose("The library");
        // "The library" runs over several pages, so no choices show yet and the forward selector
        // is active.
        Assert.Empty(Choices());
        Assert.True(game.pageLeft.pageSelectorRight.activeSelf);

        TurnPage(game.pageLeft.pageSelectorRight);
        // Pages after the first are read in full from paragraphText, with no drop cap.
        Assert.Equal("Dust falls from the highest books.", Text(game.pageLeft.paragraphText));
        Assert.Empty(Choices());

        TurnPage(game.pageLeft.pageSelectorLeft);
        Assert.Equal("ong shelves rise into the dark.", LeftText());

        // Two turns from the first page reach the library's third and last page. Only there do the
        // choices appear, and the forward selector hides.
        TurnPage(game.pageLeft.pageSelectorRight);
        TurnPage(game.pageLeft.pageSelectorRight);
        Assert.Equal("The way goes on between the shelves.", Text(game.pageLeft.paragraphText));
        Assert.Equal(new[] { "The prologue", "The well", "The special pages", "The cartographer" }, Choices());
        Assert.False(game.pageLeft.pageSelectorRight.activeSelf);
    }

    [Fact]
    public void SpecialPagesShowTheirElements()
    {
        NewGame();
        Choose("The special pages");
        // Each page turn below brings up one element in turn: caption, planets table, filler,
        // illustration, inscription, circle.
        Assert.Equal("A caption under the text", Text(game.pageLeft.specialText));
        Assert.True(game.pageLeft.specialText.activeSelf);

        TurnPage(game.pageLeft.pageSelectorRight);
        Assert.True(game.pageLeft.planetsTable.activeSelf);
        Assert.Equal("Planet", Text(game.pageLeft.planetsTable.transform.GetChild(0).gameObject));
        Assert.Equal("Metal 6", Text(game.pageLeft.planetsTable.transform.GetChild(15).gameObject));
        Assert.Equal("Exaltation 0", Text(game.pageLeft.planetsTable.transform.GetChild(25).gameObject));

        TurnPage(game.pageLeft.pageSelectorRight);
        Assert.False(game.pageLeft.planetsTable.activeSelf);
        Assert.Same(game.pageLeft.fillerSprites[1], game.pageLeft.filler.GetComponent<UnityEngine.UI.Image>().sprite);
        Assert.True(game.pageLeft.filler.activeSelf);

        // Showing the illustration page records it in GlobalDataManager, so illustration 3 is
        // unlocked only after the turn.
        Assert.False(GlobalDataManager.HasIllustration(3));
        TurnPage(game.pageLeft.pageSelectorRight);
        Assert.Same(game.pageLeft.illustrationSprites[3], game.pageLeft.illustration.GetComponent<UnityEngine.UI.Image>().sprite);
        Assert.True(game.pageLeft.illustration.activeInHierarchy);
        Assert.True(GlobalDataManager.HasIllustration(3));

        TurnPage(game.pageLeft.pageSelectorRight);
        Assert.Equal("Carved words", Text(game.pageLeft.inscriptionText));
        Assert.True(game.pageLeft.inscriptionText.activeSelf);

        TurnPage(game.pageLeft.pageSelectorRight);
        Assert.True(game.pageLeft.circle.activeSelf);
        Assert.Equal("The circle", Text(game.pageLeft.circle.transform.GetChild(0).gameObject));
        Assert.Equal(new[] { "The prologue" }, Choices());

        // The table sits on the second page of "The table", while the map shows on the first page
        // of "The drawn map".
        Choose("The prologue");
        Choose("The table");
        TurnPage(game.pageLeft.pageSelectorRight);
        Assert.True(game.pageLeft.table.activeSelf);
        Assert.Equal("The table", Text(game.pageLeft.table.transform.GetChild(0).gameObject));
        Assert.True(game.pageLeft.table.transform.GetChild(1).GetChild(0).GetChild(0).gameObject.activeSelf);

        Choose("The prologue");
        Choose("The drawn map");
        Assert.True(game.pageLeft.map.activeSelf);
        Assert.Equal("The map", Text(game.pageLeft.map.transform.GetChild(0).gameObject));
    }

    [Fact]
    public void LastPageSavesTheSlotAndContinuingShowsTheSameParagraph()
    {
        NewGame();
        Choose("The well");
        Choose("The library");
        // These two turns reach the library's last page, which writes slot 0.
        TurnPage(game.pageLeft.pageSelectorRight);
        TurnPage(game.pageLeft.pageSelectorRight);
        Assert.False(game.scene.wadManager.IsFileEmpty(0));
        Restart();

        ContinueGame();

        // Continuing opens paragraph 1, the library, at its first page, and unlike a new game the
        // right page is shown.
        Assert.Equal(1, game.gameScreen.CurrentParagraphIndex());
        Assert.Equal("ong shelves rise into the dark.", LeftText());
        Assert.True(game.pageRight.gameObject.activeSelf);
        TurnPage(game.pageLeft.pageSelectorRight);
        TurnPage(game.pageLeft.pageSelectorRight);
        // "The well" is missing from the library's last-page choices, which earlier listed it.
        // This shows the one-shot state from before the save came back with it.
        Assert.Equal(new[] { "The prologue", "The special pages", "The cartographer" }, Choices());
    }
}
