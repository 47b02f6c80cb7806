// The start: does Unity's part for the scripts in src/ on the engine's stand-in (stubs/UnityEngine). It builds
// the scene, then runs each typed line, "frames control control=x,y ..." or "gamepad", and prints the status.
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;

// Build has to come first: its Engine.Reset creates the keyboard and mouse that Run looks controls
// up on, and it creates the player that Run reports on.
Scene.Build();
// The loop ends when ReadLine gives null at the end of input, so each line is answered in order
// with one status or error line.
for (string line; (line = Console.ReadLine()) != null;)
{
    Console.WriteLine(Scene.Run(line));
}

public static class Scene
{
    /// <summary>
    /// These are layer numbers, not masks. Masks are built as 1 &lt;&lt; layer, so the ground mask
    /// is 64 | 256 = 320. That covers the floor, slope and ceiling on Ground and the ledge on
    /// Vault, while the wall is only in WallRun's mask.
    /// </summary>
    const int Ground = 6, Wall = 7, Vault = 8;
    static GameObject player;
    /// <summary>
    /// Controls that the previous line set. Run zeroes them before setting the new line's controls,
    /// so a control stays held only for the frames of the line that names it.
    /// </summary>
    static List<InputControl> held = new();

    /// <summary>The level, the player rig and InputManager, with the fields set as Unity's inspector would.</summary>
    public static GameObject Build()
    {
        Engine.Reset();
        // The old controls belong to devices that Reset has just dropped, so they are forgotten
        // rather than zeroed.
        held = new();
        // A box's position is its centre. The floor's top is at y 0, the ledge's top at 1.2 + 0.2
        // = 1.4 over z 8 to 10, the wall spans x 1.25 to 1.75 and z -1 to 5, and the ceiling's
        // underside is at 1.2 over z -8 to -4.
        Box("Floor", Ground, new Vector3(0, -0.5f, 0), new Vector3(40, 1, 40), 0);
        Box("LedgeBase", 0, new Vector3(0, 0.5f, 9), new Vector3(4, 1, 2), 0);
        Box("Ledge", Vault, new Vector3(0, 1.2f, 9), new Vector3(4, 0.4f, 2), 0);
        Box("Wall", Wall, new Vector3(1.5f, 2, 2), new Vector3(0.5f, 4, 6), 0);
        Box("Slope", Ground, new Vector3(-6, 0, 0), new Vector3(4, 1, 8), -20);
        Box("Ceiling", Ground, new Vector3(0, 1.7f, -6), new Vector3(4, 1, 4), 0);
        // AddComponent sends Awake at once, so InputManager.Instance is set before any player
        // script is added.
        new GameObject("InputManager").AddComponent<InputManager>();

        player = new GameObject("Player");
        player.transform.position = new Vector3(0, 1, 0);
        // Heights are local to the player, which stands at y 1 with a 2-high capsule.
        // CameraPosition is therefore 1.5 in the world, and GroundCheck at -1 sits at the
        // capsule's foot on the floor top.
        Transform orientation = Child(player.transform, "Orientation", 0), anchor = Child(player.transform, "CameraPosition", 0.5f);
        Child(player.transform, "CameraStartPosition", 0.5f);
        Child(player.transform, "CameraTargetPosition", 0.25f);
        player.AddComponent<Rigidbody>();
        player.AddComponent<CapsuleCollider>();
        Transform holder = new GameObject("CameraHolder").transform;
        Set(holder.gameObject.AddComponent<MoveCamera>(), ("cameraPosition", anchor));
        // The Camera constructor makes this the Camera.main that Run and the tests read.
        Child(holder, "Camera", 0).gameObject.AddComponent<Camera>();
        Set(player.AddComponent<PlayerMovement>(), ("orientation", orientation), ("groundCheck", Child(player.transform, "GroundCheck", -1)),
            ("groundMask", (LayerMask)(1 << Ground | 1 << Vault)));
        // Components run in the order they are added. PlayerLook's fields are only set once
        // WallRun exists. Awake has already run by then, so these fields are first seen from
        // Start, on the first frame.
        PlayerLook look = player.AddComponent<PlayerLook>();
        Set(player.AddComponent<Climbing>(), ("vaultLayerMask", (LayerMask)(1 << Vault)), ("camTilt", 10f), ("camTiltTime", 0.25f));
        WallRun wallRun = player.AddComponent<WallRun>();
        Set(wallRun, ("orientation", orientation), ("wallLayerMask", (LayerMask)(1 << Wall)));
        Set(look, ("wallRun", wallRun), ("cam", holder), ("orientation", orientation));
        return player;
    }

