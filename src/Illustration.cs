/*
 * Enlarges its parent by 20% when selected. On unselect it restores the parent's starting scale
 * unless OptionsPage reports it as the current illustration, so the chosen illustration stays
 * enlarged.
 */
using UnityEngine;

public class Illustration : MonoBehaviour
{
    float defaultZoom;

    void Awake()
    {
        defaultZoom = transform.parent.localScale.x;
    }

    public void Select()
    {
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.MOUSE_ENTER_BUTTON);

        // For example, a starting scale of 1 becomes 1.2 on all three axes.
        var zoom = defaultZoom * 1.2f;
        transform.parent.localScale = new Vector3(zoom, zoom, zoom);
    }

    public void Unselect()
    {
        if (!FindObjectOfType<OptionsPage>().IsCurrentIllustration(this))
            transform.parent.localScale = new Vector3(defaultZoom, defaultZoom, defaultZoom);
    }

    public void Click()
    {
        FindObjectOfType<OptionsPage>().ClickIllustration(this);
    }
}
