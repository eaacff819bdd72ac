/*
 * When its conditions are met, anchors the camera to a reference transform with a bounded offset,
 * switches the camera to Eye mode and registers an Eye blocker on character spinning.
 */
using SelviVio.Runtime.Libs.InputLib.Modules.Input;
using SelviVio.Runtime.Libs.InputLib.Modules.Input.Model.Enumerations;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.CoreLib.Runtime.Components.ConditionsHandlers;

namespace SelviVio.Runtime.App.Systems.Gameplay.Components
{
    public sealed class Eye : BaseConditionsHandler
    {
        [SerializeField] private Transform _transformCameraReference;
        /// <summary>
        /// The default offset limit is (5, 2): five units along x and two along y.
        /// </summary>
        [SerializeField] private Vector2 _maxEyeOffset = (Vector2.right * 5) + (Vector2.up * 2);

        protected override void HandleConditionsRespected()
        {
            CamerasModule.ChangeExtraAnchor(_transformCameraReference, _maxEyeOffset);
            CamerasModule.ChangeCurrentMode(CameraMode.Eye);
            InputModule.RegisterSpinCharacterBlocker(SpinCharacterBlocker.Eye);
        }

    }
}
