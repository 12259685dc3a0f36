/*
 * Swaps the image between icon and selectedIcon on pointer hover. The private Select/Unselect and
 * FadedIn/FadedOut do the same for callers that message this component by name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Handle : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Sprite icon;
    public Sprite selectedIcon;

    public void OnPointerEnter(PointerEventData eventData)
    {
        GetComponent<Image>().sprite = selectedIcon;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        GetComponent<Image>().sprite = icon;
    }

    void Select()
    {
        GetComponent<Image>().sprite = selectedIcon;
    }

    void Unselect()
    {
        GetComponent<Image>().sprite = icon;
    }

    void FadedIn()
    {
        // Null is passed because the handlers never read the event data.
        OnPointerEnter(null);
    }

    void FadedOut()
    {
        OnPointerExit(null);
    }

}
