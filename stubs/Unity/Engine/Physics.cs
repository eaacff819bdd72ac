// Stand-in for the Unity engine's physics types (UnityEngine): colliders and hits; nothing is simulated, so nothing is ever hit.
namespace UnityEngine
{
    public class Collider : Component { }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
    }
}
