/*
 * Syncs a character's local position and rotation over Photon: the owner writes them to the
 * stream, and other clients store the received pose and ease toward it each frame. Each received
 * pose records the remaining distance and angle, and each frame moves a share of them so the gap
 * closes in about the smoothing time. The first received pose raises a one-time event until reset,
 * and an optional condition can pause applying the pose.
 */
using Photon.Pun;
using System;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Attributes;
using SelviVio.Runtime.Core.Services.PhotonPun.Components;
using System.Runtime.CompilerServices;

namespace SelviVio.Runtime.App.Modules.Character.Components.Common
{
	public class CharacterPhotonObserver : BasePhotonObserver
	{
		[SerializeField]
		[AutoSet]
		private Transform _transformCharacter;
		[SerializeField]
		private float _smoothingTime = 0.2f;

		public event Action OnReceivingWasStarted = () => {};
		public Vector3 NetworkPosition { get; private set; } = Vector3.zero;
		public Quaternion NetworkRotation { get; private set; } = Quaternion.identity;
		public bool WasReceivingStarted { get; private set; }

		private Func<bool> _funcCanApplyPose;
		private float _distanceCharacter;
		private float _angleCharacter;

		public void ResetReceivingStarted()
		{
			WasReceivingStarted = false;
		}
		
		public void SetCanApplyPoseCondition(Func<bool> condition)
		{
			_funcCanApplyPose = condition;
		}

		protected override void ProcessSend(PhotonStream stream, PhotonMessageInfo info)
		{
			stream.SendNext(_transformCharacter.localPosition);
			stream.SendNext(_transformCharacter.localRotation);
		}

		protected override void ProcessReceive(PhotonStream stream, PhotonMessageInfo info)
		{
			// Values are read in the order ProcessSend writes them: position, then rotation.
			NetworkPosition = (Vector3)stream.ReceiveNext();
			NetworkRotation = (Quaternion)stream.ReceiveNext();
            
			_distanceCharacter = Vector3.Distance(_transformCharacter.localPosition, NetworkPosition);
			_angleCharacter = Quaternion.Angle(_transformCharacter.localRotation, NetworkRotation);
            
			HandleReceivingStarted();
		}

		protected override void ProcessFrame()
		{
			if (IsPhotonViewBind && !IsMine)
			{
				// Example: with 0.2 s smoothing and a 1 m gap at 60 fps, each frame moves about
				// 0.083 m, so the character arrives in about 0.2 s unless a new pose comes first.
				float t = Time.deltaTime / _smoothingTime;
				bool shouldApplyTransform = _funcCanApplyPose == null || _funcCanApplyPose();
				
				if (shouldApplyTransform)
				{
					_transformCharacter.localPosition =
						Vector3.MoveTowards(_transformCharacter.localPosition, NetworkPosition, _distanceCharacter * t);
					
					_transformCharacter.localRotation =
						Quaternion.RotateTowards(_transformCharacter.localRotation, NetworkRotation, _angleCharacter * t);
				}
			}
		}
		
		private void HandleReceivingStarted()
		{
			if (WasReceivingStarted)
				return;

			WasReceivingStarted = true;
			OnReceivingWasStarted();
		}
	}
}
