/*
 * HUD part of the sanctions activity. It has a complaints button and popups for filing a complaint
 * and for notifying the current user about their own sanctions. The button appears whenever a
 * complaint is handled and shows NumComplaints minus the count stored at its last press. Pressing
 * it hides it, stores the current count as the new baseline and asks the admin module to show the
 * admin screen.
 */
using SelviVio.Runtime.Activities.Modules.Sanctions.Model;
using SelviVio.Runtime.App.Modules.Admin;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.VO;
using SelviVio.Runtime.Core.Subviews;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Activities.Modules.Sanctions.Subviews
{
    public class SanctionsHudSubview : BaseHudSubview
    {
        [SerializeField] private Button _buttonComplaints;
        [SerializeField] private TMP_Text _textNumComplaints;
        [SerializeField] private UserComplaintSubview _userComplaintSubview;
        [SerializeField] private UserNotificationSubview _userNotificationSubview;

        /// <summary>
        /// This is the baseline for the counter. It starts at 0, so before the first press the
        /// counter shows the full NumComplaints.
        /// </summary>
        private int _lastNumComplaints;

        protected override void OnEnable()
        {
            base.OnEnable();

            _userComplaintSubview.Hide();
            _userNotificationSubview.Hide();

            _buttonComplaints.onClick.AddListener(ComplaintsHandler);
            _buttonComplaints.gameObject.SetActive(false);

            UsersModel.OnSanctionsChanged += SanctionsChangedHandler;
            SanctionsModel.OnComplaintHandled += ComplaintHandledHandler;
            SanctionsModel.OnWantComplaint += _userComplaintSubview.Show;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            _buttonComplaints.onClick.RemoveListener(ComplaintsHandler);

            UsersModel.OnSanctionsChanged -= SanctionsChangedHandler;
            SanctionsModel.OnComplaintHandled -= ComplaintHandledHandler;
            SanctionsModel.OnWantComplaint -= _userComplaintSubview.Show;
        }

        private void ComplaintHandledHandler(int _)
        {
            // Example: NumComplaints 7 with a baseline of 4 shows "3".
            _textNumComplaints.text = (SanctionsModel.NumComplaints - _lastNumComplaints).ToString();
            _buttonComplaints.gameObject.EnsureState(true);
        }

        private void ComplaintsHandler()
        {
            _buttonComplaints.gameObject.SetActive(false);
            _lastNumComplaints = SanctionsModel.NumComplaints;
            AdminModule.DispatchWantShowAdmin();
        }

        private void SanctionsChangedHandler(int userId, SanctionsInfo info)
        {
            // A sanction change for another user, or one with NotifyUser off, shows nothing here.
            if (userId == UsersModel.CurrentUserId && info.NotifyUser)
            {
                _userNotificationSubview.Show(info);
            }
        }
    }
}
