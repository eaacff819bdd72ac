// Stand-in for the Unity engine's Pose value type (UnityEngine): a position with a rotation.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Pose
    {
        public Vector3 position;
        public Quaternion rotation;

        public Pose(Vector3 position, Quaternion rotation) { this.position = position; this.rotation = rotation; }

        public static Pose identity => new Pose(Vector3.zero, Quaternion.identity);

        public Vector3 forward => rotation * Vector3.forward;

        public static bool operator ==(Pose a, Pose b) => a.position == b.position && a.rotation == b.rotation;
        public static bool operator !=(Pose a, Pose b) => !(a == b);
        public override bool Equals(object obj) => obj is Pose p && position.Equals(p.position) && rotation.Equals(p.rotation);
        public override int GetHashCode() => HashCode.Combine(position, rotation);
    }
}
