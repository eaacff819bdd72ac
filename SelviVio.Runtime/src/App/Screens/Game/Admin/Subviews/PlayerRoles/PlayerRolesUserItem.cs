/*
 * Shows the role names a user holds as one text, rebuilt from UsersModel on each UpdateView.
 */
using PrinoNo.EnumLib.Runtime.Model;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.EnumAttributes;
using TMPro;
using UnityEngine;

namespace SelviVio.Runtime.App.Screens.Game.Admin.Subviews.PlayerRoles
{
	public class PlayerRolesUserItem : SelviVio.Runtime.App.Screens.Game.Admin.Components.BaseUserItem
	{
		[SerializeField]
		private TMP_Text _textRoles;
		
		public override void UpdateView()
		{
			var count = EnumModel.GetEnumCount<PlayerRoleEnumAttribute>();
			StringBuilder.Clear();
			// Starts at 1, so role index 0 is never listed, matching the locked toggle 0 in
			// PlayerRolesSubview.
			for (int i = 1; i < count; i++) {
				if (UsersModel.HasRole(UserId, i))
					StringBuilder.Append(EnumModel.GetEnumName<PlayerRoleEnumAttribute>(i), ", ");
			}
			
			_textRoles.text = StringBuilder.ToString();
		}
	}
}
