/*
 * Modal dialog that fills its title and body from a PopupOptions and shows either a single close
 * button or OK and Cancel. It blocks all other input until it is dismissed. Show stores two
 * targets and two message names. Hide, reached through Execute or Close, later sends message1 to
 * target1 for OK, or message2 to target2 for close or cancel. With a gamepad the popup takes over
 * ControllerManager.currentTarget, moves a pointer between OK and Cancel, and hands focus back to
 * the previous target after a press.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UIElements;

public class Popup : MonoBehaviour
{
    public GameObject popupBackground;
    public GameObject title;
    public GameObject divider;
    public GameObject text;
    public GameObject closeButton;
    public GameObject okButton;
    public GameObject cancelButton;
    public GameObject background;

    /// <summary>
    /// Callback receivers and message names are kept from Show until Hide runs; a null target means
    /// that path sends nothing.
    /// </summary>
    GameObject target1;
    GameObject target2;
    string message1;
    string message2;
    /// <summary>
    /// The button the gamepad pointer rests on; only the gamepad methods set it.
    /// </summary>
    GameObject selectedUiItem;


    public void Show(PopupOptions options)
    {
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.POPUP_OPEN);
        target1 = options.target1;
        target2 = options.target2;
        message1 = options.message1;
        message2 = options.message2;
        background.SetActive(true);
        // Input stays disabled until Hide re-enables it, so each Show needs a matching Hide.
        FindObjectOfType<InputManager>().DisableAll();
        title.GetComponent<TextMeshProUGUI>().text = options.title;
        title.GetComponent<TextMeshProUGUI>().font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.TITLE);
        text.GetComponent<TextMeshProUGUI>().text = options.text;
        text.GetComponent<TextMeshProUGUI>().font = FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.NORMAL);
        text.GetComponent<TextMeshProUGUI>().alignment = options.alignment;
        text.GetComponent<TextMeshProUGUI>().lineSpacing = FindObjectOfType<LocalizableTextsManager>().GetLineSpacing();
        // Only the buttons for the chosen type are switched on, and Hide switches all three off
        // again; any other type shows no button.
        switch (options.type)
        {
            case PopupType.OK:
                closeButton.SetActive(true);
                break;

            case PopupType.OK_AND_CANCEL:
                okButton.SetActive(true);
                cancelButton.SetActive(true);
                break;
        }
        if (ControllerManager.IsGamepadEnabled())
        {
            GamepadGetFocus();
        }
    }

    public void Execute()
    {
        Hide(false);
    }

    public void Close() 
    {
        Hide(true);
    }

    public void Hide(bool close)
    {
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.POPUP_CLOSE);
        background.SetActive(false);
        // Each button's look is reset before all three are hidden, whichever one had been
        // highlighted.
        okButton.GetComponent<Icon>().Unselect();
        cancelButton.GetComponent<Icon>().Unselect();
        closeButton.GetComponent<Icon>().Unselect();
        okButton.SetActive(false);
        cancelButton.SetActive(false);
        closeButton.SetActive(false);

        // close picks target2 and message2 (Close), otherwise target1 and message1 (Execute).
        if (close)
        {
            if (target2 != null)
            {
                target2.SendMessage(message2);
            }
        }
        else 
        {
            if (target1 != null)
            {
                target1.SendMessage(message1);
            }
        }
        
        gameObject.SetActive(false);
        // Input comes back only after the callback message has been sent and the popup
        // deactivated.
        FindObjectOfType<InputManager>().EnableAll();
    }

    IEnumerator UpdatePointer(bool animate)
    {
        // The pointer sits 20 units to the right of the selected button's position.
        Vector2 newPosition = selectedUiItem.transform.position + Vector3.right * 20.0f;
        if (animate)
        {
            // When animated, the button is told to Select only after the pointer arrives. The
            // instant path leaves selection to the caller, as GamepadGetFocus does.
            yield return StartCoroutine(FindObjectOfType<ControllerManager>().AnimatePointer(newPosition));
            selectedUiItem.SendMessage("Select");
        }
        else
        {
            FindObjectOfType<ControllerManager>().MovePointer(newPosition);
        }
    }

    public void GamepadGetFocus()
    {
        // The old target is saved so GamepadOk and GamepadCancel can hand focus back and send it
        // GamepadRestore.
        ControllerManager.previousTarget = ControllerManager.currentTarget;
        ControllerManager.currentTarget = gameObject;
        FindObjectOfType<ControllerManager>().SetPointerVisible(true);
        // Prefers OK when it is active, which is the OK_AND_CANCEL case; otherwise it uses the
        // close button.
        selectedUiItem = okButton.activeSelf ? okButton : closeButton;
        selectedUiItem.GetComponent<Icon>().Select();
        StartCoroutine(UpdatePointer(false));
    }

    void GamepadOk()
    {
        selectedUiItem.GetComponent<Icon>().Click();
        ControllerManager.currentTarget = ControllerManager.previousTarget;
        ControllerManager.currentTarget.SendMessage("GamepadRestore");
    }

    void GamepadCancel()
    {
        selectedUiItem.GetComponent<Icon>().Unselect();
        // The gamepad cancel press always clicks the cancel button, whichever button the pointer
        // is on.
        cancelButton.GetComponent<Icon>().Click();
        ControllerManager.currentTarget = ControllerManager.previousTarget;
        ControllerManager.currentTarget.SendMessage("GamepadRestore");
    }

    void GamepadLeftStickLeft()
    {
        // Left moves only from Cancel to OK; from OK or the close button it does nothing.
        if (selectedUiItem == cancelButton)
        {
            selectedUiItem.GetComponent<Icon>().Unselect();
            selectedUiItem = okButton;
            StartCoroutine(UpdatePointer(true));
        }
    }

    void GamepadLeftStickRight()
    {
        // Right moves only from OK to Cancel.
        if (selectedUiItem == okButton)
        {
            selectedUiItem.GetComponent<Icon>().Unselect();
            selectedUiItem = cancelButton;
            StartCoroutine(UpdatePointer(true));
        }
    }
}
