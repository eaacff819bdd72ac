/*
 * Opens the selfie middle subview when the camera switches into selfie mode, listening for camera
 * mode changes only while this HUD is enabled.
 */
using SelviVio.Runtime.App.Modules.Character;
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;

namespace SelviVio.Runtime.App.Screens.Game.Gameplay.Subviews.Selfie
{
    public class SelfieHudSubview : BaseHudSubview
    {
        [SerializeField] private SelfieMiddleSubview _selfieMiddleSubview;

        protected override void OnEnable()
        {
            base.OnEnable();
            CamerasModule.OnCurrentModeChanged += CameraModeChangedHandler;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            CamerasModule.OnCurrentModeChanged -= CameraModeChangedHandler;
        }

        private void CameraModeChangedHandler()
        {
            // Because of the activeSelf check, a repeated selfie-mode notification while the
            // subview is already open does not activate the character's selfie again; leaving
            // selfie mode is not handled here.
            if (CamerasModule.IsSelfieMode && _selfieMiddleSubview.gameObject.activeSelf == false)
            {
                CharacterModule.ActivateSelfie();
                _selfieMiddleSubview.gameObject.SetActive(true);
            }
        }
    }
}
