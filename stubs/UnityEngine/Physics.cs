// A stand-in for the Unity engine, written for this project: boxes, rays and one capsule-shaped
// rigidbody, enough for the player to stand, walk into walls, land, and end a climb on a ledge.
namespace UnityEngine;

public enum ForceMode { Acceleration, Impulse }

public struct RaycastHit
{
    public Vector3 point, normal;
    public float distance;
    public BoxCollider collider;
}

/// <summary>A box of the given size on its transform's position and rotation; a turned box is a slope.</summary>
public class BoxCollider : Component
{
    public Vector3 size = new(1, 1, 1);
    public BoxCollider() => Engine.boxes.Add(this);
    internal Vector3 ToLocal(Vector3 point) => Quaternion.Inverse(transform.rotation) * (point - transform.position);
}

/// <summary>Upright, centred on its body.</summary>
public class CapsuleCollider : Component
{
    public float height = 2, radius = 0.5f;
}

public class Rigidbody : Component
{
    public Vector3 velocity;
    public float drag;
    public bool freezeRotation, useGravity = true;
    Vector3 velocityChange;

    public Rigidbody() => Engine.bodies.Add(this);

    public void AddForce(Vector3 force, ForceMode mode) => velocityChange += mode == ForceMode.Impulse ? force : force * Time.deltaTime;

    /// <summary>Applies gravity, the forces and drag, moves the body and pushes its capsule out of every box it overlaps.</summary>
    internal void Step(float dt)
    {
        velocity += velocityChange + (useGravity ? new Vector3(0, -9.81f, 0) * dt : default);
        velocityChange = default;
        velocity *= Math.Max(0, 1 - drag * dt);
        transform.position += velocity * dt;
        CapsuleCollider capsule = GetComponent<CapsuleCollider>();
        Vector3 axis = transform.up * Math.Max(capsule.height / 2 - capsule.radius, 0);
        foreach (BoxCollider box in Engine.boxes)
        {
            // The least way out along the box's own axes, for the capsule's ends widened by its radius.
            Vector3 bottom = box.ToLocal(transform.position - axis), top = box.ToLocal(transform.position + axis), push = default;
            float least = float.PositiveInfinity;
            for (int i = 0; i < 6 && least > 0; i++)
            {
                int k = i % 3, side = i < 3 ? 1 : -1;
                float depth = box.size[k] / 2 + capsule.radius - side * (side > 0 ? Math.Min(bottom[k], top[k]) : Math.Max(bottom[k], top[k]));
                if (depth < least)
                {
                    (least, push) = (depth, default);
                    push[k] = side * depth;
                }
            }
            if (least > 0)
            {
                // As in Unity, a body is pushed out at no more than 10 m/s, and its velocity into the box is cancelled.
                Vector3 shift = box.transform.rotation * push * Math.Min(1, 10 * dt / least), normal = shift.normalized;
                transform.position += shift;
                velocity -= normal * Math.Min(0, Vector3.Dot(velocity, normal));
            }
        }
    }
}

public static class Physics
{
    static IEnumerable<BoxCollider> Boxes(int layerMask) => Engine.boxes.Where(box => (layerMask & 1 << box.gameObject.layer) != 0);

    public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask = -1) => Raycast(origin, direction, out _, maxDistance, layerMask);

    /// <summary>The nearest box of the mask that the ray enters within maxDistance; one it starts inside is not hit.</summary>
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -1)
    {
        hitInfo = default;
        direction = direction.normalized;
        foreach (BoxCollider box in Boxes(layerMask))
        {
            Vector3 start = box.ToLocal(origin), way = Quaternion.Inverse(box.transform.rotation) * direction, normal = default;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int k = 0; k < 3; k++)
            {
                // A ray along a face's plane divides by zero: infinities keep or drop the box as they should.
                float half = box.size[k] / 2, t1 = (-half - start[k]) / way[k], t2 = (half - start[k]) / way[k];
                if (Math.Min(t1, t2) > near)
                {
                    (near, normal) = (Math.Min(t1, t2), default);
                    normal[k] = -Math.Sign(way[k]);
                }
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (near >= 0 && near <= far && near <= maxDistance && (hitInfo.collider == null || near < hitInfo.distance))
            {
                hitInfo = new RaycastHit { point = origin + direction * near, normal = box.transform.rotation * normal, distance = near, collider = box };
            }
        }
        return hitInfo.collider != null;
    }

    public static bool CheckSphere(Vector3 position, float radius, int layerMask) =>
        Boxes(layerMask).Any(box =>
        {
            Vector3 local = box.ToLocal(position), nearest = local;
            for (int k = 0; k < 3; k++)
            {
                nearest[k] = Math.Clamp(local[k], -box.size[k] / 2, box.size[k] / 2);
            }
            return (local - nearest).magnitude <= radius;
        });
}
