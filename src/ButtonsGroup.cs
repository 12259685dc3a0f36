/*
 * Keeps at most one RadioButton current within a group. ButtonSelected unsets the previous button
 * and marks the new one. Unless only graphics are updated, it reports the choice by sending
 * methodName to selectionTarget with the button's GameObject.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ButtonsGroup : MonoBehaviour
{
    RadioButton selectedButton;

    public GameObject selectionTarget;
    public string methodName;

    /// <summary>
    /// Choosing the current button again does nothing. When ignoreInputEnabled is true,
    /// SetSelectedIcon replaces Select and playSound is unused.
    /// </summary>
    public void ButtonSelected(RadioButton button, bool updateGraphicsOnly, bool ignoreInputEnabled = false, bool playSound = false)
    {
        if (selectedButton != button)
        {
            if (selectedButton != null)
            {
                selectedButton.UnsetCurrent();
            }
            selectedButton = button;
            if (!ignoreInputEnabled)
            {
                selectedButton.Select(playSound);
            }
            else
            {
                selectedButton.SetSelectedIcon();
            }

            if (!updateGraphicsOnly)
            {
                selectionTarget.SendMessage(methodName, button.gameObject);
            }
        }
    }

    public void Unselect()
    {
        RadioButton button = selectedButton;
        selectedButton = null;
        if (button != null)
        {
            button.UnsetCurrent();
        }
    }

    /// <summary>
    /// Call only after a button has been selected; until then selectedButton is null.
    /// </summary>
    public GameObject SelectedButton()
    {
        return selectedButton.gameObject;
    }
}
