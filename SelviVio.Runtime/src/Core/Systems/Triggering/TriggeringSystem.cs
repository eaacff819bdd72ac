/*
 * Runs trigger detection once per frame in LateUpdate and tracks which triggers are currently
 * active. Each frame it casts a pointer ray and a downward character ray per triggering layer,
 * then scans character-position triggers against filters. These fill one UserAction slot, one
 * OneAtOnce slot and a ManyAtOnce list. Results are compared with the previous frame: triggers
 * that dropped out get LastState cleared, state handlers fire for every entry or exit, and process
 * handlers fire for every current trigger. All state is static, and TriggersBuffer is shared
 * between detection and result handling.
 */
using SelviVio.Runtime.Core.Modules.Navigation;
using SelviVio.Runtime.Core.Systems.Triggering.Model.DataHolders;
using SelviVio.Runtime.Core.Systems.Triggering.Model.Enumerations;
using System;
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.DataHolders;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.AssFramework.Runtime.Core.Systems;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using static SelviVio.Runtime.Core.Constants.Layers;
using ActionsUtil = PrinoNo.CoreLib.Runtime.Utils.UnityBased.ActionsUtil;
using InputModule = SelviVio.Runtime.Libs.InputLib.Modules.Input.InputModule;
using ZoneUtil = SelviVio.Runtime.Libs.GeometryLib.Model.Utils.ZoneUtil;

namespace SelviVio.Runtime.Core.Systems.Triggering
{
    public class TriggeringSystem : BaseMonoSystem<TriggeringSystem>
    {
        /// <summary>
        /// Read in step with TriggeringLayers: entry i is the ray length for TriggeringLayers[i].
        /// Reordering either array changes which layer gets which range.
        /// </summary>
        private static readonly float[] MaxDetectDistances = new float[]
        {
            5f, 25f, 50f, 100f, 500f, 200f
        };

        /// <summary>
        /// Triggers matched through _targetLayerMask by the hit collider's layer, not by a holder
        /// in the hit object's hierarchy.
        /// </summary>
        private static readonly List<TriggerData> OuterCollidersTriggers = new();
        /// <summary>
        /// CharacterPosition triggers grouped by kind. They are found by the filters in
        /// IsRespectedTrigger alone, with no raycast.
        /// </summary>
        private static readonly TriggersByKind PositionTriggersByKind = new();
        /// <summary>
        /// Called every frame while their trigger stays current. Both handler maps are keyed by the
        /// TriggerData reference.
        /// </summary>
        private static readonly HandlersByTrigger ProcessHandlers = new();
        /// <summary>
        /// Called only on frames when their trigger enters or leaves the current set.
        /// </summary>
        private static readonly HandlersByTrigger StateHandlers = new();
        /// <summary>
        /// ManyAtOnce triggers active after the last frame, diffed against each new frame's
        /// results.
        /// </summary>
        private static readonly List<TriggerData> CurrentManyAtOnce = new();
        private static TriggerData? _currentUserAction = null;
        private static TriggerData? _currentOneAtOnce = null;
        private static readonly IComparer<RaycastHit> HitDistanceComparer =
            Comparer<RaycastHit>.Create((a, b) => a.distance.CompareTo(b.distance));

        private static DetectingValues Values { get; } = new DetectingValues();
        private static List<TriggerData> ResultManyBuffer { get; } = new();
        /// <summary>
        /// Filled by the ManyAtOnce position scan, then cleared and refilled with state-changed
        /// triggers in HandleDetectResults. Detection must finish before that second use.
        /// </summary>
        private static List<TriggerData> TriggersBuffer { get; } = new();
        private static List<TriggerHolder> TriggerHoldersBuffer { get; } = new();
        
        public static void AddProcessHandler(TriggerData data, Action handler) => GetProcessHandlers(data).Add(handler);
        public static void AddStateHandler(TriggerData data, Action handler) => GetStateHandlers(data).Add(handler);
        public static void RemoveProcessHandler(TriggerData data, Action handler) => GetProcessHandlers(data).Remove(handler);
        public static void RemoveStateHandler(TriggerData data, Action handler) => GetStateHandlers(data).Remove(handler);

