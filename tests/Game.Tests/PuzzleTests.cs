/*
 * Plays two in-book puzzles through their UI handlers. In the mortar, an occult power and two
 * ingredients are dragged into the blend slots and OK is clicked; the tests then check the
 * resulting paragraph, the inventory and the error count. On the clock, planet hands are dragged
 * to zodiac signs, and the tests check which paragraph each combination opens and how the hands
 * look on a return visit. The helpers call component handlers directly instead of routing real
 * pointer events.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class PuzzleTests : GameTest
{
    /// <summary>
    /// Plays a whole press, drag and release on one icon. The pointer position is the slot's
    /// position, so the drop lands on that slot. The mouse button is held down across one frame
    /// step and released only afterwards, so the drag is seen while the button is still down.
    /// </summary>
    void DragIngredient(Icon icon, GameObject slot)
    {
        DraggableIngredient ingredient = icon.GetComponent<DraggableIngredient>();
        Input.SetMouseButton(0, true);
        ingredient.Pressed();
        ingredient.DragBegin();
        ingredient.OnDrag(new PointerEventData(EventSystem.current) { position = slot.transform.position });
        Frames.Step();
        Input.SetMouseButton(0, false);
        ingredient.Unpressed();
        ingredient.DragEnd();
        Settle();
    }

    /// <summary>
    /// Slot 0 takes the occult power and slots 1 and 2 take the ingredients, in this order. The
    /// arguments are indexes into the icon lists, not item ids.
    /// </summary>
    void FillTheMortar(int occultPower, int first, int second)
    {
        IngredientIconsManager icons = game.ingredientIconsManager;
        DragIngredient(icons.occultPowerIcons[occultPower], game.blendsManager.slots[0]);
        DragIngredient(icons.ingredientIcons[first], game.blendsManager.slots[1]);
        DragIngredient(icons.ingredientIcons[second], game.blendsManager.slots[2]);
    }

    void OpenTheMortar()
    {
        // The mortar is reached from the garden's "The mortar" choice, and its blends view is on
        // the next page.
        ReachTheGarden();
        Go("The mortar");
        TurnPage(game.pageLeft.pageSelectorRight);
        Assert.True(game.blendsManager.gameObject.activeSelf);
        Assert.Equal("Blends", game.blendsManager.title.GetComponent<TMPro.TextMeshProUGUI>().text);
    }

    [Fact]
    public void TheRightBlendOpensItsParagraphAndUsesItsIngredients()
    {
        OpenTheMortar();
        // The OK button appears only after all three slots are filled.
        FillTheMortar(1, 3, 2);
        Assert.True(game.blendsManager.okButton.activeSelf);

        game.blendsManager.okButton.GetComponent<Icon>().Click();
        Settle();

        Assert.Equal(56, game.gameScreen.CurrentParagraphIndex());
        // The right blend uses up both ingredients and the power. Compare the wrong blend below,
        // which leaves 9 ingredients: 9 − 2 gives the 7 expected here.
        Assert.DoesNotContain(game.playerState.ingredients, i => i.index == 2 || i.index == 3);
        Assert.DoesNotContain(game.playerState.occultPowers, p => p.index == 1);
        Assert.Equal(7, game.playerState.ingredients.Count);
        Assert.Equal(0, game.scene.wadManager.wad.numErrors);
    }

    [Fact]
    public void AWrongBlendCountsAnErrorAndResetSendsTheIconsHome()
    {
        OpenTheMortar();
        // The same two ingredients as the right blend, but in the other order and with power 0.
        // The test expects this to count as wrong.
        FillTheMortar(0, 2, 3);

        game.blendsManager.okButton.GetComponent<Icon>().Click();
        Settle();

        Assert.Equal(39, game.gameScreen.CurrentParagraphIndex());
        Assert.Equal(1, game.scene.wadManager.wad.numErrors);
        Assert.Equal(9, game.playerState.ingredients.Count);
        // After a failed blend, the three icons stay in the mortar until reset.
        Assert.Equal(3, game.blendsManager.NumIngredients());

        game.blendsManager.resetButton.GetComponent<Icon>().Click();
        Settle();

        Assert.Equal(0, game.blendsManager.NumIngredients());
        // Reset puts each icon back under its own home slot. Ingredient icon 2 returns to slot 2,
        // and occult power icon 0 returns to slot 9.
        Assert.Same(game.ingredientIconsManager.slots[2].transform, game.ingredientIconsManager.ingredientIcons[2].transform.parent);
        Assert.Same(game.ingredientIconsManager.slots[9].transform, game.ingredientIconsManager.occultPowerIcons[0].transform.parent);
        Assert.False(game.blendsManager.okButton.activeSelf);
    }

    /// <summary>
    /// Drags a hand around the clock's centre to the middle of the given zodiac sign.
    /// </summary>
    void SetHand(GameObject planet, int sign)
    {
        Hand hand = planet.GetComponentInChildren<Hand>();
        // The angle is in degrees, 10 + 30 per sign, turned into radians. For sign 4 this is 130°.
        double angle = (10 + 30 * sign) * Math.PI / 180;
        Vector3 centre = game.clock.transform.position;
        hand.OnBeginDrag(null);
        // The point (−sin, cos) × 200 puts angle 0 straight above the centre, and the angle grows
        // counter-clockwise. For sign 4 the offset is about (−153, −129). Both Input.mousePosition
        // and the event position are set to this point.
        Input.mousePosition = centre + new Vector3((float)-Math.Sin(angle), (float)Math.Cos(angle), 0) * 200;
        hand.OnDrag(new PointerEventData(EventSystem.current) { position = Input.mousePosition });
        hand.OnEndDrag(null);
        Settle();
    }

    [Fact]
    public void TheClockSetToFourFourTenOpensItsParagraph()
    {
        ReachTheGarden();
        Go("The clock room");
        Assert.True(game.clock.gameObject.activeSelf);

        // Sun 4, moon 4 and venus 9 open paragraph 57, and moving venus to sign 10 opens 58.
        SetHand(game.clock.sun, 4);
        SetHand(game.clock.moon, 4);
        SetHand(game.clock.venus, 9);
        Assert.Equal(57, game.gameScreen.CurrentParagraphIndex());
        Assert.Equal(9, game.clock.venus.GetComponentInChildren<Hand>().zodiacIndex);

        SetHand(game.clock.venus, 10);
        Assert.Equal(58, game.gameScreen.CurrentParagraphIndex());
    }

    [Fact]
    public void ASecondVisitShowsTheHandsWhereTheirSignsAre()
    {
        ReachTheGarden();
        Go("The clock room");
        SetHand(game.clock.sun, 4);
        // Leaving for the garden and coming back reopens the clock room, so the hands are shown
        // afresh.
        Go("The garden", "The clock room");

        SetHand(game.clock.moon, 4);
        SetHand(game.clock.venus, 10);
        Assert.Equal(57, game.gameScreen.CurrentParagraphIndex());
        Assert.Equal(0, game.clock.sun.GetComponentInChildren<Hand>().zodiacIndex);
        // 10° is the angle SetHand uses for sign 0, so the sun's drawn rotation matches its
        // zodiacIndex of 0.
        Assert.Equal(10, game.clock.sun.transform.localEulerAngles.z);

        SetHand(game.clock.sun, 4);
        Assert.Equal(58, game.gameScreen.CurrentParagraphIndex());
    }
}
