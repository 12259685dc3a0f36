/*
 * Handles gamepad navigation on the left page of the game screen: it tracks the highlighted UI
 * item, moves the controller pointer onto it and forwards clicks to it. The page acts only while
 * ControllerManager.currentTarget is this object. Update reads the left stick and builds a
 * candidate list from uiItems plus the items of one active sub-panel (blends, clock or one of four
 * evocation panels). It then either hands focus to that panel's manager or selects the nearest
 * item itself, and passes focus to GameScreenPageRight when nothing lies in a rightward push.
 * Update, GamepadOk and the page and map buttons message selectedUiItem, so they expect a
 * GamepadGetFocus call to have set it.
 */
using UnityEngine;
using System.Collections;

public class GameScreenPageLeft : MonoBehaviour
{

    public GameObject dropCap;
    public GameObject dropCapTextTop;
    public GameObject dropCapTextBottom;
    public GameObject paragraphText;
    public GameObject specialText;
    public GameObject inscriptionText;
    public GameObject planetsTable;
    public GameObject blends;
    public GameObject clock;
    public GameObject evocationPlanet;
    public GameObject evocationTower;
    public GameObject evocationName;
    public GameObject evocationSeal;
    public GameObject circle;
    public GameObject table;
    public GameObject map;
    public GameObject pageButton;
    public System.Collections.Generic.List<GameObject> choicesTexts;
    public GameObject choiceSelector;
    public GameObject[] updateIcons;
    public GameObject visionIcon;
    public GameObject[] pageOrnaments;
    public GameObject pageSelectorLeft;
    public GameObject pageSelectorRight;
    public GameObject filler;
    public GameObject illustration;
    public Sprite[] fillerSprites;
    public Sprite[] illustrationSprites;

    /// <summary>
    /// Item currently highlighted by this page; it receives the Select, Unselect and Click
    /// messages.
    /// </summary>
    private GameObject selectedUiItem;
    /// <summary>
    /// Base navigation candidates, always searched; items of the active sub-panel are appended to a
    /// fresh copy on each move.
    /// </summary>
    public System.Collections.Generic.List<GameObject> uiItems;

    /// <summary>
    /// Places the pointer 20 units right of and 20 below the item. For a TextItem it uses
    /// choiceSelector's x with the item's y, so choices share one pointer column: selector x 100
    /// and item y 300 give (120, 280). Only the animated path sends Select here; the instant path
    /// leaves that to the caller.
    /// </summary>
    IEnumerator UpdatePointer(bool animate)
    {
        Vector2 start = Vector2.zero;
        if (selectedUiItem.GetComponent<TextItem>() != null)
        {
            start = new Vector2(choiceSelector.transform.position.x + 20f, selectedUiItem.transform.position.y - 20f);
        }
        else
        {
            start = selectedUiItem.transform.position + new Vector3(20f, -20f);
        }

        if (animate)
        {
            // Waiting for the animation coroutine delays Select until the pointer has arrived.
            yield return StartCoroutine(FindObjectOfType<ControllerManager>().AnimatePointer(start));
            selectedUiItem.SendMessage("Select");
        }
        else
        {
            FindObjectOfType<ControllerManager>().MovePointer(start);
        }
    }

    /// <summary>
    /// Confirms the current selection and hides the pointer until the next focus change shows it.
    /// </summary>
    void GamepadOk()
    {
        selectedUiItem.SendMessage("Click");
        FindObjectOfType<ControllerManager>().SetPointerVisible(false);
    }

    /// <summary>
    /// Default focus entry. An active evocation panel takes the focus first with no preset item.
    /// Otherwise the order is the page button's Icon, the first choice, the right selector, then
    /// the left selector. If none is shown, focus goes to the right page.
    /// </summary>
    public void GamepadGetFocus()
    {
        ControllerManager.currentTarget = gameObject;
        FindObjectOfType<ControllerManager>().SetPointerVisible(true);

        if (evocationPlanet.activeSelf)
        {
            FindObjectOfType<EvocationPlanetManager>().GamepadGetFocus(null, false);
            return;
        }

        if (evocationTower.activeSelf)
        {
            FindObjectOfType<EvocationTowerManager>().GamepadGetFocus(null, false);
            return;
        }

        if (evocationSeal.activeSelf)
        {
            FindObjectOfType<EvocationSealManager>().GamepadGetFocus(null, false);
            return;
        }

        if (evocationName.activeSelf)
        {
            FindObjectOfType<EvocationNameManager>().GamepadGetFocus(null, false);
            return;
        }

        // The page button counts only while it has an Icon among its children.
        if (pageButton.GetComponentInChildren<Icon>() != null)
        {
            selectedUiItem = pageButton.GetComponentInChildren<Icon>().gameObject;
        }
        else if (choicesTexts[0].activeSelf)
        {
            selectedUiItem = choicesTexts[0];
        }
        else if (pageSelectorRight.activeSelf)
        {
            selectedUiItem = pageSelectorRight;
        }
        else if (pageSelectorLeft.activeSelf)
        {
            selectedUiItem = pageSelectorLeft;
        }
        else
        {
            // Nothing on this page can take focus, so the right page handles the request instead.
            FindObjectOfType<GameScreenPageRight>().GamepadGetFocus(null);
            return;
        }

        selectedUiItem.SendMessage("Select");
        // Select was already sent on the line above, so the pointer jumps without animating and
        // without sending Select again.
        StartCoroutine(UpdatePointer(false));
    }

