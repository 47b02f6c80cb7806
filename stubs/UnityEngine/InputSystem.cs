// A stand-in for Unity's Input System package, written for this project: the devices and controls that
// InputManager reads, whose values the host sets by each control's Input System name.
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public class InputControl
    {
        /// <summary>Set by the host: a stick's value, or for a button, held while x is not 0.</summary>
        public Vector2 value;
    }

    public class InputDevice
    {
        public string displayName;
        readonly Dictionary<string, InputControl> controls = new();

        protected InputDevice(string displayName, string buttons, string sticks)
        {
            this.displayName = displayName;
            foreach (string name in buttons.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                controls[name] = new ButtonControl();
            }
            foreach (string name in sticks.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                controls[name] = new Vector2Control();
            }
            InputSystem.devices.Add(this);
        }

        public InputControl TryGetChildControl(string name) => controls.GetValueOrDefault(name);
        protected T Control<T>(string name) where T : InputControl => (T)controls[name];
        internal IEnumerable<InputControl> all => controls.Values;
    }

    public class Keyboard : InputDevice
    {
        public static Keyboard current { get; private set; }
        public ButtonControl wKey => Control<ButtonControl>("w");
        public ButtonControl aKey => Control<ButtonControl>("a");
        public ButtonControl sKey => Control<ButtonControl>("s");
        public ButtonControl dKey => Control<ButtonControl>("d");
        public ButtonControl spaceKey => Control<ButtonControl>("space");
        public ButtonControl leftShiftKey => Control<ButtonControl>("leftShift");
        public ButtonControl cKey => Control<ButtonControl>("c");

        public Keyboard() : base("Keyboard", "w a s d space leftShift c", "")
        {
            current = this;
        }
    }

    public class Mouse : InputDevice
    {
        public static Mouse current { get; private set; }
        public Vector2Control delta => Control<Vector2Control>("delta");

        public Mouse() : base("Mouse", "", "delta")
        {
            current = this;
        }
    }

    public class Gamepad : InputDevice
    {
        public static Gamepad current { get; internal set; }
        public Vector2Control leftStick => Control<Vector2Control>("leftStick");
        public Vector2Control rightStick => Control<Vector2Control>("rightStick");
        public ButtonControl buttonSouth => Control<ButtonControl>("buttonSouth");
        public ButtonControl buttonEast => Control<ButtonControl>("buttonEast");
        public ButtonControl leftStickButton => Control<ButtonControl>("leftStickButton");

        public Gamepad() : base("Gamepad", "buttonSouth buttonEast leftStickButton", "leftStick rightStick")
        {
            current = this;
        }
    }

    public static class InputSystem
    {
        internal static readonly List<InputDevice> devices = new();

        public static T AddDevice<T>() where T : InputDevice, new() => new T();

        /// <summary>A keyboard and a mouse, and no gamepad until one is added.</summary>
        internal static void Reset()
        {
            devices.Clear();
            new Keyboard();
            new Mouse();
            Gamepad.current = null;
        }

        internal static void Update()
        {
            foreach (InputControl control in devices.SelectMany(device => device.all))
            {
                (control as ButtonControl)?.Update();
            }
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl : InputControl
    {
        public bool isPressed { get; private set; }
        public bool wasPressedThisFrame { get; private set; }

        internal void Update()
        {
            wasPressedThisFrame = value.x != 0 && !isPressed;
            isPressed = value.x != 0;
        }
    }

    public class Vector2Control : InputControl
    {
        public Vector2 ReadValue() => value;
    }
}
