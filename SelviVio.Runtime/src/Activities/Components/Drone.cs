/*
 * Free-flying camera drone that runs only while CamerasModule reports drone mode. Activation puts
 * the drone one unit above the main camera anchor, adds this component's anchor to the main camera
 * and registers for late updates. Deactivation, on leaving drone mode or on disable, reverses
 * both. Each late update first moves the drone from held keys, then applies yaw and pitch from
 * InputModule. Speeds and the rotation factor are read from LocalModel data on every access.
 */
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop;
using PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop.Model.Interfaces;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Local;
using SelviVio.Runtime.Core.Models.Local.Data;
using SelviVio.Runtime.Libs.InputLib.Modules.Input;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Components
{
    public class Drone : MonoBehaviour, ILateUpdateLooped
    {
        static DroneSettingsData DroneSettings =>
            LocalModel.GetOrInit<DroneSettingsData>(DataIds.DroneSettings, 0, 0);

        static float RotationFactor => DroneSettings.RotationFactor;
        static float Speed => DroneSettings.Speed;
        static float SpeedBoosted => DroneSettings.SpeedBoosted;

        [SerializeField]
        KeyCode _keyCodeBack = KeyCode.J;

        [SerializeField]
        KeyCode _keyCodeDown = KeyCode.Y;

        [SerializeField]
        KeyCode _keyCodeForward = KeyCode.U;

        [SerializeField]
        KeyCode _keyCodeLeft = KeyCode.H;

        [SerializeField]
        KeyCode _keyCodeRight = KeyCode.K;

        [SerializeField]
        KeyCode _keyCodeUp = KeyCode.I;

        [SerializeField]
        Transform _transformCameraAnchor;

        [SerializeField]
        Transform _transformDrone;

        /// <summary>
        /// Guards activation and deactivation so the camera anchor and loop registration are added
        /// and removed once each.
        /// </summary>
        bool _isDroneActive;

        void ILateUpdateLooped.ProcessLateUpdate()
        {
            MoveDrone();
            RotateDroneAndCamera();
        }

        private void OnEnable()
        {
            CamerasModule.OnCurrentModeChanged += CameraCurrentModeHandler;
            ActivateIfNeed();
        }

        private void OnDisable()
        {
            CamerasModule.OnCurrentModeChanged -= CameraCurrentModeHandler;
            if (!_isDroneActive)
                return;

            _isDroneActive = false;
            CamerasModule.RemoveCameraAnchor(CameraKind.Main, _transformCameraAnchor);
            PlayerLoopModule.Remove(this);
        }

        void ActivateIfNeed()
        {
            if (_isDroneActive || !CamerasModule.IsDroneMode)
                return;

            _isDroneActive = true;
            _transformDrone.position = CamerasModule.MainCameraAnchor.position + Vector3.up;
            CamerasModule.AddCameraAnchor(CameraKind.Main, _transformCameraAnchor);
            PlayerLoopModule.Add(this);
        }

        void CameraCurrentModeHandler()
        {
            // Both run on every mode change; their guards let at most one of them act.
            ActivateIfNeed();
            DeactivateIfNeed();
        }

        void DeactivateIfNeed()
        {
            if (!_isDroneActive || CamerasModule.IsDroneMode)
                return;

            _isDroneActive = false;
            CamerasModule.RemoveCameraAnchor(CameraKind.Main, _transformCameraAnchor);
            PlayerLoopModule.Remove(this);
        }

        void MoveDrone()
        {
            float speed = InputModule.IsSpeedBoost ? SpeedBoosted : Speed;
            // Example: speed 5 at deltaTime 0.02 gives 0.1 units per held key. Axes are the
            // drone's own, opposite keys cancel, and forward plus right moves about 0.141 because
            // the sum is not normalised.
            float step = Time.deltaTime * speed;
            Vector3 pos = _transformDrone.position;

            if (Input.GetKey(_keyCodeForward))
                pos += step * _transformDrone.forward;

            if (Input.GetKey(_keyCodeBack))
                pos -= step * _transformDrone.forward;

            if (Input.GetKey(_keyCodeRight))
                pos += step * _transformDrone.right;

            if (Input.GetKey(_keyCodeLeft))
                pos -= step * _transformDrone.right;

            if (Input.GetKey(_keyCodeUp))
                pos += step * _transformDrone.up;

            if (Input.GetKey(_keyCodeDown))
                pos -= step * _transformDrone.up;

            _transformDrone.position = pos;
        }

        void RotateDroneAndCamera()
        {
            // Yaw builds up on the drone around the world up axis, scaled by frame time. Pitch is
            // set absolutely on the camera anchor's local x from SpinAngles, so it does not
            // accumulate between frames.
            float factor = RotationFactor * Time.deltaTime;
            float deltaYaw = InputModule.AngleSpeed * factor;
            _transformCameraAnchor.localEulerAngles = Vector3.right * InputModule.SpinAngles.x;
            _transformDrone.Rotate(0, deltaYaw, 0, Space.World);
        }
    }
}
