/*
 * Links a network-spawned object to a local character. On Start it checks whether this client owns
 * the photon view and fetches or creates the local character for the owner's user id. It then
 * binds that character to the view and parents this object under it. OnDestroy unbinds whichever
 * character was linked.
 */
using System;
using System.Collections.Generic;
using SelviVio.Runtime.Core.Models.Users;
using Photon.Pun;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Common;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.App.Modules.Character.Entities
{
	public class NetworkCharacterEntity : AutoSetOnValidateMonoBehaviour
	{
		[SerializeField, AutoSet]
		private PhotonView _photonView;

		private bool _isMine;

		private MyLocalCharacterEntity _myLocalCharacter;
		private OtherLocalCharacterEntity _otherLocalCharacter;

		private void Awake()
		{
			// Replaces the observed components with an empty list before Start runs.
			_photonView.ObservedComponents = new List<Component>();
		}

		private void OnDestroy()
		{
			UnbindLocalCharacter();
		}

		private void Start()
		{
			InitValues();
			InitLocalCharacter();
		}
		
		private void InitValues()
		{
			_isMine = _photonView.IsMine;
		}

		private void InitLocalCharacter()
		{
			if (_isMine)
				_myLocalCharacter = InitLocalCharacter(CharacterModule.GetMyLocalCharacter, CharacterModule.CreateMyLocalCharacter);
			else
				_otherLocalCharacter = InitLocalCharacter(() => CharacterModule.GetOtherLocalCharacter(GetUserId()), CharacterModule.CreateOtherCharacter);
		}

		/// <summary>
		/// A newly created character takes this object's pose, while an existing one keeps its own.
		/// In both cases this object then sits at the character's origin as its child.
		/// </summary>
		private T InitLocalCharacter<T>(Func<T> getExistent, Func<int, T> funcCreate) where T : BaseLocalCharacterEntity
		{
			T existedLocalCharacter = getExistent();
			
			T localCharacter = existedLocalCharacter == null 
				? funcCreate(GetUserId())
				: existedLocalCharacter;

			Transform thisTransform = transform;
			Transform characterTransform = localCharacter.transform;
			
			Pose pose = (existedLocalCharacter == null ? thisTransform : characterTransform).GetPose();
			
			localCharacter.BindWith(_photonView);

			thisTransform.SetParent(characterTransform, false);

			thisTransform.SetLocalPose(Pose.identity);
			characterTransform.SetPose(pose);

			return localCharacter;
		}
		
		private void UnbindLocalCharacter()
		{
			if (_myLocalCharacter != null) 	
				_myLocalCharacter.Unbind();
			
			if (_otherLocalCharacter != null )
				_otherLocalCharacter.Unbind();
		}
		
		private int GetUserId()
		{
			// The owner's user id must be a decimal integer string; Int32.Parse throws otherwise.
			return Int32.Parse(_photonView.Owner.UserId);
		}
	}
}
