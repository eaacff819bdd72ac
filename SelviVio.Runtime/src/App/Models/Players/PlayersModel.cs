/*
 * Tracks which other players are observed, with each one's room and last activity time, and raises
 * events when one is added or removed. Room-area messages, pings, room joins and added players add
 * or refresh entries whose room is among the rooms to observe; exit messages, a new observed room
 * list, a room join that no longer lists them, or silence that lasts too long remove them. All
 * state is static and shared by every handler, and _time is refreshed before entries are stamped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Models.Shared.Data;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Systems.Communication.Model.Data;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;

namespace SelviVio.Runtime.App.Models.Players
{
	public static class PlayersModel
	{
		public static event Action<int> OnOtherObservedAdded = _ => { };
		public static event Action<int> OnOtherObservedRemoved = _ => { };

		private const float MaxWithoutRoom = 5f;
		
		private static readonly List<int> OtherObservedUserIds = new List<int>();
		private static readonly Dictionary<int, float> LastActiveTimeByUserId = new Dictionary<int, float>();
		private static readonly Dictionary<int, int> RoomIdByUserId = new Dictionary<int, int>();

		private static int _lastRoomId;
		private static float _time;
		private static List<int> _lastRoomsToObserve = new List<int>();
		private static List<int> _lastRoomPlayers = new List<int>();

		private static EventSettingsData EventSettings => SharedModel.EventSettings;

		public static void HandleRoomArea(RoomAreaData data)
		{
			// Room-area data counts only once the users model has both a badge and an avatar for
			// the user.
			if (UsersModel.ContainsBadge(data.UserId) && UsersModel.ContainsAvatar(data.UserId))
			{
				HandleWith(data.UserId, data.RoomId);
			}
		}
		
		public static void HandleUserPing(UserPingData data)
		{
			HandleWith(data.SenderUserId, data.RoomArea.RoomId);
		}

		public static void HandleExitGame(ExitGameData data)
		{
			RemoveIfNeed(data.SenderUserId);
		}
		
		public static void HandleRoomJoined(int roomId, List<int> roomPlayers)
		{
			// The room and its player list are stored before pruning, since RemoveNotInRoomPlayers
			// reads both.
			_lastRoomId = roomId;
			_lastRoomPlayers = roomPlayers;

			UpdateTimeValue();
			RemoveNotInRoomPlayers();

			// The current user is never added to the others list.
			var added = roomPlayers.Where(IsNotCurrentUser);

			foreach (var userId in added)
			{
				AddOrUpdate(userId, roomId);
			}
		}

		public static void HandleOtherPlayerAdded(int userId)
		{
			UpdateTimeValue();
			AddOrUpdate(userId, _lastRoomId);
		}

		public static void HandleNavigationRoom(List<int> roomsToObserve)
		{
			_lastRoomsToObserve = roomsToObserve;

			// FindAll copies the matches first, so removing them does not disturb the list being
			// scanned.
			OtherObservedUserIds.FindAll(IsNotObserved).ForEach(RemoveFromObserved);
		}

		public static IEnumerable<int> GetOtherObservedPlayers()
		{
			return OtherObservedUserIds;
		}

		public static IEnumerable<int> GetAllObservedPlayers()
		{
			// Copies the others and appends the current user, so callers get a fresh list.
			return new List<int>(GetOtherObservedPlayers()) { UsersModel.CurrentUserId };
		}

		public static void RemoveObservedWithoutRoom()
		{
			UpdateTimeValue();
			RemoveObservedWithoutRoomNonAlloc();
		}
		
		private static void RemoveObservedWithoutRoomNonAlloc()
		{
			for (int i = 0; i < OtherObservedUserIds.Count; i++)
			{
				int userId = OtherObservedUserIds[i];

				if (IsWithoutRoom(userId))
				{
					RemoveFromObserved(userId);
					// Removal shifts later items down, so the index steps back to check the one
					// that moved into this slot.
					i--;
				}
			}
		}
		
		private static void HandleWith(int userId, int roomId)
		{
			if (IsNotCurrentUser(userId))
			{
				UpdateTimeValue();

				// Activity from a room outside the observed set removes the user instead of
				// refreshing them.
				if (_lastRoomsToObserve.Contains(roomId))
				{
					AddOrUpdate(userId, roomId);
				}
				else
				{
					RemoveIfNeed(userId);
				}
			}
		}

		private static void UpdateTimeValue()
		{
			_time = UnityEngine.Time.realtimeSinceStartup;
		}

		private static void AddOrUpdate(int userId, int roomId)
		{
			if (OtherObservedUserIds.Contains(userId))
			{
				UpdateFor(userId, roomId);
			}
			else
			{
				AddToObserved(userId, roomId);
			}
		}

		private static void RemoveIfNeed(int userId)
		{
			if (OtherObservedUserIds.Contains(userId))
			{
				RemoveFromObserved(userId);
			}
		}

		private static void AddToObserved(int userId, int roomId)
		{
			OtherObservedUserIds.Add(userId);
			
			UpdateFor(userId, roomId);

			OnOtherObservedAdded(userId);
		}

		private static void RemoveFromObserved(int userId)
		{
			OtherObservedUserIds.Remove(userId);
			RoomIdByUserId.Remove(userId);
			LastActiveTimeByUserId.Remove(userId);
			
			OnOtherObservedRemoved(userId);
		}

		private static void UpdateFor(int userId, int roomId)
		{
			RoomIdByUserId[userId] = roomId;
			LastActiveTimeByUserId[userId] = _time;
		}

		private static void RemoveNotInRoomPlayers()
		{
			OtherObservedUserIds.FindAll(IsNotInRoomPlayers).ForEach(RemoveFromObserved);
		}
		
		private static bool IsNotObserved(int userId)
		{
			int roomId = GetRoomId(userId);

			return !_lastRoomsToObserve.Contains(roomId);
		}
		
		private static bool IsWithoutRoom(int userId)
		{
			float lastActiveTime = LastActiveTimeByUserId.GetOrDefault(userId);
			float userPingInterval = EventSettings.UserPingInterval;

			// A user counts as gone when nothing came for 5 seconds plus two ping intervals: with
			// a 3 s interval and last activity at 100 s, removal starts after 111 s.
			return _time > lastActiveTime + MaxWithoutRoom + userPingInterval * 2;
		}

		private static bool IsNotInRoomPlayers(int userId)
		{
			int roomId = GetRoomId(userId);

			// Only players recorded in the joined room are checked; those in other rooms stay even
			// if absent from its player list.
			return _lastRoomId == roomId && !_lastRoomPlayers.Contains(userId);
		}

		private static int GetRoomId(int userId)
		{
			return RoomIdByUserId.GetOrDefault(userId);
		}

		private static bool IsNotCurrentUser(int userId)
		{
			return UsersModel.CurrentUserId != userId;
		}
	}
}
