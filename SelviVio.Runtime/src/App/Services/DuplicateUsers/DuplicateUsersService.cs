/*
 * Detects the same user running in another session. Init registers a handler and starts a routine.
 * After a delay, and once sending is possible, the routine sends a random token with the server
 * time to the current user's own id, but only for private events or in the editor. An incoming
 * message whose token differs from this session's token and is at most UsersDelay seconds old
 * counts as a duplicate. The first such message triggers one reply, and OnDuplicateUsers fires for
 * each one.
 */
using System;
using System.Collections;
using SelviVio.Runtime.App.Services.DuplicateUsers.Model.Data;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Services.Firebase;
using SelviVio.Runtime.Core.Systems.Communication;
using PrinoNo.AssFramework.Runtime.Core.Services;
using PrinoNo.CoreLib.Runtime.Patterns.Singleton;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.App.Services.DuplicateUsers
{
	public class DuplicateUsersService : BaseMonoService<DuplicateUsersService>
	{
		public static event Action OnDuplicateUsers = () => { };

		private const float CoroutineDelay = 10f;
		private const float UsersDelay = 10f;

		/// <summary>
		/// Limits replies to one per Init; Init resets it.
		/// </summary>
		private static bool _wasReplied;

		public static void Init()
		{
			_wasReplied = false;
			CommunicationSystem.Data.AddHandler<DuplicateUsersData>(DuplicateUsersHandler);
			Instance.StartCoroutine(DuplicateUsersRoutine());
		}

		private static void DuplicateUsersHandler(DuplicateUsersData data)
		{
			// A matching token means the message is the one this session sent.
			bool isReceived = data.RandomValue == DuplicateUsersData.Instance.RandomValue;
			bool isDelaySatisfied = FirebaseService.GetDeltaFromServerTime(data.ServerTime) <= UsersDelay;

			// Replying once lets the other session also detect us without an endless exchange, and a
			// new token keeps our own echo distinguishable.
			if (!isReceived && isDelaySatisfied)
			{
				if (!_wasReplied)
				{
					_wasReplied = true;
					SendDuplicateUsers();
				}
				OnDuplicateUsers.SafeInvoke();
			}
		}

		private static void SendDuplicateUsers()
		{
			// Tokens start at 1, so before this session sends, its default token of 0 cannot match
			// an incoming token.
			DuplicateUsersData.Instance.RandomValue = UnityEngine.Random.Range(1, Int32.MaxValue);
			DuplicateUsersData.Instance.ServerTime = FirebaseService.GetServerTime();

			CommunicationSystem.Data.Send(UsersModel.CurrentUserId, DuplicateUsersData.Instance);
		}

		private static IEnumerator DuplicateUsersRoutine()
		{
			yield return CoroutinesUtil.GetWaitForSeconds(CoroutineDelay);
			yield return new UnityEngine.WaitUntil(() => CommunicationSystem.Data.IsConnectedToSend);
			yield return null;

			if (SharedModel.StartEventData._isPrivateEvent || UnityEngine.Application.isEditor)
			{
				SendDuplicateUsers();
			}
		}
	}
}
