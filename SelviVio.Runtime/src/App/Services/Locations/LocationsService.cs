/*
 * Tracks the last known area and room of one remote user, and answers other users' requests for
 * this client's own location. RequestLocation records the target and the fallback values, then
 * sends a request. The target's LocationRequestHandler replies with its current area and room.
 * LocationResponseHandler overwrites the stored values only when the reply comes from the most
 * recently asked user. Init must run first so that both handlers are registered.
 */
using SelviVio.Runtime.App.Services.Locations.Model.Data;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Systems.Communication;
using PrinoNo.AssFramework.Runtime.Core.Services;

namespace SelviVio.Runtime.App.Services.Locations
{
	public class LocationsService : BaseService<LocationsService>
	{
#region Accessing
		/// <summary>
		/// These hold the defaults passed to RequestLocation until a matching response replaces
		/// them.
		/// </summary>
		public static int LastAreaIndex {get; private set;}
		public static int LastRoomId {get; private set;}
#endregion

#region Fields
		/// <summary>
		/// Id of the user most recently asked; responses from any other sender are dropped.
		/// </summary>
		private static int _lastUserId;
#endregion
		
#region Initializing
		public static void Init()
		{
			CommunicationSystem.Data.AddHandler<LocationRequestData>(LocationRequestHandler);
			CommunicationSystem.Data.AddHandler<LocationResponseData>(LocationResponseHandler);
		}
#endregion

#region Requesting and getting response
		public static void RequestLocation(int userId, int defaultAreaIndex, int defaultRoomId)
		{
			// The defaults are stored before sending, so readers see them even if no reply ever
			// arrives.
			_lastUserId = userId;
			LastAreaIndex = defaultAreaIndex;
			LastRoomId = defaultRoomId;
			
			CommunicationSystem.Data.Send(userId, LocationRequestData.Instance);
		}
		
		private static void LocationRequestHandler(LocationRequestData data)
		{
			// The single shared response instance is refilled with this client's current location
			// before each reply.
			LocationResponseData.Instance.CurrentAreaIndex = UsersModel.CurrentRoomArea.AreaIndex;
			LocationResponseData.Instance.CurrentRoomId = UsersModel.CurrentRoomArea.RoomId;
			
			CommunicationSystem.Data.Send(data.SenderUserId, LocationResponseData.Instance);
		}
		
		private static void LocationResponseHandler(LocationResponseData data)
		{
			if (data.SenderUserId == _lastUserId)
			{
				LastAreaIndex = data.CurrentAreaIndex;
				LastRoomId = data.CurrentRoomId;
			}
		}
#endregion
	}
}
