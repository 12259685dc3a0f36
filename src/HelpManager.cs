/*
 * Shows the hint popup. Help texts come in pairs: an even-indexed intuition for the player's
 * current progress step, followed by an odd-indexed revelation reached with the right arrow.
 * FindCurrentIndex picks the step from player and game-screen state. The first display of each
 * text is recorded in the save data and rewarded with an intuition or revelation score. ShowHelp
 * disables all input until Close re-enables it, and with a gamepad the manager takes over
 * ControllerManager.currentTarget, moving a pointer between the close and arrow icons and handing
 * control back through GamepadRestore.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using TMPro;

public class HelpManager : MonoBehaviour
{
    int index;
    HelpData[] helpData;

    string intuitionTitle;
    string revelationTitle;

    public GameObject popup;
    public GameObject background;

    public TextMeshProUGUI title;
    public TextMeshProUGUI description;

    public GameObject left;
    public GameObject right;
    public GameObject close;

    GameObject selectedUiItem;

    /// <summary>
    /// Must run before ShowHelp, which indexes helpData and uses both titles. The helps list needs
    /// at least 50 entries, because ShowHelp can pick 48 and the right arrow adds one.
    /// </summary>
    public void Load()
    {
        helpData = new HelpData[JSONManager.currentJson.helps.Count];
        for (int i = 0; i < helpData.Length; i++)
        {
            helpData[i] = new HelpData();
            helpData[i].description = JSONManager.currentJson.helps[i];
        }

        // Loading texts.
        var localizableTexts = FindObjectOfType<LocalizableTextsManager>().GetLocalizableTexts();
        intuitionTitle = localizableTexts.miscellaneous[3];
        revelationTitle = localizableTexts.miscellaneous[4];
    }

    public void ShowHelp()
    {
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.POPUP_OPEN);

        index = FindCurrentIndex();

        // Adding a intuition only if hadn't before.
        if (!FindObjectOfType<WadManager>().wad.helpsDisplayed.Contains(index))
        {
            // Recording the index in helpsDisplayed means the score award happens once per text,
            // however often it is shown.
            FindObjectOfType<WadManager>().wad.helpsDisplayed.Add(index);

            FindObjectOfType<ScoreManager>().AddIntuition();
        }

        background.SetActive(true);
        popup.SetActive(true);
        // The popup always opens on the intuition, so only the right arrow is offered.
        left.SetActive(false);
        right.SetActive(true);

        FindObjectOfType<InputManager>().DisableAll();

        title.text = intuitionTitle;
        title.font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.TITLE);

        this.description.text = helpData[index].description;
        this.description.font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.NORMAL);
        this.description.lineSpacing = FindObjectOfType<LocalizableTextsManager>().GetLineSpacing();

        if (ControllerManager.IsGamepadEnabled())
        {
            GamepadGetFocus();
        }
    }

    /// <summary>
    /// Returns the first unmet progress step, checked in order. For example, a player in the first
    /// book who has used items 0 and 4 but not 2 gets 4. The first book's checks apply while map 4
    /// is missing, and 48 is returned once every check in the active book passes.
    /// </summary>
    int FindCurrentIndex()
    {
        var gameScreen = FindObjectOfType<GameScreen>();
        var player = FindObjectOfType<PlayerState>();

        // Book1.
        if (!player.HasMap(4))
        {
            if (!player.usedItems.Contains(0)) return 0;
            if (!player.usedItems.Contains(4)) return 2;
            if (!player.usedItems.Contains(2)) return 4;
            if (!player.usedItems.Contains(5)) return 6;
            if (!player.usedItems.Contains(7)) return 8;
            if (!player.usedItems.Contains(1)) return 10;
            if (!player.usedItems.Contains(6)) return 12;
            if (!player.usedItems.Contains(8)) return 14;
            if (!player.HasItem(9)) return 16;
            if (!player.usedItems.Contains(9)) return 18;
            if (!player.usedItems.Contains(10)) return 20;
            if (!player.HasNote(10) && !gameScreen.IsParagraphShown(75)) return 22;
            if (!gameScreen.IsParagraphShown(75)) return 24;
            if (!player.HasItem(11)) return 26;
            if (!player.usedItems.Contains(11)) return 28;
        }
        // Book2.
        else
        {
            if (!player.usedItems.Contains(13)) return 30;
            if (!player.HasPower(PowerId.ZODIAC)) return 32;
            if (!gameScreen.IsParagraphShown(105)) return 34;
            if (!player.HasPower(PowerId.LASER)) return 36;
            if (!player.HasPower(PowerId.DESTRUCTOR)) return 38;
            if (!gameScreen.IsParagraphShown(207)) return 40;
            if (!gameScreen.IsParagraphShown(197)) return 42;
            if (!player.HasPower(PowerId.DRONE)) return 44;
            if (!gameScreen.IsParagraphShown(242)) return 46;
        }

        return 48;
    }

    public void Close()
    {
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.POPUP_CLOSE);

        popup.SetActive(false);
        background.SetActive(false);

        FindObjectOfType<InputManager>().EnableAll();
    }

    public void LeftClicked()
    {
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.POPUP_OPEN);

        // Steps back from the revelation to its intuition, and the arrows flip so the right one is
        // offered again.
        index--;

        left.SetActive(false);
        right.SetActive(true);

        description.text = helpData[index].description;
        title.text = intuitionTitle;
    }

    public void RightClicked()
    {
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.POPUP_OPEN);

        // The odd index is the revelation paired with the intuition being shown.
        index++;

        // Adding a revelation only if hadn't been displayed before.
        if (!FindObjectOfType<WadManager>().wad.helpsDisplayed.Contains(index))
        {
            FindObjectOfType<WadManager>().wad.helpsDisplayed.Add(index);

            FindObjectOfType<ScoreManager>().AddRevelation();
        }

        left.SetActive(true);
        right.SetActive(false);

        description.text = helpData[index].description;
        title.text = revelationTitle;
    }

    // Position current icon's outline.
    IEnumerator UpdatePointer(bool animate)
    {
        // The pointer sits 20 units to the right of and below the item's position.
        Vector2 pos = selectedUiItem.transform.position + new Vector3(20f, -20f, 0f);

        if (animate)
        {
            yield return StartCoroutine(FindObjectOfType<ControllerManager>().AnimatePointer(pos));

            // An animated move selects the new item only after the pointer arrives, whereas the
            // non-animated path leaves selecting to the caller.
            selectedUiItem.SendMessage("Select");
        }
        else
        {
            FindObjectOfType<ControllerManager>().MovePointer(pos);
        }
    }

    public void GamepadGetFocus()
    {
        // The previous focus is saved so that closing can hand control back to it.
        ControllerManager.previousTarget = ControllerManager.currentTarget;
        ControllerManager.currentTarget = this.gameObject;

        selectedUiItem = close;
        selectedUiItem.GetComponent<Icon>().Select();

        StartCoroutine(UpdatePointer(false));
    }

    void GamepadOk()
    {
        selectedUiItem.GetComponent<Icon>().Click();

        if (selectedUiItem == close)
        {
            ControllerManager.currentTarget = ControllerManager.previousTarget;
            ControllerManager.currentTarget.SendMessage("GamepadRestore");
            return;
        }

        // Clicking an arrow hides it and shows the other one, so focus moves to the arrow now
        // visible.
        selectedUiItem = selectedUiItem == left ? right : left;
        selectedUiItem.GetComponent<Icon>().Select();

        StartCoroutine(UpdatePointer(false));
    }

    void GamepadCancel()
    {
        selectedUiItem.GetComponent<Icon>().Unselect();

        // Cancel acts as a click on the close icon.
        close.GetComponent<Icon>().Click();

        ControllerManager.currentTarget = ControllerManager.previousTarget;
        ControllerManager.currentTarget.SendMessage("GamepadRestore");
    }

    void GamepadLeftStickUp()
    {
        if (selectedUiItem == left || selectedUiItem == right)
        {
            selectedUiItem.GetComponent<Icon>().Unselect();

            selectedUiItem = close;

            StartCoroutine(UpdatePointer(true));
        }
    }

    void GamepadLeftStickDown()
    {
        if (selectedUiItem == close)
        {
            selectedUiItem.GetComponent<Icon>().Unselect();

            // Focus goes to whichever arrow is showing, since the code keeps only one of them
            // active at a time.
            selectedUiItem = left.activeSelf ? left : right;

            StartCoroutine(UpdatePointer(true));
        }
    }
}
