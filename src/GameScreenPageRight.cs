/*
 * Drives gamepad navigation on the right page of the game screen by keeping one focused element,
 * selectedUiItem, and moving an on-screen pointer to it. Each move builds a candidate list from
 * the fixed uiItems plus the current page's items, and ControllerManager.GetNearestUiItem picks
 * the best match for a stick direction. If that match belongs to a page manager, focus is handed
 * to that manager; otherwise this page selects it and animates the pointer. The static
 * ControllerManager.currentTarget records which page owns gamepad input, and Update reacts to the
 * left stick only while it points at this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class GameScreenPageRight : MonoBehaviour
{
    public GameObject[] frames;
    public GameObject frameBackground;
    public GameObject pageTitle;
    public GameObject mapSelectorLeft;
    public GameObject mapSelectorRight;
    public List<GameObject> topButtonSlots;
    public List<GameObject> topButtonIcons;
    public List<GameObject> pageButtonSlots;
    /// <summary>
    /// Indexed by (int)PageType throughout the class, so this list's order must follow the PageType
    /// values.
    /// </summary>
    public List<GameObject> pageButtonIcons;
    public Sprite unknownLocation;
    public Sprite unknownLocationSelected;
    public Sprite spiritLocation;
    public Sprite spiritLocationSelected;
    /// <summary>
    /// Focused element that receives Select, Unselect and Click messages; most methods dereference
    /// it without a null check, so focus must be set before they run.
    /// </summary>
    GameObject selectedUiItem;
    /// <summary>
    /// Fixed elements that are candidates on every page, in addition to the page-specific items
    /// added when a move is resolved.
    /// </summary>
    public List<GameObject> uiItems;

    /// <summary>
    /// Works out where the pointer should sit for the selected element, then either snaps it there
    /// or animates it and selects the element once the animation ends.
    /// </summary>
    public IEnumerator UpdatePointer(bool animate, bool gamepadPageButton = false)
    {
        Vector2 targetPosition = new Vector2();
        // If the element has none of the four checked components, the target stays at (0,0).
        if (selectedUiItem.GetComponent<Icon>() != null || selectedUiItem.GetComponent<TextItem>() != null)
        {
            targetPosition = selectedUiItem.transform.position;
        }
        else if (selectedUiItem.GetComponent<PageButton>() != null)
        {
            // Page buttons put the pointer slightly below and right of their position; a button at
            // (100,200) gives (110,190).
            targetPosition = selectedUiItem.transform.position + new Vector3(10.0f, -10.0f, 0.0f);
        }
        else if (selectedUiItem.GetComponent<MapButton>() != null)
        {
            Map map = FindObjectOfType<GameScreen>().CurrentMap();
            // The map offset grows with zoom: at a ZoomRatio of 2 a button at (100,200) gives
            // (160,140).
            targetPosition = selectedUiItem.transform.position + new Vector3(30.0f, -30.0f, 0.0f) * map.GetComponentInChildren<Zoomable>().ZoomRatio();
        }
        if (animate)
        {
            // Selecting happens only after the animation coroutine finishes, so the highlight
            // appears when the pointer arrives.
            yield return StartCoroutine(FindObjectOfType<ControllerManager>().AnimatePointer(targetPosition));
            // The page-button path assumes the selected element has a PageButton; it selects
            // without its default argument and then clicks, so a shoulder press also opens the
            // page.
            if (gamepadPageButton)
            {
                selectedUiItem.GetComponent<PageButton>().Select(false);
                selectedUiItem.GetComponent<PageButton>().Click();
            }
            else
            {
                selectedUiItem.SendMessage("Select");
            }
        }
        else
        {
            // The non-animated path only moves the pointer; callers send Select themselves before
            // starting it.
            FindObjectOfType<ControllerManager>().MovePointer(targetPosition);
        }
    }

    /// <summary>
    /// Chooses which map selector arrow gets focus for the current map index, selects it and snaps
    /// the pointer to it.
    /// </summary>
    public void UpdateMapSelector(bool nextMap)
    {
        FindObjectOfType<ControllerManager>().SetPointerVisible(true);
        switch (FindObjectOfType<GameScreen>().CurrentMapIndex())
        {
            case 1:
                selectedUiItem = mapSelectorRight;
                break;
            case 2:
                // On the middle map, the right arrow is chosen only when moving forward and the
                // player has map 3; otherwise the left arrow.
                selectedUiItem = nextMap && FindObjectOfType<PlayerState>().HasMap(3) ? mapSelectorRight : mapSelectorLeft;
                break;
            case 3:
                selectedUiItem = mapSelectorLeft;
                break;
            // Any other index keeps the previous selection, which is then selected again.
            default:
                break;
        }
        selectedUiItem.GetComponent<Icon>().Select();
        StartCoroutine(UpdatePointer(false, false));
    }

    /// <summary>
    /// Clicks the focused element; after a map arrow or the second top button is clicked, the
    /// pointer is hidden.
    /// </summary>
    void GamepadOk()
    {
        selectedUiItem.SendMessage("Click");
        if (selectedUiItem == mapSelectorLeft || selectedUiItem == mapSelectorRight || selectedUiItem == topButtonIcons[1])
        {
            FindObjectOfType<ControllerManager>().SetPointerVisible(false);
        }
    }

    /// <summary>
    /// Takes gamepad ownership and focuses either the given element or a default chosen from the
    /// current page, then snaps the pointer.
    /// </summary>
    public void GamepadGetFocus(GameObject itemWithFocus = null)
    {
        ControllerManager.currentTarget = gameObject;
        GameScreen gameScreen = FindObjectOfType<GameScreen>();
        FindObjectOfType<ControllerManager>().SetPointerVisible(true);
        if (itemWithFocus != null)
        {
            selectedUiItem = itemWithFocus;
        }
        else
        {
            switch (gameScreen.CurrentPage())
            {
                case PageType.UNDEFINED:
                    selectedUiItem = topButtonIcons[0];
                    break;
                case PageType.MAPS:
                    // The player's current location is used only when its position lies inside the
                    // map's visible mask.
                    if (gameScreen.CurrentMap().CurrentLocation() != null && gameScreen.CurrentMap().IsPointInMask(gameScreen.CurrentMap().CurrentLocation().transform.position))
                    {
                        selectedUiItem = gameScreen.CurrentMap().CurrentLocation();
                    }
                    else
                    {
                        // Falls back to the map's watched highlight, and then to the first page
                        // button if there is none.
                        selectedUiItem = gameScreen.CurrentMap().GetWatchedHighlight();
                        if (selectedUiItem == null)
                        {
                            selectedUiItem = pageButtonIcons[0];
                        }
                    }
                    break;
                case PageType.ITEMS:
                case PageType.INGREDIENTS:
                case PageType.NOTES:
                case PageType.SPIRITS:
                default:
                    // Items, ingredients, notes, spirits and any unlisted page focus their own
                    // page button; e.g. page value 2 selects pageButtonIcons[2].
                    selectedUiItem = pageButtonIcons[(int)gameScreen.CurrentPage()];
                    break;
                case PageType.OPTIONS:
                    // The options page focuses its return button rather than a page button.
                    selectedUiItem = FindObjectOfType<OptionsPage>().returnButton;
                    break;
            }
        }
        selectedUiItem.SendMessage("Select");
        StartCoroutine(UpdatePointer(false, false));
    }

    /// <summary>
    /// Entry point when focus arrives from another page: finds the element nearest to the source
    /// element in the given direction among this page's candidates.
    /// </summary>
    public void GamepadGetFocus(Vector2 direction, GameObject fromUiItem)
    {
        ControllerManager.currentTarget = gameObject;
        GameScreen gameScreen = FindObjectOfType<GameScreen>();
        List<GameObject> items = new List<GameObject>();
        GameObject item = null;

        // Candidates start with the fixed elements, then gain the current page's items; unlike
        // Update, the options page's items are included here.
        items.AddRange(uiItems);

        switch (gameScreen.CurrentPage())
        {
            case PageType.UNDEFINED:
                break;
            case PageType.MAPS:
                items.AddRange(gameScreen.CurrentMap().GetVisibleHighlights());
                break;
            case PageType.ITEMS:
                items.AddRange(FindObjectOfType<ItemIconsManager>().uiItems);
                break;
            case PageType.INGREDIENTS:
                // Only ingredients not in the blend are candidates, while the ownership check
                // below uses the manager's full list.
                items.AddRange(FindObjectOfType<IngredientIconsManager>().GetUiItemsNotInBlend());
                break;
            case PageType.NOTES:
                items.AddRange(FindObjectOfType<NoteTextsManager>().uiItems);
                break;
            case PageType.SPIRITS:
                items.AddRange(FindObjectOfType<SpiritTextsManager>().uiItems);
                break;
            case PageType.OPTIONS:
                items.AddRange(FindObjectOfType<OptionsPage>().uiItems);
                break;
            default:
                break;
        }

        item = ControllerManager.GetNearestUiItem(direction, fromUiItem, items);
        if (item != null)
        {
            // When the nearest element belongs to a page manager, that manager takes focus and
            // this method returns without touching selectedUiItem.
            switch (gameScreen.CurrentPage())
            {
                case PageType.UNDEFINED:
                case PageType.MAPS:
                    break;
                case PageType.ITEMS:
                    if (FindObjectOfType<ItemIconsManager>().uiItems.Contains(item))
                    {
                        FindObjectOfType<ItemIconsManager>().GamepadGetFocus(item, true);
                        return;
                    }
                    break;
                case PageType.INGREDIENTS:
                    if (FindObjectOfType<IngredientIconsManager>().uiItems.Contains(item))
                    {
                        FindObjectOfType<IngredientIconsManager>().GamepadGetFocus(item, true);
                        return;
                    }
                    break;
                case PageType.NOTES:
                    if (FindObjectOfType<NoteTextsManager>().uiItems.Contains(item))
                    {
                        FindObjectOfType<NoteTextsManager>().GamepadGetFocus(item, true);
                        return;
                    }
                    break;
                case PageType.SPIRITS:
                    if (FindObjectOfType<SpiritTextsManager>().uiItems.Contains(item))
                    {
                        FindObjectOfType<SpiritTextsManager>().GamepadGetFocus(item, true);
                        return;
                    }
                    break;
                case PageType.OPTIONS:
                    if (FindObjectOfType<OptionsPage>().uiItems.Contains(item))
                    {
                        FindObjectOfType<OptionsPage>().GamepadGetFocus(item, true, null);
                        return;
                    }
                    break;
                default:
                    break;
            }
            selectedUiItem = item;
            StartCoroutine(UpdatePointer(true, false));
        }
        else
        {
            // With no element in that direction, focus falls back to the page default.
            GamepadGetFocus();
        }
    }

    /// <summary>
    /// Reselects the current element and snaps the pointer back to it.
    /// </summary>
    public void GamepadRestore()
    {
        selectedUiItem.SendMessage("Select");
        StartCoroutine(UpdatePointer(false, false));
    }

    /// <summary>
    /// Each frame, handles map scrolling with the right stick and directional focus moves with the
    /// left stick, skipped while input is disabled or no gamepad is active.
    /// </summary>
    void Update()
    {
        if (!FindObjectOfType<InputManager>().IsInputDisabled(false))
        {
            if (ControllerManager.IsGamepadEnabled())
            {
                // Right-stick scrolling on the maps page takes precedence: while that stick is
                // moved, left-stick navigation is ignored.
                if (Gamepad.current.rightStick.value != Vector2.zero && FindObjectOfType<GameScreen>().CurrentPage() == PageType.MAPS)
                {
                    Map map = FindObjectOfType<GameScreen>().CurrentMap();
                    Vector2 normalizedPosition = map.GetComponentInChildren<ScrollRect>().normalizedPosition;
                    // Lerp by deltaTime moves the scroll position by stick times deltaTime per
                    // frame; stick (1,0) at 0.016 s adds 0.016 to the normalized x.
                    map.GetComponentInChildren<ScrollRect>().normalizedPosition = Vector2.Lerp(normalizedPosition, normalizedPosition + Gamepad.current.rightStick.value, Time.deltaTime);
                }
                else if (ControllerManager.currentTarget == gameObject)
                {
                    Vector2 direction = Gamepad.current.leftStick.value;
                    // The stick is normalized so only its direction matters for the
                    // nearest-element search.
                    direction = direction.normalized;
                    if (direction != Vector2.zero)
                    {
                        // SkipFrame throttles repeated moves while the stick is held.
                        if (ControllerManager.SkipFrame())
                        {
                            return;
                        }
                    }
                    else
                    {
                        // Releasing the stick resets the repeat timer and stops further processing
                        // for this frame.
                        ControllerManager.ResetTimer();
                        return;
                    }
                    GameScreen gameScreen = FindObjectOfType<GameScreen>();
                    List<GameObject> items = new List<GameObject>();
                    GameObject item = null;

                    items.AddRange(uiItems);

                    // No options case here, so on the options page only the fixed elements are
                    // candidates for the left stick.
                    switch (gameScreen.CurrentPage())
                    {
                        case PageType.UNDEFINED:
                            break;
                        case PageType.MAPS:
                            items.AddRange(gameScreen.CurrentMap().GetVisibleHighlights());
                            break;
                        case PageType.ITEMS:
                            items.AddRange(FindObjectOfType<ItemIconsManager>().uiItems);
                            break;
                        case PageType.INGREDIENTS:
                            items.AddRange(FindObjectOfType<IngredientIconsManager>().GetUiItemsNotInBlend());
                            break;
                        case PageType.NOTES:
                            items.AddRange(FindObjectOfType<NoteTextsManager>().uiItems);
                            break;
                        case PageType.SPIRITS:
                            items.AddRange(FindObjectOfType<SpiritTextsManager>().uiItems);
                            break;
                        default:
                            break;
                    }

                    item = ControllerManager.GetNearestUiItem(direction, selectedUiItem, items);
                    if (item != null)
                    {
                        // The old element is unselected before any hand-off, so a manager taking
                        // focus starts with a clean highlight.
                        selectedUiItem.SendMessage("Unselect");
                        switch (gameScreen.CurrentPage())
                        {
                            case PageType.UNDEFINED:
                            case PageType.MAPS:
                                break;
                            case PageType.ITEMS:
                                if (FindObjectOfType<ItemIconsManager>().uiItems.Contains(item))
                                {
                                    FindObjectOfType<ItemIconsManager>().GamepadGetFocus(item, true);
                                    return;
                                }
                                break;
                            case PageType.INGREDIENTS:
                                if (FindObjectOfType<IngredientIconsManager>().uiItems.Contains(item))
                                {
                                    FindObjectOfType<IngredientIconsManager>().GamepadGetFocus(item, true);
                                    return;
                                }
                                break;
                            case PageType.NOTES:
                                if (FindObjectOfType<NoteTextsManager>().uiItems.Contains(item))
                                {
                                    FindObjectOfType<NoteTextsManager>().GamepadGetFocus(item, true);
                                    return;
                                }
                                break;
                            case PageType.SPIRITS:
                                if (FindObjectOfType<SpiritTextsManager>().uiItems.Contains(item))
                                {
                                    FindObjectOfType<SpiritTextsManager>().GamepadGetFocus(item, true);
                                    return;
                                }
                                break;
                            default:
                                break;
                        }
                        selectedUiItem = item;
                        StartCoroutine(UpdatePointer(true, false));
                    }
                    else if (ControllerManager.IsLeftDirection(direction) && FindObjectOfType<GameScreenPageLeft>().GamepadNeedFocus())
                    {
                        // With nothing found to the left, focus passes to the left page when it
                        // asks for it, starting from the element just unselected.
                        selectedUiItem.SendMessage("Unselect");
                        FindObjectOfType<GameScreenPageLeft>().GamepadGetFocus(direction, selectedUiItem);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Bound to a shoulder button: moves focus from the current page's button to the nearest fixed
    /// element on its right, then animates there and clicks it.
    /// </summary>
    public void GamepadPageButtonRight()
    {
        if (!FindObjectOfType<InputManager>().IsInputDisabled(false))
        {
            if (ControllerManager.currentTarget != gameObject)
            {
                ControllerManager.currentTarget = gameObject;
            }
            if (selectedUiItem != null)
            {
                // DontRequireReceiver is used because the previous element may have no Unselect
                // handler.
                selectedUiItem.SendMessage("Unselect", SendMessageOptions.DontRequireReceiver);
            }
            selectedUiItem = pageButtonIcons[(int)FindObjectOfType<GameScreen>().CurrentPage()];
            // The search starts from the current page's button, whatever was focused before.
            GameObject nextUiItem = ControllerManager.GetNearestUiItem(Vector2.right, selectedUiItem, uiItems);
            if (nextUiItem != null)
            {
                // Clears the outline of the first other page button still showing one, so only one
                // page button looks selected.
                for (int i = 0; i < pageButtonIcons.Count; i++)
                {
                    if (pageButtonIcons[i].GetComponent<PageButton>().outline.activeSelf && pageButtonIcons[i] != selectedUiItem)
                    {
                        pageButtonIcons[i].GetComponent<PageButton>().Unselect();
                        break;
                    }
                }
                selectedUiItem = nextUiItem;
            }
            // If no element lies to the right, selectedUiItem stays on the current page's button
            // and that button is clicked again.
            StartCoroutine(UpdatePointer(true, true));
        }
    }

    /// <summary>
    /// Mirror of GamepadPageButtonRight using Vector2.left.
    /// </summary>
    public void GamepadPageButtonLeft()
    {
        if (!FindObjectOfType<InputManager>().IsInputDisabled(false))
        {
            if (ControllerManager.currentTarget != gameObject)
            {
                ControllerManager.currentTarget = gameObject;
            }
            if (selectedUiItem != null)
            {
                selectedUiItem.SendMessage("Unselect", SendMessageOptions.DontRequireReceiver);
            }
            selectedUiItem = pageButtonIcons[(int)FindObjectOfType<GameScreen>().CurrentPage()];
            GameObject nextUiItem = ControllerManager.GetNearestUiItem(Vector2.left, selectedUiItem, uiItems);
            if (nextUiItem != null)
            {
                for (int i = 0; i < pageButtonIcons.Count; i++)
                {
                    if (pageButtonIcons[i].GetComponent<PageButton>().outline.activeSelf && pageButtonIcons[i] != selectedUiItem)
                    {
                        pageButtonIcons[i].GetComponent<PageButton>().Unselect();
                        break;
                    }
                }
                selectedUiItem = nextUiItem;
            }
            StartCoroutine(UpdatePointer(true, true));
        }
    }

    /// <summary>
    /// Unselects only when the left page's selector is active, then always delegates the page
    /// switch to the left page.
    /// </summary>
    public void GamepadSwitchPageLeft()
    {
        if (selectedUiItem != null && FindObjectOfType<GameScreenPageLeft>().pageSelectorLeft.activeSelf)
        {
            selectedUiItem.SendMessage("Unselect");
        }
        FindObjectOfType<GameScreenPageLeft>().GamepadSwitchPageLeft();
    }

    public void GamepadSwitchPageRight()
    {
        if (selectedUiItem != null && FindObjectOfType<GameScreenPageLeft>().pageSelectorRight.activeSelf)
        {
            selectedUiItem.SendMessage("Unselect");
        }
        FindObjectOfType<GameScreenPageLeft>().GamepadSwitchPageRight();
    }

    /// <summary>
    /// Works only when the left map arrow is visible; it takes ownership, hides the pointer,
    /// unselects, then clicks the arrow as a mouse click would.
    /// </summary>
    public void GamepadSwitchMapLeft()
    {
        if (mapSelectorLeft.activeSelf)
        {
            if (ControllerManager.currentTarget != gameObject)
            {
                ControllerManager.currentTarget = gameObject;
            }
            FindObjectOfType<ControllerManager>().SetPointerVisible(false);
            if (selectedUiItem != null)
            {
                selectedUiItem.SendMessage("Unselect");
            }
            mapSelectorLeft.GetComponent<Icon>().Click();
        }
    }

    public void GamepadSwitchMapRight()
    {
        if (mapSelectorRight.activeSelf)
        {
            if (ControllerManager.currentTarget != gameObject)
            {
                ControllerManager.currentTarget = gameObject;
            }
            FindObjectOfType<ControllerManager>().SetPointerVisible(false);
            if (selectedUiItem != null)
            {
                selectedUiItem.SendMessage("Unselect");
            }
            mapSelectorRight.GetComponent<Icon>().Click();
        }
    }

    /// <summary>
    /// Hides the pointer while the map is being zoomed, but only on the maps page and while this
    /// page owns input.
    /// </summary>
    void GamepadZoomStarted()
    {
        if (FindObjectOfType<GameScreen>().CurrentPage() == PageType.MAPS)
        {
            if (ControllerManager.currentTarget == gameObject)
            {
                FindObjectOfType<ControllerManager>().SetPointerVisible(false);
            }
        }
    }

    /// <summary>
    /// After zooming, checks whether the focused map button's pointer spot still falls inside the
    /// visible map mask.
    /// </summary>
    void GamepadZoomEnded()
    {
        if (FindObjectOfType<GameScreen>().CurrentPage() == PageType.MAPS)
        {
            if (ControllerManager.currentTarget == gameObject)
            {
                // Elements other than map buttons keep focus and position; only the pointer is
                // shown again.
                if (selectedUiItem != null && selectedUiItem.GetComponent<MapButton>() != null)
                {
                    // The (30,-30) offset is scaled by zoom, as UpdatePointer places the pointer.
                    Map map = FindObjectOfType<GameScreen>().CurrentMap();
                    if (!map.IsPointInMask(selectedUiItem.transform.position + new Vector3(30.0f, -30.0f, 0.0f) * map.GetComponentInChildren<Zoomable>().ZoomRatio()))
                    {
                        selectedUiItem.GetComponent<MapButton>().Unselect();
                        // An out-of-view button loses focus to the watched highlight, or to the
                        // first page button if there is none.
                        selectedUiItem = FindObjectOfType<GameScreen>().CurrentMap().GetWatchedHighlight();
                        if (selectedUiItem == null)
                        {
                            selectedUiItem = pageButtonIcons[0];
                        }
                        selectedUiItem.SendMessage("Select");
                        StartCoroutine(UpdatePointer(false, false));
                    }
                    else
                    {
                        // A button still in view is kept, but the pointer is re-placed because
                        // zoom moved it and changed the offset.
                        StartCoroutine(UpdatePointer(false, false));
                    }
                }
                // Shown again in every case where the pointer was hidden at zoom start.
                FindObjectOfType<ControllerManager>().SetPointerVisible(true);
            }
        }
    }

    /// <summary>
    /// The right stick zooms the map, so its start and end reuse the zoom handlers.
    /// </summary>
    public void GamepadRightStickStarted()
    {
        GamepadZoomStarted();
    }

    public void GamepadRightStickEnded()
    {
        GamepadZoomEnded();
    }

    /// <summary>
    /// Opens the options menu unless the title screen's spheres are active, clearing the focus
    /// highlight and pointer first.
    /// </summary>
    void OpenMenu()
    {
        if (FindObjectOfType<TitleScreen>().pageRight.spheres.activeSelf)
        {
            return;
        }
        if (selectedUiItem != null)
        {
            selectedUiItem.SendMessage("Unselect");
            FindObjectOfType<ControllerManager>().SetPointerVisible(false);
        }
        StartCoroutine(FindObjectOfType<GameScreen>().ShowOptions());
    }
}
