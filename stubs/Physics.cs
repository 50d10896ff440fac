// Stand-in for Unity's physics (UnityEngine.Physics, Collider, BoxCollider, SphereCollider, CapsuleCollider,
// Rigidbody): every collider is taken as its world bounds. Queries run over the enabled colliders of active
// objects whose layer is in the mask, and a collider that holds a ray's origin is not hit. A non-kinematic
// body moves by its velocity, falls with gravity, is pushed out of the colliders it runs into, and its
// scripts get OnCollisionEnter when a contact begins.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Acceleration,
        Impulse,
        VelocityChange
    }

    public enum CollisionDetectionMode
    {
        Discrete,
        Continuous,
        ContinuousDynamic,
        ContinuousSpeculative
    }

    public enum RigidbodyInterpolation
    {
        None,
        Interpolate,
        Extrapolate
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider.attachedRigidbody ? collider.attachedRigidbody.transform : collider.transform;
    }

    public class Collision
    {
        public Collider collider;
        public Transform transform => collider.attachedRigidbody ? collider.attachedRigidbody.transform : collider.transform;
        public GameObject gameObject => transform.gameObject;
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform current = transform; current != null; current = current.parent)
                {
                    if (current.TryGetComponent(out Rigidbody body))
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        public Bounds bounds => BoxBounds(LocalSize);
        protected abstract Vector3 LocalSize { get; }

        protected Bounds BoxBounds(Vector3 size)
        {
            Vector3 extents = size * 0.5f;
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 max = -min;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? -extents.x : extents.x, (i & 2) == 0 ? -extents.y : extents.y, (i & 4) == 0 ? -extents.z : extents.z);
                Vector3 world = transform.TransformPoint(center + corner);
                min = Vector3.Min(min, world);
                max = Vector3.Max(max, world);
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        protected override Vector3 LocalSize => size;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        protected override Vector3 LocalSize => Vector3.one * (radius * 2);
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2;
        protected override Vector3 LocalSize => new Vector3(radius * 2, Mathf.Max(height, radius * 2), radius * 2);
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public bool isKinematic;
        public bool useGravity = true;
        public Vector3 linearVelocity;
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;
        [System.NonSerialized] internal HashSet<Collider> contacts = new HashSet<Collider>();

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (mode == ForceMode.VelocityChange)
            {
                linearVelocity += force;
            }
            else if (mode == ForceMode.Impulse)
            {
                linearVelocity += force / mass;
            }
            else if (mode == ForceMode.Acceleration)
            {
                linearVelocity += force * Time.deltaTime;
            }
            else
            {
                linearVelocity += force * (Time.deltaTime / mass);
            }
        }

        public void MoveRotation(Quaternion rotation)
        {
            transform.rotation = rotation;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        internal static IEnumerable<Collider> Colliders(int layerMask)
        {
            foreach (GameObject gameObject in Engine.objects)
            {
                if ((layerMask & (1 << gameObject.layer)) == 0 || !gameObject.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component component in gameObject.components)
                {
                    if (component is Collider collider && collider.enabled)
                    {
                        yield return collider;
                    }
                }
            }
        }

        static bool Cast(Bounds box, Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            float enter = float.NegativeInfinity;
            float exit = float.PositiveInfinity;
            normal = Vector3.zero;
            distance = 0;
            Vector3 min = box.min;
            Vector3 max = box.max;
            for (int axis = 0; axis < 3; axis++)
            {
                if (Mathf.Abs(direction[axis]) < 1E-08f)
                {
                    if (origin[axis] < min[axis] || origin[axis] > max[axis])
                    {
                        return false;
                    }
                    continue;
                }
                float near = (min[axis] - origin[axis]) / direction[axis];
                float far = (max[axis] - origin[axis]) / direction[axis];
                float sign = -1;
                if (near > far)
                {
                    (near, far) = (far, near);
                    sign = 1;
                }
                if (near > enter)
                {
                    enter = near;
                    normal = Vector3.zero;
                    normal[axis] = sign;
                }
                exit = Mathf.Min(exit, far);
            }
            distance = enter;
            return enter <= exit && exit >= 0 && enter >= 0;
        }

        static bool Cast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            direction = direction.normalized;
            bool found = false;
            foreach (Collider collider in Colliders(layerMask))
            {
                Bounds box = collider.bounds;
                box.extents += Vector3.one * radius;
                if (Cast(box, origin, direction, out float distance, out Vector3 normal) && distance <= maxDistance && (!found || distance < hitInfo.distance))
                {
                    found = true;
                    Vector3 point = origin + direction * distance;
                    hitInfo = new RaycastHit { collider = collider, distance = distance, normal = normal, point = radius > 0 ? collider.bounds.ClosestPoint(point) : point };
                }
            }
            return found;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = ~0)
        {
            return Cast(origin, 0, direction, out _, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = ~0)
        {
            return Cast(origin, 0, direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = ~0)
        {
            return Cast(origin, radius, direction, out hitInfo, maxDistance, layerMask);
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = ~0)
        {
            return Fill(Colliders(layerMask).Where(collider => (collider.bounds.ClosestPoint(position) - position).magnitude <= radius), results);
        }

        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation, int layerMask = ~0)
        {
            Bounds box = new Bounds(center, halfExtents * 2);
            return Fill(Colliders(layerMask).Where(collider => collider.bounds.Intersects(box)), results);
        }

        static int Fill(IEnumerable<Collider> found, Collider[] results)
        {
            int count = 0;
            foreach (Collider collider in found)
            {
                if (count == results.Length)
                {
                    break;
                }
                results[count++] = collider;
            }
            return count;
        }

        internal static void Simulate(float deltaTime)
        {
            if (deltaTime <= 0)
            {
                return;
            }
            List<Collider> all = Colliders(~0).Where(collider => !collider.isTrigger).ToList();
            Dictionary<Collider, Rigidbody> owners = all.ToDictionary(collider => collider, collider => collider.attachedRigidbody);
            foreach (GameObject gameObject in Engine.objects.ToArray())
            {
                if (!gameObject.activeInHierarchy || !gameObject.TryGetComponent(out Rigidbody body) || body.isKinematic)
                {
                    continue;
                }
                Collider[] own = all.Where(collider => owners[collider] == body).ToArray();
                if (body.useGravity)
                {
                    body.linearVelocity += gravity * deltaTime;
                }
                body.transform.position += body.linearVelocity * deltaTime;
                HashSet<Collider> contacts = new HashSet<Collider>();
                foreach (Collider self in own)
                {
                    foreach (Collider other in all)
                    {
                        if (owners[other] == body || !other.enabled)
                        {
                            continue;
                        }
                        Bounds a = self.bounds;
                        Bounds b = other.bounds;
                        if (!a.Intersects(b))
                        {
                            continue;
                        }
                        contacts.Add(other);
                        PushOut(body, a, b);
                    }
                }
                foreach (Collider other in contacts)
                {
                    if (!body.contacts.Contains(other))
                    {
                        Collision collision = new Collision { collider = other };
                        foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().ToArray())
                        {
                            if (behaviour.onCollisionEnter != null && behaviour.isActiveAndEnabled)
                            {
                                Engine.Call(behaviour, () => behaviour.onCollisionEnter(collision));
                            }
                        }
                    }
                }
                body.contacts = contacts;
            }
        }

        static void PushOut(Rigidbody body, Bounds a, Bounds b)
        {
            int axis = -1;
            float push = 0;
            for (int i = 0; i < 3; i++)
            {
                float up = b.max[i] - a.min[i];
                float down = a.max[i] - b.min[i];
                float move = up < down ? up : -down;
                if (axis == -1 || Mathf.Abs(move) < Mathf.Abs(push))
                {
                    axis = i;
                    push = move;
                }
            }
            Vector3 offset = Vector3.zero;
            offset[axis] = push;
            body.transform.position += offset;
            Vector3 velocity = body.linearVelocity;
            if (velocity[axis] * push < 0)
            {
                velocity[axis] = 0;
            }
            if (axis == 1 && push > 0)
            {
                float friction = Mathf.Clamp01(1 - 10 * Time.deltaTime);
                velocity.x *= friction;
                velocity.z *= friction;
            }
            body.linearVelocity = velocity;
        }
    }
}
