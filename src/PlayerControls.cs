/*
 * Builds one "Gameplay" action map in code and exposes its actions by name through
 * GameplayActions, reached from the Gameplay property. Each action has one gamepad binding, except
 * Zoom, which has two. The map starts disabled, so callers must call Gameplay.Enable before any
 * action reports input, and Disable stops them again.
 */
using UnityEngine.InputSystem;

/// <summary>
/// The wrapper the Input System generates from the game's actions: one Gameplay map, each action
/// bound to a gamepad control.
/// </summary>
public class PlayerControls
{
    /// <summary>
    /// Holds only a reference to the map, so every copy of this struct works on the same map;
    /// enabling it through one copy enables it for all of them.
    /// </summary>
    public struct GameplayActions
    {
        InputActionMap map;

        public GameplayActions(InputActionMap map)
        {
            this.map = map;
        }

        /// <summary>
        /// Each property calls FindAction on every read and caches nothing. The name must match the
        /// one given to AddAction in the constructor, because FindAction returns null for an
        /// unknown name rather than throwing.
        /// </summary>
        public InputAction RightStick => map.FindAction("RightStick");
        public InputAction Ok => map.FindAction("Ok");
        public InputAction Use => map.FindAction("Use");
        public InputAction Watch => map.FindAction("Watch");
        public InputAction Cancel => map.FindAction("Cancel");
        public InputAction LeftStickDown => map.FindAction("LeftStickDown");
        public InputAction LeftStickUp => map.FindAction("LeftStickUp");
        public InputAction LeftStickRight => map.FindAction("LeftStickRight");
        public InputAction LeftStickLeft => map.FindAction("LeftStickLeft");
        public InputAction SwitchPageLeft => map.FindAction("SwitchPageLeft");
        public InputAction SwitchPageRight => map.FindAction("SwitchPageRight");
        public InputAction PageButtonLeft => map.FindAction("PageButtonLeft");
        public InputAction PageButtonRight => map.FindAction("PageButtonRight");
        public InputAction SwitchMapLeft => map.FindAction("SwitchMapLeft");
        public InputAction SwitchMapRight => map.FindAction("SwitchMapRight");
        /// <summary>
        /// Zoom is one Value action fed by both dpad up and dpad down. Either press reads as the
        /// same button value, so a reader must look at the action's active control to tell the two
        /// directions apart.
        /// </summary>
        public InputAction Zoom => map.FindAction("Zoom");
        public InputAction OpenMenu => map.FindAction("OpenMenu");

        public void Enable()
        {
            map.Enable();
        }

        public void Disable()
        {
            map.Disable();
        }
    }

    public GameplayActions Gameplay { get; }

    public PlayerControls()
    {
        InputActionMap map = new InputActionMap("Gameplay");
        // RightStick is read whole as a Value, which gives its two axes together. The left stick
        // is instead split into four Button actions, one per direction, so each direction fires as
        // its own press.
        map.AddAction("RightStick", InputActionType.Value, "<Gamepad>/rightStick");
        map.AddAction("Ok", InputActionType.Button, "<Gamepad>/buttonSouth");
        map.AddAction("Use", InputActionType.Button, "<Gamepad>/buttonWest");
        map.AddAction("Watch", InputActionType.Button, "<Gamepad>/buttonNorth");
        map.AddAction("Cancel", InputActionType.Button, "<Gamepad>/buttonEast");
        map.AddAction("LeftStickDown", InputActionType.Button, "<Gamepad>/leftStick/down");
        map.AddAction("LeftStickUp", InputActionType.Button, "<Gamepad>/leftStick/up");
        map.AddAction("LeftStickRight", InputActionType.Button, "<Gamepad>/leftStick/right");
        map.AddAction("LeftStickLeft", InputActionType.Button, "<Gamepad>/leftStick/left");
        map.AddAction("SwitchPageLeft", InputActionType.Button, "<Gamepad>/leftShoulder");
        map.AddAction("SwitchPageRight", InputActionType.Button, "<Gamepad>/rightShoulder");
        map.AddAction("PageButtonLeft", InputActionType.Button, "<Gamepad>/leftTrigger");
        map.AddAction("PageButtonRight", InputActionType.Button, "<Gamepad>/rightTrigger");
        map.AddAction("SwitchMapLeft", InputActionType.Button, "<Gamepad>/dpad/left");
        map.AddAction("SwitchMapRight", InputActionType.Button, "<Gamepad>/dpad/right");
        map.AddAction("Zoom", InputActionType.Value, "<Gamepad>/dpad/up").AddBinding("<Gamepad>/dpad/down");
        map.AddAction("OpenMenu", InputActionType.Button, "<Gamepad>/start");
        // Gameplay is get-only and set only here, so every read of it wraps this same map.
        Gameplay = new GameplayActions(map);
    }
}
