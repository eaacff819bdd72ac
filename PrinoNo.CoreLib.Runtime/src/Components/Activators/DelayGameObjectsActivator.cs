using UnityEngine;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace PrinoNo.CoreLib.Runtime.Components.Activators
{
	/// <summary>
	/// Component <c>DelayGameObjectsActivator</c> is used to select game objects which need to be shown and then perform
	/// <c>SetActive()</c> method invocation with specified delay either <c>OnEnable()</c> or <c>Awake()</c> (if needs to be invoked
	/// only on the first time).
	/// </summary>
	/// <item>
	/// <description>Usage: Attach default image prefab to test Image Card instead of actual prefab.</description>
	/// </item>
	[AddComponentMenu(AddComponentMenuPath.Root + nameof(DelayGameObjectsActivator))]
	public class DelayGameObjectsActivator : BaseGameObjectsActivator
	{
		[SerializeField]
		private float _delay;
		
		[SerializeField]
		private bool _oneShot;
		
		private void OnEnable()
		{
			if (!_oneShot)
			{
				ActivateDeactivateAfterDelay();
			}
		}
		
		/// <summary>
		/// One-shot runs from Start, so it fires only on the first enable of the component.
		/// </summary>
		private void Start()
		{
			if (_oneShot)
			{
				ActivateDeactivateAfterDelay();
			}
		}

		/// <summary>
		/// Always activates after the delay; there is no reverse path here, so
		/// _gameObjectsToDeactivate end up inactive.
		/// </summary>
		private void ActivateDeactivateAfterDelay()
		{
			CoroutinesUtil.CallAfter(
				_delay, 
				this,
				() =>
				{
					ActivateDeactivate(true);
				});
		}
	}
}
