// A stand-in for the Unity engine, written for this project: Unity can't be had here and is not rebuilt.
// Objects, components, the frame loop and coroutines, with only the members that src/ and the start call.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The host's side: the start builds a scene after Reset and calls Frame once a frame.</summary>
    public static class Engine
    {
        internal static readonly List<MonoBehaviour> behaviours = new(), starting = new();
        internal static readonly List<BoxCollider> boxes = new();
        internal static readonly List<Rigidbody> bodies = new();
        internal static readonly List<(IEnumerator routine, int frame)> routines = new();

        public static void Reset()
        {
            behaviours.Clear();
            starting.Clear();
            boxes.Clear();
            bodies.Clear();
            routines.Clear();
            Time.frameCount = 0;
            Camera.main = null;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            InputSystem.InputSystem.Reset();
        }

        /// <summary>One frame in Unity's order: input, Start, FixedUpdate and the physics step, Update, coroutines.</summary>
        public static void Frame()
        {
            Time.frameCount++;
            InputSystem.InputSystem.Update();
            MonoBehaviour[] fresh = starting.ToArray();
            starting.Clear();
            foreach (MonoBehaviour behaviour in fresh)
            {
                Send(behaviour, "Start");
            }
            SendAll("FixedUpdate");
            foreach (Rigidbody body in bodies)
            {
                body.Step(Time.deltaTime);
            }
            SendAll("Update");
            foreach (var entry in routines.ToArray())
            {
                if (entry.frame < Time.frameCount && !entry.routine.MoveNext())
                {
                    routines.Remove(entry);
                }
            }
            SendAll("OnDrawGizmos");
        }

        static void SendAll(string message)
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                Send(behaviour, message);
            }
        }

        internal static void Send(MonoBehaviour behaviour, string message) =>
            behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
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
            transform = Attach(new Transform());
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = Attach(new T());
            if (component is MonoBehaviour behaviour)
            {
                Engine.behaviours.Add(behaviour);
                Engine.starting.Add(behaviour);
                Engine.Send(behaviour, "Awake");
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            foreach (Transform child in transform.children)
            {
                found = found != null ? found : child.GetComponentInChildren<T>();
            }
            return found;
        }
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
        public Transform parent { get; private set; }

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

        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
            position = worldPosition;
            rotation = worldRotation;
        }
    }

    public class Camera : Component
    {
        public static Camera main { get; internal set; }

        public Camera()
        {
            main = this;
        }
    }

    public static class Time
    {
        public static float deltaTime => 0.02f;
        public static int frameCount { get; internal set; }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    /// <summary>Logs go to standard error; there is no renderer, so drawing draws nothing.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void DrawRay(Vector3 start, Vector3 direction, Color color) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public class SerializeField : Attribute { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }
}
