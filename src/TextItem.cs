/*
 * Forwards Select, Unselect and Click to a target object by sending the configured method names,
 * passing its own GameObject as the argument.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TextItem : MonoBehaviour {
    public GameObject target;
    public string selectMethodName;
    public string unselectMethodName;
    public string clickMethodName;

    public void Select() {
        target.SendMessage(selectMethodName, gameObject);
    }

    public void Unselect() {
        target.SendMessage(unselectMethodName, gameObject);
    }

    public void Click() {
        target.SendMessage(clickMethodName, gameObject);
    }
}
