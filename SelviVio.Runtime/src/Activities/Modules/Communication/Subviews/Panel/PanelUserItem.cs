/*
 * One participant row showing a user's name, info and initials, an active-speaker indicator and
 * any video items bound to the same user. Set(userId) rebinds the row, so the same instance can be
 * reused for another user. The badge is drawn from UsersModel when it is already present, and
 * otherwise requested from BadgesService. Badge data and sanction events that arrive while the row
 * is enabled redraw it once its user's badge is present.
 */
using SelviVio.Runtime.App.Services.Badges;
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Models.Communication;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Interfaces;
using SelviVio.Runtime.Core.Services.Loading.Components;
using SelviVio.Runtime.Activities.Modules.Communication.Components.Items;
using System;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Models.Users.VO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.Activities.Modules.Communication.Subviews.Panel
{
	public class PanelUserItem : MonoBehaviour, IUserIdProvider
	{
		[SerializeField] private Button _button;
		[SerializeField] private GameObject _gameObjectIndicator;
		[SerializeField] private BaseLoadingHelper[] _loadingHelpers;
		[SerializeField] private TMP_Text _textInfo;
		[SerializeField] private TMP_Text _textName;
		[SerializeField] private TMP_Text _textNameInitials;
		[SerializeField] private UserVideoItem[] _userVideoItems = Array.Empty<UserVideoItem>();

		private int _userId;

		int IUserIdProvider.UserId => _userId;


		#region API

		public void Set(int userId)
		{
			_userId = userId;

			SetVideoItems();
			ProcessBadge();
			UpdateIndicator();
		}

		public void UpdateIndicator()
		{
			bool state = CommunicationModel.IsActiveSpeaker(_userId);
			_gameObjectIndicator.SetActive(state);
		}

		#endregion

		#region UNITY EVENTS

		private void Awake()
		{
			// The button is optional, and its listener is added once in Awake because it reads the
			// bound user only at click time.
			if (_button != null)
				_button.onClick.AddListener(ButtonHandler);
		}

		private void OnEnable()
		{
			UsersModel.DataEvents.AddHandler<BadgeData>(BadgeDataHandler);
			UsersModel.OnSanctionsChanged += SanctionsChangedHandler;
		}

		private void OnDisable()
		{
			UsersModel.DataEvents.RemoveHandler<BadgeData>(BadgeDataHandler);
			UsersModel.OnSanctionsChanged -= SanctionsChangedHandler;
		}

		#endregion

		private void SetVideoItems()
		{
			foreach (UserVideoItem videoItem in _userVideoItems)
				videoItem.SetUserId(_userId);
		}

		#region BADGE

		private void ProcessBadge()
		{
			// The texts are reset first, so a reused row does not show the previous user's badge
			// while a request is pending.
			BadgeUtil.Reset(_textName, _textInfo);
			BadgeUtil.Reset(_textNameInitials, null, _loadingHelpers);

			if (UsersModel.ContainsBadge(_userId))
				UpdateBadgeView();
			else
				BadgesService.RequestBadge(_userId);
		}

		private void UpdateBadgeView()
		{
			// The initials get the loading helpers, and the name and info are set without them.
			BadgeUtil.Set(_userId, _textNameInitials, null, true, _loadingHelpers);
			BadgeUtil.Set(_userId, _textName, _textInfo, false);
		}

		#endregion

		#region HANDLERS

		private void ButtonHandler()
		{
			UsersModel.HandleWantInteractWith(_userId);
		}

		private void BadgeDataHandler(BadgeData data)
		{
			EnsureBadgeView(data.UserId);
		}

		private void SanctionsChangedHandler(int userId, SanctionsInfo _)
		{
			EnsureBadgeView(userId);
		}

		private void EnsureBadgeView(int userId)
		{
			// Events for other users, or events arriving before this user's badge is stored, are
			// ignored.
			if (userId == _userId && UsersModel.ContainsBadge(_userId))
				UpdateBadgeView();
		}

		#endregion
	}
}
