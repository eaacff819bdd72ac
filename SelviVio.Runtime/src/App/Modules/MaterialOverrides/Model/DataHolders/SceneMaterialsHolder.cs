/*
 * Registers its scene materials with MaterialOverridesModule while enabled and unregisters them
 * when disabled, triggering a reapply each time.
 */
#nullable enable

using PrinoNo.CoreLib.Runtime.Patterns.DataHolder;

namespace SelviVio.Runtime.App.Modules.MaterialOverrides.Model.DataHolders
{
	public class SceneMaterialsHolder : DataHolder<SceneMaterialsData>
	{
		private void OnEnable()
		{
			MaterialOverridesModule.Register(_data);
		}

		private void OnDisable()
		{
			MaterialOverridesModule.Unregister(_data);
		}
	}
}
