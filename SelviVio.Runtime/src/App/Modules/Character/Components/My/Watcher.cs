/*
 * Places the main camera's anchor relative to the local character in LateUpdate. Position depends
 * on the camera mode: first- or third-person offsets (replaceable through OverridePersonCamera), a
 * selfie offset, or for Eye a point near the camera module's extra anchor shifted by the spin
 * angles. Rotation follows the spin angles except in selfie and Eye modes. Outside Eye mode the
 * pose is pulled in front of walls. Zoom input changes the field of view, and the anchor is
 * registered with the camera module only while the component is enabled.
 */
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Common;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Libs.InputLib.Modules.Input;

namespace SelviVio.Runtime.App.Modules.Character.Components.My
{
    public class Watcher : AutoSetOnValidateMonoBehaviour
    {
        [SerializeField] private Vector3 _defaultFirstPersonPosition = new Vector3(0f, 1.65f, 0.4f);
        [SerializeField] private Vector3 _defaultThirdPersonPosition = new Vector3(0f, 1.6f, -2f);
        [SerializeField] private Vector3 _selfiePosition = new Vector3(0f, 1.6f, 1.25f);
        /// <summary>
        /// Added to the spin angles as pitch and yaw; the default tilts the person cameras by 12
        /// degrees of pitch.
        /// </summary>
        [SerializeField] private Vector2 _rotationOffset = new Vector2(12f, 0f);
        [SerializeField] private float _wallsMaxUp = 0.5f;
        [SerializeField] private float _maxFov = 60f;
        [SerializeField] private float _maxFovSelfie = 90f;
        [SerializeField] private float _minFov = 20f;
        [SerializeField] private float _fovByZoomFactor = 30f;
        [SerializeField, AutoSet] private Transform _transformCharacter;
        [SerializeField] private Transform _transformCameraAnchor;

        private const float CollideOffset = 2f;
        /// <summary>
        /// Spin values that scale the Eye offset: a spin equal to MaxSpinX or MaxSpinY shifts the
        /// Eye position by the full extra-anchor offset.
        /// </summary>
        private const float MaxSpinX = 75f;
        private const float MaxSpinY = 178f;

        private Selfie.IManager _selfieManager;
        private Vector3 _firstPersonPosition;
        private Vector3 _thirdPersonPosition;
        private bool _isOverridden;

        /// <summary>
        /// The flag stops Start from replacing these offsets with the defaults when this is called
        /// before Start.
        /// </summary>
        public void OverridePersonCamera(Vector3 first, Vector3 third)
        {
            _isOverridden = true;
            _firstPersonPosition = first;
            _thirdPersonPosition = third;
        }

        public void RestorePersonCamera()
        {
            _isOverridden = false;
            _firstPersonPosition = _defaultFirstPersonPosition;
            _thirdPersonPosition = _defaultThirdPersonPosition;
        }

        private static void CameraCurrentModeHandler()
        {
            CamerasModule.ResetCameraFov(CameraKind.Main);
        }

        /// <summary>
        /// When the default mode changes while a person mode is current, the current mode moves to
        /// the new default.
        /// </summary>
        private static void CameraDefaultModeHandler()
        {
            if (CamerasModule.IsPersonMode == true)
            {
                CamerasModule.ChangeCurrentModeToDefault();
            }
        }

        private void OnEnable()
        {
            CamerasModule.AddCameraAnchor(CameraKind.Main, _transformCameraAnchor);
            CamerasModule.OnDefaultModeChanged += CameraDefaultModeHandler;
            CamerasModule.OnCurrentModeChanged += CameraCurrentModeHandler;
            CamerasModule.ChangeCurrentModeToDefault();
        }

        private void Start()
        {
            _selfieManager = CharacterModule.GetMyLocalCharacter().SelfieManager;
            _firstPersonPosition = _isOverridden == false ? _defaultFirstPersonPosition : _firstPersonPosition;
            _thirdPersonPosition = _isOverridden == false ? _defaultThirdPersonPosition : _thirdPersonPosition;
        }

        private void LateUpdate()
        {
            UpdateCameraFov();
            UpdateCameraAnchorPose();
        }

        private void OnDisable()
        {
            CamerasModule.RemoveCameraAnchor(CameraKind.Main, _transformCameraAnchor);
            CamerasModule.OnDefaultModeChanged -= CameraDefaultModeHandler;
            CamerasModule.OnCurrentModeChanged -= CameraCurrentModeHandler;
        }

