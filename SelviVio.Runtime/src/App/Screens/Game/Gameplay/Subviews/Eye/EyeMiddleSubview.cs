/*
 * On disable, resets input angles, removes the eye spin blocker and returns the camera to its
 * default mode; this also runs when EyeHudSubview deactivates the panel after eye mode ends.
 */
using SelviVio.Runtime.Core.Subviews;
using SelviVio.Runtime.Libs.InputLib.Modules.Input;
using SelviVio.Runtime.Libs.InputLib.Modules.Input.Model.Enumerations;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;

namespace SelviVio.Runtime.App.Screens.Game.Gameplay.Subviews.Eye
{
  public class EyeMiddleSubview : BaseMiddleSubview
  {
    #region Unity Events
    protected override void OnDisable()
    {
      base.OnDisable();

      InputModule.ResetAngles();
      InputModule.UnregisterSpinCharacterBlocker(SpinCharacterBlocker.Eye);

      CamerasModule.ChangeCurrentModeToDefault();
    }
    #endregion
  }
}