        /// <summary>
        /// Only CharacterPosition and OuterCollidersPhysics triggers are listed. Gaze and
        /// character-physics triggers are found at hit time through holders above the hit collider,
        /// so other modes do nothing here.
        /// </summary>
        public static void RegisterTrigger(TriggerData data)
        {
            if (data._detectMode == TriggerDetectMode.CharacterPosition)
            {
                GetPositionTriggers(data._kind).Add(data);
            }
            else if (data._detectMode == TriggerDetectMode.OuterCollidersPhysics)
            {
                OuterCollidersTriggers.Add(data);
            }
        }

        /// <summary>
        /// _detectMode and _kind must match their values at registration, or the removal searches
        /// the wrong list.
        /// </summary>
        public static void UnregisterTrigger(TriggerData data)
        {
            if (data._detectMode == TriggerDetectMode.CharacterPosition)
            {
                GetPositionTriggers(data._kind).Remove(data);
            }
            else if (data._detectMode == TriggerDetectMode.OuterCollidersPhysics)
            {
                OuterCollidersTriggers.Remove(data);
            }
        }

        private void LateUpdate()
        {
            ProcessTriggering();
        }

        private static void DetectByGazePhysics(ref TriggerData? user, ref TriggerData? one, ICollection<TriggerData> many)
        {
            // Gaze detection is skipped entirely while input cannot gaze, leaving the slots to the
            // character sources.
            if (InputModule.CanGaze)
            {
                DetectByPhysics(TriggerDetectMode.GazePhysics, ref user, ref one, many);
            }
        }

        private static void DetectByCharacterPhysics(ref TriggerData? user, ref TriggerData? one, ICollection<TriggerData> many)
        {
            DetectByPhysics(TriggerDetectMode.CharacterPhysics, ref user, ref one, many);
        }

        private static void DetectByPhysics(TriggerDetectMode mode, ref TriggerData? user, ref TriggerData? one, ICollection<TriggerData> many)
        {
            // The gaze ray runs from the camera through the pointer position. The character ray
            // starts one unit above the character, since transform.up is unit length, and points
            // straight down.
            Ray fwd = mode == TriggerDetectMode.GazePhysics
                ? Values.Camera.ScreenPointToRay(InputModule.LastPointerPosition)
                : new Ray(Values.CharacterPosition + Values.CharacterUp, -Values.CharacterUp);
            
            for (int i = 0; i < TriggeringLayers.Length; i++)
            {
                int layerId = TriggeringLayers[i];
                float distance = MaxDetectDistances[i];
                // Blocker layers are in the mask so that a blocker nearer than a trigger can stop
                // the scan in HandlePhysicsResults.
                int detectMask = (int)TriggerBlockers | (int)PhysicsUtil.GetLayerMask(layerId);
                int num = Physics.RaycastNonAlloc(fwd, PhysicsUtil.Results, distance, detectMask);
                HandlePhysicsResults(num, layerId, mode, ref user, ref one, many);
            }
        }

        private static void HandlePhysicsResults(int num, int layer, TriggerDetectMode mode, ref TriggerData? user, ref TriggerData? one, ICollection<TriggerData> many)
        {
            // RaycastNonAlloc does not order its hits, so only the first num entries are sorted
            // nearest first; the blocker break depends on that order.
            Array.Sort(PhysicsUtil.Results, 0, num, HitDistanceComparer);
            for (int i = 0; i < num; i++)
            {
                RaycastHit hit = PhysicsUtil.Results[i];
                GameObject hitGo = hit.collider.gameObject;
                int hitLayer = hitGo.layer;
                Vector3 hitPoint = hit.point;
                
                if (PhysicsUtil.Contains(TriggerBlockers, hitLayer))
                {
                    // Hits are taken nearest first; once a blocker is met, no later hit on this
                    // layer is used.
                    break;  
                }
                
                if (hitLayer == layer && TryGetTrigger(hitGo, hitLayer, mode, out TriggerData data))
                {
                    // Each hit trigger is offered to all three slots, and only the one matching
                    // its _kind can take it. The ManyAtOnce result starts empty for every hit, so
                    // each respected ManyAtOnce trigger is added once.
                    TriggerData? resultManyAtOnce = null;
                    HandlePhysicsResult(hitPoint, data, TriggerKind.UserAction, ref user);
                    HandlePhysicsResult(hitPoint, data, TriggerKind.OneAtOnce, ref one);
                    HandlePhysicsResult(hitPoint, data, TriggerKind.ManyAtOnce, ref resultManyAtOnce);

                    if (resultManyAtOnce != null && !many.Contains(data))
                    {
                        many.Add(data);
                    }
                }
            }
        }

