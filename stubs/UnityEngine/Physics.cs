// Stand-in for the Unity engine (UnityEngine.dll): rigidbodies, colliders, collisions and Physics queries.
// There is no physics engine: bodies and colliders hold their values, the casts find no hit, and
// OnTrigger*/OnCollision* messages are sent only by whoever calls them.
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

        // Nothing collides, so the whole motion is applied.
        public CollisionFlags Move(Vector3 motion) {
            transform.position = transform.position + motion;
            return CollisionFlags.None;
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
            hitInfo = new RaycastHit();
            return false;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) {
            hitInfo = new RaycastHit();
            return false;
        }

        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) {
            return false;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) {
            return new RaycastHit[0];
        }

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) {
            return new RaycastHit[0];
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers) {
            return false;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers) {
            hitInfo = new RaycastHit();
            return false;
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true) {
        }
    }
}
