/*
 * A per-user button that offers to invite another user to a voice or video call, or to join them
 * in one, and shows a tip label only when that offer fits both sides' state. It compares the local
 * call-zone state from CommunicationModel with the other user's state from UsersModel. It
 * recomputes whenever channel state changes or that user's communication data changes. Handlers
 * are added in OnEnable and removed in OnDisable, so the view follows state only while the item is
 * enabled. A click dispatches a call request for the configured mode and user.
 */
using SelviVio.Runtime.Activities.Modules.Communication.Models.Call;
using SelviVio.Runtime.Core.Components.Items;
using SelviVio.Runtime.Core.Models.Communication;
using SelviVio.Runtime.Core.Models.Communication.Enumerations;
using SelviVio.Runtime.Core.Models.Communication.VO;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Communication.Components.Items
{
    public class CallButtonItem : BaseUserButtonItem
    {
        /// <summary>
        /// This is the tip view. Start moves it from under this item to become the item's sibling,
        /// so disabling this item does not disable it, and OnDisable has to hide it itself.
        /// </summary>
        [SerializeField]
        private GameObject _gameObjectView;

        [SerializeField]
        private CommunicationMode _mode;

        [SerializeField]
        private BaseTextLocalizer _textTip;

        protected override void OnEnable()
        {
            base.OnEnable();

            AddHandlers();
            // The view refreshes right away because state may have changed while the handlers were
            // removed.
            UpdateView();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            RemoveHandlers();
            HideView();
        }

        protected override void HandleClick()
        {
            base.HandleClick();

            CallModel.DispatchWantCall(_mode, UserId);
        }

        private void Start()
        {
            _gameObjectView.transform.SetParent(transform.parent);
        }

        private void AddHandlers()
        {
            CommunicationModel.OnChannelsState += UpdateView;
            UsersModel.DataEvents.AddHandler<CommunicationData>(CommunicationDataHandler);
        }

        private void RemoveHandlers()
        {
            CommunicationModel.OnChannelsState -= UpdateView;
            UsersModel.DataEvents.RemoveHandler<CommunicationData>(CommunicationDataHandler);
        }

        private void UpdateView()
        {
            CallZoneState callStateSelf = CommunicationModel.CallZoneState;
            // The other user's mode is stored as a raw value, so it is cast back to CallZoneMode
            // before a state is built from it.
            CallZoneMode callModeOther = (CallZoneMode)UsersModel.GetCommunication(UserId).CallZoneModeValue;
            CallZoneState callStateOther = new CallZoneState(callModeOther);

            bool isSelfInVideoCall = callStateSelf.CallZoneMode == CallZoneMode.VideoCall;
            bool isSelfInVoiceCall = callStateSelf.CallZoneMode == CallZoneMode.VoiceCall;

            bool isOtherInVideoCall = callStateOther.CallZoneMode == CallZoneMode.VideoCall;
            bool isOtherInVoiceCall = callStateOther.CallZoneMode == CallZoneMode.VoiceCall;

            string tip = SetTip();

            _textTip.ChangeId(tip);
            // An empty id both clears the localizer and hides the view, so every "no offer" case
            // below returns string.Empty.
            _gameObjectView.SetActive(tip.Length > 0);

            string SetTip()
            {
                // No offer is made while either side is in a zone, or while both sides are already
                // in calls.
                if (callStateSelf.IsInZone || callStateOther.IsInZone)
                {
                    return string.Empty;
                }

                if (callStateSelf.IsInCall && callStateOther.IsInCall)
                {
                    return string.Empty;
                }

                // The order of cases matters because the mismatched-call cases are tested before
                // the join case. For example, mode Voice with self in no call and the other user
                // in a voice call gives act.cmu.JoinVoiceCall. The same with the other user in a
                // video call gives no tip.
                switch (_mode)
                {
                    case CommunicationMode.Voice when isOtherInVideoCall:
                        return string.Empty;
                    case CommunicationMode.Voice when isSelfInVideoCall:
                        return string.Empty;
                    case CommunicationMode.Voice when isOtherInVoiceCall:
                        return "act.cmu.JoinVoiceCall";
                    case CommunicationMode.Voice:
                        return "act.cmu.InviteVoiceCall";
                    case CommunicationMode.Video when isOtherInVoiceCall:
                        return string.Empty;
                    case CommunicationMode.Video when isSelfInVoiceCall:
                        return string.Empty;
                    case CommunicationMode.Video when isOtherInVideoCall:
                        return "act.cmu.JoinVideoCall";
                    case CommunicationMode.Video:
                        return "act.cmu.InviteVideoCall";
                    default:
                        return string.Empty;
                }
            }
        }

        private void HideView()
        {
            _gameObjectView.SetActive(false);
        }

        private void CommunicationDataHandler(CommunicationData data)
        {
            // Events arrive for every user, so only events about this item's user trigger a
            // refresh.
            if (data.UserId == UserId)
            {
                UpdateView();
            }
        }
    }
}
