/*
 * At Start, it assigns the camera that CamerasModule reports for the chosen camera kind to a
 * canvas, so the canvas uses that camera.
 */
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.Enumerations;
using UnityEngine;

namespace SelviVio.Runtime.Core.Components.Helpers
{
    public class CanvasCameraInitHelper : MonoBehaviour
    {
        [SerializeField]
        private CameraKind _cameraKind;

        [SerializeField]
        private Canvas _canvas;

        private void Start()
        {
            // A canvas set in the inspector is used first. Otherwise GetComponentInChildren
            // searches this object first and then its children.
            _canvas = _canvas != null ? _canvas : GetComponentInChildren<Canvas>();
            // Start runs once, so a camera that CamerasModule reports later is not applied here.
            _canvas.worldCamera = CamerasModule.GetCameraData(_cameraKind)._camera;
        }
    }
}
