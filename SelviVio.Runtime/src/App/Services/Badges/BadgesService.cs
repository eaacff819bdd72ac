/*
 * Handles badge exchange between users. RequestBadge sends a request to one user. After Init
 * registers the handler, each incoming request from another user is answered with a badge response
 * to its sender.
 */
using SelviVio.Runtime.App.Services.Badges.Model.Data;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Systems.Communication;
using PrinoNo.AssFramework.Runtime.Core.Services;

namespace SelviVio.Runtime.App.Services.Badges
{
	public class BadgesService : BaseService<BadgesService>
	{
		public static void Init()
		{
			CommunicationSystem.Data.AddHandler <BadgeRequestData>(BadgeRequestHandler);
		}

		public static void RequestBadge(int userId)
		{
			CommunicationSystem.Data.Send(userId, BadgeRequestData.Instance);
		}

		private static void BadgeRequestHandler(BadgeRequestData data)
		{
			// Requests sent by the current user are ignored and get no reply.
			if (UsersModel.IsSenderCurrentUser(data))
			{
				return;
			}

			CommunicationSystem.Data.Send(data.SenderUserId, BadgeResponseData.Instance);
		}
	}
}
