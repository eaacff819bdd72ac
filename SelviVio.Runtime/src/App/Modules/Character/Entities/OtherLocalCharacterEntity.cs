/*
 * Controls a remote player's character copy, switching between network-driven movement and a fake
 * mover that moves the character between rooms. The character is in interest when it is in this
 * client's room and is either in a nearby area or holds the global network role. Interest enables
 * the collider and hands movement toward network data. Otherwise the fake mover heads for the
 * user's room area. While the fake mover is busy, network pose and animation are not applied, and
 * animation comes from the fake speed unless the character is seated.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using SelviVio.Runtime.App.Modules.Character.Components.Common;
using SelviVio.Runtime.App.Modules.Character.Components.Other;
using SelviVio.Runtime.App.Modules.Character.Model.Enumerations;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using SelviVio.Runtime.Core.Modules.Navigation;
using SelviVio.Runtime.Core.Modules.Navigation.Model.DataHolders;
using SelviVio.Runtime.Core.Services.Loading.Components;
using SelviVio.Runtime.Core.Systems.Communication;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Configs;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Libs.SerializationLib.Model.Enumerations;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.App.Modules.Character.Entities
{
	/// <summary>
	/// This entity represents other player characters, the ones which cannot be controlled by local player
	/// </summary>
	public class OtherLocalCharacterEntity : BaseLocalCharacterEntity
	{
		/// <summary>
		/// Fake speed thresholds: 4 or more gives Running, 0 or less gives Idle, and anything in
		/// between, such as 2.5, gives Walking.
		/// </summary>
		private const float MinRunningSpeedValue = 4f;
		private const float MaxStopSpeedValue = 0f;

		[SerializeField, AutoSet]
		private AnimatorPhotonObserver _animatorPhotonObserver;

		[SerializeField]
		private Collider _collider;

		[SerializeField, AutoSet]
		private FakeMover _fakeMover;
		
		/// <summary>
		/// A sit pauses fake movement at the seat pose. A stand acts only if this copy was seated,
		/// and then resets to Idle with no action.
		/// </summary>
		public void HandleSit(SitData data)
		{
			if (data.IsSit)
			{
				ApplyTakeSeat(data.SitPose);
				_fakeMover.PauseMoving();
			}
			else if (SitTaken)
			{
				ApplyFreeSeat();
				UpdateAnimation(CharacterState.Idle, CharacterActionState.None);
			}
		}
		
		public void UpdateInterestRelated()
		{
			UpdateInterestRelatedImpl();
		}
		
		/// <summary>
		/// Both observers get a condition, so network pose and animation are applied only while the
		/// fake mover is not busy.
		/// </summary>
		protected void Awake()
		{
			_characterPhotonObserver.SetCanApplyPoseCondition(IsNotFakeMovingNow);
			_characterPhotonObserver.OnReceivingWasStarted += ObserverReceivingWasStartedHandler;
			
			_animatorPhotonObserver.SetCanApplyAnimationCondition(IsNotFakeMovingNow);
			
			_fakeMover.OnMovingFinish += FakeMovingFinishHandler;
			_fakeMover.OnSpeedChanged += UpdateFakeAnimationIfNeed;
		}

		/// <summary>
		/// A seated user starts at the seat; otherwise fake movement starts from the user's stored
		/// room and area.
		/// </summary>
		protected void Start()
		{
			SitData sitData = UsersModel.GetSit(UserId);
			RoomAreaData roomAreaData = UsersModel.GetRoomAreaData(UserId);
			
			if (sitData.IsSit)
			{
				HandleSit(sitData);
			}
			else
			{
				RoomsData roomsData = GetPlayerRooms(roomAreaData);
				_fakeMover.StartWith(roomsData, roomAreaData.RoomId, roomAreaData.AreaIndex);
			}
		}
		
		protected void OnDestroy()
		{
			_characterPhotonObserver.OnReceivingWasStarted -= ObserverReceivingWasStartedHandler;
			
			_fakeMover.OnMovingFinish -= FakeMovingFinishHandler;
			_fakeMover.OnSpeedChanged -= UpdateFakeAnimationIfNeed;
		}

		/// <summary>
		/// Incoming states are ignored while fake moving and not seated; animation then follows the
		/// fake speed.
		/// </summary>
		protected override void UpdateAnimation(CharacterState state, CharacterActionState actionState)
		{
			if (_fakeMover.IsBusy && !SitTaken)
				UpdateFakeAnimationIfNeed();
			else 
				base.UpdateAnimation(state, actionState);
		}
		
		private static RoomsData GetPlayerRooms(RoomAreaData data)
		{
			return NavigationModule.GetRooms(data.RoomId);
		}

		private void ObserverReceivingWasStartedHandler()
		{
			UpdateInterestRelatedImpl();
		}

		private void FakeMovingFinishHandler()
		{
			UpdateInterestRelatedImpl();
		}
		
		private bool IsNotFakeMovingNow()
		{
			return !_fakeMover.IsBusy;
		}
		
		private void UpdateInterestRelatedImpl()
		{
			bool isInInterest = IsInInterest();

			_collider.enabled = isInInterest;

			StartOrStopFakeMoving(isInInterest);
		}

		/// <summary>
		/// In interest after a transition from fake movement, the fake mover is switched off. In
		/// interest otherwise, it moves toward the network position and rotation if data has
		/// arrived, read through callbacks so each read gets the latest values, or pauses until
		/// data arrives. Out of interest and not seated, it moves toward or pauses at the user's
		/// current room area.
		/// </summary>
		private void StartOrStopFakeMoving(bool isInInterest)
		{
			if (isInInterest && _fakeMover.WasTransitionFromFake)
			{
				StopFakeMoving();
			}
			else if (isInInterest)
			{
				if (_characterPhotonObserver.WasReceivingStarted)
				{
					_fakeMover.TransitFromFake(() => _characterPhotonObserver.NetworkPosition, () => _characterPhotonObserver.NetworkRotation);
				}
				else
				{
					_fakeMover.PauseMoving();
				}
			}
			else if (!SitTaken)
			{
				RoomAreaData data = UsersModel.GetRoomAreaData(UserId);
				RoomsData roomsData = GetPlayerRooms(data);
				_fakeMover.MoveToOrPause(roomsData, data.RoomId, data.AreaIndex);
			}
		}

		private void StopFakeMoving()
		{
			_fakeMover.enabled = false;
		}

		private void UpdateFakeAnimationIfNeed()
		{
			if (!SitTaken)
			{
				CharacterState state = _fakeMover.LastSpeed >= MinRunningSpeedValue
					? CharacterState.Running
					: _fakeMover.LastSpeed <= MaxStopSpeedValue
						? CharacterState.Idle
						: CharacterState.Walking;

				base.UpdateAnimation(state, CharacterActionState.None);
			}
		}
		
		/// <summary>
		/// For example, a user in the same room but a far area is in interest only with the global
		/// network role; a user in a different room is never in interest.
		/// </summary>
		private bool IsInInterest()
		{
			RoomAreaData data = UsersModel.GetRoomAreaData(UserId);
			int dataRoomId = data.RoomId;
			int dataAreaIndex = data.AreaIndex;
			
			var containsInNearbyAreaIndexes = NavigationModule.NearbyAreas.Contains(dataAreaIndex);
			var currentRoomId = dataRoomId == NavigationModule.RoomId;
			bool hasNetworkRole = containsInNearbyAreaIndexes || UsersModel.HasGlobalNetworkRole(UserId);

			return currentRoomId && hasNetworkRole;
		}
	}
}
