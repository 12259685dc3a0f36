/*
 * Manages the icons for the player's ingredients and occult powers: it loads their sprites, fills
 * or hides icons from PlayerState, places icons back into their slots, and shows a tooltip with an
 * input prompt for the icon under focus. An icon's position in ingredientIcons or occultPowerIcons
 * matches the same position in PlayerState's lists, so that index links an icon to its sprite and
 * its name. Init must run before the tooltip and refresh methods, because it loads the sprites and
 * finds the tooltip parts. Under gamepad control, Update moves selectedUiItem between icons, into
 * the three blend slots, or over to the other page managers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using TMPro;

public class IngredientIconsManager : MonoBehaviour
{
    public Icon[] ingredientIcons;

    public Icon[] occultPowerIcons;

    /// <summary>
    /// Holds every ingredient slot first, then every occult power slot, so occult power i sits at
    /// ingredientIcons.Length + i.
    /// </summary>
    public GameObject[] slots;

    public GameObject[] ornaments;

    public GameObject outline;

    public GameObject divider;

    public GameObject toolTip;
    [HideInInspector]
    public RectTransform toolTipLeftSide;
    [HideInInspector]
    public RectTransform toolTipMiddle;
    [HideInInspector]
    public RectTransform toolTipRightSide;
    [HideInInspector]
    public TextMeshProUGUI toolTipText;

    public GameObject mouseIcons;

    public GameObject gamepadIcons;

    private Sprite[] ingredientSprites;

    private Sprite[] ingredientSelectedSprites;

	private Sprite[] occultPowerSprites;

    private Sprite[] occultPowerSelectedSprites;

    private GameObject selectedUiItem;

    /// <summary>
    /// Candidates for gamepad navigation, which GetUiItemsNotInBlend and GetUiItemsInBlend split by
    /// whether they sit in a blend slot.
    /// </summary>
    public List<GameObject> uiItems;

    public void Init()
    {
        // An item's index picks from both the unselected and selected arrays, so each pair of
        // folders must hold matching sprites at the same positions.
        ingredientSprites = Resources.LoadAll<Sprite>("Ingredients/Unselected");
        ingredientSelectedSprites = Resources.LoadAll<Sprite>("Ingredients/Selected");
        occultPowerSprites = Resources.LoadAll<Sprite>("Occult Powers/Unselected");
        occultPowerSelectedSprites = Resources.LoadAll<Sprite>("Occult Powers/Selected");

        LocalizableTexts localizableTexts = FindObjectOfType<LocalizableTextsManager>().GetLocalizableTexts();
        TextMeshProUGUI[] tooltips;
        // Only the prompt group for the current input device gets its texts, and inactive children
        // are included so texts are set while the group is hidden.
        if (ControllerManager.IsGamepadEnabled())
            tooltips = gamepadIcons.GetComponentsInChildren<TextMeshProUGUI>(true);
        else
            tooltips = mouseIcons.GetComponentsInChildren<TextMeshProUGUI>(true);

        tooltips[0].text = localizableTexts.miscellaneous[1];
        tooltips[0].font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.NORMAL);
        tooltips[1].text = localizableTexts.miscellaneous[2];
        tooltips[1].font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.NORMAL);

        // The tooltip's first three children must be its left, middle and right pieces, and the
        // text must be the first child of the middle piece.
        toolTipLeftSide = toolTip.transform.GetChild(0).GetComponent<RectTransform>();
        toolTipMiddle = toolTip.transform.GetChild(1).GetComponent<RectTransform>();
        toolTipRightSide = toolTip.transform.GetChild(2).GetComponent<RectTransform>();
        toolTipText = toolTipMiddle.GetChild(0).GetComponent<TextMeshProUGUI>();
    }

    public void ShowToolTip(Icon icon)
    {
        // Returns early while a tooltip is already shown, so HideToolTip must run before another
        // icon's tooltip can appear.
        if (toolTip.activeSelf)
            return;

        string iconDescription;
        // An icon that is not an ingredient is looked up as an occult power, and either index
        // reads the PlayerState list at that same position.
        int index = GetIngredientIndex(icon);
        if (index != -1)
            iconDescription = FindObjectOfType<PlayerState>().ingredients[index].name;
        else
        {
            index = GetOccultPowerIndex(icon);
            iconDescription = FindObjectOfType<PlayerState>().occultPowers[index].name;
        }

        // Places the tooltip two world units above the icon.
        toolTip.transform.position = icon.transform.position + Vector3.up * 2.0f;
        toolTip.SetActive(true);
        toolTipLeftSide.gameObject.SetActive(true);
        toolTipMiddle.gameObject.SetActive(true);
        toolTipRightSide.gameObject.SetActive(true);
        toolTipText.gameObject.SetActive(true);
        toolTipText.text = iconDescription;
        toolTipText.font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.NORMAL);

        // Expand the middle piece to fit the text.
        Vector2 temp = toolTipMiddle.sizeDelta;
        // The middle piece takes the text's preferred width, so longer names give a wider tooltip.
        toolTipMiddle.sizeDelta = new Vector2(toolTipText.preferredWidth, temp.y);

        // Position the right piece after the middle piece.
        temp = toolTipRightSide.anchoredPosition;
        // For example, with a middle width of 120 and a right piece width of 10, the right piece
        // moves to x = 120 + 10 * 2 = 140.
        toolTipRightSide.anchoredPosition = new Vector3(toolTipMiddle.sizeDelta.x + toolTipRightSide.sizeDelta.x * 2, temp.y);

        ShowInputPrompt(icon);
    }

    public void HideToolTip()
    {
        toolTip.SetActive(false);
        toolTipLeftSide.gameObject.SetActive(false);
        toolTipMiddle.gameObject.SetActive(false);
        toolTipRightSide.gameObject.SetActive(false);
        toolTipText.gameObject.SetActive(false);

        HideInputPrompt();
    }

    public void ShowInputPrompt(Icon icon)
    {
        if (ControllerManager.IsGamepadEnabled())
        {
            gamepadIcons.SetActive(true);
            // The first child of the prompt group is shown only when the icon can be dragged.
            gamepadIcons.transform.GetChild(0).gameObject.SetActive(icon.GetComponent<DraggableIngredient>().dragEnabled);
        }
        else
        {
            mouseIcons.SetActive(true);
            mouseIcons.transform.GetChild(0).gameObject.SetActive(icon.GetComponent<DraggableIngredient>().dragEnabled);
        }
    }

    public void HideInputPrompt()
    {
        mouseIcons.SetActive(false);
        gamepadIcons.SetActive(false);
    }

    public void Refresh()
    {
        // Show all the active ingredients.
        PlayerState playerState = FindObjectOfType<PlayerState>();
        for (int i = 0; i < playerState.ingredients.Count; ++i)
            ingredientIcons[i].SetIcons(ingredientSprites[playerState.ingredients[i].index], ingredientSelectedSprites[playerState.ingredients[i].index]);

        // Hide non-active (i.e. used) ingredients.
        for (int i = playerState.ingredients.Count; i < ingredientIcons.Length; ++i)
        {
            ingredientIcons[i].gameObject.SetActive(false);
        }

        // Show all the active occult powers.
        for (int i = 0; i < playerState.occultPowers.Count; ++i)
            occultPowerIcons[i].SetIcons(occultPowerSprites[playerState.occultPowers[i].index], occultPowerSelectedSprites[playerState.occultPowers[i].index]);

        // Hide non-active (i.e. used) occult powers.
        for (int i = playerState.occultPowers.Count; i < occultPowerIcons.Length; ++i)
        {
            occultPowerIcons[i].gameObject.SetActive(false);
        }
    }

    public void SetDraggable(bool draggable)
    {
        // Every ingredient and occult power icon gets the same flag, which GamepadUse relies on
        // when it checks only the first icon.
        for (int i = 0; i < ingredientIcons.Length; ++i)
            ingredientIcons[i].GetComponent<DraggableIngredient>().dragEnabled = draggable;

        for (int i = 0; i < occultPowerIcons.Length; ++i)
            occultPowerIcons[i].GetComponent<DraggableIngredient>().dragEnabled = draggable;
    }

    public void SelectIcon(GameObject icon)
    {
        // Inactive icons are skipped, so a hidden icon never takes the shared outline.
        if (!icon.activeSelf)
            return;

        // The single outline is reparented under the selected icon and centered on it, so only one
        // icon shows it at a time.
        outline.transform.SetParent(icon.transform);
        outline.transform.localPosition = Vector3.zero;
        outline.SetActive(true);
        icon.GetComponent<Icon>().Select();
    }

    public void UnselectIcon(GameObject icon)
    {
        if (!icon.activeSelf)
            return;

        outline.SetActive(false);
        icon.GetComponent<Icon>().Unselect();
    }

    public bool IsIngredientIcon(Icon icon)
    {
        for (int i = 0; i < ingredientIcons.Length; ++i)
        {
            if (icon == ingredientIcons[i])
                return true;
        }

        return false;
    }

    /// <summary>
    /// Puts the icon back into its own slot, found by its position in either icon array, and then
    /// makes it visible in a way that suits the current page.
    /// </summary>
    public void Show(Icon icon)
    {
        for (int i = 0; i < ingredientIcons.Length; ++i)
        {
            if (icon == ingredientIcons[i])
            {
                icon.GetComponent<RectTransform>().SetParent(slots[i].transform);
                icon.GetComponent<RectTransform>().localPosition = Vector3.zero;

                // On the ingredients page the icon fades in over 0.25 seconds, while on any other
                // page it stays hidden.
                if (FindObjectOfType<GameScreen>().CurrentPage() == PageType.INGREDIENTS)
                {
                    FadeInfo fadeInfo = new FadeInfo(true, 0.25f, enableAfterFadeIn: true);
                    fadeInfo.fadingObjects.Add(icon.gameObject);
                    StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
                }
                else
                {
                    if (FindObjectOfType<GameScreen>().CurrentPage() == PageType.OPTIONS)
                        FindObjectOfType<GameScreen>().objectsToRestore.Add(icon.gameObject);

                    icon.gameObject.SetActive(false);
                }
            }
        }

        for (int i = 0; i < occultPowerIcons.Length; ++i)
        {
            if (icon == occultPowerIcons[i])
            {
                // Occult power slots come after all ingredient slots, so with 6 ingredient icons,
                // occult power 0 goes into slots[6].
                icon.GetComponent<RectTransform>().SetParent(slots[ingredientIcons.Length + i].transform);
                icon.GetComponent<RectTransform>().localPosition = Vector3.zero;

                if (FindObjectOfType<GameScreen>().CurrentPage() == PageType.INGREDIENTS)
                {
                    FadeInfo fadeInfo = new FadeInfo(true, 0.25f, enableAfterFadeIn: true);
                    fadeInfo.fadingObjects.Add(icon.gameObject);
                    StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
                }
                else
                {
                    if (FindObjectOfType<GameScreen>().CurrentPage() == PageType.OPTIONS)
                        FindObjectOfType<GameScreen>().objectsToRestore.Add(icon.gameObject);

                    icon.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Returns -1 when the icon is not an ingredient icon, which ShowToolTip uses to fall back to
    /// occult powers.
    /// </summary>
    public int GetIngredientIndex(Icon icon)
    {
        for (int i = 0; i < ingredientIcons.Length; ++i)
        {
            if (icon == ingredientIcons[i])
                return i;
        }

        return -1;
    }
    
    public int GetOccultPowerIndex(Icon icon)
    {
        for (int i = 0; i < occultPowerIcons.Length; ++i)
        {
            if (icon == occultPowerIcons[i])
                return i;
        }

        return -1;
    }

    public IEnumerator UpdatePointer(bool animate)
    {
        // The pointer rests 20 units right of and 20 units below the item's position.
        Vector2 pointerPosition = selectedUiItem.transform.position + new Vector3(20.0f, -20.0f);

        if (animate)
        {
            // When animating, Select is sent only after the pointer has arrived.
            yield return StartCoroutine(FindObjectOfType<ControllerManager>().AnimatePointer(pointerPosition));
            selectedUiItem.SendMessage("Select");
        }
        else
            FindObjectOfType<ControllerManager>().MovePointer(pointerPosition);
    }

    public void GamepadGetFocus(GameObject itemWithFocus = null, bool animate = false)
    {
        // Makes this manager the gamepad target, so its Update starts handling the stick.
        ControllerManager.currentTarget = this.gameObject;
        FindObjectOfType<ControllerManager>().SetPointerVisible(true);

        if (itemWithFocus != null)
            selectedUiItem = itemWithFocus;
        else
        {
            // Without a given item, focus goes to the first active ingredient icon outside the
            // blend, and if none is found, selectedUiItem keeps its last value.
            for (int i = 0; i < ingredientIcons.Length; ++i)
            {
                if (ingredientIcons[i].gameObject.activeSelf && !IsInBlend(ingredientIcons[i].gameObject))
                {
                    selectedUiItem = ingredientIcons[i].gameObject;
                    break;
                }
            }
        }

        if (animate)
        {
            StartCoroutine(UpdatePointer(true));
        }
        else
        {
            // Without animation the item is selected first and the pointer then jumps to it.
            selectedUiItem.SendMessage("Select");
            StartCoroutine(UpdatePointer(false));
        }
    }

    public void GamepadGetFocus(Vector2 direction, GameObject fromUiItem)
    {
        ControllerManager.currentTarget = this.gameObject;
        // Items already in a blend slot are left out of the nearest-item search.
        GameObject targetUiItem = ControllerManager.GetNearestUiItem(direction, fromUiItem, GetUiItemsNotInBlend());
        
        if (targetUiItem != null)
        {
            selectedUiItem = targetUiItem;
            selectedUiItem.SendMessage("Select");
            StartCoroutine(UpdatePointer(true));
        }
        else
            GamepadGetFocus();
    }

    private bool IsInBlend(GameObject ingredient)
    {
        BlendsManager blendsManager = FindObjectOfType<BlendsManager>();
        // Returns false when there is no BlendsManager, so every item then counts as outside a
        // blend.
        if (blendsManager == null)
            return false;

        // An item counts as in a blend when its parent is one of blend slots 0 to 2.
        for (int i = 0; i < 3; ++i)
        {
            if (ingredient.transform.parent.gameObject == blendsManager.slots[i])
                return true;
        }
        return false;
    }

    public List<GameObject> GetUiItemsNotInBlend()
    {
        List<GameObject> items = new List<GameObject>();
        for (int i = 0; i < uiItems.Count; ++i)
        {
            if (!IsInBlend(uiItems[i].gameObject))
                items.Add(uiItems[i].gameObject);
        }
        return items;
    }

    public List<GameObject> GetUiItemsInBlend()
    {
        List<GameObject> items = new List<GameObject>();
        for (int i = 0; i < uiItems.Count; ++i)
        {
            if (IsInBlend(uiItems[i].gameObject))
                items.Add(uiItems[i].gameObject);
        }
        return items;
    }

    private void Update()
    {
        // While the blend highlight is active, active backgrounds no longer block input here, as
        // IsInputDisabled shows.
        if (FindObjectOfType<InputManager>().IsInputDisabled(FindObjectOfType<GameScreen>().blendHighlight.activeSelf))
            return;

        if (!ControllerManager.IsGamepadEnabled() || ControllerManager.currentTarget != this.gameObject)
            return;

        // Joystick was released, let the item get keypresses immediately.
        Vector2 joystickInput = Gamepad.current.leftStick.ReadValue().normalized;
        if (joystickInput != Vector2.zero)
        {
            if (ControllerManager.SkipFrame())
                return;
        }
        else
        {
            // With the stick centered the timer resets, so the next push acts at once instead of
            // waiting for SkipFrame.
            ControllerManager.ResetTimer();
            return;
        }

        BlendsManager blendsManager = FindObjectOfType<BlendsManager>();

        // Allow the ingredients to transfer UI selection to each other while
        // the ingredient blend is in process.
        if (FindObjectOfType<GameScreen>().blendHighlight.activeSelf)
        {
            // During a blend, pushing left moves an ingredient from outside into slot 2, then from
            // slot 2 into slot 1, while an occult power goes into slot 0.
            if (joystickInput.x < 0.0f)
            {
                if (IsIngredientIcon(selectedUiItem.GetComponent<Icon>()))
                {
                    // If we are already on the right-side slot ...
                    if (selectedUiItem.transform.position == blendsManager.slots[2].transform.position)
                    {
                        // Move to the left-side slot.
                        blendsManager.HideGhost(2);
                        blendsManager.ShowGhost(1, selectedUiItem.GetComponent<Image>().sprite);
                        StartCoroutine(FindObjectOfType<ControllerManager>().AnimateIcon(selectedUiItem, blendsManager.slots[1].transform.position));
                    }
                    // Otherwise, if we are not on the left-side slot yet ...
                    else if (selectedUiItem.transform.position != blendsManager.slots[1].transform.position)
                    {
                        // Move to the right-side slot.
                        blendsManager.ShowGhost(2, selectedUiItem.GetComponent<Image>().sprite);
                        StartCoroutine(FindObjectOfType<ControllerManager>().AnimateIcon(selectedUiItem, blendsManager.slots[2].transform.position));
                    }
                }
                else
                {
                    blendsManager.ShowGhost(0, selectedUiItem.GetComponent<Image>().sprite);
                    StartCoroutine(FindObjectOfType<ControllerManager>().AnimateIcon(selectedUiItem, blendsManager.slots[0].transform.position));
                }
            }
            else if (joystickInput.x > 0.0f)
            {
                // Pushing right moves an ingredient only from slot 1 back to slot 2, hiding the
                // slot 1 ghost.
                if (IsIngredientIcon(selectedUiItem.GetComponent<Icon>()) && selectedUiItem.transform.position == blendsManager.slots[1].transform.position)
                {
                    // Move to the right-side slot.
                    blendsManager.HideGhost(1);
                    blendsManager.ShowGhost(2, selectedUiItem.GetComponent<Image>().sprite);
                    StartCoroutine(FindObjectOfType<ControllerManager>().AnimateIcon(selectedUiItem, blendsManager.slots[2].transform.position));
                }
            }
            // During a blend the stick never moves focus between items.
            return;
        }

        // Get the next selectable icon (if available) based
        // on the stick's direction.
        GameObject nextUiItem = ControllerManager.GetNearestUiItem(joystickInput, selectedUiItem, GetUiItemsNotInBlend());
        if (nextUiItem != null)
        {
            selectedUiItem.SendMessage("Unselect");
            selectedUiItem = nextUiItem;
            StartCoroutine(UpdatePointer(true));
        }
        
        // Switch to the ingredients list.
        else if (ControllerManager.IsUpDirection(joystickInput) || ControllerManager.IsDownDirection(joystickInput))
        {
            selectedUiItem.SendMessage("Unselect");
            FindObjectOfType<GameScreenPageRight>().GamepadGetFocus(joystickInput, selectedUiItem);
        }

        // Switch to the left page.
        else if (ControllerManager.IsLeftDirection(joystickInput))
        {
            // Left hands focus over only when the left page asks for it, so otherwise the
            // selection stays.
            if (FindObjectOfType<GameScreenPageLeft>().GamepadNeedFocus())
            {
                selectedUiItem.SendMessage("Unselect");
                FindObjectOfType<GameScreenPageLeft>().GamepadGetFocus(joystickInput, selectedUiItem);
            }
        }
    }

    private void GamepadRestore()
    {
        StartCoroutine(UpdatePointer(false));
        // Moves the pointer back onto the selected icon and shows its tooltip again.
        FindObjectOfType<IngredientIconsManager>().ShowToolTip(selectedUiItem.GetComponent<Icon>());
    }

    private void GamepadWatch()
    {
        // No watch option while viewing a page.
        if (FindObjectOfType<GameScreen>().paragraphHighlight.activeSelf)
            return;

        selectedUiItem.GetComponent<DraggableIngredient>().Watch();
    }

    private void GamepadUse()
    {
        // Every icon shares one drag flag through SetDraggable, so the first icon's flag stands
        // for all of them.
        if (ingredientIcons[0].GetComponent<DraggableIngredient>().dragEnabled)
        {
            FindObjectOfType<ControllerManager>().SetGrabPointer();
            selectedUiItem.GetComponent<DraggableIngredient>().Use();
        }
    }

    private void GamepadReleaseIcon()
    {
        // Releasing ends the drag only during a blend, and it also resets and hides the pointer.
        if (FindObjectOfType<GameScreen>().blendHighlight.activeSelf)
        {
            FindObjectOfType<ControllerManager>().SetHandPointer();
            FindObjectOfType<ControllerManager>().SetPointerVisible(false);
            selectedUiItem.GetComponent<DraggableIngredient>().DragEnd();
        }
    }
	
	public void GamepadSwitchPageRight()
    {
        // Unselects only when the page selector is active, so the selection stays if the page
        // cannot switch.
        if (selectedUiItem != null && FindObjectOfType<GameScreenPageLeft>().pageSelectorRight.activeSelf)
            selectedUiItem.SendMessage("Unselect");
        FindObjectOfType<GameScreenPageLeft>().GamepadSwitchPageRight();
    }

    public void GamepadSwitchPageLeft()
    {
        if (selectedUiItem != null && FindObjectOfType<GameScreenPageLeft>().pageSelectorLeft.activeSelf)
            selectedUiItem.SendMessage("Unselect");
        FindObjectOfType<GameScreenPageLeft>().GamepadSwitchPageLeft();
    }

    private void GamepadPageButtonRight()
    {
        // Focus leaves this manager, so the icon is unselected before the right page takes the
        // button.
        selectedUiItem.SendMessage("Unselect");
        FindObjectOfType<GameScreenPageRight>().GamepadPageButtonRight();        
    }

    private void GamepadPageButtonLeft()
    {
        selectedUiItem.SendMessage("Unselect");
        FindObjectOfType<GameScreenPageRight>().GamepadPageButtonLeft();
    }
    
    private void OpenMenu()
    {
        // With nothing selected, the options open without touching the pointer.
        if (selectedUiItem != null)
        {
            selectedUiItem.SendMessage("Unselect");
            // Hide the pointer if the menu is opened while still selecting a control.
            FindObjectOfType<ControllerManager>().SetPointerVisible(false);
        }

        StartCoroutine(FindObjectOfType<GameScreen>().ShowOptions());
    }
}
