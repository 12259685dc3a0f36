/*
 * Inverse of ScrollSlider: it copies the ScrollRect's vertical position back into the slider,
 * inverted.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderSynchronizer : MonoBehaviour
{
    public Slider slider;

    public void UpdateSliderValue()
    {
        slider.value = 1.0f - GetComponent<ScrollRect>().verticalNormalizedPosition;
    }
}
