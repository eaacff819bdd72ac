/*
 * A list row for one user in the player-role requests view. It shows that user's badge name,
 * initials and info, and carries a role toggle.
 */
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Models.Users.Interfaces;
using SelviVio.Runtime.Core.Services.Loading.Components;
using TMPro;
using UnityEngine;
using PrinoNo.EnumLib.Runtime.Model.Interfaces;

namespace SelviVio.Runtime.App.Services.PlayerRoles.Components
{
	public class PlayerRoleRequestItem : MonoBehaviour, IUserIdProvider, IWithEnumAttributes
	{
#region Inspector
		[SerializeField] private BaseLoadingHelper _loadingHelper;
		[SerializeField] private TMP_Text _textInfo;
		[SerializeField] private TMP_Text _textName;
		[SerializeField] private TMP_Text _textNameInitials;
		[SerializeField] private PlayerRoleToggleItem _toggleItem;
#endregion
		
#region IUserIdProvider
		public int UserId {get; private set;}
#endregion

#region Public methods
		/// <summary>
		/// UserId is assigned first, then the toggle and both badge texts are refreshed for that
		/// user.
		/// </summary>
		public void Set(int userId)
		{
			UserId = userId;
			
			_toggleItem.UpdateToggleState();
			// Two badge calls: the initials text goes through the loading helper, and the name
			// goes with the info text.
			BadgeUtil.Set(userId, _textNameInitials, null, true, _loadingHelper);
			BadgeUtil.Set(userId, _textName, _textInfo, false);
		}
#endregion
	}
}
