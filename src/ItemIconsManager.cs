/*
 * Keeps a bar of item icons in step with the player's items and drives its tooltip, outline and
 * input prompts. Init caches sprites and tooltip parts, and Refresh then maps each item in
 * PlayerState to an icon. Icons, slots and ornaments come in two sets, and the getters return the
 * labirinth set whenever GameScreen reports map index 4, so every caller works on the live set.
 * Under gamepad control, Update moves selectedUiItem between entries of uiItems and hands focus to
 * the left or right page when nothing lies in the pushed direction.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

public class ItemIconsManager : MonoBehaviour
{
    public Icon[] icons;
    public Icon[] labirinthIcons;
    public GameObject[] slots;
    public GameObject[] labirinthSlots;
    public GameObject[] ornaments;
    public GameObject[] labirinthOrnaments;
    public GameObject outline;
    public GameObject toolTip;
    public GameObject mouseIcons;
    public GameObject gamepadIcons;
    [HideInInspector]
    public RectTransform toolTipLeftSide;
    [HideInInspector]
    public RectTransform toolTipMiddle;
    [HideInInspector]
    public RectTransform toolTipRightSide;
    [HideInInspector]
    public TextMeshProUGUI toolTipText;
    private Sprite[] itemIcons;
    private Sprite[] itemSelectedIcons;
    /// <summary>
    /// Item under gamepad focus, set by the GamepadGetFocus overloads and by stick moves in Update;
    /// most action methods read it without a null check.
    /// </summary>
    GameObject selectedUiItem;
    public List<GameObject> uiItems;

    /// <summary>
    /// Must run before ShowToolTip, HideToolTip or Refresh, which use what is cached here. Only the
    /// prompt set for the input mode active at this moment gets its first two texts localized.
    /// </summary>
    public void Init()
    {
        LocalizableTexts localizableTexts = FindObjectOfType<LocalizableTextsManager>().GetLocalizableTexts();
        TextMeshProUGUI[] textMeshProUGUIs;
        if (ControllerManager.IsGamepadEnabled())
            textMeshProUGUIs = gamepadIcons.GetComponentsInChildren<TextMeshProUGUI>(true);
        else
            textMeshProUGUIs = mouseIcons.GetComponentsInChildren<TextMeshProUGUI>(true);
        textMeshProUGUIs[0].text = localizableTexts.miscellaneous[1];
        textMeshProUGUIs[0].font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.NORMAL);
        textMeshProUGUIs[1].text = localizableTexts.miscellaneous[2];
        textMeshProUGUIs[1].font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.NORMAL);
        // Refresh indexes both arrays with the same item index, so the two folders must hold their
        // sprites in matching order.
        itemIcons = Resources.LoadAll<Sprite>("Items/Unselected");
        itemSelectedIcons = Resources.LoadAll<Sprite>("Items/Selected");
        // The tooltip's parts are found by child position (left cap, middle, right cap), with the
        // text as the middle's first child, so reordering them in the hierarchy breaks this.
        toolTipLeftSide = toolTip.transform.GetChild(0).GetComponent<RectTransform>();
        toolTipMiddle = toolTip.transform.GetChild(1).GetComponent<RectTransform>();
        toolTipRightSide = toolTip.transform.GetChild(2).GetComponent<RectTransform>();
        toolTipText = toolTipMiddle.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
    }

    public GameObject[] GetSlots()
    {
        if (FindObjectOfType<GameScreen>().CurrentMapIndex() == 4)
            return labirinthSlots;
        return slots;
    }

    public GameObject[] GetOrnaments()
    {
        if (FindObjectOfType<GameScreen>().CurrentMapIndex() == 4)
            return labirinthOrnaments;
        return ornaments;
    }

    public Icon[] GetIcons()
    {
        if (FindObjectOfType<GameScreen>().CurrentMapIndex() == 4)
            return labirinthIcons;
        return icons;
    }

    /// <summary>
    /// Returns early while the tooltip is already shown, so it does not move on a second hover. The
    /// icon's position in the live set selects the item name, the same mapping Refresh uses.
    /// </summary>
    public void ShowToolTip(Icon icon)
    {
        if (toolTip.activeSelf)
            return;
        int iconIndex = GetIconIndex(icon);
        toolTip.transform.position = icon.transform.position + Vector3.up * 2;
        toolTip.SetActive(true);
        toolTipLeftSide.gameObject.SetActive(true);
        toolTipMiddle.gameObject.SetActive(true);
        toolTipRightSide.gameObject.SetActive(true);
        toolTipText.gameObject.SetActive(true);
        toolTipText.text = FindObjectOfType<PlayerState>().items[iconIndex].name;
        toolTipText.font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.NORMAL);
        // Only the middle's width changes to fit the text, and the right cap moves past it: text
        // 120 wide with a cap 10 wide puts the cap at x 120 + 10 * 2 = 140.
        Vector2 anchoredPosition = toolTipMiddle.sizeDelta;
        toolTipMiddle.sizeDelta = new Vector2(toolTipText.preferredWidth, anchoredPosition.y);
        Vector2 sizeDelta = toolTipRightSide.anchoredPosition;
        toolTipRightSide.anchoredPosition = new Vector3(toolTipMiddle.sizeDelta.x + toolTipRightSide.sizeDelta.x * 2, sizeDelta.y);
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

    /// <summary>
    /// Icon i shows item i, so PlayerState.items must not outnumber the live icons. Icons past the
    /// last item are deactivated, and none are reactivated here.
    /// </summary>
    public void Refresh()
    {
        Icon[] icons = GetIcons();
        PlayerState playerState = FindObjectOfType<PlayerState>();
        for (int i = 0; i < playerState.items.Count; i++)
        {
            icons[i].SetIcons(itemIcons[playerState.items[i].index], itemSelectedIcons[playerState.items[i].index]);
        }
        for (int i = playerState.items.Count; i < icons.Length; i++)
        {
            icons[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Inactive icons are ignored. The one shared outline is reparented and centred on the icon, so
    /// selecting another icon moves it rather than adding a second.
    /// </summary>
    public void SelectIcon(GameObject icon)
    {
        if (icon.activeSelf == false) return;
        outline.transform.SetParent(icon.transform);
        outline.transform.localPosition = Vector3.zero;
        outline.SetActive(true);
        icon.GetComponent<Icon>().Select();
    }

    public void UnselectIcon(GameObject icon)
    {
        if (icon.activeSelf == false) return;
        outline.SetActive(false);
        icon.GetComponent<Icon>().Unselect();
    }

    /// <summary>
    /// Every icon in the live set gets the same value, which lets GamepadUse test only the first
    /// icon.
    /// </summary>
    public void SetDraggable(bool draggable)
    {
        Icon[] icons = GetIcons();
        foreach (Icon icon in icons)
        {
            icon.GetComponent<DraggableItem>().dragEnabled = draggable;
        }
    }

    /// <summary>
    /// Returns -1 when the icon is not in the live set, so an icon from the other set never
    /// matches.
    /// </summary>
    public int GetIconIndex(Icon icon)
    {
        Icon[] icons = GetIcons();
        for (int i = 0; i < icons.Length; i++)
        {
            if (icon == icons[i])
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Only the prompt set for the current input mode is shown, and its first child appears only
    /// while the icon can be dragged.
    /// </summary>
    public void ShowInputPrompt(Icon icon)
    {
        if (ControllerManager.IsGamepadEnabled())
        {
            gamepadIcons.SetActive(true);
            gamepadIcons.transform.GetChild(0).gameObject.SetActive(icon.GetComponent<DraggableItem>().dragEnabled);
        }
        else
        {
            mouseIcons.SetActive(true);
            mouseIcons.transform.GetChild(0).gameObject.SetActive(icon.GetComponent<DraggableItem>().dragEnabled);
        }
    }

    public void HideInputPrompt()
    {
        mouseIcons.SetActive(false);
        gamepadIcons.SetActive(false);
    }

    /// <summary>
    /// The pointer goes 20 right of and 20 below the item. Only the animated path sends Select, and
    /// it does so after the animation ends.
    /// </summary>
    public IEnumerator UpdatePointer(bool animate)
    {
        Vector2 targetPosition = selectedUiItem.transform.position + new Vector3(20, -20, 0);
        if (animate)
        {
            yield return StartCoroutine(FindObjectOfType<ControllerManager>().AnimatePointer(targetPosition));
            selectedUiItem.SendMessage("Select");
        }
        else
        {
            FindObjectOfType<ControllerManager>().MovePointer(targetPosition);
        }
    }

    /// <summary>
    /// Takes gamepad control and shows the pointer, and with no item given the first live icon gets
    /// focus. Without animation, Select is sent first and the pointer then jumps to the item.
    /// </summary>
    public void GamepadGetFocus(GameObject itemWithFocus = null, bool animate = false)
    {
        ControllerManager.currentTarget = gameObject;
        FindObjectOfType<ControllerManager>().SetPointerVisible(true);
        if (itemWithFocus != null)
        {
            selectedUiItem = itemWithFocus;
        }
        else
        {
            selectedUiItem = GetIcons()[0].gameObject;
        }
        if (animate)
        {
            StartCoroutine(UpdatePointer(true));
        }
        else
        {
            selectedUiItem.SendMessage("Select");
            StartCoroutine(UpdatePointer(false));
        }
    }

    /// <summary>
    /// Searches uiItems in the stick direction, starting from the other panel's item. If nothing
    /// lies that way, it falls back to the first icon without animation.
    /// </summary>
    public void GamepadGetFocus(Vector2 direction, GameObject fromUiItem)
    {
        ControllerManager.currentTarget = gameObject;
        GameObject uiItem = ControllerManager.GetNearestUiItem(direction, fromUiItem, uiItems);
        if (uiItem != null)
        {
            selectedUiItem = uiItem;
            StartCoroutine(UpdatePointer(true));
        }
        else
        {
            GamepadGetFocus(null);
        }
    }

    void GamepadRestore()
    {
        StartCoroutine(UpdatePointer(false));
        FindObjectOfType<ItemIconsManager>().ShowToolTip(selectedUiItem.GetComponent<Icon>());
    }

    void GamepadWatch()
    {
        if (FindObjectOfType<GameScreen>().paragraphHighlight.activeSelf)
            return;
        selectedUiItem.GetComponent<DraggableItem>().Watch();
    }

    /// <summary>
    /// While dragging is off, neither the grab pointer nor Use runs.
    /// </summary>
    void GamepadUse()
    {
        if (!GetIcons()[0].GetComponent<DraggableItem>().dragEnabled)
            return;
        FindObjectOfType<ControllerManager>().SetGrabPointer();
        selectedUiItem.GetComponent<DraggableItem>().Use();
    }

    /// <summary>
    /// Checks run in order, and the frame stops if input is disabled, no gamepad is active, or
    /// another panel holds focus. A neutral stick resets the repeat timer, and a held stick acts
    /// only on frames that SkipFrame lets through.
    /// </summary>
    void Update()
    {
        if (FindObjectOfType<InputManager>().IsInputDisabled(FindObjectOfType<GameScreen>().paragraphHighlight.activeSelf))
            return;
        if (!ControllerManager.IsGamepadEnabled())
            return;
        if (ControllerManager.currentTarget != gameObject)
            return;
        Vector2 direction = Gamepad.current.leftStick.value.normalized;
        if (direction != Vector2.zero)
        {
            if (ControllerManager.SkipFrame())
                return;
        }
        else
        {
            ControllerManager.ResetTimer();
            return;
        }
        // While the paragraph highlight is open, only a left push acts: it shows the highlight's
        // first child and animates the icon to (680, 540).
        if (FindObjectOfType<GameScreen>().paragraphHighlight.activeSelf)
        {
            if (ControllerManager.IsLeftDirection(direction))
            {
                FindObjectOfType<GameScreen>().paragraphHighlight.transform.GetChild(0).gameObject.SetActive(true);
                StartCoroutine(FindObjectOfType<ControllerManager>().AnimateIcon(selectedUiItem, new Vector3(680, 540, 0)));
            }
            return;
        }
        GameObject uiItem = ControllerManager.GetNearestUiItem(direction, selectedUiItem, uiItems);
        if (uiItem != null)
        {
            selectedUiItem.SendMessage("Unselect");
            selectedUiItem = uiItem;
            StartCoroutine(UpdatePointer(true));
            return;
        }
        // With no item that way, up or down passes focus to the right page, and left passes it to
        // the left page only if that page asks for it.
        if (ControllerManager.IsUpDirection(direction) || ControllerManager.IsDownDirection(direction))
        {
            selectedUiItem.SendMessage("Unselect");
            FindObjectOfType<GameScreenPageRight>().GamepadGetFocus(direction, selectedUiItem);
            return;
        }
        if (ControllerManager.IsLeftDirection(direction) && FindObjectOfType<GameScreenPageLeft>().GamepadNeedFocus())
        {
            selectedUiItem.SendMessage("Unselect");
            FindObjectOfType<GameScreenPageLeft>().GamepadGetFocus(direction, selectedUiItem);
        }
    }

    void GamepadReleaseIcon()
    {
        if (FindObjectOfType<GameScreen>().paragraphHighlight.activeSelf)
        {
            FindObjectOfType<ControllerManager>().SetPointerVisible(false);
            FindObjectOfType<ControllerManager>().SetHandPointer();
            selectedUiItem.GetComponent<DraggableItem>().DragEnd();
        }
    }

    /// <summary>
    /// The item is unselected only while the matching page selector is visible, but the switch is
    /// forwarded either way, and the left version below does the same.
    /// </summary>
    public void GamepadSwitchPageRight()
    {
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

    void GamepadPageButtonRight()
    {
        selectedUiItem.SendMessage("Unselect");
        FindObjectOfType<GameScreenPageRight>().GamepadPageButtonRight();
    }

    void GamepadPageButtonLeft()
    {
        selectedUiItem.SendMessage("Unselect");
        FindObjectOfType<GameScreenPageRight>().GamepadPageButtonLeft();
    }

    /// <summary>
    /// The options screen opens even when no item has focus.
    /// </summary>
    void OpenMenu()
    {
        if (selectedUiItem != null)
        {
            selectedUiItem.SendMessage("Unselect");
            FindObjectOfType<ControllerManager>().SetPointerVisible(false);
        }
        StartCoroutine(FindObjectOfType<GameScreen>().ShowOptions());
    }
}
