/*
 * Pulses x and y scale between startScale and endScale, taking duration seconds each way. Time
 * starts at 0 with increase false, so the first frame pushes time below zero, which snaps it to 0
 * and starts the growth.
 */
using UnityEngine;

public class LightingManager : MonoBehaviour
{
    public float startScale;
    public float endScale;
    public float duration;
    float time;
    bool increase;

    void Update()
    {
        float ratio = time / duration;
        float scale = Mathf.Lerp(startScale, endScale, ratio);
        scale = Mathf.Clamp(scale, startScale, endScale);
        transform.localScale = new Vector3(scale, scale, 1);
        if (increase)
        {
            time += Time.deltaTime;
        }
        else
        {
            time -= Time.deltaTime;
        }
        if (time >= duration)
        {
            time = duration;
            increase = false;
        }
        else if (time <= 0)
        {
            time = 0;
            increase = true;
        }
    }
}
