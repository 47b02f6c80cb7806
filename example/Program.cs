// The start: does Unity's part for the scripts in src/ on the engine's stand-in (stubs/UnityEngine).
// It builds the scene, then reads lines of "frames control control=x,y ..." or "gamepad" and runs them.
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;

Scene.Build();
string line;
while ((line = Console.ReadLine()) != null)
{
    Console.WriteLine(Scene.Run(line));
}

public static class Scene
{
    public const int Ground = 6, Wall = 7, Vault = 8;
    public static GameObject Player { get; private set; }
    static readonly List<InputControl> held = new();

    /// <summary>The level, the player rig and InputManager, with the fields set as Unity's inspector would.</summary>
    public static GameObject Build()
    {
        Engine.Reset();
        held.Clear();
        Box("Floor", Ground, new Vector3(0, -0.5f, 0), new Vector3(40, 1, 40), 0);
        Box("LedgeBase", 0, new Vector3(0, 0.5f, 9), new Vector3(4, 1, 2), 0);
        Box("Ledge", Vault, new Vector3(0, 1.2f, 9), new Vector3(4, 0.4f, 2), 0);
        Box("Wall", Wall, new Vector3(1.5f, 2, 2), new Vector3(0.5f, 4, 6), 0);
        Box("Slope", Ground, new Vector3(-6, 0, 0), new Vector3(4, 1, 8), -20);
        Box("Ceiling", Ground, new Vector3(0, 1.7f, -6), new Vector3(4, 1, 4), 0);
        new GameObject("InputManager").AddComponent<InputManager>();

        Player = new GameObject("Player");
        Player.transform.position = new Vector3(0, 1, 0);
        Transform orientation = Child(Player.transform, "Orientation", 0);
        Transform anchor = Child(Player.transform, "CameraPosition", 0.5f);
        Child(Player.transform, "CameraStartPosition", 0.5f);
        Child(Player.transform, "CameraTargetPosition", 0.25f);
        Player.AddComponent<Rigidbody>();
        Player.AddComponent<CapsuleCollider>();
        Transform holder = new GameObject("CameraHolder").transform;
        Set(holder.gameObject.AddComponent<MoveCamera>(), "cameraPosition", anchor);
        Child(holder, "Camera", 0).gameObject.AddComponent<Camera>();

        PlayerMovement movement = Player.AddComponent<PlayerMovement>();
        Set(movement, "orientation", orientation);
        Set(movement, "groundCheck", Child(Player.transform, "GroundCheck", -1));
        Set(movement, "groundMask", (LayerMask)(1 << Ground | 1 << Vault));
        PlayerLook look = Player.AddComponent<PlayerLook>();
        Climbing climbing = Player.AddComponent<Climbing>();
        Set(climbing, "vaultLayerMask", (LayerMask)(1 << Vault));
        Set(climbing, "camTilt", 10f);
        Set(climbing, "camTiltTime", 0.25f);
        WallRun wallRun = Player.AddComponent<WallRun>();
        Set(wallRun, "orientation", orientation);
        Set(wallRun, "wallLayerMask", (LayerMask)(1 << Wall));
        Set(look, "wallRun", wallRun);
        Set(look, "cam", holder);
        Set(look, "orientation", orientation);
        return Player;
    }

    /// <summary>Holds the line's controls for its frames and answers with the status, or with an error.</summary>
    public static string Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 1 && words[0] == "gamepad")
        {
            return "plugged in: " + InputSystem.AddDevice<Gamepad>().displayName;
        }
        if (words.Length == 0 || !int.TryParse(words[0], out int frames))
        {
            return "error: a line starts with a number of frames, or is: gamepad";
        }
        var controls = new List<(InputControl control, Vector2 value)>();
        foreach (string word in words.Skip(1))
        {
            string[] parts = word.Split('=');
            string[] xy = parts.Length > 1 ? parts[1].Split(',') : null;
            Vector2 value = new Vector2(1, 0);
            InputControl control = Keyboard.current.TryGetChildControl(parts[0]) ?? Mouse.current.TryGetChildControl(parts[0]) ?? Gamepad.current?.TryGetChildControl(parts[0]);
            if (control == null || xy != null && (xy.Length != 2 || !float.TryParse(xy[0], out value.x) || !float.TryParse(xy[1], out value.y)))
            {
                return "error: no such control or value: " + word;
            }
            controls.Add((control, value));
        }
        held.ForEach(control => control.value = Vector2.zero);
        held.Clear();
        foreach (var (control, value) in controls)
        {
            control.value = value;
            held.Add(control);
        }
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame();
        }
        return Status();
    }

    public static string Status()
    {
        PlayerMovement movement = Player.GetComponent<PlayerMovement>();
        Vector3 velocity = Player.GetComponent<Rigidbody>().velocity;
        Transform cam = Camera.main.transform;
        return $"frame {Time.frameCount} state {movement.state} grounded {movement.isGrounded} position {Player.transform.position}"
            + $" speed {new Vector2(velocity.x, velocity.z).magnitude:F2} height {Player.GetComponent<CapsuleCollider>().height:F2}"
            + $" camera {cam.position} pitch {Pitch(cam):F1} yaw {Yaw(cam):F1} roll {Roll(cam):F1}"
            + $" climbing {Player.GetComponent<Climbing>().isClimbing} cursor {Cursor.lockState}";
    }

    public static float Pitch(Transform t) => -MathF.Asin(t.forward.y) * Mathf.Rad2Deg;
    public static float Yaw(Transform t) => MathF.Atan2(t.forward.x, t.forward.z) * Mathf.Rad2Deg;
    public static float Roll(Transform t) => MathF.Atan2(t.right.y, t.up.y) * Mathf.Rad2Deg;

    static Transform Child(Transform parent, string name, float height)
    {
        Transform child = new GameObject(name).transform;
        child.SetParent(parent);
        child.localPosition = new Vector3(0, height, 0);
        return child;
    }

    static void Box(string name, int layer, Vector3 position, Vector3 size, float roll)
    {
        GameObject box = new GameObject(name) { layer = layer };
        box.transform.position = position;
        box.transform.rotation = Quaternion.Euler(0, 0, roll);
        box.AddComponent<BoxCollider>().size = size;
    }

    static void Set(object script, string field, object value) =>
        script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(script, value);
}
