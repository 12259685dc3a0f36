/*
 * A radio button that also shows an outline object while hovered or current, and plays a hover
 * sound only when that outline was not already showing.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageButton : RadioButton {

    public GameObject outline;

    public override void UnsetCurrent()
    {
        base.UnsetCurrent();
        if (outline != null)
        {
            outline.gameObject.SetActive(false);
        }
    }

    private void Select()
    {
        Select(true);
    }

    public override void Select(bool playSound)
    {
        // The test reduces to playSound plus either no outline or a still-hidden one, so selecting
        // a button whose outline is already visible stays silent.
        if ((outline != null && !outline.gameObject.activeSelf && playSound) ||
            (outline == null && playSound))
        {
            FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.MOUSE_ENTER_BUTTON);
        }
        base.Select(playSound);        
        if (outline != null)
        {
            outline.gameObject.SetActive(true);
        }
    }

    public override void Unselect()
    {
        base.Unselect();
        // The current page button keeps its outline; only buttons that are not current hide it
        // here.
        if (!isCurrent && outline != null)
        {            
            outline.SetActive(false);
        }      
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
