/*
 * URP pass that renders into its own offscreen targets: a depth-only target in Depth mode,
 * otherwise a color target sharing that depth attachment. Execute loads the camera's view and GPU
 * projection matrices onto the command buffer, then hands the buffer, camera and mode to OnExecute
 * subscribers, which issue the draws. The render handles are allocated in the constructor and
 * released only by Dispose.
 */
using System;
using UnityEngine;
using UnityEngine.Experimental.Rendering;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using PrinoNo.RenderingLib.Runtime.Model.Passes;
using PrinoNo.RenderingLib.Runtime.Modules.Culling.Model.Enumerations;

namespace PrinoNo.RenderingLib.Runtime.Modules.Culling.Model.Passes
{
    public class CullingPass : BaseRenderPass
    {
        /// <summary>
        /// Starts with an empty handler so Invoke works with no subscribers.
        /// </summary>
        public event Action<CommandBuffer, Camera, CullingPassMode> OnExecute = (_, _, _) => { };

        private readonly CullingPassMode _mode;
        private readonly RTHandle _rtTargetColor;
        private readonly RTHandle _rtTargetDepth;

        /// <summary>
        /// Has a handle to read only in the color-target modes; Depth mode allocates none.
        /// </summary>
        public RenderTexture RenderTexture => _rtTargetColor.rt;
        
        public CullingPass(RenderPassEvent evt, Vector2Int renderSize, CullingPassMode mode) : base(evt, mode.ToString())
        {
            int width = renderSize.x;
            int height = renderSize.y;
            
            bool isDepth = mode == CullingPassMode.Depth;
            // Depth mode clears only depth; the other modes clear color and depth.
            ClearFlag clearFlag = isDepth ? ClearFlag.Depth : ClearFlag.Color | ClearFlag.Depth;
            // Color mode clears to transparent, the other color-target modes to black.
            Color clearColorValue = mode == CullingPassMode.Color ? Color.clear : Color.black;
            
            _mode = mode;
            // Allocated in every mode: it is the target in Depth mode and the depth attachment
            // otherwise.
            _rtTargetDepth = RTHandles.Alloc(width, height, 1, DepthBits.Depth32, GraphicsFormat.None);
            
            ConfigureClear(clearFlag, clearColorValue);
            ConfigureColorStoreAction(RenderBufferStoreAction.Store);
            ConfigureDepthStoreAction(RenderBufferStoreAction.DontCare);
            // Passed by ref so the helper can assign the readonly field, which is allowed only
            // during construction.
            ConfigureTargets(ref _rtTargetColor, width, height);
        }

        public void Dispose()
        {
            _rtTargetColor?.Release();
            _rtTargetDepth?.Release();
        }

        protected override void Execute(CommandBuffer cmd, ref RenderingData renderingData)
        {
            CameraData cameraData = renderingData.cameraData;
            Matrix4x4 viewMatrix = cameraData.GetViewMatrix();
            Matrix4x4 projectionMatrix = cameraData.GetGPUProjectionMatrix();
            RenderingUtils.SetViewAndProjectionMatrices(cmd, viewMatrix, projectionMatrix, false);

            OnExecute.Invoke(cmd, cameraData.camera, _mode);
        }

        private void ConfigureTargets(ref RTHandle rtTargetColor, int width, int height)
        {
            if (_mode == CullingPassMode.Depth)
            {
                ConfigureTarget(_rtTargetDepth);
                
                return;
            }

            rtTargetColor = RTHandles.Alloc(
                width, height, depthBufferBits: DepthBits.None, colorFormat: GraphicsFormat.R8G8B8A8_UNorm);

            ConfigureTarget(rtTargetColor, _rtTargetDepth);
        }
    }
}
