/*
 * Scrolls a ScrollRect from a Slider, inverted: slider value 0 gives vertical position 1, the top.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollSlider : MonoBehaviour
{
    public ScrollRect rectToScroll;

    public void ScrollRect()
    {
        float value = 1.0f - GetComponent<Slider>().value;
        rectToScroll.verticalNormalizedPosition = value;
    }
}
