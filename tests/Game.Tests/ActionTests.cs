/*
 * Tests that paragraph actions change the player state, the right page's tabs, the maps and the
 * saved data. Each test reaches the cartographer, moves through choices with Go and runs the
 * paragraph's actions with PressActionButton. It then checks the icons and texts on screen against
 * game.playerState and game.scene.wadManager.wad. One test copies the whole Resources folder under
 * dataPath, edits one paragraph file there and points Resources.root at the copy. It puts the old
 * root back in a finally block.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ActionTests : GameTest
{
    /// <summary>
    /// The Icon child of the left page's button; one test clicks it to run the garden's actions
    /// directly instead of using PressActionButton.
    /// </summary>
    GameObject ActionIcon()
    {
        return game.pageLeft.pageButton.transform.Find("Icon").gameObject;
    }

    /// <summary>
    /// A tab counts as shown only when its icon and that icon's outline are both active.
    /// </summary>
    void ShowsTab(int tab)
    {
        Assert.True(game.pageRight.pageButtonIcons[tab].activeSelf);
        Assert.True(game.pageRight.pageButtonIcons[tab].GetComponent<PageButton>().outline.activeSelf);
    }

    [Fact]
    public void RewardActionsFillThePlayerStateAndItsTabs()
    {
        ReachTheCartographer();
        // At the cartographer the action icon is hidden, and map 0 is already held and shown on
        // tab 0 under the Maps title.
        Assert.False(ActionIcon().activeSelf);
        Assert.Equal(new[] { 0 }, game.playerState.maps.Select(m => m.index));
        ShowsTab(0);
        Assert.True(game.maps[0].gameObject.activeSelf);
        Assert.Equal("Map 0", game.maps[0].titleScroll.GetComponentInChildren<TextMeshProUGUI>().text);
        Assert.Equal("Maps", Text(game.pageRight.pageTitle));

        Go("The chest");
        PressActionButton();
        // The chest adds items 4 and 5 in that order; icons fill from slot 0, so slot 1 shows item
        // 05 and slot 2 stays hidden.
        Assert.Equal(new[] { 4, 5 }, game.playerState.items.Select(i => i.index));
        ShowsTab(1);
        Assert.Equal("04", game.itemIconsManager.icons[0].GetComponent<Image>().sprite.name);
        Assert.Equal("05", game.itemIconsManager.icons[1].GetComponent<Image>().sprite.name);
        Assert.True(game.itemIconsManager.icons[1].gameObject.activeSelf);
        Assert.False(game.itemIconsManager.icons[2].gameObject.activeSelf);

        Go("The cartographer", "The exchange");
        PressActionButton();
        // The exchange puts item 6 where item 4 was, so the order reads 6, 5 rather than 5, 6, and
        // icon 0 follows the change.
        Assert.Equal(new[] { 6, 5 }, game.playerState.items.Select(i => i.index));
        Assert.Equal("06", game.itemIconsManager.icons[0].GetComponent<Image>().sprite.name);

        Go("The cartographer", "The garden");
        PressActionButton();
        // The garden's ingredients and occult powers fill their lists up to the last icons,
        // ingredient 8 and power 3, and grant NATURAL_MAGICIAN.
        Assert.Equal(9, game.playerState.ingredients.Count);
        Assert.Equal(4, game.playerState.occultPowers.Count);
        ShowsTab(2);
        Assert.True(game.ingredientIconsManager.ingredientIcons[8].gameObject.activeSelf);
        Assert.True(game.ingredientIconsManager.occultPowerIcons[3].gameObject.activeSelf);
        Assert.True(GlobalDataManager.HasAchievement("NATURAL_MAGICIAN"));

        Go("The cartographer", "The letters");
        PressActionButton();
        // The letters bring the note count to 17; the last note, at index 16, shows Note 16 on tab
        // 3 and grants SCHOLAR.
        Assert.Equal(17, game.playerState.notes.Count);
        ShowsTab(3);
        Assert.Equal("Note 16", game.noteTextsManager.texts[16].text);
        Assert.True(game.noteTextsManager.texts[16].gameObject.activeSelf);
        Assert.True(GlobalDataManager.HasAchievement("SCHOLAR"));

        Go("The cartographer", "The apparition");
        PressActionButton();
        // Spirits keep the order 0, 5, 2; spirit 0 shows its name while spirit 5 shows ???, and of
        // the power icons the test expects icon 2 on and icon 0 off.
        Assert.Equal(new[] { 0, 5, 2 }, game.playerState.spirits.Select(s => s.index));
        Assert.Equal(new[] { 2 }, game.playerState.powers.Select(p => p.index));
        ShowsTab(4);
        Assert.True(game.spiritTextsManager.texts[0].gameObject.activeSelf);
        Assert.Equal("Spirit0", game.spiritTextsManager.texts[0].text);
        Assert.Equal("???", game.spiritTextsManager.texts[5].text);
        Assert.True(game.spiritTextsManager.icons[2].gameObject.activeSelf);
        Assert.False(game.spiritTextsManager.icons[0].gameObject.activeSelf);

        // The same items, notes, spirits and powers must also be in the save data, not only on
        // screen.
        WAD wad = game.scene.wadManager.wad;
        Assert.Equal(new[] { 6, 5 }, wad.items);
        Assert.Equal(17, wad.notes.Count);
        Assert.Equal(new[] { 0, 5, 2 }, wad.spirits);
        Assert.Equal(new[] { 2 }, wad.powers);

        // After continuing, the game resumes at paragraph 24 with the action icon hidden and the
        // same items and notes loaded.
        ContinueGame(false);
        Assert.Equal(24, game.gameScreen.CurrentParagraphIndex());
        Assert.False(ActionIcon().activeSelf);
        Assert.Equal(new[] { "The cartographer" }, Choices());
        Assert.Equal(new[] { 6, 5 }, game.playerState.items.Select(i => i.index));
        Assert.Equal(17, game.playerState.notes.Count);
    }

    /// <summary>
    /// The garden's paragraph with an item given before its ingredients and occult powers.
    /// </summary>
    [Fact]
    public void IngredientsGivenAfterAnotherActionAreTheOnesThatFadeInLast()
    {
        // The copy keeps each file's path under Resources.root, so root/Data/Paragraphs/p022.json
        // becomes dataPath/Resources/Data/Paragraphs/p022.json.
        string resources = Path.Combine(dataPath, "Resources");
        foreach (string file in Directory.GetFiles(Resources.root, "*", SearchOption.AllDirectories))
        {
            string copy = resources + file.Substring(Resources.root.Length);
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        string garden = resources + "/Data/Paragraphs/p022.json";
        // Replace changes every match in the file, so each actions array in it gains the extra
        // action at its front.
        File.WriteAllText(garden, File.ReadAllText(garden).Replace("\"actions\": [", "\"actions\": [{\"type\": 1, \"arguments\": [4]}, "));
        // The old root is saved first so that the finally block can restore it even when an
        // assertion fails.
        string root = Resources.root;
        Resources.root = resources;
        try
        {
            ReachTheCartographer();
            Go("The garden");
            ActionIcon().GetComponent<Icon>().Click();

            IngredientIconsManager icons = game.ingredientIconsManager;
            // Frames run until the first ingredient icon appears; by then the last occult power
            // icon must already be visible.
            Assert.True(Frames.RunUntil(() => icons.ingredientIcons[0].gameObject.activeSelf));
            Assert.True(icons.occultPowerIcons[3].gameObject.activeSelf);
            Settle();
        }
        finally
        {
            Resources.root = root;
        }
    }

    [Fact]
    public void MapAchievementsLandInTheGlobalData()
    {
        ReachTheCartographer();
        Go("The west hall", "The palace gate");
        PressActionButton();
        Assert.True(GlobalDataManager.HasAchievement("PALACE"));
        // The palace action moves play to map 4, placed at its location 0.
        Assert.Equal(4, game.gameScreen.CurrentMapIndex());
        Assert.Equal(0, game.maps[4].currentLocationIndex);

        Go("The west hall", "The cartographer");
        Go("The harbour");
        PressActionButton();

        Assert.True(GlobalDataManager.HasAchievement("ISLAND"));
        // The harbour leaves map 1 as the only map held, where map 0 was held before.
        Assert.Equal(new[] { 1 }, game.playerState.maps.Select(m => m.index));
        Assert.Equal(1, game.gameScreen.CurrentMapIndex());
        Assert.True(game.maps[1].gameObject.activeSelf);
        Assert.Equal("Map 1", game.maps[1].scrollText.text);
        // Either of the two music sources may carry the music, so the test only asks that one of
        // them plays musics[2].
        Assert.Contains(new[] { game.scene.musicPlayer.source1, game.scene.musicPlayer.source2 }, s => s.isPlaying && s.clip == game.scene.musicPlayer.musics[2]);
    }

    [Fact]
    public void LocationActionsChangeTheCurrentMap()
    {
        ReachTheCartographer();
        Map map = game.maps[0];
        // Location 3 starts hidden, and the watchtower's action both shows it and lights its
        // highlight.
        Assert.False(map.mapLocations[3].visible);

        Go("The west hall", "The watchtower");
        PressActionButton();
        Assert.True(map.mapLocations[3].visible);
        Assert.True(map.highlights[3].activeSelf);

        // Just reaching the lantern, before its action runs, makes location 2 known; the action
        // then sets its highlight icon.
        Assert.True(map.mapLocations[2].unknown);
        Go("The west hall", "The lantern");
        Assert.False(map.mapLocations[2].unknown);
        PressActionButton();
        Assert.Equal("Location 2", map.highlights[2].GetComponent<MapButton>().icon.name);

        Go("The west hall", "The flood");
        PressActionButton();
        // The flood hides locations 0 and 3 with their highlights but leaves location 2 visible.
        Assert.False(map.mapLocations[0].visible);
        Assert.False(map.highlights[0].activeSelf);
        Assert.False(map.mapLocations[3].visible);
        Assert.True(map.mapLocations[2].visible);

        Go("The west hall", "The new road");
        // The new road changes location 1 of map 0 to paragraph 16 without pressing any action,
        // both on the map and in the save data's mapLocations[0][1].
        Assert.Equal(16, map.mapLocations[1].paragraphIndex);
        Assert.Equal(16, game.scene.wadManager.wad.mapLocations[0][1].paragraphIndex);

        Go("The west hall", "The path");
        PressActionButton();
        Assert.Equal(1, game.gameScreen.CurrentMapIndex());
        Map island = game.maps[1];
        Assert.Equal(1, island.currentLocationIndex);
        Assert.True(island.currentLocationIcon.activeSelf);
        // On the island the current location icon sits on location 1's monk position.
        Assert.Equal(island.mapLocations[1].monkPosition.position, island.currentLocationIcon.transform.position);
    }

    [Fact]
    public void HiddenParagraphActionsChangeWhichChoicesAreOffered()
    {
        ReachTheCartographer();
        Go("The west hall", "The crypt");

        // The crypt offers no choices until its action runs, and then offers five.
        Assert.Empty(Choices());
        PressActionButton();

        Assert.Equal(new[] { "The west hall", "The secret stair", "The passage", "The vault", "The mirror" }, Choices());
        Assert.True(game.pageLeft.updateIcons[0].activeSelf);
        Assert.True(game.maps[0].updateIcons[1].updateIcon.activeSelf);
        // The crypt records one updated paragraph and queues a single delayed action of type
        // SHOW_VISION_PARAGRAPH.
        Assert.Single(game.scene.wadManager.wad.updatedParagraphs);
        Assert.Equal(ActionType.SHOW_VISION_PARAGRAPH, game.scene.wadManager.wad.delayedActions.Single().type);

        // Reaching the passage empties the delayed queue, and the passage's own action queues one
        // again.
        Go("The passage");
        Assert.Empty(game.scene.wadManager.wad.delayedActions);
        PressActionButton();
        Assert.Single(game.scene.wadManager.wad.delayedActions);

        Go("The crypt", "The secret stair");
        // Going back through the crypt to the secret stair leaves no updated paragraphs recorded.
        Assert.Empty(game.scene.wadManager.wad.updatedParagraphs);
    }

    [Fact]
    public void TabsSwitchTheRightPage()
    {
        ReachTheCartographer();
        Go("The chest");
        PressActionButton();
        Assert.True(game.itemIconsManager.icons[0].gameObject.activeSelf);
        // After the chest the items tab is shown, so the map's scroll is hidden.
        Assert.False(game.maps[0].scrollMiddle.gameObject.activeSelf);

        // Settle after each click lets the page switch finish before the icons and title are
        // checked.
        game.pageRight.pageButtonIcons[0].GetComponent<PageButton>().Click();
        Settle();
        Assert.True(game.maps[0].scrollMiddle.gameObject.activeSelf);
        Assert.True(game.maps[0].highlights[1].activeSelf);
        Assert.False(game.itemIconsManager.icons[0].gameObject.activeSelf);
        Assert.Equal("Maps", Text(game.pageRight.pageTitle));

        game.pageRight.pageButtonIcons[1].GetComponent<PageButton>().Click();
        Settle();
        Assert.True(game.itemIconsManager.icons[0].gameObject.activeSelf);
        Assert.False(game.maps[0].scrollMiddle.gameObject.activeSelf);
        Assert.Equal("Items", Text(game.pageRight.pageTitle));
    }
}
