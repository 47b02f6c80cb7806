/*
 * Reads the current keyboard, mouse and gamepad into the values that callers ask for. Keyboard
 * keys and gamepad sticks add together, and a missing device counts as idle. Awake publishes the
 * instance through the static Instance.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class InputManager : MonoBehaviour
{
    public static InputManager Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    public Vector2 GetPlayerMovement()
    {
        Vector2 movement = Gamepad.current?.leftStick.ReadValue() ?? Vector2.zero;
        Keyboard keyboard = Keyboard.current;
        if (keyboard != null)
        {
            movement.x += (keyboard.dKey.isPressed ? 1f : 0f) - (keyboard.aKey.isPressed ? 1f : 0f);
            movement.y += (keyboard.wKey.isPressed ? 1f : 0f) - (keyboard.sKey.isPressed ? 1f : 0f);
        }
        // Stick and keys add before clamping, so D with a stick x of 0.5 gives 1.5 and then 1,
        // while A and D together cancel to 0.
        return new Vector2(Mathf.Clamp(movement.x, -1f, 1f), Mathf.Clamp(movement.y, -1f, 1f));
    }

    public Vector2 GetMouseDelta()
    {
        Vector2 delta = Mouse.current?.delta.ReadValue() ?? Vector2.zero;
        // Mouse delta and right stick are summed without any clamp.
        return delta + (Gamepad.current?.rightStick.ReadValue() ?? Vector2.zero);
    }

    public bool GetPlayerJumped()
    {
        // Comparing to true turns a missing device's null into false. wasPressedThisFrame is only
        // true on the frame the button goes down.
        return Keyboard.current?.spaceKey.wasPressedThisFrame == true || Gamepad.current?.buttonSouth.wasPressedThisFrame == true;
    }

    public bool GetPlayerSprinted()
    {
        return Keyboard.current?.leftShiftKey.isPressed == true || Gamepad.current?.leftStickButton.isPressed == true;
    }

    public bool GetPlayerCrouched()
    {
        return Keyboard.current?.cKey.wasPressedThisFrame == true || Gamepad.current?.buttonEast.wasPressedThisFrame == true;
    }
}
