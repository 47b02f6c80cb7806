// A stand-in for Unity's Input System package, written for this project: the devices and controls that
// InputManager reads, whose values the host sets by each control's Input System name.
namespace UnityEngine.InputSystem;

public class InputControl
{
    /// <summary>Set by the host: a stick's value, or for a button, held while x is not 0.</summary>
    public Vector2 value;
}

/// <summary>isPressed and wasPressedThisFrame are worked out once a frame.</summary>
public class ButtonControl : InputControl
{
    public bool isPressed, wasPressedThisFrame;
    internal void Update() => (wasPressedThisFrame, isPressed) = (value.x != 0 && !isPressed, value.x != 0);
}

public class Vector2Control : InputControl
{
    public Vector2 ReadValue() => value;
}

public class InputDevice
{
    public string displayName;
    internal readonly Dictionary<string, InputControl> controls = new();

    protected InputDevice(string buttons, string sticks)
    {
        displayName = GetType().Name;
        foreach (string name in $"{buttons} {sticks}".Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            controls[name] = sticks.Split(' ').Contains(name) ? new Vector2Control() : new ButtonControl();
        }
        InputSystem.devices.Add(this);
    }

    public InputControl TryGetChildControl(string name) => controls.GetValueOrDefault(name);
    protected ButtonControl Button(string name) => (ButtonControl)controls[name];
    protected Vector2Control Stick(string name) => (Vector2Control)controls[name];
}

public class Keyboard() : InputDevice("w a s d space leftShift c", "")
{
    public static Keyboard current => InputSystem.devices.OfType<Keyboard>().LastOrDefault();
    public ButtonControl wKey => Button("w");
    public ButtonControl aKey => Button("a");
    public ButtonControl sKey => Button("s");
    public ButtonControl dKey => Button("d");
    public ButtonControl spaceKey => Button("space");
    public ButtonControl leftShiftKey => Button("leftShift");
    public ButtonControl cKey => Button("c");
}

public class Mouse() : InputDevice("", "delta")
{
    public static Mouse current => InputSystem.devices.OfType<Mouse>().LastOrDefault();
    public Vector2Control delta => Stick("delta");
}

public class Gamepad() : InputDevice("buttonSouth buttonEast leftStickButton", "leftStick rightStick")
{
    public static Gamepad current => InputSystem.devices.OfType<Gamepad>().LastOrDefault();
    public Vector2Control leftStick => Stick("leftStick");
    public Vector2Control rightStick => Stick("rightStick");
    public ButtonControl buttonSouth => Button("buttonSouth");
    public ButtonControl buttonEast => Button("buttonEast");
    public ButtonControl leftStickButton => Button("leftStickButton");
}

public static class InputSystem
{
    internal static List<InputDevice> devices = new();

    public static T AddDevice<T>() where T : InputDevice, new() => new T();

    /// <summary>A keyboard and a mouse, and no gamepad until one is added.</summary>
    internal static void Reset()
    {
        devices = new();
        new Keyboard();
        new Mouse();
    }

    internal static void Update()
    {
        foreach (InputControl control in devices.SelectMany(device => device.controls.Values))
        {
            (control as ButtonControl)?.Update();
        }
    }
}
