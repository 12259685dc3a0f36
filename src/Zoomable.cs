/*
 * Gives a UI map a scroll- or d-pad-driven zoom that eases toward a clamped target each frame.
 * While the pointer is inside the map's mask, it scales about the pointer; otherwise it scales
 * about its parent or itself. Update, SetMinZoom and the coroutines all write the shared
 * currentZoom and targetZoom. The coroutines disable all input through InputManager while
 * animating, which also pauses Update's zooming until they re-enable it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

public class Zoomable : MonoBehaviour
{
    public float speed = 1f;
    public float toTargetSpeed = 1f;
    public float resetSpeed = 1f;
    public float movingSpeed = 2f;

    public float fullViewZoom = 0.1f;

    private float minZoom;
    private float maxZoom;

    private float currentZoom;
    private float targetZoom;

    private RectTransform rectTransform;

    public bool scaleAround;

    private Map map;

    public void Awake()
    {
        rectTransform = GetComponent<RectTransform>();

        // The starting scale becomes minZoom, so the scene's initial scale is the most zoomed-out
        // state.
        minZoom = rectTransform.localScale.x;
        maxZoom = 1f;

        currentZoom = minZoom;

        map = transform.parent.parent.parent.GetComponentInParent<Map>();
    }

    public float ZoomRatio()
    {
        // With minZoom 0.5 and currentZoom 1 this returns 2.
        return currentZoom / minZoom;
    }

    /// <summary>
    /// Keeps the world point pivot fixed by scaling the object's offset from it by the same factor:
    /// position (10,0), pivot (0,0), scale 1 to 2 gives (20,0). Only x sets the ratio.
    /// </summary>
    void ScaleAround(Vector3 pivot, Vector3 newScale)
    {
        Vector3 A = transform.position;
        Vector3 B = A - pivot;

        float ratio = newScale.x / rectTransform.localScale.x;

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


        // Input moves the target, not the scale; the clamp also lifts the initial zero targetZoom
        // to minZoom on the first frame.
        targetZoom += axis * speed * Time.deltaTime;

        targetZoom = Mathf.Clamp(targetZoom, minZoom, maxZoom);

        currentZoom = Mathf.Lerp(currentZoom, targetZoom, Time.deltaTime * toTargetSpeed);

        // With the object's own position as pivot, the offset is zero and the position stays put.
        if (map.IsPointInMask(isUsingGamepad ? FindObjectOfType<ControllerManager>().GetPointerPosition() : Input.mousePosition))
            ScaleAround(isUsingGamepad ? FindObjectOfType<ControllerManager>().GetPointerPosition() : Input.mousePosition, new Vector3(currentZoom, currentZoom, currentZoom));
        else
            if (scaleAround)
            ScaleAround(transform.parent.position, new Vector3(currentZoom, currentZoom, currentZoom));
        else
            ScaleAround(transform.position, new Vector3(currentZoom, currentZoom, currentZoom));
    }

    public IEnumerator ResetToMinZoom(bool scaleAround = false)
    {
        FindObjectOfType<InputManager>().DisableAll();

        float t = 0;

        while (true)
        {
            currentZoom = Mathf.Lerp(currentZoom, minZoom, t);

            t += Time.deltaTime * resetSpeed;

            // Mathf.Lerp clamps t, so once t reaches 1 currentZoom equals minZoom and the loop
            // ends; if it already sits at minZoom it ends on the first frame.
            if (currentZoom <= minZoom)
            {
                SetMinZoom();
                break;
            }
            else
            {
                if (!scaleAround)
                    rectTransform.localScale = new Vector2(currentZoom, currentZoom);
                else
                    ScaleAround(transform.parent.position, new Vector3(currentZoom, currentZoom, currentZoom));
            }

            yield return null;
        }

        FindObjectOfType<InputManager>().EnableAll();
    }

    public IEnumerator ZoomTo(float toZoom, float speed)
    {
        FindObjectOfType<InputManager>().DisableAll();

        float delta = toZoom - currentZoom;
        // Only the direction is kept, so the zoom moves linearly at speed per second; Mathf.Sign
        // gives 1 for zero, so an equal target finishes at once.
        delta = Mathf.Sign(delta);

        while (true)
        {
            currentZoom = currentZoom + (Time.deltaTime * delta * speed);

            if ((delta > 0 && currentZoom >= toZoom) ||
                (delta < 0 && currentZoom <= toZoom))
            {
                // Setting targetZoom too stops Update from easing back to the old target.
                currentZoom = targetZoom = toZoom;
                rectTransform.localScale = new Vector2(toZoom, toZoom);

                break;
            }
            else
            {
                rectTransform.localScale = new Vector2(currentZoom, currentZoom);
            }

            yield return null;
        }

        FindObjectOfType<InputManager>().EnableAll();
    }

    public IEnumerator MoveToPosition(Vector2 position)
    {
        FindObjectOfType<InputManager>().DisableAll();

        float t = 0;

        Vector3 initialPosition = GetComponent<RectTransform>().localPosition;

        while (true)
        {
            t += Time.deltaTime * movingSpeed;

            GetComponent<RectTransform>().localPosition = Vector3.Lerp(initialPosition, position, t);

            // Vector3.Lerp clamps t, so the target is reached by t of 1 at the latest.
            if (Vector2.Distance(GetComponent<RectTransform>().localPosition, position) < 1f)
            {
                GetComponent<RectTransform>().localPosition = position;
                break;
            }

            yield return null;
        }

        FindObjectOfType<InputManager>().EnableAll();
    }

    /// <summary>
    /// Syncs both zoom values and the scale to minZoom immediately, without animation.
    /// </summary>
    public void SetMinZoom()
    {
        currentZoom = minZoom;
        targetZoom = currentZoom;
        rectTransform.localScale = new Vector2(currentZoom, currentZoom);
    }
}
