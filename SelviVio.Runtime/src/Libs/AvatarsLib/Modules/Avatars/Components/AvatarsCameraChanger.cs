/*
 * Points the main camera at a body-part anchor that follows the module's avatars camera mode. On
 * enable it registers the transform for the current mode. On each mode change it removes the
 * previous anchor and registers the new one. On disable it removes whatever is registered.
 * _lastAnchor carries the registered transform between these calls, so removal targets the
 * transform that was added even after the mode has moved on.
 */
using SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.Enumerations;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.Enumerations;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Components
{
    public class AvatarsCameraChanger : MonoBehaviour
    {
        [SerializeField]
        private Transform _transformDefault;
        
        [SerializeField]
        private Transform _transformFace;
        
        [SerializeField]
        private Transform _transformHead;
        
        [SerializeField]
        private Transform _transformNails;
        
        [SerializeField]
        private Transform _transformShoes;
        
        private Transform _lastAnchor;
        
        private void OnEnable()
        {
            AvatarsModule.OnAvatarsCameraModeChanged += AvatarsCameraModeHandler;
            AddAnchor();
        }
        
        private void OnDisable()
        {
            AvatarsModule.OnAvatarsCameraModeChanged -= AvatarsCameraModeHandler;
            RemoveLastAnchor();
        }

        private void AvatarsCameraModeHandler()
        {
            // Removing before adding matters when two modes share one transform: adding first and
            // removing afterwards would take off the anchor that was just added.
            RemoveLastAnchor();
            AddAnchor();
        }

        private void AddAnchor()
        {
            // Any mode without its own case uses _transformDefault; an unassigned field yields
            // null, which is passed on here and later skipped by RemoveLastAnchor.
            _lastAnchor = AvatarsModule.AvatarsCameraMode switch
            {
                AvatarsCameraMode.Head => _transformHead,
                AvatarsCameraMode.Nails => _transformNails,
                AvatarsCameraMode.Face => _transformFace,
                AvatarsCameraMode.Shoes => _transformShoes,
                _ => _transformDefault
            };
            
            CamerasModule.AddCameraAnchor(CameraKind.Main, _lastAnchor);
        }
        
        private void RemoveLastAnchor()
        {
            if (_lastAnchor == null)
            {
                return;
            }
            
            CamerasModule.RemoveCameraAnchor(CameraKind.Main, _lastAnchor);
            _lastAnchor = null;
        }
    }
}
