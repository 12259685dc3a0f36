/*
 * Lets the player turn one hand of a zodiac clock, either by mouse drag or by gamepad stick, and
 * snaps it into one of twelve 30-degree sectors. Dragging rotates the hand's parent transform. The
 * last pointer direction is kept in previousUp, so each frame rotates only by the change since the
 * frame before. On release, the hand's world angle is mapped to zodiacIndex, the parent is snapped
 * to the centre of that sector, and the Clock is asked to check the combination. Update keeps the
 * highlight sprite in step with mouse hover, or drives gamepad rotation while a drag is active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.InputSystem; 

public class Hand : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerEnterHandler
{
    /// <summary>
    /// This is the rect the pointer is projected into, and it also carries the Clock component that
    /// is queried about other hands and combinations.
    /// </summary>
    public RectTransform clock;

    public Sprite selected;
    public Sprite unselected;

    /// <summary>
    /// Holds the sector chosen at the last drag release, from 0 to 11, and is set only in
    /// OnEndDrag.
    /// </summary>
    [HideInInspector]
    public int zodiacIndex;

    bool dragging;

    // Used when dragging the clock's hands.
    Vector3 previousUp;

    public void OnBeginDrag(PointerEventData eventData)
    {
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.ICON_PICK_UP);

        dragging = true;
        // Starting from the hand's current direction means the first OnDrag rotates only by the
        // pointer's offset from it.
        previousUp = transform.parent.up;

        transform.localScale = new Vector3(1.15f, 1.15f, 1);
    }

    public bool IsDragging()
    {
        return dragging;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.ICON_RELEASE);

        dragging = false;

        GetComponent<Image>().sprite = unselected;

        transform.localScale = new Vector3(1, 1, 1);

        // This is the world z angle, between 0 and 360. Each sector spans 30 degrees centred on
        // childAngle. For example, 50 falls in 25–55, which gives zodiacIndex 1 and a snap to 40,
        // while both 355–360 and 0–25 give index 0 and a snap to 10.
        var angle = transform.eulerAngles.z;
        var childAngle = 0f;

        // Zodiac 1 or 13 (both aries).
        if ((angle >= 355 && angle <= 365) || (angle >= 0 && angle < 25))
        {
            zodiacIndex = 0;
            childAngle = 10f;
        }

        // Zodiac 2 (taurus).
        if (angle >= 25 && angle < 55)
        {
            zodiacIndex = 1;
            childAngle = 40f;
        }

        // Zodiac 3 (gemini).
        if (angle >= 55 && angle < 85)
        {
            zodiacIndex = 2;
            childAngle = 70f;
        }

        // Zodiac 4 (cancer).
        if (angle >= 85 && angle < 115)
        {
            zodiacIndex = 3;
            childAngle = 100f;
        }

        // Zodiac 5 (leo).
        if (angle >= 115 && angle < 145)
        {
            zodiacIndex = 4;
            childAngle = 130f;
        }

        // Zodiac 6 (virgo).
        if (angle >= 145 && angle < 175)
        {
            zodiacIndex = 5;
            childAngle = 160f;
        }

        // Zodiac 7 (libra).
        if (angle >= 175 && angle < 205)
        {
            zodiacIndex = 6;
            childAngle = 190f;
        }

        // Zodiac 8 (scorpio).
        if (angle >= 205 && angle < 235)
        {
            zodiacIndex = 7;
            childAngle = 220f;
        }

        // Zodiac 9 (sagittarius).
        if (angle >= 235 && angle < 265)
        {
            zodiacIndex = 8;
            childAngle = 250f;
        }

        // Zodiac 10 (capricorn).
        if (angle >= 265 && angle < 295)
        {
            zodiacIndex = 9;
            childAngle = 280f;
        }

        // Zodiac 11 (aquarius).
        if (angle >= 295 && angle < 325)
        {
            zodiacIndex = 10;
            childAngle = 310f;
        }

        // Zodiac 12 (pisces).
        if (angle >= 325 && angle < 355)
        {
            zodiacIndex = 11;
            childAngle = 340f;
        }

        // Snapping the hand to the selected zodiac.
        transform.parent.localEulerAngles = new Vector3(0, 0, childAngle);

        // Called last, once zodiacIndex and the snapped rotation are both set.
        clock.GetComponent<Clock>().CheckZodiacCombination();
    }

    public void OnDrag(PointerEventData eventData)
    {
        var mousePosition = Input.mousePosition;

        Vector2 dragVector;
        // A null camera maps screen points as for a screen-space overlay canvas. The result is
        // relative to the clock's pivot, so its direction is the pointer's angle around the clock.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(clock, mousePosition, null, out dragVector);
        dragVector.Normalize();

        // The signed angle about +z is positive for a counter-clockwise turn, and the parent
        // rotates by exactly this change from the last direction.
        var angle = Vector3.SignedAngle(previousUp, dragVector, Vector3.forward);

        transform.parent.Rotate(0f, 0f, angle);

        previousUp = dragVector;
    }

    public void OnDrag(Vector2 direction)
    {
        // The tracked direction moves only a Time.deltaTime fraction of the way towards the stick
        // direction, so the hand turns gradually and each frame applies that small step.
        var directionNormalized = Vector3.Lerp(previousUp, direction, Time.deltaTime);
        var angle = Vector3.SignedAngle(previousUp, directionNormalized, Vector3.forward);

        transform.parent.Rotate(0f, 0f, angle);

        previousUp = directionNormalized;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // The hover sound plays only when the hand isn't already highlighted and no other hand is
        // being dragged.
        if (GetComponent<Image>().sprite == unselected &&
            !clock.GetComponent<Clock>().IsDraggingOtherHand(transform.parent.gameObject))
        {
            FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.MOUSE_ENTER_BUTTON);
        }
    }

    void Update()
    {
        // Managing mouse.
        if (!ControllerManager.IsGamepadEnabled())
        {
            if (!FindObjectOfType<InputManager>().IsInputDisabled(false) &&
                !clock.GetComponent<Clock>().IsDraggingOtherHand(transform.parent.gameObject))
            {
                var ped = new PointerEventData(EventSystem.current);
                ped.position = Input.mousePosition;

                var raycastResults = new List<RaycastResult>();
                // All UI hits under the mouse are collected, so the hand counts as hovered even
                // when another element lies on top of it.
                EventSystem.current.RaycastAll(ped, raycastResults);

                var isSelected = false;

                foreach (var raycastResult in raycastResults)
                {
                    if (raycastResult.gameObject == this.gameObject)
                    {
                        isSelected = true;
                    }
                }

                // While dragging, the highlight stays on even if the pointer leaves the hand.
                GetComponent<Image>().sprite = isSelected || this.dragging ? selected : unselected;
            }
        }
        // Managing gamepad.
        else if (!FindObjectOfType<InputManager>().IsInputDisabled(false) &&
            GetComponent<Image>().sprite == selected &&
            dragging &&
            Gamepad.current.leftStick.value != Vector2.zero)
        {
            // This runs every frame the stick is off centre, but only for a hand that is
            // highlighted and in a drag.
            OnDrag(Gamepad.current.leftStick.value);

            // Moving pointer while clock is moving.
            StartCoroutine(clock.GetComponent<Clock>().UpdatePointer(false));
        }
    }

    public void Select()
    {
        FindObjectOfType<SfxsPlayer>().Play(SfxsPlayer.AudioClipId.MOUSE_ENTER_BUTTON);

        GetComponent<Image>().sprite = selected;        
    }

    public void Unselect()
    {
        GetComponent<Image>().sprite = unselected;
    }
}
