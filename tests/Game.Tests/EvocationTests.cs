/*
 * Tests the four evocation puzzles that open once the chest and the exchange have run: planets,
 * towers, a name and a seal. Each puzzle is opened by going to its paragraph and turning the left
 * page, then answered through clicks, drags or key presses and confirmed with its OK button. A
 * wrong answer adds one to the save data's error count and leads to one paragraph, and the right
 * answer leads to the next one without adding an error.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class EvocationTests : GameTest
{
    /// <summary>
    /// The chest and the exchange both run their actions, the state every puzzle here starts from.
    /// </summary>
    void ReachTheExchange()
    {
        ReachTheCartographer();
        Go("The chest");
        PressActionButton();
        Go("The cartographer", "The exchange");
        PressActionButton();
    }

    void Open(string title)
    {
        Go(title);
        TurnPage(game.pageLeft.pageSelectorRight);
    }

    /// <summary>
    /// Each click is followed by Settle so the next assertion sees the finished state.
    /// </summary>
    void Click(GameObject button)
    {
        button.GetComponent<Icon>().Click();
        Settle();
    }

    int Errors()
    {
        return game.scene.wadManager.wad.numErrors;
    }

    [Fact]
    public void ThePlanetEvocationWantsPlanetFive()
    {
        ReachTheExchange();
        Open("The planet altar");
        EvocationPlanetManager planets = game.evocationPlanet;
        Assert.True(planets.gameObject.activeSelf);
        Assert.False(planets.okButton.activeSelf);

        // OK appears only after a planet is chosen; planet 2 is wrong and leads to paragraph 160,
        // and planet 5 then leads to 161.
        planets.planets[2].GetComponent<PageButton>().Click();
        Settle();
        Assert.True(planets.okButton.activeSelf);
        Click(planets.okButton);
        Assert.Equal(1, Errors());
        Assert.Equal(160, game.gameScreen.CurrentParagraphIndex());

        planets.planets[5].GetComponent<PageButton>().Click();
        Click(planets.okButton);
        Assert.Equal(161, game.gameScreen.CurrentParagraphIndex());
        Assert.Equal(1, Errors());
    }

    /// <summary>
    /// Simulates a mouse drag of the next spirit token onto a tower's position, with the button
    /// held through one stepped frame and released afterwards.
    /// </summary>
    void PlaceToken(int tower)
    {
        EvocationTowerManager towers = game.evocationTower;
        DraggableSpirit token = towers.spiritToPlace.GetComponentInChildren<DraggableSpirit>();
        Input.SetMouseButton(0, true);
        token.Pressed();
        token.DragBegin();
        token.OnDrag(new PointerEventData(EventSystem.current) { position = towers.towers[tower].transform.position });
        Frames.Step();
        Input.SetMouseButton(0, false);
        token.Unpressed();
        token.DragEnd();
        Settle();
    }

    /// <summary>
    /// Places the six planets in queue order on the towers that hold them in this rank.
    /// </summary>
    void PlaceRank(int[] rank)
    {
        for (int planet = 0; planet < 6; planet++)
        {
            // IndexOf finds the tower that holds this planet in the rank; with a rank of 3, 0, 5,
            // 1, 2, 4, planet 0 goes on tower 1.
            PlaceToken(System.Array.IndexOf(rank, planet));
        }
        Assert.True(game.evocationTower.okButton.activeSelf);
    }

    [Fact]
    public void TheTowersOpenTheirParagraphsRankByRankAndTheRankIsSaved()
    {
        ReachTheExchange();
        Open("The towers");
        EvocationTowerManager towers = game.evocationTower;
        Assert.Equal(0, towers.currentCrownIndex);

        // At crown 0 the marquis rank is wrong: it costs one error, leads to paragraph 162 and
        // leaves the crown at 0.
        PlaceRank(towers.marquis);
        Click(towers.okButton);
        Assert.Equal(1, Errors());
        Assert.Equal(0, towers.currentCrownIndex);
        Assert.Equal(162, game.gameScreen.CurrentParagraphIndex());

        // Kings is right at crown 0 and advances the crown to 1, where marquis is right and leads
        // to 163, moving to crown 2, which is saved.
        PlaceRank(towers.kings);
        Click(towers.okButton);
        Assert.Equal(1, towers.currentCrownIndex);
        PlaceRank(towers.marquis);
        Click(towers.okButton);
        Assert.Equal(163, game.gameScreen.CurrentParagraphIndex());
        Assert.Equal(2, towers.currentCrownIndex);
        Assert.Equal(2, game.scene.wadManager.wad.currentCrown);

        // The saved crown 2 comes back after continuing, and princes then dukes lead to paragraph
        // 165.
        ContinueGame(false);
        Assert.Equal(2, game.evocationTower.currentCrownIndex);
        Go("The exchange", "The second towers");
        TurnPage(game.pageLeft.pageSelectorRight);
        PlaceRank(game.evocationTower.princes);
        Click(game.evocationTower.okButton);
        PlaceRank(game.evocationTower.dukes);
        Click(game.evocationTower.okButton);
        Assert.Equal(165, game.gameScreen.CurrentParagraphIndex());
    }

    /// <summary>
    /// Clicks a key or a node, which forward the click as a text does.
    /// </summary>
    void Press(GameObject keyOrNode)
    {
        keyOrNode.GetComponent<TextItem>().Click();
        Settle();
    }

    void Type(string name)
    {
        foreach (char c in name.ToUpperInvariant())
        {
            // Keys are indexed by letter, so Z presses key 25; only A to Z map to a key, and any
            // other character gives an index outside 0 to 25.
            Press(game.evocationName.uiItems[c - 'A']);
        }
    }

    [Fact]
    public void TheNameEvocationWantsTheNameOfSpiritFive()
    {
        ReachTheExchange();
        Open("The name stone");
        EvocationNameManager stone = game.evocationName;

        // The name shows with a capital first letter, and Zepp is wrong: one error and paragraph
        // 166.
        Type("zepp");
        Assert.Equal("Zepp", stone.spiritName.text);
        Click(stone.okButton);
        Assert.Equal(1, Errors());
        Assert.Equal(166, game.gameScreen.CurrentParagraphIndex());

        // Cancel removes the last letter, so Zepp becomes Zep and typing ar gives Zepar, which
        // leads to 167.
        Click(stone.cancelButton);
        Type("ar");
        Assert.Equal("Zepar", stone.spiritName.text);
        Click(stone.okButton);
        Assert.Equal(167, game.gameScreen.CurrentParagraphIndex());
        Assert.Equal(1, Errors());
    }

    [Fact]
    public void TheSealEvocationWantsTheLatinPatternOnNeighbours()
    {
        ReachTheExchange();
        Open("The seal stone");
        EvocationSealManager seal = game.evocationSeal;

        // After this sequence node 8's pressed marker is off, and a wrong OK costs one error,
        // leads to 168 and turns node 0's marker off.
        Press(seal.nodes[0]);
        Press(seal.nodes[8]);
        Press(seal.nodes[3]);
        Press(seal.nodes[6]);
        Assert.False(seal.nodes[8].transform.GetChild(0).gameObject.activeSelf);
        Click(seal.okButton);
        Assert.Equal(1, Errors());
        Assert.Equal(168, game.gameScreen.CurrentParagraphIndex());
        Assert.False(seal.nodes[0].transform.GetChild(0).gameObject.activeSelf);

        // The path 4, 5, 2, 1, 0 is accepted and leads to 169 without a new error.
        foreach (int node in new[] { 4, 5, 2, 1, 0 })
        {
            Press(seal.nodes[node]);
        }
        Click(seal.okButton);
        Assert.Equal(169, game.gameScreen.CurrentParagraphIndex());
        Assert.Equal(1, Errors());
    }

    [Fact]
    public void PointingAtANeighbourOfTheLastNodePreviewsItsSegment()
    {
        ReachTheExchange();
        Open("The seal stone");
        EvocationSealManager seal = game.evocationSeal;
        // A node's first child is its pressed marker.
        GameObject pressed = seal.nodes[1].transform.GetChild(0).gameObject;
        Press(seal.nodes[0]);

        // With node 0 pressed, pointing at node 1 lights its marker and shows segment 0 at half
        // alpha; unselecting hides both again.
        seal.nodes[1].GetComponent<TextItem>().Select();
        Assert.True(pressed.activeSelf);
        Assert.True(seal.segments[0].activeSelf);
        Assert.Equal(0.5f, seal.segments[0].GetComponent<UnityEngine.UI.Image>().color.a);
        seal.nodes[1].GetComponent<TextItem>().Unselect();
        Assert.False(pressed.activeSelf);
        Assert.False(seal.segments[0].activeSelf);
    }
}
