/*
 * A two-state toggle whose Image sprite switches between on, off and a ghost sprite shown on
 * hover. Each button is linked to another. Clicking an unselected button selects it, unsets its
 * partner and sends a named message to the target, if one is set.
 */
using UnityEngine;

public class SwitchButton : MonoBehaviour {
    public Sprite on;
    public Sprite off;
    public Sprite ghost;
    public SwitchButton other;
    public GameObject target;
    public string messageName;
    bool selected;

    public void Init(bool selected) {
        if (selected) {
            Set();
        } else {
            Unset();
        }
    }

    public bool IsSelected() {
        return selected;
    }

    /// <summary>
    /// Hover never changes a selected button's sprite, so the on sprite stays until Unset.
    /// </summary>
    public void Select() {
        if (!selected) {
            GetComponent<UnityEngine.UI.Image>().sprite = ghost;
        }
    }

    public void Unselect() {
        if (!selected) {
            GetComponent<UnityEngine.UI.Image>().sprite = off;
        }
    }

    public void Click() {
        if (!selected) {
            Set();
            other.Unset();
            if (target != null) {
                target.SendMessage(messageName);
            }
        }
    }

    void Set() {
        selected = true;
        GetComponent<UnityEngine.UI.Image>().sprite = on;
    }

    public void Unset() {
        selected = false;
        GetComponent<UnityEngine.UI.Image>().sprite = off;
    }

    void FadedIn() {
        Select();
    }

    void FadedOut() {
        Unselect();
    }
}
