// Stand-in for the Unity engine's physics types (UnityEngine: Collider, MeshCollider, RaycastHit, Ray, Physics, Rigidbody, ForceMode):
// a ray cast hits nothing. Each frame's physics step (after FixedUpdate) pulls the velocity of every active non-kinematic body down by
// gravity and moves the body by its velocity, and the floor holds it: the start's world has its floors at height 0, where a body stops
// falling. The code may also move a body itself (position, MovePosition), which moves its transform.
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MeshCollider : Collider { }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            return false;
        }

        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance, int layerMask) => 0;

        // One physics step of the player loop, after FixedUpdate.
        internal static void Simulate(float step)
        {
            foreach (var body in GameObject.all.SelectMany(g => g.components).OfType<Rigidbody>())
                if (!body.isKinematic && body.gameObject.activeInHierarchy) body.Fall(step);
        }
    }

    public enum ForceMode
    {
        Impulse = 1,
    }

    public class Rigidbody : Component
    {
        float massField = 1f;

        public bool isKinematic { get; set; }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get => massField; set => massField = Mathf.Max(value, 1e-7f); }

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public void MovePosition(Vector3 position) => this.position = position;
        public void MoveRotation(Quaternion rotation) => this.rotation = rotation;

        // An impulse changes the velocity at once by force / mass; a kinematic body is not moved by forces.
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            if (mode == ForceMode.Impulse) velocity += force / massField;
        }

        // Gravity changes the velocity, and the velocity moves the body. On the floor (height 0) the body stops falling.
        internal void Fall(float step)
        {
            velocity += Physics.gravity * step;
            position += velocity * step;
            if (position.y > 0f) return;
            position = new Vector3(position.x, 0f, position.z);
            velocity = new Vector3(velocity.x, Mathf.Max(velocity.y, 0f), velocity.z);
        }
    }
}
