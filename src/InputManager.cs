/*
 * Tracks whether player input is blocked, using a mask object plus a list of background objects,
 * and reports whether the mouse is over a given UI element.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class InputManager : MonoBehaviour
{
    public GameObject inputMask;

    public List<GameObject> backgrounds;

    public void EnableAll()
    {
        inputMask.SetActive(false);
    }

    public void DisableAll()
    {
        inputMask.SetActive(true);
    }

    public bool IsInputDisabled(bool ignoreBackgrounds = false)
    {
        // When ignoreBackgrounds is true, any active background enables input; when false, any
        // active background blocks it, and otherwise the mask decides.
        if (ignoreBackgrounds)
        {
            for (int i = 0; i < backgrounds.Count; ++i)
            {
                if (backgrounds[i].activeSelf)
                    return false;
            }
        }
        else
        {
            for (int i = 0; i < backgrounds.Count; ++i)
            {
                if (backgrounds[i].activeSelf)
                    return true;
            }
        }

        return inputMask.activeSelf;
    }

    public bool IsPointerOverUIElement(GameObject uiElement)
    {
        PointerEventData pointerData = new PointerEventData(EventSystem.current);
        pointerData.position = Input.mousePosition;

        List<RaycastResult> raycastResults = new List<RaycastResult>();
        // Every UI raycast hit under the mouse is checked, so the element counts even beneath
        // others.
        EventSystem.current.RaycastAll(pointerData, raycastResults);

        foreach (RaycastResult result in raycastResults)
            if (result.gameObject == uiElement)
                return true;

        return false;
    }
}
