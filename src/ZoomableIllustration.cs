/*
 * Zooms an illustration with the scroll wheel or d-pad, easing the scale toward a target clamped
 * to the inspector-set minZoom and maxZoom, and always scaling about the parent's position.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class ZoomableIllustration : MonoBehaviour
{
    public float speed = 1f;

    public float toTargetSpeed = 1f;

    private float currentZoom;
    private float targetZoom;

    public float minZoom;
    public float maxZoom;

    public void Awake()
    {

    }

    /// <summary>
    /// Keeps pivot fixed by scaling the offset from it by the new-to-old x-scale ratio.
    /// </summary>
    void ScaleAround(Vector3 pivot, Vector3 newScale)
    {
        Vector3 A = transform.position;
        Vector3 B = A - pivot;

        float ratio = newScale.x / transform.localScale.x;

        transform.localScale = newScale;

        Vector3 newPosition = pivot + B * ratio;
        transform.position = newPosition;
    }

    void Update()
    {
        bool isUsingGamepad = ControllerManager.IsGamepadEnabled();

        if (FindObjectOfType<InputManager>().IsInputDisabled(false)) return;
        if (!isUsingGamepad && !FindObjectOfType<InputManager>().IsPointerOverUIElement(gameObject))
            return;

        float axis;

        if (isUsingGamepad)
            axis = Gamepad.current.dpad.value.y * 0.05f;
        else
            axis = Input.GetAxis("Mouse ScrollWheel");


        targetZoom += axis * speed * Time.deltaTime;

        targetZoom = Mathf.Clamp(targetZoom, minZoom, maxZoom);

        // Each frame, currentZoom closes a fraction of the remaining gap to targetZoom.
        currentZoom = Mathf.Lerp(currentZoom, targetZoom, Time.deltaTime * toTargetSpeed);

        ScaleAround(transform.parent.position, new Vector3(currentZoom, currentZoom, currentZoom));
    }

    /// <summary>
    /// Sets both zoom values and the scale to minZoom at once, so the next Update starts from
    /// there.
    /// </summary>
    public void SetMinZoom()
    {
        currentZoom = minZoom;
        targetZoom = currentZoom;
        transform.localScale = new Vector2(currentZoom, currentZoom);
    }
}
