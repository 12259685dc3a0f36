/// <summary>
/// Shows and hides a popup that lists the game's controls. Show plays the open sound, turns on the
/// popup and its background, disables all input through InputManager, and fills each text with the
/// matching localized control string in the normal font. With a gamepad, it also moves focus and
/// the pointer onto the close button. Hide plays the close sound, turns both objects off, unselects
/// the close button and re-enables input. The gamepad OK and cancel actions both click the selected
/// item and then hand focus back to the options page's controls button.
/// </summary>
public class ControlsPopup : UnityEngine.MonoBehaviour
{
    public UnityEngine.GameObject closeButton;
    public UnityEngine.GameObject background;
    public System.Collections.Generic.List<TMPro.TextMeshProUGUI> texts;

    private UnityEngine.GameObject selectedUiItem;

    public void Show()
    {
        UnityEngine.Object.FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.POPUP_OPEN);
        gameObject.SetActive(value: true);
        background.SetActive(value: true);
        UnityEngine.Object.FindObjectOfType<InputManager>().DisableAll();
        System.Collections.Generic.List<string> controls = UnityEngine.Object.FindObjectOfType<LocalizableTextsManager>().GetLocalizableTexts().controls;
        // Each text takes the localized string at the same index, so the controls list needs at
        // least texts.Count entries or the List indexer throws ArgumentOutOfRangeException.
        for (int i = 0; i < texts.Count; i++)
        {
            texts[i].text = controls[i];
            texts[i].font = UnityEngine.Object.FindObjectOfType<LocalizableTextsManager>().GetLocalizableFont(FontId.NORMAL);
        }
        if (ControllerManager.IsGamepadEnabled())
        {
            GamepadGetFocus();
        }
    }

    public void Hide()
    {
        UnityEngine.Object.FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.POPUP_CLOSE);
        background.SetActive(value: false);
        closeButton.GetComponent<Icon>().Unselect();
        gameObject.SetActive(value: false);
        UnityEngine.Object.FindObjectOfType<InputManager>().EnableAll();
    }

    private void UpdatePointer()
    {
        // The pointer sits 20 units to the right of the item; an item at (300, 200) puts it at
        // (320, 200), and z is dropped when converting to Vector2.
        UnityEngine.Vector2 position = selectedUiItem.transform.position + 20f * UnityEngine.Vector3.right;
        UnityEngine.Object.FindObjectOfType<ControllerManager>().MovePointer(position);
    }

    private void GamepadGetFocus()
    {
        // The old target is saved before the popup claims focus.
        ControllerManager.previousTarget = ControllerManager.currentTarget;
        ControllerManager.currentTarget = gameObject;
        UnityEngine.Object.FindObjectOfType<ControllerManager>().SetPointerVisible(visible: true);
        selectedUiItem = closeButton;
        selectedUiItem.GetComponent<Icon>().Select();
        UpdatePointer();
    }

    private void GamepadOk()
    {
        selectedUiItem.GetComponent<Icon>().Click();
        // Once the click has run, gamepad focus goes back to the options page's controls button.
        UnityEngine.Object.FindObjectOfType<OptionsPage>().GamepadGetFocus(UnityEngine.Object.FindObjectOfType<OptionsPage>().controlsButton);
    }

    private void GamepadCancel()
    {
        // Cancel does exactly what OK does.
        GamepadOk();
    }
}