    /// <summary>Holds the line's controls for its frames and answers with the status, or with an error.</summary>
    public static string Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // The list pattern matches only a line that is exactly the one word gamepad.
        if (words is ["gamepad"])
        {
            // Gamepad.current is the last device added, so each further gamepad line replaces the
            // earlier one as current.
            return "plugged in: " + InputSystem.AddDevice<Gamepad>().displayName;
        }
        // A frame count of 0 or less runs no frames but still sets the controls and answers with
        // the status.
        if (words.Length == 0 || !int.TryParse(words[0], out int frames))
        {
            return "error: a line starts with a number of frames, or is: gamepad";
        }
        var controls = new List<(InputControl control, Vector2 value)>();
        foreach (string word in words.Skip(1))
        {
            // A word without "=" gets the value (1, 0), which holds a button because x is not 0.
            // For example, "delta=10,5" sets the mouse delta to (10, 5), and "w=0,0" names w but
            // leaves it released.
            string[] parts = word.Split('='), xy = parts.Length > 1 ? parts[1].Split(',') : null;
            Vector2 value = new Vector2(1, 0);
            // The name is looked up on the keyboard, then the mouse, then the gamepad, and the
            // gamepad only once one has been plugged in.
            InputControl control = Keyboard.current.TryGetChildControl(parts[0]) ?? Mouse.current.TryGetChildControl(parts[0])
                ?? Gamepad.current?.TryGetChildControl(parts[0]);
            // One bad word rejects the whole line before anything changes, so the held controls
            // and the frame count stay as they were.
            if (control == null || xy != null && (xy.Length != 2 || !float.TryParse(xy[0], out value.x) || !float.TryParse(xy[1], out value.y)))
            {
                return "error: no such control or value: " + word;
            }
            controls.Add((control, value));
        }
        held.ForEach(control => control.value = Vector2.zero);
        held = controls.Select(entry => entry.control).ToList();
        // Values are set before the frames run. A held button counts as pressed this frame only on
        // the first of them, so "10 space" is one press held for ten frames.
        controls.ForEach(entry => entry.control.value = entry.value);
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame();
        }
        PlayerMovement movement = player.GetComponent<PlayerMovement>();
        Vector3 velocity = player.GetComponent<Rigidbody>().velocity;
        Transform cam = Camera.main.transform;
        // Speed is horizontal only, taken from the x and z parts of the velocity.
        return $"frame {Time.frameCount} state {movement.state} grounded {movement.isGrounded} position {player.transform.position} speed "
            + $"{new Vector2(velocity.x, velocity.z).magnitude:F2} height {player.GetComponent<CapsuleCollider>().height:F2} camera {cam.position} pitch "
            + $"{Pitch(cam):F1} yaw {Yaw(cam):F1} roll {Roll(cam):F1} climbing {player.GetComponent<Climbing>().isClimbing} cursor {Cursor.lockState}";
    }

    /// <summary>
    /// Looking up gives a negative pitch and looking straight down gives 90, so a forward of (0,
    /// -1, 0) reads as pitch 90.
    /// </summary>
    public static float Pitch(Transform t) => 0 - MathF.Asin(t.forward.y) * Mathf.Rad2Deg;
    /// <summary>
    /// A forward of (1, 0, 0) gives yaw 90, and (0, 0, 1) gives 0.
    /// </summary>
    public static float Yaw(Transform t) => MathF.Atan2(t.forward.x, t.forward.z) * Mathf.Rad2Deg;
    /// <summary>
    /// A level camera has right.y equal to 0, so it reads roll 0.
    /// </summary>
    public static float Roll(Transform t) => MathF.Atan2(t.right.y, t.up.y) * Mathf.Rad2Deg;

    static Transform Child(Transform parent, string name, float height)
    {
        Transform child = new GameObject(name).transform;
        child.SetParent(parent);
        // The local position is set after parenting, which makes it an offset from the parent.
        child.localPosition = new Vector3(0, height, 0);
        return child;
    }

    static void Box(string name, int layer, Vector3 position, Vector3 size, float roll)
    {
        Transform box = new GameObject(name) { layer = layer }.transform;
        (box.position, box.rotation) = (position, Quaternion.Euler(0, 0, roll));
        box.gameObject.AddComponent<BoxCollider>().size = size;
    }

    /// <summary>
    /// A field name that does not exist makes GetField return null, so SetValue then throws. The
    /// value must also have the field's own type, which is why floats are passed as 10f and not 10.
    /// </summary>
    static void Set(object script, params (string field, object value)[] fields)
    {
        foreach (var (field, value) in fields)
        {
            script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(script, value);
        }
    }
}
