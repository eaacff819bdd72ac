using System;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Conditions;

namespace PrinoNo.CoreLib.Runtime.Components.Activators
{
	/// <summary>
	/// Component <c>ConditionGameObjectsActivator</c> is used to select game objects which need to be shown and then perform
	/// <c>SetActive()</c> method invocation by <c>ConditionsContainer</c> passing condition state as a parameter.
	/// </summary>
	/// <seealso cref="ConditionsContainer"/>
	/// <item>
	/// <description>Usage: Attach to the container of the Virtual Environment to activate the container only when VPS is not activated or mobile device is not connected to the laptop with Unity Editor.</description>
	/// </item>
	[AddComponentMenu(AddComponentMenuPath.Root + nameof(ConditionGameObjectsActivator))]
	[RequireComponent(typeof(ConditionsContainer))]
	public sealed class ConditionGameObjectsActivator : BaseGameObjectsActivator
	{
		/// <summary>
		/// Filled by AutoSet in the editor; RequireComponent ensures a container exists on the same
		/// object.
		/// </summary>
		[SerializeField, AutoSet]
		private ConditionsContainer _conditionsContainer;
		
		/// <summary>
		/// Subscribes in Awake so changes raised during the container's OnEnable are not missed.
		/// </summary>
		private void Awake()
		{
			_conditionsContainer.OnStateChanged += UpdateView;
		}
		
		/// <summary>
		/// Start applies the current state once, because the container raises no event when its
		/// first result is false.
		/// </summary>
		private void Start()
		{
			UpdateView();
		}
		
		private void OnDestroy()
		{
			_conditionsContainer.OnStateChanged -= UpdateView;
		}
		private void UpdateView()
		{
			ActivateDeactivate(_conditionsContainer.AreRespected);
		}
	}
}
