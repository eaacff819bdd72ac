/*
 * Renders a user's video on a mesh renderer by giving the renderer its own pooled material,
 * pointing that material at the video texture and cropping the texture to the tile's proportions.
 * The material is taken on the first Set and returned on disable. ChangeSize must come before Set
 * for a new size to affect the crop.
 */
using SelviVio.Runtime.Core.Models.Communication.VO;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Activities.Modules.Communication.Components.Visualizers
{
    public class UserVideoVisualizer : BaseUserVideoVisualizer
    {
        [SerializeField]
        private Renderer _renderer;

        /// <summary>
        /// These are the width-to-height proportions used to crop the texture. ChangeSize
        /// overwrites them with the tile size.
        /// </summary>
        [SerializeField]
        private Vector2 _aspectRatio = Vector2.one;

        [SerializeField]
        private Vector2 _normalizedPositionName = new Vector2(0, -0.4f);

        [SerializeField]
        private Transform _transformName;
        [SerializeField]
        private Transform _transformRenderer;

        private Material _materialDraft;
        private Material _materialInstance;

        public override void Set(UserVideo data)
        {
            base.Set(data);

            EnsureMaterialInstance();
            UpdateMaterialInstance(data);
        }

        public void ChangeSize(Vector2 size)
        {
            _aspectRatio = size;

            _transformRenderer.localScale = new Vector3(size.x, size.y, 1);

            if (_transformName != null)
            {
                // For example, size (2, 1) with the default name position (0, -0.4) puts the name
                // at (0, -0.4) and crops the video to a 2:1 area.
                float posX = size.x * _normalizedPositionName.x;
                float posY = size.y * _normalizedPositionName.y;
                float posZ = _transformName.localPosition.z;

                _transformName.localPosition = new Vector3(posX, posY, posZ);
            }
        }

        private void OnDisable()
        {
            if (_materialInstance != null)
            {
                // The instance is released before the fields are cleared, because the release
                // needs both the instance and the material it came from. The renderer then gets
                // its original material back.
                PoolMaterials.Release(_materialInstance, _materialDraft);

                _renderer.sharedMaterial = _materialDraft;
                _materialDraft = null;
                _materialInstance.mainTexture = null;
                _materialInstance = null;
            }
        }

        private void EnsureMaterialInstance()
        {
            if (_materialInstance == null)
            {
                _materialDraft = _renderer.sharedMaterial;
                // This runs only while no instance is held, so repeated Set calls reuse one
                // material.
                _materialInstance = PoolMaterials.Get(_materialDraft);
                _renderer.sharedMaterial = _materialInstance;
            }
        }

        private void UpdateMaterialInstance(UserVideo data)
        {
            Vector4 scaleOffset = GetScaleOffset(data);

            _materialInstance.mainTexture = data.Texture;
            _materialInstance.mainTextureOffset = new Vector2(scaleOffset.z, scaleOffset.w);
            _materialInstance.mainTextureScale = new Vector2(scaleOffset.x, scaleOffset.y);
        }

        private Vector4 GetScaleOffset(UserVideo data)
        {
            Texture texture = data.Texture;
            Vector2 textureSize = texture != null ? new Vector2(texture.width, texture.height) : Vector2.one;

            // Scale comes back in x and y and the offset in z and w, which is how
            // UpdateMaterialInstance unpacks it. A missing texture counts as 1 by 1.
            return RectUtil.GetScaleOffset(_aspectRatio, textureSize, ScaleMode.ScaleAndCrop, data.FlipModes);
        }
    }
}
