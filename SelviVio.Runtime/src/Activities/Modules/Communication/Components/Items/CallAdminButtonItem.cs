/*
 * A button item that shows a confirmation popup for a bulk voice or video call action when
 * clicked, then hands the action to CallModel. Both serialized fields choose the popup text and
 * are also passed unchanged to the dispatch.
 */
using System;
using SelviVio.Runtime.Activities.Modules.Communication.Models.Call;
using SelviVio.Runtime.Activities.Modules.Communication.Models.Call.Enumerations;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.Core.Models.Communication.Enumerations;
using UnityEngine;
using PrinoNo.UILib.Runtime.Components.Items;

namespace SelviVio.Runtime.Activities.Modules.Communication.Components.Items
{
    public class CallAdminButtonItem : BaseButtonItem
    {
        [SerializeField]
        private CallAdminAction _adminAction;
        [SerializeField]
        private CommunicationMode _mode;

        protected override void HandleClick()
        {
            string tip;

            // Each case needs both the mode and the action to match. For example, Video with
            // LeaveAll gives act.cmu.AllVideoLeave, and any other pairing falls to the default
            // empty id.
            switch (_mode)
            {
                case CommunicationMode.Voice when _adminAction == CallAdminAction.JoinAll:
                    tip = "act.cmu.AllVoiceJoin";
                    break;
                case CommunicationMode.Voice when _adminAction == CallAdminAction.LeaveAll:
                    tip = "act.cmu.AllVoiceLeave";
                    break;
                case CommunicationMode.Video when _adminAction == CallAdminAction.JoinAll:
                    tip = "act.cmu.AllVideoJoin";
                    break;
                case CommunicationMode.Video when _adminAction == CallAdminAction.LeaveAll:
                    tip = "act.cmu.AllVideoLeave";
                    break;
                default:
                    tip = String.Empty;
                    break;
            }

            // The dispatch is handed to the popup as a callback instead of being called here.
            Confirm.Show(tip, DispatchWantAdminAction);
        }

        private void DispatchWantAdminAction()
        {
            CallModel.DispatchWantAdminAction(_mode, _adminAction);
        }
    }
}