        private static bool TryGetTrigger(GameObject hitGo, int hitLayer, TriggerDetectMode mode, out TriggerData data)
        {
            // data is meaningful only when true is returned. On false it may still hold the last
            // holder checked.
            data = null!;
            
            // Process Outer Colliders by Layer
            foreach (TriggerData triggerData in OuterCollidersTriggers)
            {
                // The first registered outer-collider trigger whose target mode and mask match
                // wins, whatever object was hit, before any holder is looked at.
                if (triggerData._targetDetectMode == mode && PhysicsUtil.Contains(triggerData._targetLayerMask, hitLayer))
                {
                    data = triggerData;
                    return true;
                }
            }
            TriggerHoldersBuffer.Clear();
            // Holders on the hit object and its ancestors, skipping inactive ones. The first whose
            // own _detectMode equals the ray's mode is used.
            hitGo.GetComponentsInParent(false, TriggerHoldersBuffer);
            
            // Process Hierarchy with proper Holders
            foreach (var holder in TriggerHoldersBuffer)
            {
                data = holder._data;

                if (data._detectMode == mode)
                {
                    return true;
                }
            }

            return false;
        }

        private static void HandlePhysicsResult(Vector3 point, TriggerData data, TriggerKind kind, ref TriggerData? result)
        {
            // An empty slot, or one holding a low-priority trigger, can be taken by a respected
            // trigger of the slot's kind. The ray's hit point is recorded as LastPoint.
            if (CanChangeResult(result) && data._kind == kind && IsRespectedTrigger(data))
            {
                UpdateLastValues(data, point);
                result = data;
            }
        }
        
        private static void DetectByCharacterPosition(ref TriggerData? user, ref TriggerData? one, List<TriggerData> many)
        {
            // ManyAtOnce runs last because it refills TriggersBuffer, and those contents are then
            // copied into many.
            DetectByCharacterPosition(TriggerKind.UserAction, ref user);
            DetectByCharacterPosition(TriggerKind.OneAtOnce, ref one);
            DetectByCharacterPosition(TriggerKind.ManyAtOnce, true);
            many.AddRange(TriggersBuffer);
        }

        private static void DetectByCharacterPosition(TriggerKind kind, ref TriggerData? result)
        {
            // The scan is skipped when a normal-priority physics result already holds the slot.
            // Otherwise the respected trigger nearest the character wins.
            if (CanChangeResult(result))
            {
                DetectByCharacterPosition(kind, false);
        
                if (TriggersBuffer.Count > 0)
                {
                    result = TriggersBuffer[0];
                    UpdateLastValues(result);
                }
            }
        }

        private static void DetectByCharacterPosition(TriggerKind kind, bool isMany)
        {
            TriggersBuffer.Clear();

            foreach (TriggerData triggerData in GetPositionTriggers(kind))
            {
                if (IsRespectedTrigger(triggerData))
                {
                    TriggersBuffer.Add(triggerData);
                    
                    // Every respected ManyAtOnce trigger becomes active, so its values are updated
                    // here. Single-slot candidates only get a distance, and the caller updates
                    // just the winner.
                    if (isMany)
                    {
                        UpdateLastValues(triggerData);
                    }
                    else
                    {
                        // For example, an offset of (3, 0, 4) gives 25.
                        triggerData.SqrDistance = (Values.CharacterPosition - triggerData._zone.Position).sqrMagnitude;
                    }
                }
            }

            if (!isMany)
            {
                TriggersBuffer.Sort(TriggerData.Comparison);
            }
        }

