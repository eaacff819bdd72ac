/*
 * A toggle that grants or revokes one configured role for a user. Its isOn state mirrors whether
 * UsersModel reports that role, and it is refreshed on enable and on every PlayerRolesData event
 * while enabled. Flipping it computes the user's new role mask and, if the mask differs, sends it
 * through PlayerRolesService. The toggle is not changed locally; it follows the role data when it
 * comes back.
 */
using SelviVio.Runtime.Core.Components.Items;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Models.Users.EnumAttributes;
using SelviVio.Runtime.Core.Models.Users.Utils;
using UnityEngine;
using UnityEngine.Serialization;
using PrinoNo.EnumLib.Runtime.Model.Interfaces;

namespace SelviVio.Runtime.App.Services.PlayerRoles.Components
{
	public class PlayerRoleToggleItem : BaseUserToggleItem, IWithEnumAttributes
	{
#region Inspector
		/// <summary>
		/// Id of the role this toggle controls, chosen from the role enum in the inspector.
		/// </summary>
		[FormerlySerializedAs("_requestedPlayerRoleId"), PlayerRoleEnum, SerializeField] 
		private int _requestedRoleId;
#endregion

#region External methods
		public void UpdateToggleState()
		{
			_toggle.isOn = UsersModel.HasRole(UserId, _requestedRoleId);
		}
#endregion
		
#region Main Logic
		protected override void OnEnable()
		{
			base.OnEnable();
		
			// The state is synced before handlers are added, so the toggle is correct even if no
			// role event follows.
			UpdateToggleState();
			AddHandlers();
		}
		
		protected override void OnDisable()
		{
			base.OnDisable();
		
			RemoveHandlers();
		}
#endregion
		
#region External events handling
		/// <summary>
		/// Adds or removes the role in the current mask, depending on the new toggle value.
		/// </summary>
		protected override void HandleValueChanged(bool value)
		{
			int userId = UserId;
			long oldRolesMask = UsersModel.GetRolesMask(userId);
			int requestedRoleId = _requestedRoleId;
			
			long newRolesMask = value
				? PlayerRolesUtil.AddRole(requestedRoleId, oldRolesMask)
				: PlayerRolesUtil.RemoveRole(requestedRoleId, oldRolesMask);
			
			// Setting the toggle to a state the user already has gives an equal mask, so no
			// command is sent.
			if (newRolesMask != oldRolesMask)
			{
				PlayerRolesService.SendCommand(userId, newRolesMask);
			}
		}

		private void AddHandlers()
		{
			UsersModel.AddHandlerForCurrent<PlayerRolesData>(PlayerRolesHandler);
		}
		
		private void RemoveHandlers()
		{
			UsersModel.RemoveHandlerForCurrent<PlayerRolesData>(PlayerRolesHandler);
		}
		
		private void PlayerRolesHandler(PlayerRolesData _)
		{
			UpdateToggleState();
		}
#endregion
	}
}
