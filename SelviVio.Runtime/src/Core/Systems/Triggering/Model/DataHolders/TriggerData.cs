/*
 * Serializable settings and runtime state for one trigger, shared by reference between its
 * TriggerHolder and TriggeringSystem. The serialized fields choose how the trigger is detected and
 * which filters it must pass. The NonSerialized fields are written by TriggeringSystem during
 * detection and read by conditions and handlers.
 */
using SelviVio.Runtime.Core.Systems.Triggering.Model.Enumerations;
using SelviVio.Runtime.Libs.GeometryLib.Model.Data;
using System;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Components.Conditions;

namespace SelviVio.Runtime.Core.Systems.Triggering.Model.DataHolders
{
    [Serializable]
    public class TriggerData
    {
        [Header("Must be null, if no need additional conditions")]
        public ConditionsContainer? _conditions = null;
        public TriggerDetectMode _detectMode = TriggerDetectMode.GazePhysics;
        [Header("Priority for User Action / One At Once triggers")]
        public bool _hasLowPriority = false;
        public TriggerKind _kind;
        [Header("Used for Outer Colliders Physics Mode")]
        public LayerMask _targetLayerMask = default;
        public TriggerDetectMode _targetDetectMode = TriggerDetectMode.GazePhysics;
        [Header("Can be also used with non-Character Position Modes")]
        public bool _useZoneConstraint = false;
        /// <summary>
        /// This field and _maxViewAngle are in degrees. A value of 180 or more skips the matching
        /// check in IsRespectedTrigger.
        /// </summary>
        public float _maxAngleToCharacter = 180f;
        /// <summary>
        /// Fraction of Screen.height. With 0.2 on a 1080 pixel screen, a tap counts within 216
        /// pixels of LastPoint.
        /// </summary>
        public float _maxUserActionTapRelativeDistance = 0.2f;
        public float _maxViewAngle = 180f;
        public ZoneData _zone = new();

        [NonSerialized] public int LastFrame;
        [NonSerialized] public bool LastIsUserAction = false;
        [NonSerialized] public Vector3 LastPoint;
        [NonSerialized] public bool LastState = false;
        [NonSerialized] public float LastTime;
        [NonSerialized] public float SqrDistance;

        /// <summary>
        /// Orders nearest first by squared distance; for example, 4 sorts before 9.
        /// </summary>
        public static readonly Comparison<TriggerData> Comparison = (lhs, rhs) => lhs.SqrDistance.CompareTo(rhs.SqrDistance);
    }
}
