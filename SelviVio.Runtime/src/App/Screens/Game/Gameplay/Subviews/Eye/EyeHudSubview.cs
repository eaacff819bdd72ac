/*
 * Keeps the eye middle panel's active state in step with the camera mode: while this HUD is
 * enabled it listens for camera mode changes and activates the panel exactly when the cameras
 * module reports eye mode.
 */
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.App.Screens.Game.Gameplay.Subviews.Eye
{
  public class EyeHudSubview : BaseHudSubview
  {
    #region Unity Events
    protected override void OnEnable()
    {
      base.OnEnable();

      CamerasModule.OnCurrentModeChanged += CameraModeChangedHandler;
    }

    protected override void OnDisable()
    {
      base.OnDisable();

      // Mirrors the subscription in OnEnable, so a disabled HUD stops toggling the panel and the
      // module's event no longer references it.
      CamerasModule.OnCurrentModeChanged -= CameraModeChangedHandler;
    }

    //----------------------------------------------------------------------------------------------
    private void CameraModeChangedHandler()
    {
      GameObjectUtil.EnsureState(_eyeMiddleSubview.gameObject, CamerasModule.IsEyeMode);
    }
    #endregion

    [SerializeField]
    private EyeMiddleSubview _eyeMiddleSubview;
  }
}
