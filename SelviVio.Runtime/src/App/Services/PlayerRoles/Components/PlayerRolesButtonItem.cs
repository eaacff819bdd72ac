/*
 * A button that applies a fixed set of role additions and removals to a user's role mask. The
 * command is sent only when the result differs from the current mask.
 */
using SelviVio.Runtime.Core.Components.Items;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.EnumAttributes;
using SelviVio.Runtime.Core.Models.Users.Utils;
using UnityEngine;
using PrinoNo.EnumLib.Runtime.Model.Interfaces;

namespace SelviVio.Runtime.App.Services.PlayerRoles.Components
{
	public class PlayerRolesButtonItem : BaseUserButtonItem, IWithEnumAttributes
	{
#region Inspector
		/// <summary>
		/// Role ids set on click; `_roleIdsToRemove` holds the ones cleared.
		/// </summary>
		[SerializeField, PlayerRoleEnum] private int[] _roleIdsToAdd = {};
		[SerializeField, PlayerRoleEnum] private int[] _roleIdsToRemove = {};
#endregion
		
#region Overrides of BaseUserButtonItem
		protected override void HandleClick()
		{
			base.HandleClick();
			UpdateRolesMask();
		}
#endregion

#region External events handling
		private void UpdateRolesMask()
		{
			int userId = UserId;
			long oldRolesMask = UsersModel.GetRolesMask(userId);
			long newRolesMask = oldRolesMask;

			// Removals are applied after additions, so a role listed in both arrays ends up
			// cleared.
			newRolesMask = PlayerRolesUtil.AddRoles(_roleIdsToAdd, newRolesMask);
			newRolesMask = PlayerRolesUtil.RemoveRoles(_roleIdsToRemove, newRolesMask);
			
			if (newRolesMask != oldRolesMask)
			{
				PlayerRolesService.SendCommand(userId, newRolesMask);
			}
		}
#endregion
	}
}
