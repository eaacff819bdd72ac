/*
 * Keeps a world-space quad over the screen area of a RectTransform, placed _distanceFromCamera in
 * front of the main camera and turned to the camera's rotation. The quad is refit every LateUpdate
 * while the main camera is not anchored, on each main camera matrix change, and one frame after a
 * window resize. OnEnable and OnDisable pair up the player loop registration, the event
 * subscriptions and the quad's active state.
 */
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.DataHolders;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop;
using PrinoNo.AssFramework.Runtime.App.Modules.Window;
using Cysharp.Threading.Tasks;
using PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop.Model.Interfaces;
using UnityEngine;

namespace SelviVio.Runtime.Core.Components.Helpers
{
    public class ScreenRectWorldHelper : MonoBehaviour, ILateUpdateLooped
    {
        [SerializeField] private RectTransform _rectTransform = default;
        [SerializeField] private Transform _transformQuad = default;
        [SerializeField] private float _distanceFromCamera = 0.2f;

        /// <summary>
        /// One static buffer is shared by all instances. Each UpdateQuad fills it and reads it
        /// fully before returning.
        /// </summary>
        private static readonly Vector3[] WorldCorners = new Vector3[4];

        void ILateUpdateLooped.ProcessLateUpdate()
        {
            if (!CamerasModule.IsMainCameraAnchored)
            {
                UpdateQuadIfCan();
            }
        }

        private void OnEnable()
        {
            PlayerLoopModule.Add(this);

            CamerasModule.OnCameraMatrixChanged += CameraMatrixHandler;
            WindowModule.OnWindowSizeChanged += WindowSizeHandler;
            ChangeQuadState(true);
            UpdateQuadIfCan();
        }

        private void OnDisable()
        {
            PlayerLoopModule.Remove(this);

            CamerasModule.OnCameraMatrixChanged -= CameraMatrixHandler;
            WindowModule.OnWindowSizeChanged -= WindowSizeHandler;
            ChangeQuadState(false);
        }

        private void CameraMatrixHandler(CameraData cameraData)
        {
            if (cameraData._cameraKind == CameraKind.Main)
            {
                UpdateQuad(cameraData);
            }
        }

        private async void WindowSizeHandler()
        {
            // Waits one frame before measuring, so the refit runs after the resize event rather
            // than inside it.
            await UniTask.Yield();

            UpdateQuadIfCan();
        }

        private void ChangeQuadState(bool value)
        {
            _transformQuad.gameObject.SetActive(value);
        }

        private void UpdateQuadIfCan()
        {
            if (CamerasModule.TryGetCameraData(CameraKind.Main, out var cameraData))
            {
                UpdateQuad(cameraData);
            }
        }

        private void UpdateQuad(CameraData cameraData)
        {
            // The indices follow GetWorldCorners order: bottom-left, top-left, top-right,
            // bottom-right. Top-left to top-right gives the width, bottom-left to top-left the
            // height, and the bottom-left/top-right midpoint the centre. For example, corners
            // (0,0), (0,2), (4,2) give size 4 by 2 at (2,1).
            _rectTransform.GetWorldCorners(WorldCorners);
            CamerasModule.CalculateWorldCorners(cameraData._camera, _distanceFromCamera, WorldCorners);
            var transformCamera = cameraData._transform;
            var sizeX = (WorldCorners[2] - WorldCorners[1]).magnitude;
            var sizeY = (WorldCorners[1] - WorldCorners[0]).magnitude;
            var position = (WorldCorners[0] + WorldCorners[2]) / 2f;
            // The quad takes the camera's rotation, and its z scale stays 1.
            var rotation = transformCamera.rotation;
            var scale = new Vector3(sizeX, sizeY, 1f);
            _transformQuad.localScale = scale;
            _transformQuad.SetPositionAndRotation(position, rotation);
        }
    }
}
