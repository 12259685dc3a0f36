/*
 * Turns Input System actions from the PlayerControls asset into named messages sent with
 * SendMessage to the object held in the static currentTarget, so only the focused screen reacts
 * and a screen without the method ignores the message. Screens take focus by assigning
 * currentTarget, as Clock.GamepadGetFocus does; Awake starts it on the title screen. The class
 * also holds shared gamepad helpers: a 0.2 s repeat throttle, a cone-based nearest-item search,
 * direction tests, and the on-screen pointer with short tweens that block input while they run.
 * Device changes are watched so that a removed gamepad hands control back to the mouse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class ControllerManager : MonoBehaviour
{
    /// <summary>
    /// Created in Awake, before OnEnable enables its Gameplay map.
    /// </summary>
    PlayerControls playerControls;

    public GameObject pointer;
    public Sprite handPointer;
    public Sprite grabPointer;

    /// <summary>
    /// Static and shared by every screen; each handler below sends its message only to this object.
    /// </summary>
    public static GameObject currentTarget;
    public static GameObject previousTarget;

    /// <summary>
    /// Each action phase is wired to its handler. RightStick and Zoom report both the start and the
    /// cancel of a hold, and Use reports both press (performed) and release (canceled).
    /// </summary>
    void Awake()
    {
        playerControls = new PlayerControls();

        playerControls.Gameplay.RightStick.started += RightStick_started;
        playerControls.Gameplay.RightStick.canceled += RightStick_canceled;

        playerControls.Gameplay.Ok.performed += Ok_performed;
        playerControls.Gameplay.Use.performed += Use_performed;
        playerControls.Gameplay.Use.canceled += Use_canceled;
        playerControls.Gameplay.Watch.performed += Watch_performed;
        playerControls.Gameplay.Cancel.performed += Cancel_performed;
        playerControls.Gameplay.LeftStickDown.performed += LeftStickDown_performed;
        playerControls.Gameplay.LeftStickUp.performed += LeftStickUp_performed;
        playerControls.Gameplay.LeftStickRight.performed += LeftStickRight_performed;
        playerControls.Gameplay.LeftStickLeft.performed += LeftStickLeft_performed;
        playerControls.Gameplay.SwitchPageLeft.performed += SwitchPageLeft_performed;
        playerControls.Gameplay.SwitchPageRight.performed += SwitchPageRight_performed;
        playerControls.Gameplay.PageButtonLeft.performed += PageButtonLeft_performed;
        playerControls.Gameplay.PageButtonRight.performed += PageButtonRight_performed;
        playerControls.Gameplay.SwitchMapLeft.performed += SwitchMapLeft_performed;
        playerControls.Gameplay.SwitchMapRight.performed += SwitchMapRight_performed;

        playerControls.Gameplay.Zoom.started += Zoom_started;
        playerControls.Gameplay.Zoom.canceled += Zoom_canceled;

        playerControls.Gameplay.OpenMenu.performed += OpenMenu_performed;

        InputSystem.onDeviceChange += InputSystem_onDeviceChange;
        // Requires a TitleScreen in the scene when Awake runs.
        currentTarget = FindObjectOfType<TitleScreen>().gameObject;
    }

    /// <summary>
    /// Walks up the base-type chain from the instance's direct base type and returns true if any
    /// ancestor is Gamepad. The instance's own type is not compared, and the walk stops before
    /// object.
    /// </summary>
    public bool IsGamepad(object instance)
    {
        System.Type type = instance.GetType();
        while (type.BaseType != null && type.BaseType != typeof(object))
        {
            type = type.BaseType;
            if (type == typeof(Gamepad))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only Added and Removed are handled, and only for gamepads. Removal disables gamepad input,
    /// hides the pointer, warps the mouse to where the pointer was and tells the options page.
    /// </summary>
    private void InputSystem_onDeviceChange(InputDevice device, InputDeviceChange change)
    {
        switch (change)
        {
            case InputDeviceChange.Added:
                if (IsGamepad(device))
                {
                    FindObjectOfType<OptionsPage>().GamepadControllerAdded();
                }
                break;
            case InputDeviceChange.Removed:
                if (IsGamepad(device))
                {
                    DisableGamepad();
                    EnableMouse();
                    FindObjectOfType<OptionsPage>().GamepadControllerRemoved();
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Every handler follows one pattern: it does nothing when InputManager reports input disabled,
    /// and otherwise messages currentTarget with DontRequireReceiver.
    /// </summary>
    private void OpenMenu_performed(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        if (!FindObjectOfType<InputManager>().IsInputDisabled(false))
        {
            currentTarget.SendMessage("OpenMenu", obj, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void RightStick_started(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        if (!FindObjectOfType<InputManager>().IsInputDisabled(false))
        {
            currentTarget.SendMessage("GamepadRightStickStarted", obj, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void RightStick_canceled(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        if (!FindObjectOfType<InputManager>().IsInputDisabled(false))
        {
            currentTarget.SendMessage("GamepadRightStickEnded", obj, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void Zoom_started(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        if (!FindObjectOfType<InputManager>().IsInputDisabled(false))
        {
            currentTarget.SendMessage("GamepadZoomStarted", obj, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void Zoom_canceled(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        if (!FindObjectOfType<InputManager>().IsInputDisabled(false))
        {
            currentTarget.SendMessage("GamepadZoomEnded", obj, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void SwitchMapRight_performed(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        if (!FindObjectOfType<InputManager>().IsInputDisabled(false))
        {
            currentTarget.SendMessage("GamepadSwitchMapRight", obj, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void SwitchMapLeft_performed(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        if (!FindObjectOfType<InputManager>().IsInputDisabled(false))
        {
            currentTarget.SendMessage("GamepadSwitchMapLeft", obj, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void PageButtonLeft_performed(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        if (!FindObjectOfType<InputManager>().IsInputDisabled(false))
        {
            currentTarget.SendMessage("GamepadPageButtonLeft", obj, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void PageButtonRight_performed(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        if (!FindObjectOfType<InputManager>().IsInputDisabled(false))
        {
            currentTarget.SendMessage("GamepadPageButtonRight", obj, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void SwitchPageRight_performed(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        if (!FindObjectOfType<InputManager>().IsInputDisabled(false))
        {
            currentTarget.SendMessage("GamepadSwitchPageRight", obj, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void SwitchPageLeft_performed(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        if (!FindObjectOfType<InputManager>().IsInputDisabled(false))
        {
            currentTarget.SendMessage("GamepadSwitchPageLeft", obj, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Release, cancel, the left-stick steps and OK query IsInputDisabled with true; the other
    /// actions query it with false.
    /// </summary>
    private void Use_canceled(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        if (!FindObjectOfType<InputManager>().IsInputDisabled(true))
        {
            // The release goes out as GamepadReleaseIcon, which Clock uses to drop a dragged hand.
            currentTarget.SendMessage("GamepadReleaseIcon", SendMessageOptions.DontRequireReceiver);
        }
    }

    private void Use_performed(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        if (!FindObjectOfType<InputManager>().IsInputDisabled(false))
        {
            currentTarget.SendMessage("GamepadUse", SendMessageOptions.DontRequireReceiver);
        }
    }

    private void Watch_performed(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        if (!FindObjectOfType<InputManager>().IsInputDisabled(false))
        {
            currentTarget.SendMessage("GamepadWatch", SendMessageOptions.DontRequireReceiver);
        }
    }

    private void Cancel_performed(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        if (!FindObjectOfType<InputManager>().IsInputDisabled(true))
        {
            currentTarget.SendMessage("GamepadCancel", SendMessageOptions.DontRequireReceiver);
        }
    }

    private void LeftStickUp_performed(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        if (!FindObjectOfType<InputManager>().IsInputDisabled(true))
        {
            currentTarget.SendMessage("GamepadLeftStickUp", SendMessageOptions.DontRequireReceiver);
        }
    }

    private void LeftStickDown_performed(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        if (!FindObjectOfType<InputManager>().IsInputDisabled(true))
        {
            currentTarget.SendMessage("GamepadLeftStickDown", SendMessageOptions.DontRequireReceiver);
        }
    }

    private void LeftStickLeft_performed(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        if (!FindObjectOfType<InputManager>().IsInputDisabled(true))
        {
            currentTarget.SendMessage("GamepadLeftStickLeft", SendMessageOptions.DontRequireReceiver);
        }
    }

    private void LeftStickRight_performed(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        if (!FindObjectOfType<InputManager>().IsInputDisabled(true))
        {
            currentTarget.SendMessage("GamepadLeftStickRight", SendMessageOptions.DontRequireReceiver);
        }
    }

    private void Ok_performed(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        if (!FindObjectOfType<InputManager>().IsInputDisabled(true))
        {
            currentTarget.SendMessage("GamepadOk", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Shared by all callers of SkipFrame, so every screen throttles against one timer. The local
    /// time variable in AnimatePointer is separate from this field.
    /// </summary>
    static float time = 0;
    static float duration = 0.2f;
    /// <summary>
    /// Adds the frame time and returns true until 0.2 s have accumulated, then resets and returns
    /// false once. At 60 fps (deltaTime about 0.0167), that is roughly 11 skipped frames and one
    /// move every 12 frames while the stick stays held.
    /// </summary>
    public static bool SkipFrame()
    {
        time += Time.deltaTime;
        if (time < duration)
        {
            return true;
        }
        time = 0;
        return false;
    }
    /// <summary>
    /// Called when the stick is released, so the next push starts counting from zero.
    /// </summary>
    public static void ResetTimer()
    {
        time = 0;
    }

    /// <summary>
    /// The same cone search Clock uses. It ignores the origin and inactive items, keeps candidates
    /// whose normalized offset has a dot product above 0.7 with direction, and returns the closest
    /// by squared distance, or null when none qualifies. An item at the origin's exact position
    /// normalizes to zero, scores 0 and is never picked.
    /// </summary>
    public static GameObject GetNearestUiItem(Vector2 direction, GameObject uiItem, List<GameObject> uiItems)
    {
        float nearestSqrDistance = Mathf.Infinity;
        GameObject nearestUiItem = null;

        for (int i = 0; i < uiItems.Count; ++i)
        {
            if ((uiItems[i] != uiItem) && uiItems[i].activeInHierarchy)
            {
                if (Vector3.Dot(direction, Vector3.Normalize(uiItems[i].transform.position - uiItem.transform.position)) > 0.7f)
                {
                    float sqrDistance = Vector3.SqrMagnitude(uiItems[i].transform.position - uiItem.transform.position);
                    if (sqrDistance < nearestSqrDistance)
                    {
                        nearestUiItem = uiItems[i];
                        nearestSqrDistance = sqrDistance;
                    }
                }
            }
        }
        return nearestUiItem;
    }

    /// <summary>
    /// The tests use strict comparisons, so a vector whose |x| equals its |y| matches none of the
    /// four, and neither does zero.
    /// </summary>
    public static bool IsRightDirection(Vector2 direction)
    {
        return (Mathf.Abs(direction.x) > Mathf.Abs(direction.y)) && (direction.x > 0);
    }
    public static bool IsLeftDirection(Vector2 direction)
    {
        return (Mathf.Abs(direction.x) > Mathf.Abs(direction.y)) && (direction.x < 0);
    }
    public static bool IsUpDirection(Vector2 direction)
    {
        return (Mathf.Abs(direction.y) > Mathf.Abs(direction.x)) && (direction.y > 0);
    }
    public static bool IsDownDirection(Vector2 direction)
    {
        return (Mathf.Abs(direction.y) > Mathf.Abs(direction.x)) && (direction.y < 0);
    }

    /// <summary>
    /// Warps the cursor onto the pointer, so the mouse resumes where the gamepad pointer was.
    /// </summary>
    public void EnableMouse()
    {
        Mouse.current.WarpCursorPosition(pointer.transform.position);
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }
    public void DisableMouse()
    {
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
    }
    /// <summary>
    /// Gamepad.current is used here without a null check, unlike in DisableGamepad.
    /// </summary>
    public void EnableGamepad()
    {
        InputSystem.EnableDevice(Gamepad.current);
        SetPointerVisible(true);
    }
    public void DisableGamepad()
    {
        if (Gamepad.current != null)
        {
            InputSystem.DisableDevice(Gamepad.current);
        }
        SetPointerVisible(false);
    }

    /// <summary>
    /// True only with a connected gamepad and the saved input option equal to DeviceType.GAMEPAD.
    /// It searches for OptionsPage on each call, and Clock.Update calls it every frame.
    /// </summary>
    public static bool IsGamepadEnabled()
    {
        return (Gamepad.current != null) && (FindObjectOfType<OptionsPage>().GetSavedInput() == (int)DeviceType.GAMEPAD);
    }

    public void SetPointerVisible(bool visible)
    {
        pointer.SetActive(visible);
    }
    public Vector2 GetPointerPosition()
    {
        return pointer.transform.position;
    }
    public void SetHandPointer()
    {
        pointer.GetComponent<Image>().sprite = handPointer;
    }
    public void SetGrabPointer()
    {
        pointer.GetComponent<Image>().sprite = grabPointer;
    }
    public void MovePointer(Vector2 screenPosition)
    {
        pointer.transform.position = screenPosition;
    }

    /// <summary>
    /// Blocks all input through InputManager for the 0.1 s tween, then re-enables it. The fraction
    /// is elapsed time divided by 0.1, so at 60 fps the move takes about six frames; the last step
    /// may pass 1, which Vector2.Lerp clamps to the destination.
    /// </summary>
    public IEnumerator AnimatePointer(Vector2 destination)
    {
        FindObjectOfType<InputManager>().DisableAll();
        Vector2 startPoint = pointer.transform.position;
        float time = 0;
        while (true)
        {
            time += Time.deltaTime;
            float fraction = time / 0.1f;
            pointer.transform.position = Vector2.Lerp(startPoint, destination, fraction);
            if (fraction >= 1)
            {
                FindObjectOfType<InputManager>().EnableAll();
                yield break;
            }
            yield return null;
        }
    }
    /// <summary>
    /// Moves the icon the same way and keeps the pointer at the (20, -20) offset that
    /// Clock.UpdatePointer uses.
    /// </summary>
    public IEnumerator AnimateIcon(GameObject icon, Vector2 destination)
    {
        FindObjectOfType<InputManager>().DisableAll();
        Vector2 startPoint = icon.transform.position;
        float time = 0;
        while (true)
        {
            time += Time.deltaTime;
            float fraction = time / 0.1f;
            icon.transform.position = Vector2.Lerp(startPoint, destination, fraction);
            pointer.transform.position = icon.transform.position + new Vector3(20, -20, 0);
            if (fraction >= 1)
            {
                FindObjectOfType<InputManager>().EnableAll();
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// The action map is enabled and disabled with this component, so disabling it stops every
    /// action callback above.
    /// </summary>
    public void OnEnable()
    {
        playerControls.Gameplay.Enable();
    }

    public void OnDisable()
    {
        playerControls.Gameplay.Disable();
    }

    /// <summary>
    /// The device-change event is static, so it is removed here; otherwise it would keep calling
    /// into a destroyed instance.
    /// </summary>
    void OnDestroy()
    {
        InputSystem.onDeviceChange -= InputSystem_onDeviceChange;
    }
}