        private void UpdateCameraFov()
        {
            if (InputModule.IsHudOrMiddleUIMode == true)
            {
                // Example: a DeltaZoom of 0.1 changes the FOV by -3 degrees. _minFov and the
                // mode's maximum (60, or 90 in selfie mode) are passed to ChangeCameraFov as
                // bounds.
                var diffFov = -InputModule.DeltaZoom * _fovByZoomFactor;
                var maxFov = CamerasModule.IsSelfieMode == true ? _maxFovSelfie : _maxFov;
                CamerasModule.ChangeCameraFov(CameraKind.Main, diffFov, _minFov, maxFov);
            }
        }

        private void UpdateCameraAnchorPose()
        {
            var localPosition = GetAnchorLocalPosition();
            var localRotation = GetAnchorLocalRotation();
            var localPose = new Pose(localPosition, localRotation);

            if (CamerasModule.CurrentMode != CameraMode.Eye)
            {
                CorrectPoseByWalls(ref localPose);
            }

            PoseUtil.SetLocalPose(_transformCameraAnchor, localPose);
        }

        private Vector3 GetAnchorLocalPosition()
        {
            return CamerasModule.CurrentMode switch
            {
                CameraMode.PersonA => _firstPersonPosition,
                CameraMode.PersonB => _thirdPersonPosition,
                CameraMode.SelfieA => _selfiePosition,
                CameraMode.SelfieB => _selfiePosition,
                CameraMode.Eye => GetEyeInLocalPosition(),
                _ => Vector3.zero
            };
        }

        private Quaternion GetAnchorLocalRotation()
        {
            return CamerasModule.CurrentMode switch
            {
                CameraMode.SelfieA => GetSelfieLocalRotation(),
                CameraMode.SelfieB => GetSelfieLocalRotation(),
                CameraMode.Eye => GetEyeInLocalRotation(),
                _ => Quaternion.Euler(InputModule.SpinAngles + _rotationOffset)
            };
        }

        private Vector3 GetEyeInLocalPosition()
        {
            var extraAnchor = CamerasModule.CurrentExtraAnchor;
            var extraOffset = CamerasModule.CurrentExtraAnchorMaxOffset;
            // The shift grows linearly with the spin. A yaw of 89, half of 178, moves the point
            // half of extraOffset.x to the anchor's left, and a pitch of 75 moves it the full
            // extraOffset.y up.
            var x = -extraOffset.x * InputModule.SpinAngles.y / MaxSpinY * extraAnchor.right;
            var y = extraOffset.y * InputModule.SpinAngles.x / MaxSpinX * extraAnchor.up;
            var nextPosition = CamerasModule.CurrentExtraAnchor.position + x + y;

            return _transformCharacter.InverseTransformPoint(nextPosition);
        }

        private Quaternion GetSelfieLocalRotation()
        {
            var angles = InputModule.SpinAngles;

            // Back uses the spin angles unchanged; Front adds 180 degrees of yaw.
            return _selfieManager.CurrentCameraOrientation == Selfie.CameraOrientation.Back
                ? Quaternion.Euler(angles.x, angles.y, 0f)
                : Quaternion.Euler(angles.x, angles.y + 180f, 0f);
        }

        private Quaternion GetEyeInLocalRotation()
        {
            var extraAnchor = CamerasModule.CurrentExtraAnchor;

            return Quaternion.Inverse(_transformCharacter.rotation) * extraAnchor.rotation;
        }

        private void CorrectPoseByWalls(ref Pose localPose)
        {
            var position = _transformCharacter.TransformPoint(localPose.position);
            var forward = _transformCharacter.TransformDirection(localPose.forward);

            // Casts from CollideOffset ahead of the camera back toward it, on the walls layer
            // only, to find a wall within that span in front of the camera.
            if (Physics.Raycast(position + forward * CollideOffset, -forward, out var hit, CollideOffset, (int)Layers.Walls))
            {
                // The camera moves onto the hit point, lifted more the farther the wall is from
                // it. Example: hit distance 0.5 gives rate 0.75 and a lift of 0.375 with the
                // default 0.5, while a wall right at the camera gives almost no lift.
                var distanceRate = 1f - hit.distance / CollideOffset;
                var toUp = _wallsMaxUp * distanceRate;
                var nextPosition = hit.point + Vector3.up * toUp;
                localPose.position = _transformCharacter.InverseTransformPoint(nextPosition);
            }
        }
    }
}