    /// <summary>
    /// Holds the same conditions under which GamepadGetFocus() keeps focus here. When this returns
    /// false, that method would pass focus to the right page.
    /// </summary>
    public bool GamepadNeedFocus()
    {
        return 
            evocationPlanet.activeSelf ||
            evocationTower.activeSelf ||
            evocationSeal.activeSelf ||
            evocationName.activeSelf ||
            pageButton.GetComponentInChildren<Icon>() != null ||
            choicesTexts[0].activeSelf ||
            pageSelectorRight.activeSelf ||
            pageSelectorLeft.activeSelf;
    }

    /// <summary>
    /// Directional entry used when focus arrives from another item. The search starts at fromUiItem
    /// and follows the direction the stick was pushed.
    /// </summary>
    public void GamepadGetFocus(Vector2 direction, GameObject fromUiItem)
    {
        ControllerManager.currentTarget = gameObject;

        System.Collections.Generic.List<GameObject> items = new System.Collections.Generic.List<GameObject>();
        items.AddRange(uiItems);
        // Because this is an else-if chain, only one sub-panel contributes items, with precedence
        // blends, clock, planet, tower, seal, name.
        if (blends.activeSelf)
        {
            items.AddRange(blends.GetComponent<BlendsManager>().GetUiItems());
        }
        else if (clock.activeSelf)
        {
            items.AddRange(clock.GetComponent<Clock>().GetUiItems());
        }
        else if (evocationPlanet.activeSelf)
        {
            items.AddRange(evocationPlanet.GetComponent<EvocationPlanetManager>().uiItems);
        }
        else if (evocationTower.activeSelf)
        {
            items.AddRange(evocationTower.GetComponent<EvocationTowerManager>().uiItems);
        }
        else if (evocationSeal.activeSelf)
        {
            items.AddRange(evocationSeal.GetComponent<EvocationSealManager>().uiItems);
        }
        else if (evocationName.activeSelf)
        {
            items.AddRange(evocationName.GetComponent<EvocationNameManager>().uiItems);
        }

        GameObject nearest = ControllerManager.GetNearestUiItem(direction, fromUiItem, items);
        if (nearest != null)
        {
            // If the nearest item belongs to the active sub-panel, that panel's manager takes over
            // the focus and this page keeps no selection.
            if (blends.activeSelf && blends.GetComponent<BlendsManager>().GetUiItems().Contains(nearest))
            {
                blends.GetComponent<BlendsManager>().GamepadGetFocus(nearest, true);
                return;
            }
            if (clock.activeSelf && clock.GetComponent<Clock>().GetUiItems().Contains(nearest))
            {
                clock.GetComponent<Clock>().GamepadGetFocus(nearest, true);
                return;
            }
            if (evocationPlanet.activeSelf && evocationPlanet.GetComponent<EvocationPlanetManager>().uiItems.Contains(nearest))
            {
                evocationPlanet.GetComponent<EvocationPlanetManager>().GamepadGetFocus(nearest, true);
                return;
            }
            if (evocationTower.activeSelf && evocationTower.GetComponent<EvocationTowerManager>().uiItems.Contains(nearest))
            {
                evocationTower.GetComponent<EvocationTowerManager>().GamepadGetFocus(nearest, true);
                return;
            }
            if (evocationSeal.activeSelf && evocationSeal.GetComponent<EvocationSealManager>().uiItems.Contains(nearest))
            {
                evocationSeal.GetComponent<EvocationSealManager>().GamepadGetFocus(nearest, true);
                return;
            }
            if (evocationName.activeSelf && evocationName.GetComponent<EvocationNameManager>().uiItems.Contains(nearest))
            {
                evocationName.GetComponent<EvocationNameManager>().GamepadGetFocus(nearest, true);
                return;
            }
            selectedUiItem = nearest;
            StartCoroutine(UpdatePointer(true));
        }
        else
        {
            // No item lies in that direction, so the default focus order is used instead.
            GamepadGetFocus();
        }
    }

