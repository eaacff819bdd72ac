using UnityEngine;
using UnityEngine.Serialization;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace PrinoNo.CoreLib.Runtime.Components.Activators
{
	/// <summary>
	/// Component <c>GameObjectsActivator</c> is used to select game objects which need to be shown and then perform
	/// <c>SetActive()</c> method directly or via Inspector's actions handling (e.g. <c>Button</c> component's <c>OnClick()</c> event).
	/// </summary>
	/// <seealso cref="GameObjectUtil.SetState"/>
	[AddComponentMenu(AddComponentMenuPath.Root + "GameObjectsActivator")]
	public class GameObjectsActivator : BaseGameObjectsActivator
	{
		/// <summary>
		/// Public entry point so Inspector events such as a Button OnClick can pass the state.
		/// </summary>
		public void PerformActivateDeactivate(bool toActivate)
		{
			ActivateDeactivate(toActivate);
		}
	}
}
