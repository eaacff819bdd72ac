/*
 * Preview component for material editing that shows its preview avatar with the colors in
 * _previewColors. It also serializes draft materials, material data, material objects to save, GUI
 * selection indices, and the last recorded CRC values and GameObject name.
 */
using System;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Data;
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.DataHolders;
using UnityEngine;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.EditorAvatars.Components.Creators
{
    public class MaterialObjectCreator : BaseWithPreview
    {
        protected override AvatarHolder PreviewAvatar => _previewAvatar;
        
        /// <summary>
        /// Overrides the empty default, so whatever _previewColors holds reaches
        /// AvatarPreview.ProcessPreview.
        /// </summary>
        protected override Color[] PreviewColors => _previewColors;
        
        public Material[] _draftMaterials = Array.Empty<Material>();

        public AvatarHolder _previewAvatar;
        
        public MeshesObject _previewMeshesObject;

        public bool _useDefaultHsvRange = true;

        [HideInInspector] public int _guiSelectedMaterial;
        
        [HideInInspector] public int _guiSelectedMaterialColor;

        [HideInInspector] public int[] _lastMaterialsCrc = Array.Empty<int>();
        
        [HideInInspector] public string _lastGoName;

        [HideInInspector] public MaterialData[] _materialData = Array.Empty<MaterialData>();

        [HideInInspector] public MaterialObject[] _materialObjectsToSave = Array.Empty<MaterialObject>();
        
        [HideInInspector] public Color[] _previewColors = Array.Empty<Color>();
        
        /// <summary>
        /// Default HSV bounds: hue spans 0 to 1, saturation 0 to 0.8 and value 0.2 to 0.8.
        /// </summary>
        private static readonly Vector3 DefaultHsvMax = new(1, 0.8f, 0.8f);
        private static readonly Vector3 DefaultHsvMin = new(0, 0.0f, 0.2f);
    }
}
