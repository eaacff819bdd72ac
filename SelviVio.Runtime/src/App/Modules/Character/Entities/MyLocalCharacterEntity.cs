/*
 * Drives the locally controlled character's physics, navigation agent and animation state. Input
 * arrives through the mover's jump, start, stop and speed events and the spinner's rotation event.
 * Each physics step either sets the nav mesh agent's speed and switches it off near its
 * destination, or switches between walk and run from the input speed; it then frees the seat if
 * the character has left the sitting state. Seating and teleports place the rigidbody at a pose
 * with zero velocity. A jump saves the state to return to until its animation timer ends. The
 * photon view's interest group follows the current area or the global role.
 */
using System.Collections.Generic;
using SelviVio.Runtime.App.Modules.Character.Components.Common.Features;
using SelviVio.Runtime.App.Modules.Character.Components.My;
using SelviVio.Runtime.App.Modules.Character.Model.Enumerations;
using SelviVio.Runtime.Core.Modules.Navigation;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Systems.Communication;
using SelviVio.Runtime.Libs.InputLib.Modules.Input;
using SelviVio.Runtime.Libs.InputLib.Modules.Input.Model.Configs;
using SelviVio.Runtime.Libs.InputLib.Modules.Input.Model.Enumerations;
using SelviVio.Runtime.Libs.SerializationLib.Model.Enumerations;
using UnityEngine;
using UnityEngine.AI;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;
using PrinoNo.AssFramework.Runtime.App.Modules.Config;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.App.Modules.Character.Entities
{
	/// <summary>
	/// This entity represents local person character, the one which can be controlled by player keys vs other player characters
	/// </summary>
	public class MyLocalCharacterEntity : BaseLocalCharacterEntity
	{
		/// <summary>
		/// Squared distance, so the agent is switched off within 0.3 units of its destination (0.3
		/// × 0.3 = 0.09).
		/// </summary>
		private const float MaxSqrDistanceToDestination = 0.09f;
		/// <summary>
		/// Scales the impulse in Jump. With gravity (0, -9.81, 0) and mass 2, the impulse is 2 ×
		/// 0.55 × 9.81 ≈ 10.8 upward.
		/// </summary>
		private const float JumpForceFactor = 0.55f;
		/// <summary>
		/// Seconds after a jump starts before the state saved in _characterStateAfterJump is
		/// applied.
		/// </summary>
		private const float JumpAnimationDuration = 1.1f;
		/// <summary>
		/// Added to a reaction offset to get its CharacterState value: offset 0 becomes state 6,
		/// offset 2 becomes state 8.
		/// </summary>
		private const int ReactionsStartStateIndex = 6;
		private const byte GlobalParticipantsGroup = 0;

		[SerializeField]
		private List<BaseFeature> _features;
		
		[SerializeField, AutoSet]
		private Mover _mover;
		
		[SerializeField, AutoSet]
		private NavMeshAgent _navMeshAgent;
		
		[SerializeField, AutoSet]
		private Rigidbody _rigidbody;
		
		[SerializeField]
		private Selfie _selfie;
		
		[SerializeField, AutoSet]
		private Spinner _spinner;
		
		[SerializeField, AutoSet]
		private Watcher _watcher;
		
		/// <summary>
		/// State to return to when the jump timer fires. Movement events during a jump overwrite it
		/// instead of changing the animation.
		/// </summary>
		private CharacterState _characterStateAfterJump;

		public Selfie.IManager SelfieManager => _selfie;

		private static InputConfig Config => ConfigModule.GetConfig<InputConfig>();
		
		private static SitData CurrentSitData => UsersModel.CurrentSitData;

		public override void BindWith(Photon.Pun.PhotonView photonView)
		{
			base.BindWith(photonView);

			UpdatePhotonViewGroup();
		}

		/// <summary>
		/// Resets the camera and sets the animation to idle. Zeroing the rigidbody velocities while
		/// placing it keeps the body from carrying momentum past the new pose. Any agent navigation
		/// is then stopped, and the mover is asked to refresh its state.
		/// </summary>
		public override void ApplyTeleport(Pose pose)
		{
			base.ApplyTeleport(pose);
			
			CamerasModule.ChangeCurrentModeToDefault();
			
			UpdateAnimation(CharacterState.Idle, CurrentActionState);
			
			SetRigidbodyPose(pose);
			
			EnsureAgentDisabled();
			
			_mover.MarkAsNeedUpdateState();
		}
		
		public void OverridePersonCamera(Vector3 first, Vector3 third)
		{
			_watcher.OverridePersonCamera(first, third);
		}

		public void RestorePersonCamera()
		{
			_watcher.RestorePersonCamera();
		}

		/// <summary>
		/// Records the seat pose in the shared sit data and freezes the rigidbody at that pose. It
		/// also resets the input move speed and blocks character spinning while seated, then sends
		/// the sit data to nearby rooms.
		/// </summary>
		public void TakeSeat(Transform transformSitPosition)
		{
			CurrentSitData.SitPose = transformSitPosition.GetPose();
			CurrentSitData.IsSit = true;
			
			EnsureAgentDisabled();

			// Set explicitly because EnsureAgentDisabled only touches the rigidbody when the agent
			// was running.
			_rigidbody.isKinematic = true;
			
			ApplyTakeSeat(CurrentSitData.SitPose);
			
			SetRigidbodyPose(CurrentSitData.SitPose);
			
			InputModule.ResetMoveSpeed();
			InputModule.RegisterSpinCharacterBlocker(SpinCharacterBlocker.Sit);
			
			CommunicationSystem.SendSessionUser(CurrentSitData, VolatileLevel.NearbyRooms);
		}
		
		public void ActivateAnimatedReaction(int index)
		{
			ApplyAnimatedReaction(index);
		}

		/// <summary>
		/// index is a position in _features; an out-of-range value throws.
		/// </summary>
		public void ActivateFeature(int index)
		{
			_features[index].gameObject.EnsureState(true);
		}

		public void ActivateSelfie()
		{
			_selfie.gameObject.EnsureState(true);
		}

		public void ChangeActionState(CharacterActionState actionState)
		{
			UpdateAnimation(CurrentState, actionState);
		}

		public void DeactivateFeature(int index)
		{
			_features[index].gameObject.EnsureState(false);
		}

		public void DeactivateSelfie()
		{
			_selfie.gameObject.EnsureState(false);
		}

		/// <summary>
		/// Reverse of TakeSeat: unfreezes physics, clears the sit flag, removes the spin blocker
		/// and sends the updated sit data to nearby rooms.
		/// </summary>
		public void FreeSeat()
		{
			_rigidbody.isKinematic = false;

			CurrentSitData.IsSit = false;
			
			ApplyFreeSeat();
			
			InputModule.UnregisterSpinCharacterBlocker(SpinCharacterBlocker.Sit);
			
			CommunicationSystem.SendSessionUser(CurrentSitData, VolatileLevel.NearbyRooms);
		}
		
		protected void Awake()
		{
			// UpdatePhotonViewGroup reruns on each area change, so the interest group tracks the
			// current area.
			NavigationModule.OnAreaChanged += UpdatePhotonViewGroup;
			
			_mover.OnJump += JumpHandler;
			_mover.OnStartMoving += StartMovingHandler;
			_mover.OnStopMoving += StopMovingHandler;
			_mover.OnMoveSpeed += MoveSpeedHandler;
			
			_spinner.OnWantSpinCharacter += WantSpinCharacterHandler;
		}

		protected void OnDestroy()
		{
			NavigationModule.OnAreaChanged -= UpdatePhotonViewGroup;
		}
		
		/// <summary>
		/// Runs the movement state update first, then frees the seat if the state has moved away
		/// from SittingA.
		/// </summary>
		protected void FixedUpdate()
		{
			ProcessAgentIfEnabled();
			
			FreeSeatIfNeed();
		}
		
		private void FreeSeatIfNeed()
		{
			// Catches any state change out of SittingA while seated, such as a jump, and releases
			// the seat.
			if (SitTaken && CurrentState != CharacterState.SittingA)
				FreeSeat();
		}

		private void SetRigidbodyPose(Pose pose)
		{
			_rigidbody.angularVelocity = Vector3.zero;
			_rigidbody.velocity = Vector3.zero;
			
			_rigidbody.position = pose.position;
			_rigidbody.rotation = pose.rotation;
		}

		private void JumpHandler()
		{
			if (CurrentState != CharacterState.Jumping)
			{
				EnsureAgentDisabled();
				
				Jump();
			}
		}

		private void StartMovingHandler()
		{
			EnsureAgentDisabled();
			
			UpdateAnimationImmediateOfAfterJump(InputModule.IsRunningMoveSpeed 
				? CharacterState.Running
				: CharacterState.Walking);
		}

		private void StopMovingHandler()
		{
			if (CurrentState != CharacterState.SittingA)
				UpdateAnimationImmediateOfAfterJump(CharacterState.Idle);
		}
		
		/// <summary>
		/// Input speed replaces only the horizontal velocity; the vertical part is kept so gravity
		/// and jump impulses carry on. Ignored while the agent steers or the body is kinematic, for
		/// example while seated.
		/// </summary>
		private void MoveSpeedHandler(Vector3 speed)
		{
			if (!_navMeshAgent.enabled && !_rigidbody.isKinematic)
			{
				speed.y = _rigidbody.velocity.y;
				
				_rigidbody.velocity = speed;
			}
		}

		/// <summary>
		/// Composes the delta onto the current rotation. Skipped while kinematic, so a seated
		/// character keeps the seat rotation.
		/// </summary>
		private void WantSpinCharacterHandler(Quaternion deltaRotation)
		{
			if (!_rigidbody.isKinematic)
				_rigidbody.MoveRotation(_rigidbody.rotation * deltaRotation);
		}
		
		/// <summary>
		/// Reactions are refused while jumping, walking or running. Any other state, sitting
		/// included, is replaced by the reaction state.
		/// </summary>
		private void ApplyAnimatedReaction(int offsetIndex)
		{
			if (CurrentState != CharacterState.Jumping
			&& CurrentState != CharacterState.Walking
			&& CurrentState != CharacterState.Running)
			{
				CharacterState reaction = (CharacterState)(ReactionsStartStateIndex + offsetIndex);
				UpdateAnimation(reaction, CurrentActionState);
			}
		}

		/// <summary>
		/// Does nothing until BindWith supplies a view. Users with the global role go to group 0.
		/// Others use the area index cast to byte, so an index of 300 gives group 44.
		/// </summary>
		private void UpdatePhotonViewGroup()
		{
			if (PhotonView != null)
			{
				bool hasCurrentGlobalNetworkRole = UsersModel.HasCurrentGlobalNetworkRole;
				byte groupValue = hasCurrentGlobalNetworkRole ? GlobalParticipantsGroup : (byte)NavigationModule.AreaIndex;
				
				PhotonView.Group = groupValue;
			}
		}

		/// <summary>
		/// The impulse is mass × 0.55 × the upward gravity vector, so the change in velocity is the
		/// same for any mass. A jump from SittingA returns to Idle, and a jump from any other state
		/// returns to that state. The switch back happens after JumpAnimationDuration, through a
		/// timed call tied to this component.
		/// </summary>
		private void Jump()
		{
			float objMass = _rigidbody.mass;
			Vector3 force = JumpForceFactor * -Physics.gravity;
			Vector3 objForce = objMass * force;
			
			_rigidbody.AddForce(objForce, ForceMode.Impulse);

			_characterStateAfterJump = CurrentState == CharacterState.SittingA 
				? CharacterState.Idle
				: CurrentState;
			
			UpdateAnimation(CharacterState.Jumping, CurrentActionState);

			CoroutinesUtil.CallAfter(JumpAnimationDuration, this, () => UpdateAnimation(_characterStateAfterJump, CurrentActionState));
		}

		/// <summary>
		/// While jumping, the requested state is stored for the end of the jump instead of cutting
		/// the jump animation short.
		/// </summary>
		private void UpdateAnimationImmediateOfAfterJump(CharacterState state)
		{
			if (CurrentState != CharacterState.Jumping)
				UpdateAnimation(state, CurrentActionState);
			else
				_characterStateAfterJump = state;
		}
		
		private void ProcessAgentIfEnabled()
		{
			if (_navMeshAgent.enabled)
			{
				ProcessAgentSpeed();
				
				DisableAgentIfDestinationReached();
			}
			else
				ProcessMoveSpeedIfNeed();
		}
		
		private void ProcessAgentSpeed()
		{
			// Boost selects the boosted config speed. The state is Running once that speed reaches
			// _minRunningSpeed, else Walking: for example, 6 against a minimum of 5 gives Running.
			float characterSpeed = InputModule.IsSpeedBoost
				? Config._boostedSpeed
				: Config._moveSpeed;

			CharacterState characterState = characterSpeed >= Config._minRunningSpeed
				? CharacterState.Running
				: CharacterState.Walking;
			
			_navMeshAgent.speed = characterSpeed;
			
			ChangeStateIfNeed(characterState);
		}
		
		/// <summary>
		/// Only switches between walking and running; idle, jumping, sitting and reaction states
		/// are left to the mover events.
		/// </summary>
		private void ProcessMoveSpeedIfNeed()
		{
			CharacterState state = CurrentState;
			
			if (state == CharacterState.Walking || state == CharacterState.Running)
			{
				ChangeStateIfNeed(InputModule.IsRunningMoveSpeed
					? CharacterState.Running
					: CharacterState.Walking);
			}
		}

		private void ChangeStateIfNeed(CharacterState characterState)
		{
			if (CurrentState != characterState)
				UpdateAnimation(characterState, CurrentActionState);
		}

		private void DisableAgentIfDestinationReached()
		{
			if ((_navMeshAgent.destination - _transformCharacter.position).sqrMagnitude <= MaxSqrDistanceToDestination)
				DisableAgent();
		}
		
		private void EnsureAgentDisabled()
		{
			if (_navMeshAgent.enabled)
				DisableAgent();
		}
		
		/// <summary>
		/// Leaves the rigidbody kinematic only when a seat is taken, then sets Idle.
		/// </summary>
		private void DisableAgent()
		{
			_navMeshAgent.enabled = false;

			_rigidbody.isKinematic = SitTaken;
			
			UpdateAnimation(CharacterState.Idle, CurrentActionState);
		}
	}
}
