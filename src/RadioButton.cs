/*
 * Button in a ButtonsGroup that swaps its Image sprite between a normal icon and a selected icon,
 * and tracks whether it is the group's current choice. Select shows the selected icon, while
 * Unselect restores the normal icon only when the button is not current. Click and ForceSetCurrent
 * mark the button as current and report it to the group.
 */
using UnityEngine;
using UnityEngine.UI;

public class RadioButton : MonoBehaviour
{
    public Sprite icon;
    public Sprite selectedIcon;
    public ButtonsGroup buttonsGroup;
    protected bool isCurrent;

    public void SetIcons(Sprite icon, Sprite selectedIcon, bool selected = false)
    {
        this.icon = icon;
        this.selectedIcon = selectedIcon;
        GetComponent<Image>().sprite = selected ? selectedIcon : icon;
        // Resizes the image to the sprite's native size, so icons of different sizes keep their
        // own dimensions.
        GetComponent<Image>().SetNativeSize();
    }

    public void ForceSetCurrent(bool updateGraphicsOnly, bool ignoreInputEnabled = false, bool playSound = false)
    {
        isCurrent = true;
        buttonsGroup.ButtonSelected(this, updateGraphicsOnly, ignoreInputEnabled, playSound);      
    }

    public virtual void UnsetCurrent()
    {
        isCurrent = false;
        GetComponent<Image>().sprite = icon;
        // Besides resetting itself, the button tells its group to clear the group's selection.
        buttonsGroup.Unselect();
    }

    public virtual void Select(bool playSound = false)
    {
        GetComponent<Image>().sprite = selectedIcon;
    }

    public virtual void SetSelectedIcon()
    {
        GetComponent<Image>().sprite = selectedIcon;
    }

    public virtual void Unselect()
    {
        if (!isCurrent)
        {
            GetComponent<Image>().sprite = icon;
        }
    }

    public virtual void Click()
    {
        isCurrent = true;
        buttonsGroup.ButtonSelected(this, false, false, false);
    }

}
