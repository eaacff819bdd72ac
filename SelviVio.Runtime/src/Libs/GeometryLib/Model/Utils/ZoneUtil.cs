using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using SelviVio.Runtime.Libs.GeometryLib.Model.Data;
using SelviVio.Runtime.Libs.GeometryLib.Model.Enumerations;
using UnityEngine;

namespace SelviVio.Runtime.Libs.GeometryLib.Model.Utils {

    public static class ZoneUtil {
        /// <summary>
        /// The pose and part box are read again from the transform on the next use.
        /// </summary>
        public static void MarkAsNeedUpdateValues(ZoneData data) {
            data.NeedUpdateValues = true;
        }

        /// <summary>
        /// True when any part holds the position, borders included.
        /// </summary>
        public static bool IsInZone(ZoneData data, Vector3 position) {
            Vector3 local = TransformUtil.ToLocalUnscaled(data.Position, Quaternion.Inverse(data.Rotation), position);

            foreach (PartData part in data._parts) {
                if (IsInPart(part, local)) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Takes a point relative to the box around all parts, from -0.5 to 0.5 on each axis, so
        /// zero gives the middle of the zone and (0.5, 0, 0) the middle of its right side.
        /// </summary>
        public static Vector3 GetPosition(ZoneData data, Vector3 normalized) {
            Vector3 local = data.Center + Vector3.Scale(normalized, data.Size);

            return TransformUtil.ToWorldUnscaled(data.Position, data.Rotation, local);
        }

        /// <summary>
        /// A random part, then a random point on its middle horizontal plane, turned as the zone.
        /// </summary>
        public static Pose GetRandomPose(ZoneData data) {
            PartData part = RandomUtil.GetRandomFrom(data._parts);
            Vector3 normalized = part._shape == ZoneShape.Box ? GetRandomInSquare() : GetRandomInCircle();
            Vector3 local = part._center + Vector3.Scale(normalized, part._size);

            return new Pose(TransformUtil.ToWorldUnscaled(data.Position, data.Rotation, local), data.Rotation);
        }

        /// <summary>
        /// The offset from the part's centre is doubled to be compared with the full size.
        /// </summary>
        private static bool IsInPart(PartData part, Vector3 local) {
            Vector3 offset = (local - part._center) * 2f;
            Vector3 size = part._size;

            if (part._shape == ZoneShape.Box) {
                return Mathf.Abs(offset.x) <= size.x && Mathf.Abs(offset.y) <= size.y && Mathf.Abs(offset.z) <= size.z;
            }

            // Dividing each axis by its size turns the stretched sphere into the unit sphere.
            Vector3 inUnit = new Vector3(offset.x / size.x, offset.y / size.y, offset.z / size.z);

            return inUnit.sqrMagnitude <= 1f;
        }

        private static Vector3 GetRandomInSquare() {
            return new Vector3(Random.Range(-0.5f, 0.5f), 0f, Random.Range(-0.5f, 0.5f));
        }

        /// <summary>
        /// The square root of the radius spreads points evenly over the circle's area.
        /// </summary>
        private static Vector3 GetRandomInCircle() {
            float radius = 0.5f * Mathf.Sqrt(Random.value);
            float angle = 2f * Mathf.PI * Random.value;

            return new Vector3(radius * Mathf.Cos(angle), 0f, radius * Mathf.Sin(angle));
        }
    }
}
