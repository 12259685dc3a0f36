// Stand-in for the Unity engine: the Input System's devices, controls and actions. A gamepad is a
// device that exists only once it is added; setting one of its controls fires the enabled actions
// bound to it ("<Gamepad>/buttonSouth", "<Gamepad>/leftStick/down").
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Imitates the Input System with a tree of controls per device whose paths start from the
    /// layout name. Setting a control makes every enabled action resolve its bindings on enabled
    /// devices, take the largest magnitude and fire started, performed or canceled at a threshold
    /// of 0.5 for buttons and 0.001 otherwise.
    /// </summary>
    public enum InputDeviceChange
    {
        Added,
        Removed,
        Disabled,
        Enabled
    }

    public enum InputActionType
    {
        Value,
        Button,
        PassThrough
    }

    public class InputControl
    {
        internal InputDevice device;
        internal string path;
        internal InputControl parent;
        internal readonly List<InputControl> children = new List<InputControl>();

        internal InputControl Add(InputControl child, string name)
        {
            child.device = device;
            child.parent = this;
            child.path = path + "/" + name;
            children.Add(child);
            return child;
        }

        internal virtual float magnitude
        {
            get { return 0; }
        }
    }

    public class InputControl<TValue> : InputControl where TValue : struct
    {
        internal TValue state;

        public TValue value
        {
            get { return device.enabled ? state : default(TValue); }
        }

        public TValue ReadValue()
        {
            return value;
        }
    }

    public abstract class InputDevice
    {
        internal bool enabled = true;
        internal readonly InputControl root = new InputControl();

        protected InputDevice(string layout)
        {
            root.device = this;
            root.path = "<" + layout + ">";
        }

        /// <summary>
        /// The control at the path under the device ("buttonSouth", "leftStick/up"), or null.
        /// </summary>
        public InputControl TryGetChildControl(string path)
        {
            // An exact, case-sensitive string compare; Unity's control path matching ignores case.
            return Controls(root).FirstOrDefault(c => c.path == root.path + "/" + path);
        }

        internal IEnumerable<InputControl> Controls(InputControl control)
        {
            yield return control;
            foreach (InputControl child in control.children)
            {
                foreach (InputControl c in Controls(child))
                {
                    yield return c;
                }
            }
        }
    }

    public class Pointer : InputDevice
    {
        protected Pointer(string layout) : base(layout)
        {
        }
    }

    public class Mouse : Pointer
    {
        /// <summary>
        /// Always present here and never among the added devices; in Unity Mouse.current is null
        /// until a mouse is added.
        /// </summary>
        public static Mouse current { get; } = new Mouse();

        Mouse() : base("Mouse")
        {
        }

        public void WarpCursorPosition(Vector2 position)
        {
            Input.mousePosition = position;
        }
    }

    public class Gamepad : InputDevice
    {
        public static Gamepad current { get; internal set; }

        public StickControl leftStick { get; }
        public StickControl rightStick { get; }
        public DpadControl dpad { get; }
        public ButtonControl buttonSouth { get; }
        public ButtonControl buttonEast { get; }
        public ButtonControl buttonWest { get; }
        public ButtonControl buttonNorth { get; }
        public ButtonControl leftShoulder { get; }
        public ButtonControl rightShoulder { get; }
        public ButtonControl leftTrigger { get; }
        public ButtonControl rightTrigger { get; }
        public ButtonControl startButton { get; }
        public ButtonControl selectButton { get; }

        public Gamepad() : base("Gamepad")
        {
            leftStick = (StickControl)root.Add(new StickControl(), "leftStick");
            rightStick = (StickControl)root.Add(new StickControl(), "rightStick");
            dpad = (DpadControl)root.Add(new DpadControl(), "dpad");
            leftStick.AddDirections();
            rightStick.AddDirections();
            dpad.AddDirections();
            buttonSouth = (ButtonControl)root.Add(new ButtonControl(), "buttonSouth");
            buttonEast = (ButtonControl)root.Add(new ButtonControl(), "buttonEast");
            buttonWest = (ButtonControl)root.Add(new ButtonControl(), "buttonWest");
            buttonNorth = (ButtonControl)root.Add(new ButtonControl(), "buttonNorth");
            leftShoulder = (ButtonControl)root.Add(new ButtonControl(), "leftShoulder");
            rightShoulder = (ButtonControl)root.Add(new ButtonControl(), "rightShoulder");
            leftTrigger = (ButtonControl)root.Add(new ButtonControl(), "leftTrigger");
            rightTrigger = (ButtonControl)root.Add(new ButtonControl(), "rightTrigger");
            startButton = (ButtonControl)root.Add(new ButtonControl(), "start");
            selectButton = (ButtonControl)root.Add(new ButtonControl(), "select");
        }
    }

    public static class InputSystem
    {
        static readonly List<InputDevice> devices = new List<InputDevice>();
        internal static readonly List<InputAction> enabledActions = new List<InputAction>();

        public static event System.Action<InputDevice, InputDeviceChange> onDeviceChange;

        public static T AddDevice<T>() where T : InputDevice, new()
        {
            T device = new T();
            devices.Add(device);
            if (device is Gamepad gamepad)
            {
                Gamepad.current = gamepad;
            }
            onDeviceChange?.Invoke(device, InputDeviceChange.Added);
            return device;
        }

        public static void RemoveDevice(InputDevice device)
        {
            devices.Remove(device);
            if (device == Gamepad.current)
            {
                Gamepad.current = devices.OfType<Gamepad>().LastOrDefault();
            }
            onDeviceChange?.Invoke(device, InputDeviceChange.Removed);
        }

        public static void EnableDevice(InputDevice device)
        {
            device.enabled = true;
        }

        /// <summary>
        /// keepSendingEvents is ignored and onDeviceChange is not raised, whereas Unity reports
        /// InputDeviceChange.Disabled.
        /// </summary>
        public static void DisableDevice(InputDevice device, bool keepSendingEvents = false)
        {
            device.enabled = false;
        }

        internal static void Changed(InputControl control)
        {
            if (!control.device.enabled)
            {
                return;
            }
            // Every enabled action is re-evaluated whatever control changed, so a Value action
            // repeats performed even when an unrelated control moves; Unity reacts only to its
            // bound controls.
            foreach (InputAction action in enabledActions.ToArray())
            {
                action.Update();
            }
        }

        internal static void Reset()
        {
            devices.Clear();
            enabledActions.Clear();
            Gamepad.current = null;
            onDeviceChange = null;
        }

        internal static InputControl Resolve(string binding)
        {
            foreach (InputDevice device in devices.Where(d => d.enabled))
            {
                // Only the first matching control on the first enabled device is used, and the
                // layout is the name given to the InputDevice constructor, so an XInputController
                // answers to <Gamepad> but not to <XInputController>.
                InputControl control = device.Controls(device.root).FirstOrDefault(c => c.path == binding);
                if (control != null)
                {
                    return control;
                }
            }
            return null;
        }
    }

    public class InputAction
    {
        /// <summary>
        /// Empty here; Unity's context carries the control, phase and value for ReadValue.
        /// </summary>
        public struct CallbackContext
        {
        }

        readonly List<string> bindings = new List<string>();
        bool actuated;

        public string name { get; }
        public InputActionType type { get; }

        public event System.Action<CallbackContext> started;
        public event System.Action<CallbackContext> performed;
        public event System.Action<CallbackContext> canceled;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null)
        {
            this.name = name;
            this.type = type;
            if (binding != null)
            {
                bindings.Add(binding);
            }
        }

        public InputAction AddBinding(string path)
        {
            bindings.Add(path);
            return this;
        }

        public void Enable()
        {
            if (!InputSystem.enabledActions.Contains(this))
            {
                InputSystem.enabledActions.Add(this);
            }
        }

        public void Disable()
        {
            InputSystem.enabledActions.Remove(this);
            actuated = false;
        }

        internal void Update()
        {
            float magnitude = bindings.Select(InputSystem.Resolve).Where(c => c != null).Select(c => c.magnitude).DefaultIfEmpty(0).Max();
            bool now = magnitude >= (type == InputActionType.Button ? 0.5f : 0.001f);
            CallbackContext context = new CallbackContext();
            if (now && !actuated)
            {
                actuated = true;
                started?.Invoke(context);
                performed?.Invoke(context);
            }
            else if (now && type == InputActionType.Value)
            {
                performed?.Invoke(context);
            }
            else if (!now && actuated)
            {
                actuated = false;
                canceled?.Invoke(context);
            }
        }
    }

    public class InputActionMap
    {
        readonly List<InputAction> actions = new List<InputAction>();

        /// <summary>
        /// The name is dropped; FindAction matches action names exactly, where Unity's lookup
        /// ignores case.
        /// </summary>
        public InputActionMap(string name = null)
        {
        }

        public InputAction AddAction(string name, InputActionType type = InputActionType.Value, string binding = null)
        {
            InputAction action = new InputAction(name, type, binding);
            actions.Add(action);
            return action;
        }

        public InputAction FindAction(string actionNameOrId)
        {
            return actions.FirstOrDefault(a => a.name == actionNameOrId);
        }

        public void Enable()
        {
            actions.ForEach(a => a.Enable());
        }

        public void Disable()
        {
            actions.ForEach(a => a.Disable());
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl : InputControl<float>
    {
        internal override float magnitude
        {
            get { return value; }
        }

        public void Press()
        {
            Set(1);
        }

        public void Release()
        {
            Set(0);
        }

        internal void Set(float pressure)
        {
            state = pressure;
            if (parent is DpadControl dpad)
            {
                dpad.state = new Vector2(dpad.right.state - dpad.left.state, dpad.up.state - dpad.down.state);
            }
            InputSystem.Changed(this);
        }
    }

    /// <summary>
    /// A direction of a stick, pressed while the stick's value points that way; a d-pad's
    /// directions are buttons of their own, and the d-pad's value is made from them.
    /// </summary>
    public class DirectionControl : ButtonControl
    {
        internal Vector2 direction;

        internal override float magnitude
        {
            get
            {
                if (parent is DpadControl)
                {
                    return value;
                }
                Vector2 v = ((Vector2Control)parent).value;
                return Math.Max(0, v.x * direction.x + v.y * direction.y);
            }
        }
    }

    public class Vector2Control : InputControl<Vector2>
    {
        public DirectionControl up { get; private set; }
        public DirectionControl down { get; private set; }
        public DirectionControl left { get; private set; }
        public DirectionControl right { get; private set; }

        internal override float magnitude
        {
            get { return value.magnitude; }
        }

        internal void AddDirections()
        {
            up = (DirectionControl)Add(new DirectionControl { direction = new Vector2(0, 1) }, "up");
            down = (DirectionControl)Add(new DirectionControl { direction = new Vector2(0, -1) }, "down");
            left = (DirectionControl)Add(new DirectionControl { direction = new Vector2(-1, 0) }, "left");
            right = (DirectionControl)Add(new DirectionControl { direction = new Vector2(1, 0) }, "right");
        }

        public void Set(Vector2 position)
        {
            state = position;
            InputSystem.Changed(this);
        }
    }

    public class StickControl : Vector2Control
    {
    }

    public class DpadControl : Vector2Control
    {
    }
}

namespace UnityEngine.InputSystem.XInput
{
    /// <summary>
    /// A gamepad as a real device class, derived from Gamepad.
    /// </summary>
    public class XInputController : Gamepad
    {
    }
}
