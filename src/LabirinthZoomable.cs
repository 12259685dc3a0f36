/*
 * Each frame sets this object's scale to 1 + (0.75 − the parent Zoomable's x scale), so a parent
 * at 0.5 gives 1.25.
 */
using UnityEngine;

public class LabirinthZoomable : MonoBehaviour
{
    Transform background;

    private void Awake()
    {
        background = GetComponentInParent<Zoomable>(true).transform;
    }

    private void Update()
    {
        float ratio = 0.75f - background.localScale.x;
        transform.localScale = new Vector3(1 + ratio, 1 + ratio, 1 + ratio);
    }
}
