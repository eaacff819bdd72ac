/*
 * Serializable culling zone: a box with extra rotation on a transform, objects and behaviours to
 * toggle, and a kind that sorts and filters zones. Position and Rotation are runtime results
 * filled by CullingUtil.
 */
using System;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.RenderingLib.Runtime.Modules.Culling.Model.Enumerations;

namespace PrinoNo.RenderingLib.Runtime.Modules.Culling.Model.DataHolders
{
    [Serializable]
    public class CullingZoneData
    {
        /// <summary>
        /// Extra Euler rotation that CullingUtil composes onto the transform's rotation.
        /// </summary>
        public Vector3 _angles;
        /// <summary>
        /// Local box: its center is offset from the transform and its extents give the corners.
        /// </summary>
        public Bounds _bounds = new Bounds(Vector3.zero, Vector3.one);
        public Behaviour[] _behavioursToSwitch = Array.Empty<Behaviour>();
        public GameObject[] _gameObjectsToSwitch = Array.Empty<GameObject>();
        public CullingZoneKind _kind;
        [AutoSet]
        public Transform _transform;

        [NonSerialized]
        public uint CounterNonVisible;

        [NonSerialized]
        public Vector3 Position;

        [NonSerialized]
        public Quaternion Rotation;

        /// <summary>
        /// Sorts ascending by kind value, so blocker kinds come before visibility kinds.
        /// </summary>
        public static readonly Comparison<CullingZoneData> Comparison = Compare;
        public static readonly Func<CullingZoneData, bool> FuncAllBlockers = IsAnyBlocker;
        public static readonly Func<CullingZoneData, bool> FuncAllVisibility = IsAnyVisibility;
        
        private static int Compare(CullingZoneData x, CullingZoneData y) => x._kind.CompareTo(y._kind);
        /// <summary>
        /// These filters depend on the declaration order of CullingZoneKind: blocker kinds up to
        /// BlockerCanBeBlocked, visibility kinds from BlockerCanBeBlocked, which is both.
        /// </summary>
        private static bool IsAnyBlocker(CullingZoneData data) => data._kind <= CullingZoneKind.BlockerCanBeBlocked;
        private static bool IsAnyVisibility(CullingZoneData data) => data._kind >= CullingZoneKind.BlockerCanBeBlocked;
    }
}
