/*
 * Tests dragging items and powers from their icons onto the paragraph with simulated mouse input,
 * and the tooltip and popup that describe an item. Drag replays the EventSystem's sequence of
 * messages on a component. Outcomes are read from the paragraph index, the player's items and used
 * items, the error count, and where each icon is parented afterwards.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ItemTests : GameTest
{
    /// <summary>
    /// A screen point over the left page's paragraph, used as the drop target.
    /// AWrongItemCountsAnErrorAndGoesBack also drops at (1500, 540), away from the paragraph.
    /// </summary>
    static readonly Vector2 onParagraph = new Vector2(600, 540);

    /// <summary>
    /// A drag as the EventSystem delivers it: pointer down, begin drag, drag to the point, pointer
    /// up, end drag.
    /// </summary>
    void Drag(MonoBehaviour draggable, Vector2 to)
    {
        Input.mousePosition = draggable.transform.position;
        Input.SetMouseButton(0, true);
        draggable.SendMessage("Pressed");
        draggable.SendMessage("DragBegin");
        ((IDragHandler)draggable).OnDrag(new PointerEventData(EventSystem.current) { position = to });
        Frames.Step();
        Input.SetMouseButton(0, false);
        draggable.SendMessage("Unpressed");
        draggable.SendMessage("DragEnd");
        Settle();
    }

    DraggableItem ItemIcon(int slot)
    {
        return game.itemIconsManager.icons[slot].GetComponent<DraggableItem>();
    }

    [Fact]
    public void TheRightOneShotItemOpensThePuzzleAndTheOtherIconsKeepTheirItems()
    {
        ReachTheLockedDoor();

        // Slot 2 holds item 1 in the order 4, 5, 1, 3, 7 set by ReachTheLockedDoor.
        Drag(ItemIcon(2), onParagraph);

        Assert.Equal(36, game.gameScreen.CurrentParagraphIndex());
        // Item 1 is one-shot, so it leaves the list while the rest keep their order and shift
        // left. The icons show sprites named by two-digit item index, and the fifth icon hides.
        Assert.Equal(new[] { 4, 5, 3, 7 }, game.playerState.items.Select(i => i.index));
        Assert.Contains(1, game.playerState.usedItems);
        Icon[] icons = game.itemIconsManager.icons;
        Assert.Equal(new[] { "04", "05", "03", "07" }, icons.Take(4).Select(i => i.GetComponent<Image>().sprite.name));
        Assert.All(icons.Take(4), i => Assert.True(i.gameObject.activeSelf));
        Assert.False(icons[4].gameObject.activeSelf);

        ItemIcon(3).Select();
        Frames.Run(1);
        Assert.Equal("Item 7", game.itemIconsManager.toolTipText.text);
    }

    [Fact]
    public void AWrongItemCountsAnErrorAndGoesBack()
    {
        ReachTheLockedDoor();
        GameObject slot = game.itemIconsManager.slots[0];

        // Slot 0 holds item 4, the wrong item: the paragraph stays 35, one error is counted, the
        // icon goes back under its slot and all five items remain.
        Drag(ItemIcon(0), onParagraph);

        Assert.Equal(35, game.gameScreen.CurrentParagraphIndex());
        Assert.Equal(1, game.scene.wadManager.wad.numErrors);
        Assert.Same(slot.transform, ItemIcon(0).transform.parent);
        Assert.True(ItemIcon(0).gameObject.activeSelf);
        Assert.Equal(5, game.playerState.items.Count);

        // A drop away from the paragraph adds no error and still returns the icon to slot 1.
        Drag(ItemIcon(1), new Vector2(1500, 540));
        Assert.Equal(1, game.scene.wadManager.wad.numErrors);
        Assert.Same(game.itemIconsManager.slots[1].transform, ItemIcon(1).transform.parent);
    }

    [Fact]
    public void APowerOpensItsPuzzle()
    {
        ReachTheCartographer();
        Go("The apparition");
        PressActionButton();
        Go("The cartographer", "The chest");
        PressActionButton();
        Go("The sealed gate");
        // Page button 4 shows the icons held by the spirit texts manager; icon 2 carries the
        // Destructor power, as its tooltip confirms.
        game.pageRight.pageButtonIcons[4].GetComponent<PageButton>().Click();
        Settle();
        DraggablePower power = game.spiritTextsManager.icons[2].GetComponent<DraggablePower>();

        power.Select();
        Frames.Run(1);
        Assert.Equal("Destructor", game.spiritTextsManager.toolTipText.text);

        Drag(power, onParagraph);

        // The power is recorded as used (16), yet its icon stays active, unlike the one-shot item
        // above.
        Assert.Equal(38, game.gameScreen.CurrentParagraphIndex());
        Assert.Contains(16, game.playerState.usedItems);
        Assert.True(power.gameObject.activeSelf);
    }

    [Fact]
    public void WatchingAnItemShowsItsNameAndDescription()
    {
        ReachTheCartographer();
        Go("The chest");
        PressActionButton();

        ItemIcon(1).Select();
        Frames.Run(1);
        Assert.Equal("Item 5", game.itemIconsManager.toolTipText.text);
        // The right mouse button held during Pressed opens the popup with the item's name and
        // description.
        Input.SetMouseButton(1, true);
        ItemIcon(1).Pressed();
        Input.SetMouseButton(1, false);

        Assert.True(game.scene.popup.gameObject.activeSelf);
        Assert.Equal("Item 5", game.scene.popup.title.GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("Description of item 5.", game.scene.popup.text.GetComponent<TextMeshProUGUI>().text);
        game.scene.popup.closeButton.GetComponent<Icon>().Click();
        Assert.False(game.scene.popup.gameObject.activeSelf);
    }
}
