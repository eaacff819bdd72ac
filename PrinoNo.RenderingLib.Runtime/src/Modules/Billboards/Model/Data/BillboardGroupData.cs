/*
 * Serializable billboard group: parts that pick a mesh and fragment from the atlas named by
 * _atlasIdHash, placed by _transform. BillboardsModule moves Activation between its three states
 * and stores the group's buffer ranges and next update time here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Data;
using PrinoNo.RenderingLib.Runtime.Modules.Billboards.Model.VO;

namespace PrinoNo.RenderingLib.Runtime.Modules.Billboards.Model.Data
{
    [Serializable]
    public class BillboardGroupData
    {
        public int _atlasIdHash;
        public List<BillboardFrag> _customFrags = new List<BillboardFrag>();
        public bool _isDynamic;
        public List<Part> _parts = new List<Part>();
        public uint _state;
        public Transform _transform;
        /// <summary>
        /// Seconds between state refreshes when _isDynamic is set; GetState also divides by its
        /// fourth power.
        /// </summary>
        public float _updateInterval = 3f;

        public ActivationState Activation { get; set; }
        /// <summary>
        /// Requires an inactive group with at least one part; BillboardsModule.Activate does not
        /// test it.
        /// </summary>
        public bool CanActivate => Activation == ActivationState.Inactive && _parts.Count > 0;
        public bool CanDeactivate => Activation != ActivationState.Inactive;
        public bool HasCustomFrags => _customFrags.Count > 0;
        public RangeReference ReferenceCustomFrag { get; set; }
        public RangeReference ReferenceState { get; set; }
        public RangeReference ReferenceTriangle { get; set; }
        public float UpdateTimeNext { get; set; } 
        
        [Serializable]
        public class Part
        {
            /// <summary>
            /// Offset into the atlas fragment range, or into the group's custom range when
            /// _useOwnFrag is set.
            /// </summary>
            public ushort _indexFrag;
            public ushort _indexMesh;
            public bool _useOwnFrag;
        }
        
        public enum ActivationState
        {
            Inactive,
            WaitingAtlas,
            Active,
        }
    }
}
