/*
 * Changes a user's roles by message. SendCommand sends the full new mask addressed to that user.
 * On the receiving client, the handler applies it only if the command names the current user. It
 * then publishes the updated roles as session user data for nearby rooms and replies to the
 * sender. Init registers the handler.
 */
using SelviVio.Runtime.App.Services.PlayerRoles.Model.Data;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Systems.Communication;
using SelviVio.Runtime.Libs.SerializationLib.Model.Enumerations;
using PrinoNo.AssFramework.Runtime.Core.Services;

namespace SelviVio.Runtime.App.Services.PlayerRoles
{
	public class PlayerRolesService : BaseService<PlayerRolesService>
	{
		public static void Init()
		{
			CommunicationSystem.Data.AddHandler<PlayerRoleCommandData>(PlayerRoleCommandHandler);
		}
		
		public static void SendCommand(int userId, long mask)
		{
			PlayerRoleCommandData commandData = new PlayerRoleCommandData
			{
				PlayerRolesMask = mask,
				UserId = userId
			};
			
			CommunicationSystem.Data.Send(userId, commandData);
		}

		private static void PlayerRoleCommandHandler(PlayerRoleCommandData data)
		{
			// Commands naming any user other than this client's current user are ignored.
			if (UsersModel.CurrentUserId == data.UserId)
			{
				UsersModel.CurrentPlayerRoles.Mask = data.PlayerRolesMask;
				PlayerRoleResponseData.Instance.PlayerRolesData = UsersModel.CurrentPlayerRoles;
				
				// The roles are published to nearby rooms before the direct reply goes to the
				// command's sender.
				CommunicationSystem.SendSessionUser(UsersModel.CurrentPlayerRoles, VolatileLevel.NearbyRooms, 0);
				CommunicationSystem.Data.Send(data.SenderUserId, PlayerRoleResponseData.Instance);
			}
		}
	}
}
