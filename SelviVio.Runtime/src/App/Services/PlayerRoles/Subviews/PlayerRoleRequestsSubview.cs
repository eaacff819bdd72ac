/*
 * Lists every observed player who holds a configured role, as pooled PlayerRoleRequestItem rows.
 * The list is rebuilt in full on enable, whenever an observed player is added or removed, and on
 * any PlayerRolesData event. The activator is switched on while at least one row exists. Handlers
 * are added only while the subview is enabled.
 */
using System.Collections.Generic;
using SelviVio.Runtime.App.Models.Players;
using SelviVio.Runtime.App.Services.PlayerRoles.Components;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Models.Users.EnumAttributes;
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Components.Activators;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using PrinoNo.EnumLib.Runtime.Model.Interfaces;

namespace SelviVio.Runtime.App.Services.PlayerRoles.Subviews
{
	public class PlayerRoleRequestsSubview : BaseSubview, IWithEnumAttributes
	{
#region Inspector
		[SerializeField] private GameObjectsActivator _activatorWhenItems;
		[SerializeField] private PlayerRoleRequestItem _itemPrefab;
		[SerializeField] private Transform _itemsContainer;
		/// <summary>
		/// Only observed players holding this role id get a row.
		/// </summary>
		[SerializeField, PlayerRoleEnum] private int _roleIdForItem = 12;
#endregion

#region Fields
		/// <summary>
		/// Rows currently shown; they are released back to the pool on each rebuild.
		/// </summary>
		private readonly List<PlayerRoleRequestItem> _items = new List<PlayerRoleRequestItem>();
#endregion

#region Main Logic
		private void OnEnable()
		{
			// Handlers are added before the first build, so changes that follow it are not missed.
			AddHandlers();
			UpdateView();
		}

		private void OnDisable()
		{
			RemoveHandlers();
		}
#endregion

#region View Logic
		private void AddHandlers()
		{
			PlayersModel.OnOtherObservedAdded += OtherPlayerHandler;
			PlayersModel.OnOtherObservedRemoved += OtherPlayerHandler;
			UsersModel.DataEvents.AddHandler<PlayerRolesData>(PlayerRolesHandler);
		}

		private void RemoveHandlers()
		{
			PlayersModel.OnOtherObservedAdded -= OtherPlayerHandler;
			PlayersModel.OnOtherObservedRemoved -= OtherPlayerHandler;
			UsersModel.DataEvents.RemoveHandler<PlayerRolesData>(PlayerRolesHandler);
		}
#endregion

#region External events handling
		private void OtherPlayerHandler(int _)
		{
			UpdateView();
		}
		
		private void PlayerRolesHandler(PlayerRolesData _)
		{
			UpdateView();
		}
#endregion

#region Update view
		private void UpdateView()
		{
			// All previous rows are released before new ones are added; without this, rows would
			// pile up on each event.
			_items.ReleaseAndClear(_itemPrefab, _itemsContainer);
			AddItems();
			
			// True when at least one player matched, false for an empty list.
			_activatorWhenItems.PerformActivateDeactivate(_items.Count > 0);
		}

		private void AddItems()
		{
			// For example, with three observed players of whom one has the role, exactly one row
			// is built.
			foreach (int userId in PlayersModel.GetAllObservedPlayers())
			{
				if (UsersModel.HasRole(userId, _roleIdForItem))
				{
					AddItem(userId);
				}
			}
		}

		private void AddItem(int userId)
		{
			// Takes a row from the prefab's pool under the container, then binds it to the user.
			PlayerRoleRequestItem item = _itemPrefab.Get<PlayerRoleRequestItem>(_itemsContainer, false);
			item.Set(userId);
			_items.Add(item);
		}
#endregion
	}
}
