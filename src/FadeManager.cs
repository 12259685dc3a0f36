/*
 * Runs a coroutine that fades a list of UI objects in or out by changing only the alpha of each
 * object's Image or, when it has none, its TextMeshProUGUI color. Input is disabled through
 * InputManager for the whole fade and turned back on at the end only when FadeInfo asks for it.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Settings for one Fade call; callers fill fadingObjects after construction, because the
/// constructor always starts it empty.
/// </summary>
public class FadeInfo
{
    public bool fadeIn;
    public float duration;
    /// <summary>
    /// Applies after fade-out as well as fade-in, despite the constructor parameter name.
    /// </summary>
    public bool enableAfterFade;
    public List<GameObject> fadingObjects;

    public FadeInfo(bool fadeIn = true, float duration = 0.5f, bool enableAfterFadeIn = true)
    {
        this.fadeIn = fadeIn;
        this.duration = duration;
        this.enableAfterFade = enableAfterFadeIn;
        fadingObjects = new List<GameObject>();
    }
}

public class FadeManager : MonoBehaviour
{
    public IEnumerator Fade(FadeInfo fadeInfo)
    {
        float time = 0;

        // Fading in activates each object and forces its alpha to 0 first, so it does not flash at
        // its old opacity on the first frame.
        if (fadeInfo.fadeIn)
        {
            for (int i = 0; i < fadeInfo.fadingObjects.Count; i++)
            {
                GameObject fadingObject = fadeInfo.fadingObjects[i];
                fadingObject.SetActive(true);

                Image image = fadingObject.GetComponent<Image>();
                if (image != null)
                    image.color = new Vector4(image.color.r, image.color.g, image.color.b, 0);
                else
                {
                    TextMeshProUGUI text = fadingObject.GetComponent<TextMeshProUGUI>();
                    text.color = new Vector4(text.color.r, text.color.g, text.color.b, 0);
                }
            }
        }

        FindObjectOfType<InputManager>().DisableAll();
        while (true)
        {
            // Mathf.Lerp clamps the ratio to 0..1; with duration 0.5 and time 0.25, a fade-in
            // gives alpha 0.5 and a fade-out gives 0.5 too.
            float alpha = Mathf.Lerp(fadeInfo.fadeIn ? 0 : 1, fadeInfo.fadeIn ? 1 : 0, time / fadeInfo.duration);
            for (int i = 0; i < fadeInfo.fadingObjects.Count; i++)
            {
                GameObject fadingObject = fadeInfo.fadingObjects[i];

                Image image = fadingObject.GetComponent<Image>();
                if (image != null)
                    image.color = new Vector4(image.color.r, image.color.g, image.color.b, alpha);
                else
                {
                    TextMeshProUGUI text = fadingObject.GetComponent<TextMeshProUGUI>();
                    text.color = new Vector4(text.color.r, text.color.g, text.color.b, alpha);
                }
            }

            time += Time.deltaTime;
            // The frame where time passes duration is drawn with the clamped end alpha, then the
            // loop exits without waiting a further frame.
            if (time > fadeInfo.duration)
                break;
            yield return null;
        }

        // Snaps alpha to exactly 1, since the last frame may stop short of the end value.
        if (fadeInfo.fadeIn)
        {
            for (int i = 0; i < fadeInfo.fadingObjects.Count; i++)
            {
                GameObject fadingObject = fadeInfo.fadingObjects[i];

                Image image = fadingObject.GetComponent<Image>();
                if (image != null)
                    image.color = new Vector4(image.color.r, image.color.g, image.color.b, 1);
                else
                {
                    TextMeshProUGUI text = fadingObject.GetComponent<TextMeshProUGUI>();
                    text.color = new Vector4(text.color.r, text.color.g, text.color.b, 1);
                }
            }

            // Enable input
            if (fadeInfo.enableAfterFade)
                FindObjectOfType<InputManager>().EnableAll();
        }
        else
        {
            for (int i = 0; i < fadeInfo.fadingObjects.Count; i++)
            {
                GameObject fadingObject = fadeInfo.fadingObjects[i];

                Image image = fadingObject.GetComponent<Image>();
                // Faded-out objects get alpha 1 back before being deactivated, so they are fully
                // opaque the next time something activates them.
                if (image != null)
                    image.color = new Vector4(image.color.r, image.color.g, image.color.b, 1);
                else
                {
                    TextMeshProUGUI text = fadingObject.GetComponent<TextMeshProUGUI>();
                    text.color = new Vector4(text.color.r, text.color.g, text.color.b, 1);
                }

                fadingObject.SetActive(false);
            }

            // Enable input
            if (fadeInfo.enableAfterFade)
                FindObjectOfType<InputManager>().EnableAll();
        }
    }
}
