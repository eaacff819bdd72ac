/*
 * Applies the serialized per-layer cull distances and the spherical flag to the attached camera
 * once, in Awake.
 */
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Common;

namespace PrinoNo.RenderingLib.Runtime.Modules.Culling.Components
{
    [RequireComponent(typeof(Camera))]
    public class PerLayerCullingHelper : AutoSetOnValidateMonoBehaviour
    {
        [SerializeField, AutoSet]
        private Camera _camera;
        [SerializeField]
        private bool _useLayerCullSpherical;
        
        /// <summary>
        /// One distance per Unity layer; Unity treats 0 as using the camera's far clip plane.
        /// </summary>
        [SerializeField, HideInInspector]
        public float[] _layerCullDistances = new float[32];

        private void Awake()
        {
            _camera.layerCullSpherical = _useLayerCullSpherical;
            _camera.layerCullDistances = _layerCullDistances;
        }
    }
}
