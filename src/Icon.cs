/*
 * A clickable UI icon with a normal and a selected sprite. It shows an optional outline while
 * selected, plays an optional sound on select, and forwards a click to the method named by
 * clickMethodName on target.
 */
using UnityEngine;
using UnityEngine.UI;

public class Icon : MonoBehaviour
{
    public Sprite icon;
    public Sprite selectedIcon;

    public GameObject target;
    public string clickMethodName;
    public GameObject outline;

    public bool selectOnClick;

    public SfxsPlayer.AudioClipId sfxId = SfxsPlayer.AudioClipId.NONE;

    public void SetIcons(Sprite icon, Sprite selectedIcon)
    {
        this.icon = icon;
        this.selectedIcon = selectedIcon;
        GetComponent<Image>().sprite = icon;
    }

    public void Select()
    {
        GetComponent<Image>().sprite = selectedIcon;
        
        if (outline != null)
        {
            outline.SetActive(true);
        }

        if (sfxId != SfxsPlayer.AudioClipId.NONE)
            FindObjectOfType<SfxsPlayer>().Play(sfxId);
    }

    public void Unselect()
    {
        GetComponent<Image>().sprite = icon;

        if (outline != null)
        {
            outline.SetActive(false);
        }
    }

    public void Click()
    {
        // After a click, the selected sprite is shown only if selectOnClick is set. The target, if
        // any, then receives the message with this icon's GameObject as its argument.
        GetComponent<Image>().sprite = selectOnClick ? selectedIcon : icon;

        if (target != null)
            target.SendMessage(clickMethodName, gameObject);
    }
}
