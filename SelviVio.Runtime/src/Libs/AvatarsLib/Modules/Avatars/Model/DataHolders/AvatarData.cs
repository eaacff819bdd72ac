/*
 * Holds the serializable avatar references (animator, root transform, hand and head transforms)
 * and wraps them in a DataHolder subclass so they can be passed around as one unit.
 */
using System;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Patterns.DataHolder;
using UnityEngine;

namespace SelviVio.Runtime.Libs.AvatarsLib.Modules.Avatars.Model.DataHolders
{
	[Serializable]
	public class AvatarData
	{
		#region Public Properties, Fields

		[AutoSet]
		public Animator _animator;
		[AutoSet]
		public Transform _transform;
		public Transform _transformHand;
		public Transform _transformHead;

		#endregion
	}

	public class AvatarHolder : DataHolder<AvatarData>
	{
	}
}
