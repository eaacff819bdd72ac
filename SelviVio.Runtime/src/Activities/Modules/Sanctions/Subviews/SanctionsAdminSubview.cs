/*
 * Admin panel that lists either users who filed complaints or users who carry sanctions; two
 * buttons rebuild the list from the matching id set in SanctionsModel. Clicking a row opens the
 * per-user sanctions popup. Model events for changed sanctions and for handled complaints both go
 * to UpdateViewFor. It refreshes the row and, when the popup is showing that same user, the popup
 * too. The handlers are attached only while the component is enabled.
 */
using SelviVio.Runtime.Activities.Modules.Sanctions.Components;
using SelviVio.Runtime.Activities.Modules.Sanctions.Model;
using SelviVio.Runtime.App.Screens.Game.Admin.Subviews;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.VO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.Activities.Modules.Sanctions.Subviews
{
    public class SanctionsAdminSubview : BaseUsersSubview<SanctionsUserItem>
    {
        [SerializeField] private Button _buttonComplaintsUsers;
        [SerializeField] private Button _buttonSanctionsUsers;
        [SerializeField] private UserSanctionsSubview _userSanctionsSubview;

        protected override void OnEnable()
        {
            base.OnEnable();
            AddHandlers();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            RemoveHandlers();
        }

        protected override void HandleItemClicked(int userId) => _userSanctionsSubview.Show(userId);

        protected override void UpdateViewFor(int userId)
        {
            base.UpdateViewFor(userId);
            // Both checks are needed, because a matching UserId alone would also refresh a popup
            // that is hidden.
            if (userId == _userSanctionsSubview.UserId && _userSanctionsSubview.gameObject.activeSelf)
            {
                _userSanctionsSubview.UpdateView();
            }
        }

        private void AddHandlers()
        {
            _buttonComplaintsUsers.onClick.AddListener(ComplaintsUsersHandler);
            _buttonSanctionsUsers.onClick.AddListener(SanctionsUsersHandler);
            UsersModel.OnSanctionsChanged += SanctionsChangedHandler;
            SanctionsModel.OnComplaintHandled += UpdateViewFor;
        }

        private void RemoveHandlers()
        {
            _buttonComplaintsUsers.onClick.RemoveListener(ComplaintsUsersHandler);
            _buttonSanctionsUsers.onClick.RemoveListener(SanctionsUsersHandler);
            UsersModel.OnSanctionsChanged -= SanctionsChangedHandler;
            SanctionsModel.OnComplaintHandled -= UpdateViewFor;
        }

        private void ComplaintsUsersHandler() => RecreateItems(SanctionsModel.ComplaintsUserIds);

        private void SanctionsUsersHandler() => RecreateItems(SanctionsModel.SanctionsUserIds);

        /// <summary>
        /// The SanctionsInfo argument is discarded, and only the user id reaches UpdateViewFor.
        /// </summary>
        private void SanctionsChangedHandler(int userId, SanctionsInfo _) => UpdateViewFor(userId);

        private void RecreateItems(IEnumerable<int> userIds)
        {
            // Search is reset and the old rows are released before one row is added per id. An
            // empty id set leaves the list empty.
            _searchSubview.ResetSearch();
            ReleaseItems();
            foreach (var userId in userIds)
            {
                AddItem(userId);
            }
        }
    }
}
