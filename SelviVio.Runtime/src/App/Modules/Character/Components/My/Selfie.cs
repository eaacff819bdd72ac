/*
 * Drives a selfie view. On enable it takes the main camera, pushes the hand spin mode for this
 * object and renders that camera into a render texture sized for the current device orientation.
 * The texture is rebuilt, with the old one destroyed first, whenever an orientation is applied or
 * rendering quality changes, and each new texture is announced through OnRenderTextureChanged.
 * Disabling pops the spin mode, returns the camera to its default mode and releases the texture.
 * The camera orientation is only stored here for other code to read.
 */
using System;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.Enumerations;
using SelviVio.Runtime.Libs.InputLib.Modules.Input;
using SelviVio.Runtime.Libs.InputLib.Modules.Input.Model.Enumerations;
using PrinoNo.RenderingLib.Runtime.Model;

namespace SelviVio.Runtime.App.Modules.Character.Components.My
{
    public class Selfie : MonoBehaviour, Selfie.IManager
    {
        public enum DeviceOrientation
        {
            Portrait,
            Landscape
        }
        
        public enum CameraOrientation
        {
            Front,
            Back
        }

        public interface IManager
        {
            event Action<Texture> OnRenderTextureChanged;

            DeviceOrientation CurrentDeviceOrientation { get; }
            CameraOrientation CurrentCameraOrientation { get; }
            RenderTexture RenderTexture { get; }
            Camera Camera { get; }

            void Change(DeviceOrientation deviceOrientation);
            void Change(CameraOrientation cameraOrientation);
        }

        public event Action<Texture> OnRenderTextureChanged = _ => { };

        private static readonly Vector2Int FullHd = new Vector2Int(1920, 1080);
        private static readonly Vector2Int Hd = new Vector2Int(1280, 720);

        public DeviceOrientation CurrentDeviceOrientation { get; private set; }
        public CameraOrientation CurrentCameraOrientation { get; private set; }
        public RenderTexture RenderTexture { get; private set; }
        public Camera Camera { get; private set; }

        /// <summary>
        /// Screens shorter than 1080 pixels get 1280x720; all others get 1920x1080.
        /// </summary>
        private static Vector2Int Resolution => Screen.height < FullHd.y ? Hd : FullHd;

        private bool IsPortrait => CurrentDeviceOrientation == DeviceOrientation.Portrait;

        private void OnEnable()
        {
            Camera = CamerasModule.GetCameraData(CameraKind.Main)._camera;
            InputModule.PushToSpinModes(SpinMode.Hand, gameObject);
            InputModule.ResetAngles();
            RenderingModel.OnQualityChanged += UpdateCameraRendering;

            // Rebuilds using the orientation kept from before, because OnDisable destroyed the
            // previous texture.
            Apply(CurrentDeviceOrientation);
        }

        private void OnDisable()
        {
            InputModule.PopFromSpinModes(gameObject);
            InputModule.ResetAngles();
            CamerasModule.ChangeCurrentModeToDefault();
            RenderingModel.OnQualityChanged -= UpdateCameraRendering;

            CleanUp();
        }

        void IManager.Change(DeviceOrientation deviceOrientation)
        {
            Apply(deviceOrientation);
        }

        void IManager.Change(CameraOrientation cameraOrientation)
        {
            CurrentCameraOrientation = cameraOrientation;
        }
        
        private void Apply(DeviceOrientation deviceOrientation)
        {
            CurrentDeviceOrientation = deviceOrientation;
            
            UpdateCameraRendering();
        }

        private void UpdateCameraRendering()
        {
            // Destroying first keeps only one texture alive, and clearing the camera's target
            // stops it from pointing at a destroyed texture.
            CleanUp();
            SetUpCameraRendering();
        }

        private void CleanUp()
        {
            if (RenderTexture != default)
            {
                Destroy(RenderTexture);
                Camera.targetTexture = null;
                RenderTexture = null;
            }
        }

        private void SetUpCameraRendering()
        {
            // Portrait swaps the axes: on a screen 1080 pixels high, portrait gives 1080x1920 and
            // landscape gives 1920x1080.
            var width = IsPortrait ? Resolution.y : Resolution.x;
            var height = IsPortrait ? Resolution.x : Resolution.y;
            RenderTexture = new RenderTexture(width, height, depth: 32)
            {
                antiAliasing = RenderingModel.QualityAa
            };
            Camera.targetTexture = RenderTexture;
            // Renders once right away, so listeners receive a texture that already holds a frame.
            Camera.Render();

            OnRenderTextureChanged.Invoke(RenderTexture);
        }
    }
}
