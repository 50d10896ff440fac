// Stand-in for Unity's physics (UnityEngine.Physics, Collider, BoxCollider, SphereCollider, CapsuleCollider,
// Rigidbody): every collider is taken as its world bounds. Queries run over the enabled colliders of active
// objects whose layer is in the mask, and a collider that holds a ray's origin is not hit. A non-kinematic
// body moves by its velocity, falls with gravity, is pushed out of the colliders it runs into (of two
// non-kinematic bodies only the lighter, pushed aside), and its scripts get OnCollisionEnter when a contact
// begins.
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
        public Transform transform => collider.BodyTransform;
    }

    public class Collision
    {
        public Collider collider;
        public Transform transform => collider.BodyTransform;
        public GameObject gameObject => transform.gameObject;
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;

        [System.NonSerialized] Rigidbody body;
        [System.NonSerialized] int bodyVersion = -1;
        [System.NonSerialized] Bounds cached;
        [System.NonSerialized] int cachedVersion = -1;
        [System.NonSerialized] Vector3 cachedCenter;
        [System.NonSerialized] Vector3 cachedSize;

        public Rigidbody attachedRigidbody
        {
            get
            {
                if (bodyVersion != Transform.hierarchyVersion)
                {
                    bodyVersion = Transform.hierarchyVersion;
                    body = null;
                    for (Transform current = transform; current != null && body == null; current = current.parent)
                    {
                        body = current.GetComponent<Rigidbody>();
                    }
                }
                return body;
            }
        }

        // What a hit on this collider reports: its rigidbody's transform if it has one, as in Unity.
        internal Transform BodyTransform => attachedRigidbody ? attachedRigidbody.transform : transform;

        /// <summary>
        /// Each collider is reduced to the box that LocalSize spans around center. Bounds, casts
        /// and overlaps for spheres and capsules therefore use that box's axis-aligned world
        /// bounds, not the rounded shapes Unity tests.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Vector3 size = LocalSize;
                if (cachedVersion != transform.version || !cachedCenter.Equals(center) || !cachedSize.Equals(size))
                {
                    cached = BoxBounds(size);
                    cachedVersion = transform.version;
                    cachedCenter = center;
                    cachedSize = size;
                }
                return cached;
            }
        }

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
        /// <summary>
        /// The capsule always stands along local Y, because this stub has no direction field to lay
        /// it along X or Z, unlike Unity's CapsuleCollider. With radius 0.5 and height 1 the box is
        /// 1 by 1 by 1, since the height is raised to at least the diameter.
        /// </summary>
        protected override Vector3 LocalSize => new Vector3(radius * 2, Mathf.Max(height, radius * 2), radius * 2);
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public bool useGravity = true;
        /// <summary>
        /// Interpolation and collisionDetectionMode are stored but never read by this stub's
        /// simulation, whereas Unity uses them to smooth rendering and to catch fast bodies passing
        /// through thin colliders.
        /// </summary>
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;
        [SerializeField] internal bool kinematic;
        [SerializeField] internal Vector3 velocity;
        [System.NonSerialized] internal HashSet<Collider> contacts = new HashSet<Collider>();
        [System.NonSerialized] internal int restingSteps;
        [System.NonSerialized] internal int sleptAt;

        public bool isKinematic
        {
            get => kinematic;
            set
            {
                kinematic = value;
                restingSteps = 0;
            }
        }

        public Vector3 linearVelocity
        {
            get => velocity;
            set
            {
                velocity = value;
                restingSteps = 0;
            }
        }

        // A body that has lain still on something for a while sleeps, as in Unity, until it is moved.
        internal bool Sleeping => restingSteps > 10;

        /// <summary>
        /// Velocity changes at once, and Force and Acceleration use Time.deltaTime, whereas Unity
        /// gathers forces and applies them in the next physics step over Time.fixedDeltaTime. For
        /// example, a Force of 10 on mass 2 with deltaTime 0.02 adds 0.1 to the velocity here.
        /// </summary>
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

        /// <summary>
        /// The rotation is set on the transform at once, whereas Unity applies MoveRotation during
        /// the next physics step.
        /// </summary>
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
            foreach (Collider collider in Engine.colliders)
            {
                if (collider.enabled && (layerMask & (1 << collider.gameObject.layer)) != 0 && collider.gameObject.activeInHierarchy)
                {
                    yield return collider;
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
            // The orientation argument is ignored, so the query box stays aligned with the world
            // axes, unlike Unity, which rotates it.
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
            Dictionary<Rigidbody, List<Collider>> bodies = new Dictionary<Rigidbody, List<Collider>>();
            foreach (Collider collider in all)
            {
                Rigidbody body = collider.attachedRigidbody;
                if (body != null && !body.isKinematic && body.gameObject.activeInHierarchy)
                {
                    if (!bodies.TryGetValue(body, out List<Collider> own))
                    {
                        bodies[body] = own = new List<Collider>();
                    }
                    own.Add(collider);
                }
            }
            foreach (KeyValuePair<Rigidbody, List<Collider>> pair in bodies)
            {
                Rigidbody body = pair.Key;
                if (body.Sleeping && body.transform.version == body.sleptAt)
                {
                    continue;
                }
                if (body.useGravity)
                {
                    body.velocity += gravity * deltaTime;
                }
                body.transform.position += body.velocity * deltaTime;
                HashSet<Collider> contacts = new HashSet<Collider>();
                bool grounded = false;
                foreach (Collider self in pair.Value)
                {
                    foreach (Collider other in all)
                    {
                        if (other.attachedRigidbody == body || !other.enabled)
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
                        Rigidbody otherBody = other.attachedRigidbody;
                        if (otherBody != null)
                        {
                            otherBody.restingSteps = 0;
                        }
                        // Of two loose bodies, the lighter is pushed aside out of the heavier, which walks on.
                        bool loose = otherBody != null && bodies.ContainsKey(otherBody);
                        if (loose && otherBody.mass < body.mass)
                        {
                            continue;
                        }
                        grounded |= PushOut(body, a, b, loose && otherBody.mass > body.mass);
                    }
                }
                int resting = body.restingSteps;
                body.restingSteps = grounded && body.velocity.magnitude < 0.05f ? resting + 1 : 0;
                body.sleptAt = body.transform.version;
                foreach (Collider other in contacts)
                {
                    if (!body.contacts.Contains(other))
                    {
                        Collision collision = new Collision { collider = other };
                        // Only the scripts on the moving body's own game object get
                        // OnCollisionEnter here, whereas in Unity the object it ran into is told
                        // as well.
                        foreach (MonoBehaviour behaviour in body.gameObject.components.OfType<MonoBehaviour>().ToArray())
                        {
                            if (behaviour.onCollisionEnter != null && behaviour.isActiveAndEnabled)
                            {
                                Engine.Call(() => behaviour.onCollisionEnter(collision));
                            }
                        }
                    }
                }
                body.contacts = contacts;
            }
        }

        static bool PushOut(Rigidbody body, Bounds a, Bounds b, bool aside)
        {
            int axis = -1;
            float push = 0;
            for (int i = 0; i < 3; i += aside ? 2 : 1)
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
            Vector3 velocity = body.velocity;
            if (velocity[axis] * push < 0)
            {
                velocity[axis] = 0;
            }
            if (axis == 1 && push > 0)
            {
                // Resting on top of something slows sideways speed by a fixed factor, 0.8 per step
                // when deltaTime is 0.02, whatever physic material the colliders carry, unlike
                // Unity's material-based friction.
                float friction = Mathf.Clamp01(1 - 10 * Time.deltaTime);
                velocity.x *= friction;
                velocity.z *= friction;
            }
            body.velocity = velocity;
            return axis == 1 && push > 0;
        }
    }
}
