/*
 * A map-selection button that swaps its own Image sprite on hover and reports clicks to its radio
 * group, but ignores both while disabled. Awake keeps the icon pair found at startup, so
 * ShowHighlight and Reset can hand it back to SetIcons later. SetSelectable and SetUnselectable
 * flip the disabled flag and give the background the matching outlined or plain sprite.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MapButton : RadioButton, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler {
    public Sprite backgroundIcon;
    public Sprite outlinedBackgroundIcon;
    public GameObject background;
    private Sprite highlightIcon;
    private Sprite highlightIconSelected;
    [HideInInspector] public bool disabled = false;

    public void Awake(){
        highlightIcon = icon;
        highlightIconSelected = selectedIcon;
    }

    public void ShowHighlight(bool selected) {
        SetIcons(highlightIcon, highlightIconSelected, selected);
    }

    public void Reset() {
        if (isCurrent) {
            UnsetCurrent();
        }
        // highlightIcon stays null until Awake has copied a non-null icon, and in that case the
        // icon reset is skipped.
        if (highlightIcon != null) {
            SetIcons(highlightIcon, highlightIconSelected, false);
        }
    }

    public void OnPointerEnter(PointerEventData pointerEvent) {
        Select();
    }

    public void OnPointerExit(PointerEventData pointerEvent) {
        Unselect();
    }

    public void OnPointerClick(PointerEventData pointerEvent) {
        Click();
    }

    /// <summary>
    /// Hover goes through this overload so the sprite change is made with playSound false.
    /// </summary>
    void Select() {
        Select(false);
    }

    public override void Select(bool playSound = true) {
        // While disabled the sprite is left as it is, so a locked map shows no hover state.
        if (!disabled && GetComponent<Image>().sprite != selectedIcon) {
            GetComponent<Image>().sprite = selectedIcon;
        }
    }

    public override void Click() {
        // A disabled button ignores clicks entirely: neither isCurrent nor the group is touched.
        if (!disabled) {
            isCurrent = true;
            buttonsGroup.ButtonSelected(this, false, true, false);
        }
    }

    public void SetSelectable() {
        disabled = false;
        background.GetComponent<Image>().sprite = outlinedBackgroundIcon;
    }

    public void SetUnselectable() {
        disabled = true;
        background.GetComponent<Image>().sprite = backgroundIcon;
    }

    void FadedIn() {
        Select();
    }

    void FadedOut() {
        Unselect();
    }
}
