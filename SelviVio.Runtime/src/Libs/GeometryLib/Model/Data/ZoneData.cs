using System;
using System.Collections.Generic;
using PrinoNo.CoreLib.Runtime.Attributes;
using UnityEngine;

namespace SelviVio.Runtime.Libs.GeometryLib.Model.Data {

    /// <summary>
    /// A volume made of parts, any of which holds a point. The transform's pose and the box around
    /// all parts are read once and kept until the zone is marked to update them again.
    /// </summary>
    [Serializable]
    public class ZoneData {
        [AutoSet]
        public Transform _transform;
        public List<PartData> _parts = new List<PartData> { new PartData() };

        [NonSerialized]
        public bool NeedUpdateValues = true;

        [NonSerialized]
        private Vector3 _position;

        [NonSerialized]
        private Quaternion _rotation;

        [NonSerialized]
        private Vector3 _center;

        [NonSerialized]
        private Vector3 _size;

        public Vector3 Position {
            get {
                UpdateValuesIfNeed();
                return _position;
            }
        }

        public Quaternion Rotation {
            get {
                UpdateValuesIfNeed();
                return _rotation;
            }
        }

        /// <summary>
        /// Centre of the box around all parts, in the zone's frame.
        /// </summary>
        public Vector3 Center {
            get {
                UpdateValuesIfNeed();
                return _center;
            }
        }

        /// <summary>
        /// Size of the box around all parts.
        /// </summary>
        public Vector3 Size {
            get {
                UpdateValuesIfNeed();
                return _size;
            }
        }

        private void UpdateValuesIfNeed() {
            if (!NeedUpdateValues) {
                return;
            }

            NeedUpdateValues = false;
            _position = _transform.position;
            _rotation = _transform.rotation;

            Vector3 min = Vector3.one * float.MaxValue;
            Vector3 max = -min;

            foreach (PartData part in _parts) {
                for (int i = 0; i < 3; i++) {
                    float halfSize = part._size[i] / 2f;
                    min[i] = Mathf.Min(min[i], part._center[i] - halfSize);
                    max[i] = Mathf.Max(max[i], part._center[i] + halfSize);
                }
            }

            _center = (min + max) / 2f;
            _size = max - min;
        }
    }
}