    /// <summary>
    /// Restores focus using the default order, not the previously selected item.
    /// </summary>
    void GamepadRestore()
    {
        GamepadGetFocus();
    }

    void Update()
    {
        // Navigation runs only while input is enabled, the gamepad is in use and this page owns
        // the focus.
        if (!FindObjectOfType<InputManager>().IsInputDisabled() && ControllerManager.IsGamepadEnabled() && ControllerManager.currentTarget == gameObject)
        {
            // Normalizing keeps only the stick's direction; its magnitude plays no part in
            // choosing an item.
            Vector2 inputDirection = UnityEngine.InputSystem.Gamepad.current.leftStick.value.normalized;
            if (inputDirection != Vector2.zero)
            {
                // While the stick is held, ControllerManager.SkipFrame can drop frames, which
                // keeps one push from skipping across many items.
                if (ControllerManager.SkipFrame())
                {
                    return;
                }
            }
            else
            {
                // A centered stick resets the ControllerManager timer, so the next push acts
                // without skipping.
                ControllerManager.ResetTimer();
                return;
            }

            System.Collections.Generic.List<GameObject> items = new System.Collections.Generic.List<GameObject>();
            items.AddRange(uiItems);
            if (blends.activeSelf)
            {
                items.AddRange(blends.GetComponent<BlendsManager>().GetUiItems());
            }
            else if (clock.activeSelf)
            {
                items.AddRange(clock.GetComponent<Clock>().GetUiItems());
            }
            else if (evocationPlanet.activeSelf)
            {
                items.AddRange(evocationPlanet.GetComponent<EvocationPlanetManager>().uiItems);
            }
            else if (evocationTower.activeSelf)
            {
                items.AddRange(evocationTower.GetComponent<EvocationTowerManager>().uiItems);
            }
            else if (evocationSeal.activeSelf)
            {
                items.AddRange(evocationSeal.GetComponent<EvocationSealManager>().uiItems);
            }
            else if (evocationName.activeSelf)
            {
                items.AddRange(evocationName.GetComponent<EvocationNameManager>().uiItems);
            }

            GameObject nearest = ControllerManager.GetNearestUiItem(inputDirection, selectedUiItem, items);
            if (nearest != null)
            {
                // The old item is unselected before either this page or a sub-panel highlights the
                // new one.
                selectedUiItem.SendMessage("Unselect");

                if (blends.activeSelf && blends.GetComponent<BlendsManager>().GetUiItems().Contains(nearest))
                {
                    blends.GetComponent<BlendsManager>().GamepadGetFocus(nearest, true);
                    return;
                }
                if (clock.activeSelf && clock.GetComponent<Clock>().GetUiItems().Contains(nearest))
                {
                    clock.GetComponent<Clock>().GamepadGetFocus(nearest, true);
                    return;
                }
                if (evocationPlanet.activeSelf && evocationPlanet.GetComponent<EvocationPlanetManager>().uiItems.Contains(nearest))
                {
                    evocationPlanet.GetComponent<EvocationPlanetManager>().GamepadGetFocus(nearest, true);
                    return;
                }
                if (evocationTower.activeSelf && evocationTower.GetComponent<EvocationTowerManager>().uiItems.Contains(nearest))
                {
                    evocationTower.GetComponent<EvocationTowerManager>().GamepadGetFocus(nearest, true);
                    return;
                }
                if (evocationSeal.activeSelf && evocationSeal.GetComponent<EvocationSealManager>().uiItems.Contains(nearest))
                {
                    evocationSeal.GetComponent<EvocationSealManager>().GamepadGetFocus(nearest, true);
                    return;
                }
                if (evocationName.activeSelf && evocationName.GetComponent<EvocationNameManager>().uiItems.Contains(nearest))
                {
                    evocationName.GetComponent<EvocationNameManager>().GamepadGetFocus(nearest, true);
                    return;
                }

                selectedUiItem = nearest;
                StartCoroutine(UpdatePointer(true));
                // A move was made, so the right-page handoff below is skipped.
                return;
            }

            // Reached only when no item lies in the stick's direction. A rightward push then hands
            // focus to the right page, unless the paragraph index is 0.
            if (ControllerManager.IsRightDirection(inputDirection))
            {
                if (FindObjectOfType<GameScreen>().CurrentParagraphIndex() != 0)
                {
                    selectedUiItem.SendMessage("Unselect");
                    // The right page searches from this page's selected item, so the move
                    // continues in the same direction.
                    FindObjectOfType<GameScreenPageRight>().GamepadGetFocus(inputDirection, selectedUiItem);
                }
            }
        }
    }

