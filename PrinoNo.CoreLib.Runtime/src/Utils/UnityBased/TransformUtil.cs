/*
 * Converts points between world space and a transform's position and rotation while ignoring
 * scale, builds hierarchy paths, lists children and finds the nearest of several transforms. The
 * Transform overloads read position and rotation and forward to the vector versions. The
 * nearest-search helpers share GetNearestIndex.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PrinoNo.CoreLib.Runtime.Utils.UnityBased
{
    public static class TransformUtil
    {
        public static Vector3 ToLocalUnscaled(Transform t, Vector3 world)
        {
            // Unlike Transform.InverseTransformPoint this ignores scale, and ToWorldUnscaled with
            // the same transform undoes it.
            return ToLocalUnscaled(t.position, Quaternion.Inverse(t.rotation), world);
        }
        
        public static Vector3 ToLocalUnscaled(this Vector3 position,  Quaternion rotationInverse, Vector3 world)
        {
            return rotationInverse * (world - position);
        }
        
        public static Vector3 ToWorldUnscaled(Transform t, Vector3 local)
        {
            return ToWorldUnscaled(t.position, t.rotation, local);
        }
        
        public static Vector3 ToWorldUnscaled(Vector3 position, Quaternion rotation, Vector3 local)
        {
            return position + rotation * local;
        }

        public static string GetHierarchyPath(Transform transform)
        {
            if (transform.parent == null)
            {
                return transform.name;
            }

            // The recursion climbs to the root, so names join root first, as in Root/Arm/Hand.
            return GetHierarchyPath(transform.parent) + '/' + transform.name;
        }
        
        public static List<Transform> GetChildren(Transform parent, bool includeInactive = true, bool recursive = false)
        {
            var children = new List<Transform>();
            for (var i = 0; i < parent.childCount; i++)
            {
                var child = parent.GetChild(i);
                // activeSelf checks only the child's own flag, and a skipped child's descendants
                // are skipped with it. Recursive results are depth-first, each child before its
                // descendants.
                if (!includeInactive && !child.gameObject.activeSelf) continue;
                children.Add(child);
                if(recursive)
                    children.AddRange(GetChildren(child, includeInactive, recursive));
            }
            
            return children;
        }
        
        public static IEnumerable<T> GetComponentsInChildren<T>(IEnumerable<Transform> transforms, bool includeInactive)
        {
            // Each transform's own components are included, and overlapping hierarchies yield
            // duplicates.
            return transforms.SelectMany(t => t.GetComponentsInChildren<T>(includeInactive));
        }
        
        public static Transform GetNearest(IList<Transform> transforms, Transform target)
        {
            // An empty list throws here because GetNearestIndex returns 0; GetNearestDistance
            // returns 0 instead.
            return transforms[GetNearestIndex(transforms, target)];
        }
        
        public static float GetNearestDistance(IList<Transform> transforms, Transform target)
        {
            if (transforms.Count == 0)
                return 0;
            return Vector3.Distance(transforms[GetNearestIndex(transforms, target)].position, target.position);
        }
        
        public static int GetNearestIndex(IList<Transform> transforms, Transform target)
        {
            return GetNearestIndex(transforms, target.position);
        }
        
        public static int GetNearestIndex(IList<Transform> transforms, Vector3 position)
        {
            var index = 0;
            var minSqrMag = float.MaxValue;
            for (var i = 0; i < transforms.Count; i++)
            {
                // Squared distances rank the same as distances without a square root, and strict <
                // keeps the first of equal distances.
                var sqrMag = (transforms[i].position - position).sqrMagnitude;
                if (!(sqrMag < minSqrMag)) continue;
                minSqrMag = sqrMag;
                index = i;
            }

            return index;
        }
        
        public static void SetNormalizedPosition(this Transform transform, RectTransform parent, Vector2 normalized)
        {
            // NormalizedToPoint maps (0,0) to the parent rect's min and (1,1) to its max, so a 200
            // by 100 rect centered on its pivot gives (0,0) for (0.5,0.5); z is set to 0.
            transform.localPosition = Rect.NormalizedToPoint(parent.rect, normalized);
        }
    }
}
