/*
 * Attaches this object's own Transform to the avatar, through the inherited visualizer, every time
 * the component is enabled, using the anchor mode chosen in the inspector.
 */
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Enumerations;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Attributes;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Components
{
    public class AnchorToAvatar : AvatarVisualizerConsumer
    {
        [SerializeField]
        private AvatarAnchorMode _anchorMode;
        
        [AutoSet]
        [SerializeField, HideInInspector]
        private Transform _transform;
        
        private void OnEnable()
        {
            AvatarVisualizer.AnchorToAvatar(_transform, _anchorMode);
        }
    }
}