    /// <summary>
    /// Turns the page by clicking the right selector icon, only while it is shown. It first claims
    /// the controller target so the click is handled from this page.
    /// </summary>
    public void GamepadSwitchPageRight()
    {
        if (pageSelectorRight.activeSelf)
        {
            if (ControllerManager.currentTarget != gameObject)
            {
                ControllerManager.currentTarget = gameObject;
            }
            pageSelectorRight.GetComponent<Icon>().Click();
            FindObjectOfType<ControllerManager>().SetPointerVisible(false);
        }
    }

    /// <summary>
    /// Same as GamepadSwitchPageRight, using the left selector.
    /// </summary>
    public void GamepadSwitchPageLeft()
    {
        if (pageSelectorLeft.activeSelf)
        {
            if (ControllerManager.currentTarget != gameObject)
            {
                ControllerManager.currentTarget = gameObject;
            }
            pageSelectorLeft.GetComponent<Icon>().Click();
            FindObjectOfType<ControllerManager>().SetPointerVisible(false);
        }
    }

    /// <summary>
    /// Delegated to the right page only while a page is defined, dropping this page's highlight
    /// first.
    /// </summary>
    void GamepadPageButtonLeft()
    {
        if (FindObjectOfType<GameScreen>().CurrentPage() != PageType.UNDEFINED)
        {
            selectedUiItem.SendMessage("Unselect");
            FindObjectOfType<GameScreenPageRight>().GamepadPageButtonLeft();
        }
    }

    void GamepadPageButtonRight()
    {
        if (FindObjectOfType<GameScreen>().CurrentPage() != PageType.UNDEFINED)
        {
            selectedUiItem.SendMessage("Unselect");
            FindObjectOfType<GameScreenPageRight>().GamepadPageButtonRight();
        }
    }

    /// <summary>
    /// Forwarded only when the right page's left map selector is active, so the press does nothing
    /// without a map to switch.
    /// </summary>
    void GamepadSwitchMapLeft()
    {
        if (FindObjectOfType<GameScreen>().CurrentPage() != PageType.UNDEFINED && FindObjectOfType<GameScreenPageRight>().mapSelectorLeft.activeSelf)
        {
            selectedUiItem.SendMessage("Unselect");
            FindObjectOfType<GameScreenPageRight>().GamepadSwitchMapLeft();
        }
    }

    /// <summary>
    /// Same condition as GamepadSwitchMapLeft, using the right map selector.
    /// </summary>
    void GamepadSwitchMapRight()
    {
        if (FindObjectOfType<GameScreen>().CurrentPage() != PageType.UNDEFINED && FindObjectOfType<GameScreenPageRight>().mapSelectorRight.activeSelf)
        {
            selectedUiItem.SendMessage("Unselect");
            FindObjectOfType<GameScreenPageRight>().GamepadSwitchMapRight();
        }
    }

    /// <summary>
    /// Right-stick start and end are handled entirely by the right page.
    /// </summary>
    void GamepadRightStickStarted()
    {
        FindObjectOfType<GameScreenPageRight>().GamepadRightStickStarted();
    }

    void GamepadRightStickEnded()
    {
        FindObjectOfType<GameScreenPageRight>().GamepadRightStickEnded();
    }

    /// <summary>
    /// Opens the options page. The request is ignored while the title screen's spheres are shown or
    /// options are already open.
    /// </summary>
    void OpenMenu()
    {
        if (FindObjectOfType<TitleScreen>().pageRight.spheres.activeSelf || FindAnyObjectByType<GameScreen>().CurrentPage() == PageType.OPTIONS)
        {
            return;
        }

        // The null check covers menu opening before any item has been selected on this page.
        if (selectedUiItem != null)
        {
            selectedUiItem.SendMessage("Unselect");
            FindObjectOfType<ControllerManager>().SetPointerVisible(false);
        }
        StartCoroutine(FindObjectOfType<GameScreen>().ShowOptions());
    }
}
