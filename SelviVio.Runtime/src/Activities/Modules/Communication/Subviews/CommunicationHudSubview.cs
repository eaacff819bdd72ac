/*
 * Opens the call request, call waiting and broadcast control subviews when the static call and
 * communication model events fire. It subscribes in OnEnable and unsubscribes in OnDisable with
 * the same method groups, so while this HUD is disabled no event reaches its subviews.
 */
using SelviVio.Runtime.Activities.Modules.Communication.Models.Call;
using SelviVio.Runtime.Core.Models.Communication;

namespace SelviVio.Runtime.Activities.Modules.Communication.Subviews
{
    public class CommunicationHudSubview : SelviVio.Runtime.Core.Subviews.BaseHudSubview
    {
        [UnityEngine.SerializeField]
        private SelviVio.Runtime.Activities.Modules.Communication.Subviews.Broadcast.BroadcastTopSubview _broadcastTopSubview;

        [UnityEngine.SerializeField]
        private SelviVio.Runtime.Activities.Modules.Communication.Subviews.Call.CallRequestSubview _callRequestSubview;

        [UnityEngine.SerializeField]
        private SelviVio.Runtime.Activities.Modules.Communication.Subviews.Call.CallWaitingSubview _callWaitingSubview;

        protected override void OnEnable()
        {
            base.OnEnable();
            CallModel.OnCallRequest += _callRequestSubview.Show;
            CallModel.OnWantCall += _callWaitingSubview.Show;
            CommunicationModel.OnStartBroadcastControl += _broadcastTopSubview.Show;
            CommunicationModel.OnStopBroadcastControl += _broadcastTopSubview.Hide;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Removal works because delegates built from the same instance method on the same
            // target compare equal, so each -= cancels the matching += from OnEnable.
            CallModel.OnCallRequest -= _callRequestSubview.Show;
            CallModel.OnWantCall -= _callWaitingSubview.Show;
            CommunicationModel.OnStartBroadcastControl -= _broadcastTopSubview.Show;
            CommunicationModel.OnStopBroadcastControl -= _broadcastTopSubview.Hide;
        }
    }
}
