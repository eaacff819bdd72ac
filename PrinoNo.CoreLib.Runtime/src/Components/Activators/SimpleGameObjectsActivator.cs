using UnityEngine;

namespace PrinoNo.CoreLib.Runtime.Components.Activators
{
	/// <summary>
	/// Component <c>SimpleGameObjectsActivator</c> is used to select game objects which need to be shown and then perform
	/// <c>SetActive()</c> method invocation with either <c>OnEnable()</c>, <c>Awake()</c> or <c>OnDisable()</c> (for the reverse active state).
	/// </summary>
	/// <item>
	/// <description>Usage: Attach to the object to show on enable and reverse on disable.</description>
	/// </item>
	[AddComponentMenu(AddComponentMenuPath.Root + nameof(SimpleGameObjectsActivator))]
	public class SimpleGameObjectsActivator : BaseGameObjectsActivator
	{
		[SerializeField]
		private bool _oneShot;
		
		[SerializeField]
		private bool _toReverseOnDisable = true;
		
		private void OnEnable()
		{
			if (!_oneShot)
			{
				ActivateDeactivate(true);
			}
		}
		
		private void Start()
		{
			if (_oneShot)
			{
				ActivateDeactivate(true);
			}
		}

		/// <summary>
		/// Reverses even in one-shot mode, so a later re-enable in that mode will not reactivate.
		/// </summary>
		private void OnDisable()
		{
			if (_toReverseOnDisable)
			{
				ActivateDeactivate(false);
			}
		}
	}
}
