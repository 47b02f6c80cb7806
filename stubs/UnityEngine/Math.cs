// A stand-in for the Unity engine, written for this project: vectors, rotations and math with Unity's
// meaning (left-handed, degrees, Euler turning Z, then X, then Y), done by System.Numerics inside.
using N = System.Numerics;

namespace UnityEngine;

public struct Vector2(float x, float y)
{
    public float x = x, y = y;
    public static Vector2 zero => default;
    public float magnitude => MathF.Sqrt(x * x + y * y);
    public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
}

public struct Vector3(float x, float y, float z)
{
    public float x = x, y = y, z = z;
    public static Vector3 up => new(0, 1, 0);
    public static Vector3 down => new(0, -1, 0);
    public float magnitude => MathF.Sqrt(Dot(this, this));
    public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : default;

    public float this[int i]
    {
        // An index other than 0, 1 or 2 reads z here and writes nothing, while Unity throws
        // IndexOutOfRangeException.
        get => i == 0 ? x : i == 1 ? y : z;
        set => this = new(i == 0 ? value : x, i == 1 ? value : y, i == 2 ? value : z);
    }

    public static float Dot(Vector3 a, Vector3 b) => N.Vector3.Dot(a, b);
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);

    /// <summary>A zero normal leaves the vector as it is.</summary>
    public static Vector3 ProjectOnPlane(Vector3 vector, Vector3 planeNormal) =>
        planeNormal == default ? vector : vector - planeNormal * (Dot(vector, planeNormal) / Dot(planeNormal, planeNormal));

    public static Vector3 operator +(Vector3 a, Vector3 b) => (N.Vector3)a + (N.Vector3)b;
    public static Vector3 operator -(Vector3 a, Vector3 b) => (N.Vector3)a - (N.Vector3)b;
    public static Vector3 operator -(Vector3 a) => -(N.Vector3)a;
    public static Vector3 operator *(Vector3 a, float d) => (N.Vector3)a * d;
    public static Vector3 operator *(float d, Vector3 a) => a * d;
    public static bool operator ==(Vector3 a, Vector3 b) => Dot(a - b, a - b) < 1e-10f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
    public static implicit operator N.Vector3(Vector3 v) => new(v.x, v.y, v.z);
    public static implicit operator Vector3(N.Vector3 v) => new(v.X, v.Y, v.Z);
    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

public struct Quaternion(N.Quaternion q)
{
    public static Quaternion identity => new(N.Quaternion.Identity);
    public static Quaternion Euler(float x, float y, float z) => new(N.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));
    public static Quaternion Inverse(Quaternion r) => new(N.Quaternion.Inverse(r.q));
    public static Quaternion operator *(Quaternion a, Quaternion b) => new(a.q * b.q);
    public static Vector3 operator *(Quaternion r, Vector3 v) => N.Vector3.Transform(v, r.q);
    N.Quaternion q = q;
}

public static class Mathf
{
    public const float Deg2Rad = MathF.PI / 180, Rad2Deg = 180 / MathF.PI;
    /// <summary>
    /// When min is greater than max, Math.Clamp throws ArgumentException here, while Unity's
    /// Mathf.Clamp returns a value without throwing. The same holds for MoveTowards with a negative
    /// maxDelta.
    /// </summary>
    public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    public static float Clamp01(float value) => Math.Clamp(value, 0, 1);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    public static float MoveTowards(float current, float target, float maxDelta) => current + Math.Clamp(target - current, -maxDelta, maxDelta);
    public static float Sin(float f) => MathF.Sin(f);
    public static float Abs(float f) => Math.Abs(f);
}

public struct LayerMask
{
    int value;
    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int value) => new() { value = value };
}
