/*
 * Shows a pooled hint object at the trigger's last point while the trigger is processed, and
 * releases it when the state turns false or the component is disabled. Each process call spawns
 * the hint once _delay has passed since the trigger's last time, then moves, rotates and pulses
 * it. The view mode decides placement: either over the point just past the main camera's near
 * plane, or just above the point facing up.
 */
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Common;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;
using SelviVio.Runtime.Core.Systems.Triggering.Model.DataHolders;
using static PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.Enumerations.CameraKind;

namespace SelviVio.Runtime.Core.Systems.Triggering.Components
{
    public class TriggerHint : AutoSetOnValidateMonoBehaviour
    {
        private enum ViewMode
        {
            NearFrustum,
            FacingUp,
        }
        [SerializeField] private float _delay = 0.1f;
        [SerializeField] private Vector3 _maxScale = Vector3.one * 1.25f;
        [SerializeField] private Vector3 _minScale = Vector3.one;
        [SerializeField] private float _offset = 0.1f;
        [SerializeField] private float _tweenSpeed = 1f;
        [SerializeField] private GameObject _prefab;
        [SerializeField, AutoSet] private TriggerHolder _holder;
        [SerializeField] private ViewMode _viewMode;

        private GameObject _instance;
        private Transform _instanceTransform;
        private TriggerData TriggerData => _holder._data;
        private bool IsFacingUp => _viewMode == ViewMode.FacingUp;

        private void OnEnable()
        {
            TriggeringSystem.AddStateHandler(TriggerData, HandleState);
            TriggeringSystem.AddProcessHandler(TriggerData, HandleProcess);
        }
        private void OnDisable()
        {
            TriggeringSystem.RemoveStateHandler(TriggerData, HandleState);
            TriggeringSystem.RemoveProcessHandler(TriggerData, HandleProcess);
            // The hint is released here because the handlers that would hide it are no longer
            // registered.
            HideIfActive();
        }

        private void HandleState()
        {
            if (!TriggerData.LastState)
            {
                HideIfActive();
            }
        }
        private void HandleProcess()
        {
            ShowIfNeed();
            UpdateViewIfActive();
        }

        private void HideIfActive()
        {
            if (_instance != null)
            {
                PoolPrefabs.Release(_instance, _prefab);
                _instance = null;
            }
        }
        private void ShowIfNeed()
        {
            // For example, with _delay 0.1 and LastTime 5.0, the hint appears on the first process
            // call at Time.time 5.1 or later; at most one instance is held.
            if (_instance == null && Time.time >= TriggerData.LastTime + _delay)
            {
                _instance = PoolPrefabs.Get(_prefab);
                _instanceTransform = _instance.transform;
            }
        }
        private void UpdateViewIfActive()
        {
            if (_instance != null)
            {
                var camData = CamerasModule.GetCameraData(Main);
                var cam = camData._camera;
                var viewPoint = GetHintPosition(cam);
                var dir = camData._transform.position - viewPoint;
                // In FacingUp mode the hint's forward is world up and its up axis points away from
                // the camera; otherwise it faces the camera with world up.
                var forward = IsFacingUp ? Vector3.up : dir;
                var upward = IsFacingUp ? -dir : Vector3.up;
                var rot = Quaternion.LookRotation(forward, upward);
                // PingPong over 1 runs the scale from min to max and back; at _tweenSpeed 1 a full
                // cycle takes two seconds.
                var tweenFactor = Mathf.PingPong(Time.time * _tweenSpeed, 1f);
                _instanceTransform.SetPositionAndRotation(viewPoint, rot);
                _instanceTransform.localScale = Vector3.Lerp(_minScale, _maxScale, tweenFactor);
            }
        }
        private Vector3 GetHintPosition(Camera cam)
        {
            if (IsFacingUp)
            {
                return TriggerData.LastPoint + Vector3.up * _offset;
            }
            // Keeping the viewport x and y but setting the depth to nearClipPlane plus _offset
            // puts the hint on the camera's line of sight to the point, at a fixed small distance
            // from the camera.
            var viewport = cam.WorldToViewportPoint(TriggerData.LastPoint);
            return cam.ViewportToWorldPoint(new(viewport.x, viewport.y,
                                                cam.nearClipPlane + _offset));
        }
    }
}
