/*
 * Popup that lets the current user file a complaint about another user. Show(userId) remembers the
 * target, fills the badge, rebuilds the reason toggles and clears the note, then opens the popup.
 * Send packs the target's badge, the trimmed note and the mask from the toggles into a
 * ComplaintVolatileData. It sends this as a hidden public chat message, confirms with a message
 * popup and closes. Button listeners are added in OnEnable and removed in OnDisable, so they are
 * attached only while the popup is active.
 */
using System.Collections.Generic;
using SelviVio.Runtime.Activities.Modules.Sanctions.Model;
using SelviVio.Runtime.Activities.Modules.Sanctions.Model.Data;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Services.Loading.Components;
using SelviVio.Runtime.Core.Services.PhotonChat;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Activities.Modules.Sanctions.Subviews
{
    public class UserComplaintSubview : BaseSanctionsPopupSubview
    {
        [SerializeField]
        Button _buttonCancel;

        [SerializeField]
        Button _buttonSend;

        [SerializeField]
        Transform _container;

        [SerializeField]
        TMP_InputField _inputFieldNote;

        [SerializeField]
        LoadingHelperUI _loadingHelper;

        [SerializeField]
        Toggle _reasonPrefab;

        [SerializeField]
        TMP_Text _textInfo;

        [SerializeField]
        TMP_Text _textName;

        /// <summary>
        /// Target chosen by the last Show call. SendHandler reads it, so Show must run before Send
        /// can be pressed.
        /// </summary>
        int _userId;

        readonly List<Toggle> _reasonsItems = new List<Toggle>();

        public void Show(int userId)
        {
            _userId = userId;

            BadgeUtil.Set(userId, _textName, _textInfo, false, _loadingHelper);

            // The last argument is the start index passed to RecreateReasons and
            // CalculateReasonsMask. This popup uses 1, while the moderator view uses 0, and the
            // two calls must agree.
            RecreateReasons(_reasonsItems, _reasonPrefab, _container, 1);
            ResetNote();

            Show();
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Paired with the removal in OnDisable, so enabling the popup again does not stack
            // duplicate handlers.
            _buttonCancel.onClick.AddListener(Hide);
            _buttonSend.onClick.AddListener(SendHandler);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            _buttonCancel.onClick.RemoveListener(Hide);
            _buttonSend.onClick.RemoveListener(SendHandler);
        }

        void SendHandler()
        {
            var data = new ComplaintVolatileData
            {
                ActivityId = ActivityId,
                BadgeOther = UsersModel.GetBadge(_userId),
                Note = _inputFieldNote.text.Trim(),
                ReasonsMask = CalculateReasonsMask(_reasonsItems, 1)
            };

            // The complaint is only sent here. This popup does not change SanctionsModel itself.
            PhotonChatService.SendHiddenPublic(data);
            Message.Show("act.ComplaintSent", "cmn.Cool");
            Hide();
        }

        void ResetNote()
        {
            _inputFieldNote.text = string.Empty;
            // Runs after RecreateReasons, so the note field ends up last in its parent's child
            // order.
            _inputFieldNote.transform.SetAsLastSibling();
        }
    }
}
