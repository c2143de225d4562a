// Stand-in for Unity: colliders, rigidbodies and physics queries. Nothing is simulated: queries hit
// only the ground (an active non-trigger MeshCollider, the level's terrain, taken as flat at its
// height), bodies keep the values they are given (a kinematic one no velocity), and collision or
// trigger messages are made by a host or test (EngineLoop.Call with a Collision, EngineLoop.BeginTrigger).
namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;
        [SerializeField] PhysicMaterial m_Material;
        bool ownMaterial;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        /// <summary>As Unity: the collider's own instance of its material, made when first asked for.</summary>
        public PhysicMaterial material
        {
            get
            {
                if (m_Material != null && !ownMaterial) m_Material = new PhysicMaterial { name = m_Material.name + " (Instance)" };
                ownMaterial = true;
                return m_Material;
            }
            set { m_Material = value; ownMaterial = false; }
        }
    }

    public class BoxCollider : Collider { }
    public class SphereCollider : Collider { }
    public class CapsuleCollider : Collider { }
    public class MeshCollider : Collider { }

    public sealed class PhysicMaterial : Object
    {
        public PhysicMaterial() { }
    }

    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    /// <summary>Stands on plain ground: always grounded, and a downward move is stopped by the ground.</summary>
    public sealed class CharacterController : Collider
    {
        public bool detectCollisions { get; set; } = true;
        public bool isGrounded { get { return true; } }

        public CollisionFlags Move(Vector3 motion)
        {
            if (!enabled) return CollisionFlags.None;
            CollisionFlags flags = CollisionFlags.None;
            if (motion.y < 0f) { motion.y = 0f; flags = CollisionFlags.Below; }
            transform.position += motion;
            return flags;
        }
    }

    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public sealed class Rigidbody : Component
    {
        [SerializeField] float m_Mass = 1f;
        [SerializeField] bool m_UseGravity = true;
        [SerializeField] bool m_IsKinematic;
        Vector3 m_Velocity, m_AngularVelocity;

        public float mass { get { return m_Mass; } set { m_Mass = value; } }
        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
        /// <summary>A body made kinematic loses its velocities; a kinematic body ignores velocities set on it, as in Unity.</summary>
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; if (value) m_Velocity = m_AngularVelocity = Vector3.zero; } }
        public bool freezeRotation { get; set; }
        public Vector3 velocity { get { return m_Velocity; } set { if (!m_IsKinematic) m_Velocity = value; } }
        public Vector3 angularVelocity { get { return m_AngularVelocity; } set { if (!m_IsKinematic) m_AngularVelocity = value; } }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        /// <summary>Changes velocity as one physics step of the force would; a kinematic body ignores forces.</summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (m_IsKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: velocity += force / m_Mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / m_Mass; break;
                default: velocity += force; break;
            }
        }
    }

    /// <summary>What OnCollisionEnter/Exit receive; a host or test makes one for the object hit.</summary>
    public class Collision
    {
        public Collision(GameObject other)
        {
            gameObject = other;
            rigidbody = other.GetComponentInParent<Rigidbody>();
        }

        public GameObject gameObject { get; }
        public Rigidbody rigidbody { get; }
    }

    public struct RaycastHit
    {
        Vector3 m_Point;
        float m_Distance;
        Collider m_Collider;

        public Vector3 point { get { return m_Point; } set { m_Point = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }
        public Collider collider { get { return m_Collider; } internal set { m_Collider = value; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
    }

    public class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers); }

        /// <summary>Hits the nearest ground that the ray goes down through within maxDistance.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            direction = direction.normalized;
            if (direction.y >= 0f) return false;
            foreach (MeshCollider ground in Object.FindObjectsOfType<MeshCollider>())
            {
                if (!ground.enabled || ground.isTrigger || (layerMask & (1 << ground.gameObject.layer)) == 0) continue;
                float distance = (origin.y - ground.transform.position.y) / -direction.y;
                if (distance < 0f || distance > maxDistance || hitInfo.collider != null && distance >= hitInfo.distance) continue;
                hitInfo.point = origin + direction * distance;
                hitInfo.distance = distance;
                hitInfo.collider = ground;
            }
            return hitInfo.collider != null;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo) { return Linecast(start, end, out hitInfo, DefaultRaycastLayers); }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) { return Raycast(start, end - start, out hitInfo, Vector3.Distance(start, end), layerMask); }
    }
}
