// Stand-in for the Unity engine (UnityEngine.dll): rigidbodies, colliders, collisions and Physics queries.
// There is no physics engine: bodies hold their values; the casts hit the world boxes of the scene's enabled,
// non-trigger colliders; a CharacterController's Move stops on such a collider below it; and
// OnTrigger*/OnCollision* messages are sent only by whoever calls them.
using System.Collections.Generic;

namespace UnityEngine {

    public enum ForceMode {
        Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5
    }

    public enum RigidbodyConstraints {
        None = 0,
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public bool isKinematic;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;

        // The force changes the velocity as one physics step would; nothing moves the body.
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) {
            velocity = velocity + Change(force, mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) {
            angularVelocity = angularVelocity + Change(torque, mode);
        }

        public void Sleep() {
            velocity = Vector3.zero;
            angularVelocity = Vector3.zero;
        }

        /// <summary>
        /// isKinematic and constraints are not consulted, so a kinematic body or a frozen axis
        /// still gains velocity here, where Unity leaves them unchanged.
        /// </summary>
        private Vector3 Change(Vector3 amount, ForceMode mode) {
            switch (mode) {
                case ForceMode.Impulse: return amount / mass;
                case ForceMode.VelocityChange: return amount;
                case ForceMode.Acceleration: return amount * Time.fixedDeltaTime;
                default: return amount * (Time.fixedDeltaTime / mass);
            }
        }
    }

    public class Collider : Component {
        public bool enabled = true;
        public bool isTrigger;

        // World-space box around the collider's shape.
        public Bounds bounds {
            get { return Renderer.WorldBounds(transform, LocalCenter, LocalSize); }
        }

        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        internal virtual Vector3 LocalSize { get { return Vector3.zero; } }

        public Vector3 ClosestPointOnBounds(Vector3 position) {
            Bounds box = bounds;
            Vector3 min = box.min, max = box.max;
            return new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
        }
    }

    public class BoxCollider : Collider {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return size; } }
    }

    public class SphereCollider : Collider {
        public Vector3 center;
        public float radius = 0.5f;

        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return Vector3.one * (radius * 2f); } }
    }

    public class CapsuleCollider : Collider {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;

        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return new Vector3(radius * 2f, Mathf.Max(height, radius * 2f), radius * 2f); } }
    }

    public enum CollisionFlags {
        None = 0, Sides = 1, Above = 2, Below = 4
    }

    public class CharacterController : Collider {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;

        public bool isGrounded { get; private set; }

        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return new Vector3(radius * 2f, Mathf.Max(height, radius * 2f), radius * 2f); } }

        // Only a collider below is met: a downward motion stops on the highest top it would pass through, resting
        // a skin's width above it as Unity's controller does.
        public CollisionFlags Move(Vector3 motion) {
            const float skinWidth = 0.01f;
            Bounds box = bounds;
            float bottom = box.min.y, stop = bottom + motion.y;
            isGrounded = false;
            if (motion.y < 0f)
                foreach (Collider c in Physics.SceneColliders(Physics.DefaultRaycastLayers)) {
                    Bounds other = c.bounds;
                    bool under = other.min.x < box.max.x + motion.x && other.max.x > box.min.x + motion.x
                        && other.min.z < box.max.z + motion.z && other.max.z > box.min.z + motion.z;
                    if (c == this || !under || other.max.y > bottom || other.max.y + skinWidth < stop) continue;
                    stop = other.max.y + skinWidth;
                    isGrounded = true;
                }
            transform.position = transform.position + new Vector3(motion.x, stop - bottom, motion.z);
            return isGrounded ? CollisionFlags.Below : CollisionFlags.None;
        }
    }

    public struct ContactPoint {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Collider otherCollider { get; set; }
    }

    // Filled by whoever sends OnCollision* (tests); no collision is detected.
    public class Collision {
        public Collider collider { get; set; }
        public ContactPoint[] contacts { get; set; } = new ContactPoint[0];

        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
    }

    public struct RaycastHit {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Collider collider { get; set; }
    }

    public static class Physics {
        public const int DefaultRaycastLayers = -5;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) {
            RaycastHit[] hits = Cast(origin, direction, 0f, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) {
            return Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask).Length > 0;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) {
            return Cast(origin, direction, 0f, maxDistance, layerMask);
        }

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) {
            return Cast(ray.origin, ray.direction, radius, maxDistance, layerMask);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers) {
            return Linecast(start, end, out _, layerMask);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers) {
            return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
        }

        /// <summary>
        /// Does nothing here, so CharacterController.Move still stops on a collider it was told to
        /// ignore, where Unity's controller would pass through it.
        /// </summary>
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true) {
        }

        /// <summary>
        /// Trigger colliders are left out of every cast here, though Unity's raycasts hit triggers
        /// by default.
        /// </summary>
        internal static IEnumerable<Collider> SceneColliders(int layerMask) {
            foreach (GameObject go in Engine.Objects.ToArray())
                if (go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
                    foreach (Collider c in go.GetComponents<Collider>())
                        if (c.enabled && !c.isTrigger) yield return c;
        }

        // The colliders whose world box (grown by the radius) the ray enters within maxDistance, nearest first; as in
        // Unity, a collider the ray starts inside is not hit.
        private static RaycastHit[] Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask) {
            // Every shape is tested as its axis-aligned world box, so a sphere or capsule is hit
            // at the box's corners and the normal is always a box face's, where Unity tests the
            // real shape and gives its surface normal.
            Vector3 dir = direction.normalized;
            var hits = new List<KeyValuePair<float, RaycastHit>>();
            foreach (Collider c in SceneColliders(layerMask)) {
                Bounds box = c.bounds;
                Vector3 min = box.min - Vector3.one * radius, max = box.max + Vector3.one * radius;
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                int axis = -1;
                for (int i = 0; i < 3; i++) {
                    if (dir[i] == 0f) {
                        if (origin[i] < min[i] || origin[i] > max[i]) exit = -1f;
                        continue;
                    }
                    float t1 = (min[i] - origin[i]) / dir[i], t2 = (max[i] - origin[i]) / dir[i];
                    if (System.Math.Min(t1, t2) > enter) { enter = System.Math.Min(t1, t2); axis = i; }
                    exit = System.Math.Min(exit, System.Math.Max(t1, t2));
                }
                if (axis < 0 || enter < 0f || enter > exit || enter > maxDistance) continue;
                Vector3 normal = Vector3.zero;
                normal[axis] = dir[axis] > 0f ? -1f : 1f;
                hits.Add(new KeyValuePair<float, RaycastHit>(enter, new RaycastHit { point = origin + dir * enter, normal = normal, collider = c }));
            }
            hits.Sort((a, b) => a.Key.CompareTo(b.Key));
            return hits.ConvertAll(h => h.Value).ToArray();
        }
    }
}
