/*
 * Heads-up panel listing the participants of the current call or zone, with exit and refresh
 * buttons. Each enable subscribes to CommunicationModel and rebuilds the list, and a
 * channels-state event rebuilds it again. User-added and user-removed events patch single rows,
 * while active-speaker events only refresh one row's indicator. Rows come from a prefab pool under
 * the scroll content: _items holds them for bulk release, _itemByUserId finds a row by user id,
 * and the two are updated together.
 */
using System.Collections.Generic;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.Core.Models.Communication;
using SelviVio.Runtime.Core.Models.Communication.VO;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;

namespace SelviVio.Runtime.Activities.Modules.Communication.Subviews.Panel
{
	public class PanelHudSubview : BaseHudSubview
	{
		[SerializeField] private Button _buttonExit;
		[SerializeField] private Button _buttonRefresh;
		[SerializeField] private PanelUserItem _itemPrefab;
		[SerializeField] private ScrollRect _scrollRect;

		private readonly Dictionary<int, PanelUserItem> _itemByUserId = new Dictionary<int, PanelUserItem>();
		private readonly List<PanelUserItem> _items = new List<PanelUserItem>();

		/// <summary>
		/// Read from CommunicationModel on each access, so every check sees the current state.
		/// </summary>
		private static CallZoneState CallZoneState => CommunicationModel.CallZoneState;


		#region UNITY EVENTS

		protected override void OnEnable()
		{
			base.OnEnable();

			AddHandlers();
			UpdateView();
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			RemoveHandlers();
		}

		#endregion

		protected override void ProcessKeysInput()
		{
			// Escape asks to leave only while in a call, and this override does not call the base
			// input handling.
			if (CallZoneState.IsInCall && Input.GetKeyDown(KeyCode.Escape))
				HandleExitCall();
		}

		private static void HandleExitCall()
		{
			string text = CallZoneState.Mode == Core.Models.Communication.Enumerations.CommunicationMode.Video ? "act.cmu.ExitVideoConfirm" : "act.cmu.ExitVoiceConfirm";
			// DispatchWantLeaveCall is handed to the confirm popup as its callback.
			Confirm.Show(text, Activities.Modules.Communication.Models.Call.CallModel.DispatchWantLeaveCall);
		}


		#region DATA HANDLERS

		private static bool IsCurrentState(Core.Models.Communication.Enumerations.CommunicationKind kind)
		{
			// Events for a kind other than the active one are ignored, and nothing matches while
			// the state is inactive.
			return CallZoneState.IsActive && CallZoneState.Kind == kind;
		}

		#endregion

		#region HANDLERS

		private void AddHandlers()
		{
			_buttonExit.onClick.AddListener(HandleExitCall);
			_buttonRefresh.onClick.AddListener(CommunicationModel.RefreshCallAndZone);

			CommunicationModel.OnChannelsState += UpdateView;
			CommunicationModel.OnActiveSpeakerState += ActiveSpeakerHandler;
			CommunicationModel.OnOtherUserAdded += OtherAddedHandler;
			CommunicationModel.OnOtherUserRemoved += OtherRemovedHandler;
		}

		private void RemoveHandlers()
		{
			_buttonExit.onClick.RemoveListener(HandleExitCall);
			_buttonRefresh.onClick.RemoveListener(CommunicationModel.RefreshCallAndZone);

			CommunicationModel.OnChannelsState -= UpdateView;
			CommunicationModel.OnActiveSpeakerState -= ActiveSpeakerHandler;
			CommunicationModel.OnOtherUserAdded -= OtherAddedHandler;
			CommunicationModel.OnOtherUserRemoved -= OtherRemovedHandler;
		}

		private void ActiveSpeakerHandler(int userId)
		{
			if (_itemByUserId.TryGetValue(userId, out var item))
				item.UpdateIndicator();
		}

		private void OtherAddedHandler(Core.Models.Communication.Enumerations.CommunicationKind kind, int userId)
		{
			// Users who already have a row are skipped, so a repeated add event does not create a
			// second row.
			if (IsCurrentState(kind) && !_itemByUserId.ContainsKey(userId))
				AddItem(userId);
		}

		private void OtherRemovedHandler(Core.Models.Communication.Enumerations.CommunicationKind kind, int userId)
		{
			if (IsCurrentState(kind) && _itemByUserId.TryGetValue(userId, out var item))
				RemoveItem(userId, item);
		}

		#endregion

		#region VIEW

		private void UpdateView()
		{
			UpdateButtonsStates();
			RecreateItems();
		}

		private void UpdateButtonsStates()
		{
			// The exit button needs an actual call, while the refresh button only needs an active
			// state.
			_buttonExit.gameObject.SetActive(CallZoneState.IsInCall);
			_buttonRefresh.gameObject.SetActive(CallZoneState.IsActive);
		}

		#endregion

		#region ITEMS

		private void RecreateItems()
		{
			ReleaseItems();
			CreateItems();
		}

		private void ReleaseItems()
		{
			PoolPrefabs.ReleaseAndClear(_items, _itemPrefab, _scrollRect.content);
			_itemByUserId.Clear();
		}

		private void CreateItems()
		{
			// When the state is inactive the list stays empty. Otherwise the current user's row
			// comes first, followed by the other users for the active kind and mode.
			if (CallZoneState.IsActive)
			{
				AddItem(UsersModel.CurrentUserId);
				AddOtherUsersItems();
			}
		}

		private void AddOtherUsersItems()
		{
			foreach (int userId in CommunicationModel.GetOtherUsers(CallZoneState.Kind, CallZoneState.Mode))
				AddItem(userId);
		}

		private void AddItem(int userId)
		{
			PanelUserItem item = PoolPrefabs.Get(_itemPrefab, _scrollRect.content, true);
			item.Set(userId);

			_itemByUserId[userId] = item;
			_items.Add(item);
		}

		private void RemoveItem(int userId, PanelUserItem item)
		{
			// The row goes back to the pool and leaves both collections, so a later add for this
			// user creates a new row.
			PoolPrefabs.Release(item, _itemPrefab, _scrollRect.content);

			_itemByUserId.Remove(userId);
			_items.Remove(item);
		}

		#endregion
	}
}
