/*
 * Shows a full loading popup while starting a connection, then after a fixed delay picks a random
 * spawn pose for the configured location, hides the popup, records that pose for navigation and
 * gameplay, and shows the game screens with occlusion culling activated. GoNext hides the popup
 * itself rather than letting it time out.
 */
using SelviVio.Runtime.App.Subviews.Popups;
using SelviVio.Runtime.App.Screens.Game.Popups;
using SelviVio.Runtime.App.Subviews.Popups.Loading;
using SelviVio.Runtime.App.Systems.Gameplay;
using SelviVio.Runtime.Core.Modules.Navigation;
using SelviVio.Runtime.Core.Modules.Navigation.Model.EnumAttributes;
using SelviVio.Runtime.Core.Systems.Communication;
using UnityEngine;
using PrinoNo.RenderingLib.Runtime.Modules.Culling;
using PrinoNo.EnumLib.Runtime.Model.Interfaces;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.App.Screens.Game.Connecting
{
  public class ConnectingScreen : BaseGameScreen, IWithEnumAttributes
  {
    #region Unity Events
    protected void OnEnable()
    {
      // With the default offset of 0, GoNext runs after 12 seconds while the popup is given 13, so
      // the popup is still up when GoNext hides it.
      var popupDuration = 12f + _delayOffset;
      var connectDuration = popupDuration + 1f;

      BasicPopups.Loading.Show("cmn.Connecting...", connectDuration, LoadingPopupSubview.Mode.Full);
      CommunicationSystem.Connect();

      CoroutinesUtil.CallAfter(popupDuration, this, GoNext);
    }
    #endregion

    //UNITY-----------------------------------------------------------------------------------------
    [SerializeField]
    [LocationEnum]
    private int _locationId = 1;
    [SerializeField]
    private float _delayOffset = 0f;

    //----------------------------------------------------------------------------------------------
    private void GoNext()
    {
      var spawnPose = NavigationModule.GetRandomPose(_locationId);

      BasicPopups.Loading.Hide();

      NavigationModule.TrackPositionOnce(spawnPose.position);
      GameplaySystem.SetStartPose(spawnPose);

      App.Apps.GameApp.ShowGameScreens();
      CullingModule.ActivateOcclusion();
    }
  }
}
