/*
 * Calls MaterialOverridesModule.Activate each time its object is enabled.
 */
#nullable enable

using UnityEngine;

namespace SelviVio.Runtime.App.Modules.MaterialOverrides.Components
{
	public sealed class MaterialOverridesActivator : MonoBehaviour
	{
		private void OnEnable()
		{
			MaterialOverridesModule.Activate();
		}
	}
}