        private static void ProcessTriggering()
        {
            // On frames with no main camera data or no character transform, nothing is detected
            // and the current triggers are left as they are.
            if (CamerasModule.TryGetCameraData(CameraKind.Main, out CameraData cameraData) && NavigationModule.TransformCharacter != null)
            {
                UpdateDetectingValues(cameraData);
                DetectTriggers(out var user, out var one, ResultManyBuffer);
                HandleUserActionTrigger(ref user);
                HandleDetectResults(user, one, ResultManyBuffer);
            }
        }

        private static void UpdateDetectingValues(CameraData cameraData)
        {
            Values.Camera = cameraData._camera;
            // Points from the scene back toward the camera, for the view angle test.
            Values.CameraForwardInv = -cameraData._transform.forward;
            Values.CharacterPosition = NavigationModule.TransformCharacter.position;
            Values.CharacterUp = NavigationModule.TransformCharacter.up;
        }

        private static void DetectTriggers(out TriggerData? user, out TriggerData? one, List<TriggerData> many)
        {
            user = null;
            one = null;
            many.Clear();
            // The call order sets priority. Gaze results fill the slots first, then the character
            // ray, then the position scans. Each later source can only replace an empty or
            // low-priority slot.
            DetectByGazePhysics(ref user, ref one, many);
            DetectByCharacterPhysics(ref user, ref one, many);
            DetectByCharacterPosition(ref user, ref one, many);
        }

        private static void HandleUserActionTrigger(ref TriggerData? user)
        {
            // Here we use Tap Distance to define if was clicked on button or not
            user = InputModule.CanUserAction ? user : null;
            // When user action input is unavailable, the slot is emptied, which releases the
            // current UserAction trigger. A key press always counts. A tap counts only if
            // LastPoint projects in front of the camera (z > 0) and close enough to the pointer.
            // For example, a height of 1000 with 0.2 gives 200 px, and a tap offset of (120, 160)
            // has squared length 40000, equal to 200 squared, so it counts.
            if (user != null)
            {
                bool isUserAction = InputModule.IsUserActionByKey;

                if (!isUserAction && InputModule.IsUserActionByTap)
                {
                    Vector3 scrPos = Values.Camera.WorldToScreenPoint(user.LastPoint);
                    Vector2 diff = new Vector2(scrPos.x, scrPos.y) - InputModule.LastPointerPosition;
                    float maxDist = Screen.height * user._maxUserActionTapRelativeDistance;
                    isUserAction = (scrPos.z > 0f && diff.sqrMagnitude <= maxDist * maxDist);
                }

                user.LastIsUserAction = isUserAction;
            }
        }

        private static void HandleDetectResults(TriggerData? user, TriggerData? one, ICollection<TriggerData> resultManyBuffer)
        {
            // All state handlers run before any process handler.
            TriggersBuffer.Clear();
            HandleDetectResults(ref _currentUserAction, user, TriggersBuffer);
            HandleDetectResults(ref _currentOneAtOnce, one, TriggersBuffer);
            HandleDetectResults(resultManyBuffer, TriggersBuffer);
            HandleStateChanged();
            HandleProcess();
        }
        
        private static void HandleDetectResults(ref TriggerData? current, TriggerData? result, ICollection<TriggerData> toHandleState)
        {
            // Compared by reference, so a trigger that keeps its slot raises no state event. A
            // swap marks the old trigger inactive and reports both the old and the new.
            if (!ReferenceEquals(current, result))
            {
                if (current != null)
                {
                    current.LastState = false;
                    toHandleState.Add(current);
                }
                
                current = result;
                
                if (result != null)
                {
                    toHandleState.Add(result);
                }
            }
        }

        private static void HandleDetectResults(ICollection<TriggerData> resultManyBuffer, List<TriggerData> toHandleState)
        {
            // Walks backwards so RemoveAt skips nothing. Triggers still detected are removed from
            // the new results. Triggers no longer detected are set inactive, reported and dropped.
            for (int i = CurrentManyAtOnce.Count - 1; i >= 0; i--)
            {
                TriggerData currentData = CurrentManyAtOnce[i];

                if (resultManyBuffer.Contains(currentData))
                {
                    resultManyBuffer.Remove(currentData);
                }
                else
                {
                    currentData.LastState = false;
                    toHandleState.Add(currentData);
                    CurrentManyAtOnce.RemoveAt(i);
                }
            }

            // Only newly entered triggers remain in resultManyBuffer, so each entry is reported
            // once.
            CurrentManyAtOnce.AddRange(resultManyBuffer);
            toHandleState.AddRange(resultManyBuffer);
        }

