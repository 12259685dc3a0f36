/*
 * Turns its own game object on or off, with FadedIn and FadedOut doing the same as Select and
 * Unselect.
 */
using UnityEngine;

public class Outline : MonoBehaviour
{

    public void Select()
    {
        gameObject.SetActive(true);
    }

    public void Unselect()
    {
        gameObject.SetActive(false);
    }

    private void FadedIn()
    {
        Select();
    }

    private void FadedOut()
    {
        Unselect();
    }

}
