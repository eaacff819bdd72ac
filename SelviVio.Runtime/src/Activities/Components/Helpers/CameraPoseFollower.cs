/*
 * Copies a camera's pose onto a target transform whenever CamerasModule reports a camera matrix
 * change, but only for the camera whose kind equals _cameraKind. It listens to
 * OnCameraMatrixChanged only while enabled, and passes the _copyOnlyPosition flag and _offset to
 * CopyPose. Awake falls back to this object's own transform when no target is set.
 */
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.DataHolders;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Activities.Components.Helpers
{
    public class CameraPoseFollower : MonoBehaviour
    {
        [SerializeField]
        private CameraKind _cameraKind = default;
        [SerializeField]
        private Transform _transformTarget = default!;
        [SerializeField]
        private bool _copyOnlyPosition = true;
        [SerializeField]
        private Vector3 _offset = Vector3.zero;

        private void Awake()
        {
            _transformTarget = _transformTarget == null ? transform : _transformTarget;
        }

        private void OnEnable()
        {
            CamerasModule.OnCameraMatrixChanged += CameraMatrixHandler;
        }

        private void OnDisable()
        {
            CamerasModule.OnCameraMatrixChanged -= CameraMatrixHandler;
        }

        private void CameraMatrixHandler(CameraData cameraData)
        {
            if (cameraData._cameraKind == _cameraKind)
            {
                _transformTarget.CopyPose(cameraData._transform, _copyOnlyPosition, _offset);
            }
        }
    }
}
