// A stand-in for the Unity engine, written for this project (Unity can't be had here): objects, components,
// the frame loop and coroutines, with only the members that src/ and the start call.
using System.Collections;
using System.Reflection;

namespace UnityEngine;

/// <summary>The host's side: the start builds a scene after Reset, then calls Frame once a frame.</summary>
public static class Engine
{
    internal static List<MonoBehaviour> behaviours, starting;
    internal static List<BoxCollider> boxes;
    internal static List<Rigidbody> bodies;
    internal static List<(IEnumerator routine, int frame)> routines;

    public static void Reset()
    {
        (behaviours, starting, boxes, bodies, routines) = (new(), new(), new(), new(), new());
        Time.frameCount = 0;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        InputSystem.InputSystem.Reset();
    }

    /// <summary>A frame in Unity's order: input, Start, FixedUpdate and the physics step, Update, coroutines.</summary>
    public static void Frame()
    {
        Time.frameCount++;
        InputSystem.InputSystem.Update();
        MonoBehaviour[] fresh = starting.ToArray();
        starting.Clear();
        Send(fresh, "Start");
        Send(behaviours.ToArray(), "FixedUpdate");
        bodies.ForEach(body => body.Step(Time.deltaTime));
        Send(behaviours.ToArray(), "Update");
        foreach (var entry in routines.ToArray())
        {
            if (entry.frame < Time.frameCount && !entry.routine.MoveNext())
            {
                routines.Remove(entry);
            }
        }
        Send(behaviours.ToArray(), "OnDrawGizmos");
    }

    internal static void Send(MonoBehaviour[] targets, string message)
    {
        foreach (MonoBehaviour target in targets)
        {
            target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, null);
        }
    }
}

public class GameObject
{
    public string name;
    public int layer;
    public Transform transform { get; }
    readonly List<Component> components = new();

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
    }

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T { gameObject = this };
        components.Add(component);
        if (component is MonoBehaviour behaviour)
        {
            Engine.behaviours.Add(behaviour);
            Engine.starting.Add(behaviour);
            Engine.Send([behaviour], "Awake");
        }
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
}

public class Component
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();

    public T GetComponentInChildren<T>() =>
        transform.children.Select(child => child.GetComponentInChildren<T>()).Prepend(GetComponent<T>()).FirstOrDefault(found => found != null);
}

public class MonoBehaviour : Component
{
    /// <summary>Runs the routine up to its first yield now, then resumes it once a frame after Update.</summary>
    public void StartCoroutine(IEnumerator routine)
    {
        if (routine.MoveNext())
        {
            Engine.routines.Add((routine, Time.frameCount));
        }
    }
}

/// <summary>A child moves and turns with its parent; there is no scale.</summary>
public class Transform : Component
{
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    internal readonly List<Transform> children = new();
    Transform parent;

    public Vector3 position
    {
        get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
        set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
    }

    public Quaternion rotation
    {
        get => parent == null ? localRotation : parent.rotation * localRotation;
        set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
    }

    public Vector3 forward => rotation * new Vector3(0, 0, 1);
    public Vector3 right => rotation * new Vector3(1, 0, 0);
    public Vector3 up => rotation * Vector3.up;
    public Transform Find(string name) => children.Find(child => child.gameObject.name == name);

    /// <summary>The local position and rotation stay as they are.</summary>
    public void SetParent(Transform newParent)
    {
        parent?.children.Remove(this);
        parent = newParent;
        parent?.children.Add(this);
    }
}

public class Camera : Component
{
    public static Camera main { get; private set; }
    public Camera() => main = this;
}

public static class Time
{
    public static float deltaTime => 0.02f;
    public static int frameCount { get; internal set; }
}

public enum CursorLockMode { None, Locked }

public static class Cursor
{
    public static CursorLockMode lockState;
    public static bool visible;
}

/// <summary>Logs go to standard error; there is no renderer, so drawing draws nothing.</summary>
public static class Debug
{
    public static void Log(object message) => Console.Error.WriteLine(message);
    public static void DrawRay(Vector3 start, Vector3 direction, Color color) { }
}

public static class Gizmos
{
    public static Color color;
    public static void DrawWireSphere(Vector3 center, float radius) { }
}

public struct Color
{
    public static Color red, green, yellow;
}

public class SerializeField : Attribute { }

public class HeaderAttribute(string header) : Attribute { }
