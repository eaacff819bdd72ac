using System.Collections.Generic;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace PrinoNo.CoreLib.Runtime.Components.Activators
{
	/// <summary>
	/// Component <c>ActivatorByPlatforms</c> is used to select game objects which need to be shown and then perform
	/// <c>SetActive()</c> method invocation by current or compilation platform.
	/// <c>TargetPlatforms</c> property is used to get target platforms.
	/// </summary>
	/// <item>
	/// <description>Usage: Set on the High-Poly model only to iOS and Android devices, use other models on desktop.</description>
	/// </item>
	[AddComponentMenu(AddComponentMenuPath.Root + nameof(ActivatorByPlatforms))]
	public class ActivatorByPlatforms : BaseGameObjectsActivator
	{
		[SerializeField]
		private bool _useCompilationPlatform = true;
		
		[SerializeField]
		private List<RuntimePlatform> _targetPlatforms;

		/// <summary>
		/// Decided once in Awake; the platform is fixed for the run, so it is not rechecked on
		/// enable.
		/// </summary>
		private void Awake()
		{
			var currentPlatform = _useCompilationPlatform
				? ApplicationUtil.CompilationPlatform
				: Application.platform;
			
			// An empty target list deactivates the activate list and activates the deactivate list
			// on every platform.
			var toActivate = _targetPlatforms.Contains(currentPlatform);
			
			ActivateDeactivate(toActivate);
		}
	}
}