        private static void HandleStateChanged()
        {
            foreach (TriggerData data in TriggersBuffer)
            {
                HandleStateChanged(data);
            }
        }

        private static void HandleProcess()
        {
            // Runs every frame for every current trigger, including those that entered this frame.
            if (_currentUserAction != null) HandleProcess(_currentUserAction);
            if (_currentOneAtOnce != null) HandleProcess(_currentOneAtOnce);
            foreach (TriggerData data in CurrentManyAtOnce)
            {
                HandleProcess(data);
            }
        }

        private static void HandleProcess(TriggerData data)
        {
            ActionsUtil.SafeInvoke(GetProcessHandlers(data));
        }

        private static void HandleStateChanged(TriggerData data)
        {
            ActionsUtil.SafeInvoke(GetStateHandlers(data));
        }

        /// <summary>
        /// Position detection has no hit point, so the zone transform's position is recorded.
        /// </summary>
        private static void UpdateLastValues(TriggerData data) => UpdateLastValues(data, data._zone._transform.position);
        private static void UpdateLastValues(TriggerData data, Vector3 point)
        {
            // For a trigger already active, the user-action flag and the entry frame and time are
            // kept, so LastFrame and LastTime mark when it became active. Otherwise the flag is
            // cleared and both are set to now.
            data.LastIsUserAction = data.LastState && data.LastIsUserAction;
            data.LastPoint = point;
            data.LastFrame = data.LastState ? data.LastFrame : Time.frameCount;
            data.LastTime = data.LastState ? data.LastTime : Time.time;
            data.LastState = true;
        }
        
        private static bool CanChangeResult(TriggerData? result)
        {
            // A low-priority trigger can be displaced by any later candidate, even another
            // low-priority one.
            return result == null || result._hasLowPriority;
        }

        private static bool IsRespectedTrigger(TriggerData data)
        {
            if (data._conditions != null && !data._conditions.AreRespected)
            {
                return false;
            }
            
            if (data._useZoneConstraint && ZoneUtil.IsInZone(data._zone, Values.CharacterPosition) == false)
            {
                return false;
            }
            
            Vector3 pos = data._zone._transform.position;
            Vector3 fwd = data._zone._transform.forward;

            float angleMax = data._maxAngleToCharacter;
            // The angle between the trigger's forward and the direction to the character. With 90,
            // a character behind the trigger's plane is rejected.
            if (angleMax < 180f && Vector3.Angle(Values.CharacterPosition - pos, fwd) > angleMax)
            {
                return false;
            }

            float viewAngleMax = data._maxViewAngle;
            // With 90, a trigger whose forward points away from the camera is rejected.
            if (viewAngleMax < 180f && Vector3.Angle(Values.CameraForwardInv, fwd) > viewAngleMax)
            {
                return false;
            }

            return true;
        }

        private static List<Action> GetProcessHandlers(TriggerData data) => CollectionsUtil.GetOrAddNew(data, ProcessHandlers);
        private static List<Action> GetStateHandlers(TriggerData data) => CollectionsUtil.GetOrAddNew(data, StateHandlers);
        private static List<TriggerData> GetPositionTriggers(TriggerKind kind) => CollectionsUtil.GetOrAddNew(kind, PositionTriggersByKind);

        private class TriggersByKind : Dictionary<TriggerKind, List<TriggerData>>
        {}
        private class HandlersByTrigger : Dictionary<TriggerData, List<Action>>
        {}
        /// <summary>
        /// Captured once per frame before detection, so every test in a frame uses the same
        /// positions.
        /// </summary>
        private class DetectingValues
        {
            public Camera Camera { get; set; }
            public Vector3 CameraForwardInv { get; set; }
            public Vector3 CharacterPosition { get; set; }
            public Vector3 CharacterUp { get; set; }
        }
    }
}
