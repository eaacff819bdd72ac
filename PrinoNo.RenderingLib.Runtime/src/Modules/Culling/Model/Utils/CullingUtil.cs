/*
 * Computes a culling zone's world position, rotation and eight box corners. UpdateVertices
 * refreshes the cached transform values first, then writes the corners at a given offset of the
 * caller's array.
 */
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.RenderingLib.Runtime.Modules.Culling.Model.DataHolders;

namespace PrinoNo.RenderingLib.Runtime.Modules.Culling.Model.Utils
{
    public static class CullingUtil
    {
        public static void UpdateVertices(
            CullingZoneData data, Vector4[] vertices, int offset)
        {
            UpdateTransformationValues(data);
            Vector3 e = data._bounds.extents;

            // Corners 0 to 3 lie on the -z face and 4 to 7 on the +z face, each in the order
            // (-x,-y), (-x,+y), (+x,+y), (+x,-y); with extents (1,2,3), corner 0 is local
            // (-1,-2,-3). The array needs offset + 8 entries.
            vertices[0 + offset] = TransformUtil.ToWorldUnscaled(data.Position, data.Rotation, new Vector3(-e.x, -e.y, -e.z));
            vertices[1 + offset] = TransformUtil.ToWorldUnscaled(data.Position, data.Rotation, new Vector3(-e.x, +e.y, -e.z));
            vertices[2 + offset] = TransformUtil.ToWorldUnscaled(data.Position, data.Rotation, new Vector3(+e.x, +e.y, -e.z));
            vertices[3 + offset] = TransformUtil.ToWorldUnscaled(data.Position, data.Rotation, new Vector3(+e.x, -e.y, -e.z));
            vertices[4 + offset] = TransformUtil.ToWorldUnscaled(data.Position, data.Rotation, new Vector3(-e.x, -e.y, +e.z));
            vertices[5 + offset] = TransformUtil.ToWorldUnscaled(data.Position, data.Rotation, new Vector3(-e.x, +e.y, +e.z));
            vertices[6 + offset] = TransformUtil.ToWorldUnscaled(data.Position, data.Rotation, new Vector3(+e.x, +e.y, +e.z));
            vertices[7 + offset] = TransformUtil.ToWorldUnscaled(data.Position, data.Rotation, new Vector3(+e.x, -e.y, +e.z));
        }

        public static void UpdateTransformationValues(CullingZoneData data)
        {
            Quaternion rotation = data._transform.rotation;
            Vector3 center = data._bounds.center;

            // The Euler angles multiply on the left, so they rotate after the transform's
            // rotation; the center offset below uses the transform rotation alone.
            data.Rotation = Quaternion.Euler(data._angles) * rotation;
            data.Position = TransformUtil.ToWorldUnscaled(data._transform.position, rotation, center);
        }
    }
}
