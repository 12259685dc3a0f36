/*
 * Tests map 0, which the cartographer's action adds. Clicking a location shows its paragraph and
 * moves the marker, and unknown locations are revealed. Clicks are refused before the page is
 * turned and on a locked paragraph. The selectors step between maps 1 to 3, and the mouse wheel
 * zooms between fixed limits.
 */
using UnityEngine;
using Xunit;

public class MapTests : GameTest
{
    void ClickLocation(Map map, int location)
    {
        // The click handler is called directly, with no event data.
        map.highlights[location].GetComponent<MapButton>().OnPointerClick(null);
        Settle();
    }

    [Fact]
    public void ClickingALocationShowsItsParagraphAndMovesTheMarker()
    {
        ReachTheCartographer();
        Map map = game.maps[0];

        // Location 0 leads to paragraph 30, and the marker moves to that location's monk position.
        ClickLocation(map, 0);

        Assert.Equal(30, game.gameScreen.CurrentParagraphIndex());
        Assert.Equal("ere the journey begins.", LeftText());
        Assert.Equal(0, map.currentLocationIndex);
        Assert.True(map.currentLocationIcon.activeSelf);
        Assert.Equal(map.mapLocations[0].monkPosition.position, map.currentLocationIcon.transform.position);
    }

    [Fact]
    public void AnUnknownLocationIsRevealedWhenVisited()
    {
        ReachTheCartographer();
        Map map = game.maps[0];
        // An unvisited location shows the unknown icon until a click on it (paragraph 32) clears
        // the flag and sets its own icon.
        Assert.Equal("Unknown Location", map.highlights[2].GetComponent<MapButton>().icon.name);

        ClickLocation(map, 2);

        Assert.Equal(32, game.gameScreen.CurrentParagraphIndex());
        Assert.False(map.mapLocations[2].unknown);
        Assert.Equal("Location 2", map.highlights[2].GetComponent<MapButton>().icon.name);
        Assert.True(map.highlights[2].activeSelf);
    }

    [Fact]
    public void TheMapIsLockedUntilTheLastPageAndOnALockedParagraph()
    {
        ReachTheCartographer();
        Map map = game.maps[0];
        ClickLocation(map, 0);

        // Before the page is turned, the click on location 1 is ignored and the paragraph stays
        // 30.
        ClickLocation(map, 1);
        Assert.Equal(30, game.gameScreen.CurrentParagraphIndex());

        TurnPage(game.pageLeft.pageSelectorRight);
        ClickLocation(map, 1);
        Assert.Equal(31, game.gameScreen.CurrentParagraphIndex());
        Assert.Equal(1, map.currentLocationIndex);

        // On paragraph 31 location 0 is refused, and the marker stays on location 1.
        ClickLocation(map, 0);
        Assert.Equal(31, game.gameScreen.CurrentParagraphIndex());
        Assert.Equal(1, map.currentLocationIndex);
    }

    [Fact]
    public void MapSelectorsSwitchBetweenMapsOneToThree()
    {
        ReachTheCartographer();
        Go("The harbour");
        PressActionButton();
        Go("The bridge");
        PressActionButton();
        Go("The mountain");
        PressActionButton();
        // Three more maps bring the index to 3, the last one, so only the left selector shows.
        Assert.Equal(3, game.gameScreen.CurrentMapIndex());
        Assert.True(game.pageRight.mapSelectorLeft.activeSelf);
        Assert.False(game.pageRight.mapSelectorRight.activeSelf);

        game.pageRight.mapSelectorLeft.GetComponent<Icon>().Click();
        Settle();

        Assert.Equal(2, game.gameScreen.CurrentMapIndex());
        Assert.Equal("Map 2", game.maps[2].scrollText.text);
        Assert.True(game.maps[2].highlights[0].activeSelf);
        Assert.False(game.maps[3].highlights[0].activeSelf);
        Assert.True(game.pageRight.mapSelectorRight.activeSelf);

        game.pageRight.mapSelectorRight.GetComponent<Icon>().Click();
        Settle();
        Assert.Equal(3, game.gameScreen.CurrentMapIndex());
    }

    [Fact]
    public void TheWheelZoomsTheMapWithinItsLimits()
    {
        ReachTheCartographer();
        Transform background = game.maps[0].background.transform;
        // The unzoomed scale is 0.5. The mouse is placed over the map before the wheel turns.
        Assert.Equal(0.5f, background.localScale.x);
        Input.mousePosition = game.maps[0].transform.position;

        // Scrolling up grows the scale gradually: it is above 0.5 after half a second and held at
        // 1 after 20 seconds. Scrolling down brings it back to 0.5.
        Input.SetAxis("Mouse ScrollWheel", 1);
        Frames.Run(0.5f);
        float zoomed = background.localScale.x;
        Assert.True(zoomed > 0.5f);
        Frames.Run(20);
        Assert.Equal(1, background.localScale.x, 3);

        Input.SetAxis("Mouse ScrollWheel", -1);
        Frames.Run(20);
        Assert.Equal(0.5f, background.localScale.x, 3);
    }
}
