/*
 * Base for components that drive two serialized game object lists in opposite directions:
 * ActivateDeactivate passes a flag to the first list's SetState and its negation to the second,
 * and Deactivate is that call with false.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using PrinoNo.CoreLib.Runtime.Components.Common;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace PrinoNo.CoreLib.Runtime.Components.Activators
{
	public abstract class BaseGameObjectsActivator : AutoSetOnValidateMonoBehaviour
	{
		private const string GameObjectsToShowPath = "_gameObjectsToShow";
		private const string GameObjectsToHidePath = "_gameObjectsToHide";

		/// <summary>
		/// Keeps values saved under the old field name when loading.
		/// </summary>
		[FormerlySerializedAs(GameObjectsToShowPath)]
		[SerializeField]
		protected List<GameObject> _gameObjectsToActivate;

		[FormerlySerializedAs(GameObjectsToHidePath)]
		[SerializeField]
		protected List<GameObject> _gameObjectsToDeactivate;

		
		public void Deactivate()
		{
			ActivateDeactivate(false);
		}
		
		protected void ActivateDeactivate(bool toActivate)
		{
			_gameObjectsToActivate.SetState(toActivate);
			_gameObjectsToDeactivate.SetState(!toActivate);
		}
	}
}
