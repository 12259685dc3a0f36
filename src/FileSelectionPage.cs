/*
 * Drives the save-slot page of the title screen: filling one text per slot from WadManager, fading
 * the page in, and starting a new game or loading a save when a slot is clicked. texts, buttons
 * (delete buttons) and the slot index are parallel lists, so index i refers to the same slot in
 * each. Deletion goes through a confirmation popup that stores the chosen slot in
 * fileToDeleteIndex for Delete. A gamepad path moves a pointer between uiItems with the left stick
 * and hands focus back to TitleScreen when the stick points left past the last item.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class FileSelectionPage : MonoBehaviour
{
    public List<GameObject> texts;
    public List<GameObject> dividers;
    public List<GameObject> buttons;

    /// <summary>
    /// Keeps the clicked slot text highlighted; MenuItemUnselected leaves it bold until Show clears
    /// it.
    /// </summary>
    GameObject mainMenuItemClicked = null;

    private int fileToDeleteIndex;

    private GameObject selectedUiItem;
    public List<GameObject> uiItems;

    public IEnumerator Show()
    {
        if (mainMenuItemClicked != null)
        {
            GameObject menuItem = mainMenuItemClicked;
            mainMenuItemClicked = null;
            MenuItemUnselected(menuItem);
        }

        // Slots are initialised before any file date is read below.
        FindObjectOfType<WadManager>().InitSlots();

        gameObject.SetActive(true);      

        // Fading objects when showing
        FadeInfo fadeInfo = new FadeInfo(true, 0.25f, true);

        // Ornament
        if (!FindObjectOfType<TitleScreen>().pageRight.ornament.activeSelf)
            fadeInfo.fadingObjects.Add(FindObjectOfType<TitleScreen>().pageRight.ornament);

        // Divider
        fadeInfo.fadingObjects.AddRange(dividers);

        // Save slots
        for (int i = 0; i < texts.Count; i++)
        {
            string fileDate = FindObjectOfType<WadManager>().GetFileDate(i);
            // A null date means an empty slot: it shows the first miscellaneous text in the menu
            // font and its delete button is left out of the fade, so it stays hidden.
            if (fileDate == null)
            {
                fileDate = FindObjectOfType<LocalizableTextsManager>().GetLocalizableTexts().miscellaneous[0];
                texts[i].GetComponent<TextMeshProUGUI>().font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.MENU_ITEM);
            }
            else
            {
                texts[i].GetComponent<TextMeshProUGUI>().font = FindObjectOfType<LocalizableTextsManager>().GetStandardFontForNumbers();
                fadeInfo.fadingObjects.Add(buttons[i]);
            }
            texts[i].GetComponent<TextMeshProUGUI>().text = fileDate;
        }
        fadeInfo.fadingObjects.AddRange(texts);

        yield return StartCoroutine(FindObjectOfType<FadeManager>().Fade(fadeInfo));
    }

    /// <summary>
    /// Only adds this page's objects to the caller's FadeInfo; the caller owns and runs the fade.
    /// </summary>
    public void Hide(FadeInfo fadeInfo)
    {
        fadeInfo.fadingObjects.AddRange(texts);
        fadeInfo.fadingObjects.AddRange(dividers);
        fadeInfo.fadingObjects.AddRange(buttons);
    }

    public void MenuItemSelected(GameObject menuItem)
    {
        TextMeshProUGUI itemText = menuItem.GetComponent<TextMeshProUGUI>();

        // The hover sound plays only on the change from normal to bold, so repeated Select calls
        // on a highlighted item stay silent.
        if (itemText.fontStyle != FontStyles.Bold)
            FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.MOUSE_ENTER);

        itemText.fontStyle = FontStyles.Bold;
        itemText.fontSize = 30;
    }

    public void MenuItemUnselected(GameObject menuItem)
    {
        if (mainMenuItemClicked != menuItem)
        {
            menuItem.GetComponent<TextMeshProUGUI>().fontStyle = FontStyles.Normal;
            menuItem.GetComponent<TextMeshProUGUI>().fontSize = 26;
        }
    }

    /// <summary>
    /// Finds the slot whose text was clicked, makes it current, then starts a new game when it is
    /// empty or loads it before continuing.
    /// </summary>
    public void MenuItemClicked(GameObject mainMenuItem)
    {
        mainMenuItemClicked = mainMenuItem;

        WadManager wadManager = FindObjectOfType<WadManager>();
        for (int i = 0; i < texts.Count; i++)
        {
            if (texts[i] == mainMenuItem)
            {
                wadManager.SetCurrentSlot(i);
                if (wadManager.IsFileEmpty(i))
                    StartCoroutine(FindObjectOfType<TitleScreen>().NewGame());
                else
                {
                    wadManager.Load(i);
                    StartCoroutine(FindObjectOfType<TitleScreen>().Continue());
                }
            }
        }
    }

    private void DeleteFile(GameObject button)
    {
        WadManager wadManager = FindObjectOfType<WadManager>();
        for (int i = 0; i < texts.Count; i++)
        {
            if (buttons[i] == button)
            {
                fileToDeleteIndex = i;
                // The popup is found even when inactive (true argument) and activated before Show;
                // it is given this page as target and "Delete" as message, the name of the method
                // below that uses fileToDeleteIndex.
                Popup popup = FindObjectOfType<Popup>(true);
                popup.gameObject.SetActive(true);
                LocalizableTexts localizableTexts = FindObjectOfType<LocalizableTextsManager>().GetLocalizableTexts();
                popup.Show(new(){
                    title = localizableTexts.popupDeleteGameTitle,
                    text = localizableTexts.popupDeleteGameText,
                    alignment = TextAlignmentOptions.Center,
                    type = PopupType.OK_AND_CANCEL,
                    target1 = gameObject,
                    message1 = "Delete"
                });
                return;
            }
        }
    }

    /// <summary>
    /// Resets the stored slot and puts it back into the empty look that Show uses, hiding its
    /// delete button.
    /// </summary>
    private void Delete()
    {
        FindObjectOfType<WadManager>().ResetFile(fileToDeleteIndex);
        texts[fileToDeleteIndex].GetComponent<TextMeshProUGUI>().text = FindObjectOfType<LocalizableTextsManager>().GetLocalizableTexts().miscellaneous[0];
        texts[fileToDeleteIndex].GetComponent<TextMeshProUGUI>().font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.MENU_ITEM);
        buttons[fileToDeleteIndex].SetActive(false);
    }

    public void GamepadGetFocus(Vector2 direction, GameObject fromUiItem)
    {
        // Making this page the current target is what lets its Update read the stick.
        ControllerManager.currentTarget = gameObject;

        selectedUiItem = ControllerManager.GetNearestUiItem(direction, fromUiItem, uiItems);
        // When no item lies in the given direction, focus falls back to the first slot text.
        if (selectedUiItem == null)
            selectedUiItem = texts[0];

        StartCoroutine(UpdatePointer(true));
    }    

    private void GamepadRestore()
    {
        // A selected delete button may have been hidden by Delete; the selection then moves to the
        // text of the same slot, found by its shared index.
        if (!selectedUiItem.activeSelf)
        {
            int buttonIndex = buttons.IndexOf(selectedUiItem);
            selectedUiItem = texts[buttonIndex];
        }
        selectedUiItem.SendMessage("Select");
        StartCoroutine(UpdatePointer(false));
    }

    private IEnumerator UpdatePointer(bool animate)
    {
        Vector3 pointerTarget = Vector3.zero;
        // Pointer sits 20 units below TextItem entries and directly on other items such as delete
        // buttons.
        if (selectedUiItem.GetComponent<TextItem>() != null)
        {
            pointerTarget = selectedUiItem.transform.position - Vector3.up * 20;
        }
        else
        {
            pointerTarget = selectedUiItem.transform.position;
        }

        if (animate)
        {
            // With animation, Select is sent only after the pointer finishes moving.
            yield return StartCoroutine(FindObjectOfType<ControllerManager>().AnimatePointer(pointerTarget));
            selectedUiItem.SendMessage("Select");
        }
        else
            FindObjectOfType<ControllerManager>().MovePointer(pointerTarget);
    }

    private void GamepadOk()
    {
        selectedUiItem.SendMessage("Click");

        // Hide pointer
        if (texts.Contains(selectedUiItem))
            FindObjectOfType<ControllerManager>().SetPointerVisible(false);
    }

    void Update()
    {
        if (FindObjectOfType<InputManager>().IsInputDisabled() || !ControllerManager.IsGamepadEnabled())
            return;

        if (ControllerManager.currentTarget != gameObject)
            return;

        // Used to compute gamepad inputs
        var stickValue = UnityEngine.InputSystem.Gamepad.current.leftStick.value;
        var normalizedStickValue = stickValue.normalized;

        // A held stick is throttled by SkipFrame; releasing it resets the timer so the next push
        // moves at once.
        if (normalizedStickValue != Vector2.zero)
        {
            if (ControllerManager.SkipFrame())
                return;
        }
        else
        {
            ControllerManager.ResetTimer(); // Reset timer to avoid many simple input on button
            return;
        }

        GameObject uiItem = ControllerManager.GetNearestUiItem(normalizedStickValue, selectedUiItem, uiItems);
        if (uiItem != null)
        {
            selectedUiItem.SendMessage("Unselect");
            selectedUiItem = uiItem;
            StartCoroutine(UpdatePointer(true));
        }
        else if (ControllerManager.IsLeftDirection(normalizedStickValue))
        {
            selectedUiItem.SendMessage("Unselect");
            FindObjectOfType<TitleScreen>().GamepadGetFocus(normalizedStickValue, selectedUiItem);
        }
    }
}
