/*
 * Tests the notes and spirits tabs. Opening an entry hides the list and shows its sheet, the
 * return button restores the list, and the kind of note decides which element shows. A spirit's
 * sheet starts with unknown fields and shows seal 6 with its seal text until paragraph 161 has
 * been shown; after that the names and the spirit's own seal appear.
 */
using TMPro;
using UnityEngine;
using Xunit;

public class NoteTests : GameTest
{
    void Open(TextMeshProUGUI text)
    {
        text.GetComponent<TextItem>().Click();
        Settle();
    }

    void Return(GameObject returnButton)
    {
        returnButton.GetComponent<Icon>().Click();
        Settle();
    }

    void ReachTheLetters()
    {
        ReachTheCartographer();
        Go("The letters");
        PressActionButton();
    }

    [Fact]
    public void APlainNoteShowsItsTextAndReturnsToTheList()
    {
        ReachTheLetters();
        NoteTextsManager notes = game.noteTextsManager;

        // Plain note text is wrapped in a leading newline and two trailing ones, and the list
        // entry hides while the sheet is open.
        Open(notes.texts[0]);
        Assert.True(notes.description.gameObject.activeInHierarchy);
        Assert.Equal("\nText of note 0.\n\n", notes.description.text);
        Assert.True(notes.scrollBar.activeSelf);
        Assert.False(notes.texts[0].gameObject.activeSelf);

        Return(notes.returnButton);
        Assert.False(notes.description.gameObject.activeInHierarchy);
        Assert.True(notes.texts[0].gameObject.activeSelf);
        // After returning, the whole list is back, down to note 16.
        Assert.True(notes.texts[16].gameObject.activeSelf);

        Open(notes.texts[2]);
        Assert.Equal("\nText of note 2.\n\n", notes.description.text);
        Assert.True(notes.description.gameObject.activeInHierarchy);
    }

    [Fact]
    public void SpecialNotesShowTheirElement()
    {
        ReachTheLetters();
        NoteTextsManager notes = game.noteTextsManager;

        Open(notes.texts[1]);
        Assert.True(notes.planetsTable.activeSelf);
        // Note 1 opens the planets table; its child 20 reads Colour 3.
        Assert.Equal("Colour 3", notes.planetsTable.transform.GetChild(20).GetComponent<TextMeshProUGUI>().text);
        Return(notes.returnButton);
        Assert.False(notes.planetsTable.activeSelf);

        Open(notes.texts[10]);
        Assert.True(notes.specialText.gameObject.activeSelf);
        // Note 10 uses the special text without the surrounding newlines, while note 12's
        // inscription keeps them.
        Assert.Equal("Text of note 10.", notes.specialText.text);
        Return(notes.returnButton);

        Open(notes.texts[12]);
        Assert.True(notes.inscriptionText.gameObject.activeSelf);
        Assert.Equal("\nText of note 12.\n\n", notes.inscriptionText.text);
        Return(notes.returnButton);

        Open(notes.texts[15]);
        Assert.True(notes.table.activeSelf);
        // Note 15's table shows its first nested cell.
        Assert.True(notes.table.transform.GetChild(0).GetChild(0).GetChild(0).gameObject.activeSelf);
        Return(notes.returnButton);

        Open(notes.texts[16]);
        Assert.True(notes.map.activeSelf);
    }

    [Fact]
    public void ASpiritSheetHidesItsUnknownFieldsUntilTheEvocationParagraphIsShown()
    {
        ReachTheCartographer();
        Go("The apparition");
        PressActionButton();
        SpiritTextsManager spirits = game.spiritTextsManager;
        // Spirit 5's name reads ??? in the list until it is known.
        Assert.Equal("???", spirits.texts[5].text);

        Open(spirits.texts[0]);
        Assert.Equal("<b>Name:</b> ???", spirits.spiritName.text);
        Assert.Equal("<b>Title:</b> Title 0", spirits.title.text);
        Assert.Equal("<b>Tower:</b> Tower 0", spirits.tower.text);
        Assert.Equal("Note on spirit 0.", spirits.note.text);
        Assert.Same(spirits.seals[0], spirits.sealImage.GetComponent<UnityEngine.UI.Image>().sprite);
        Return(spirits.returnButton);
        Assert.False(spirits.title.gameObject.activeSelf);
        Assert.True(spirits.texts[0].gameObject.activeSelf);

        Open(spirits.texts[5]);
        // An unknown spirit shows seals[6] and the seal text instead of its own seal.
        Assert.Same(spirits.seals[6], spirits.sealImage.GetComponent<UnityEngine.UI.Image>().sprite);
        Assert.True(spirits.sealText.activeSelf);
        Return(spirits.returnButton);

        Go("The cartographer", "The chest");
        PressActionButton();
        Go("The cartographer", "The exchange");
        PressActionButton();
        Go("The planet altar");
        TurnPage(game.pageLeft.pageSelectorRight);
        // At the planet altar, planet 5 followed by OK shows paragraph 161. The tab is then opened
        // again through page button 4 before its texts are read.
        game.evocationPlanet.planets[5].GetComponent<PageButton>().Click();
        game.evocationPlanet.okButton.GetComponent<Icon>().Click();
        Settle();
        Assert.True(game.gameScreen.IsParagraphShown(161));
        game.pageRight.pageButtonIcons[4].GetComponent<PageButton>().Click();
        Settle();

        Assert.Equal("Zepar", spirits.texts[5].text);
        Open(spirits.texts[0]);
        // Spirit 0's name becomes known as well, not only spirit 5's.
        Assert.Equal("<b>Name:</b> Spirit0", spirits.spiritName.text);
        Return(spirits.returnButton);
        Open(spirits.texts[5]);
        // Spirit 5 now shows its own seal and no seal text.
        Assert.Same(spirits.seals[5], spirits.sealImage.GetComponent<UnityEngine.UI.Image>().sprite);
        Assert.False(spirits.sealText.activeSelf);
    }
}
