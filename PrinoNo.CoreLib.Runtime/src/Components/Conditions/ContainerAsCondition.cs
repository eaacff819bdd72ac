/*
 * Condition tied to another ConditionsContainer: it is respected when that container's
 * AreRespected equals _areRespected, and while handlers are added it subscribes UpdateStateImpl to
 * the container's OnStateChanged.
 */
using UnityEngine;

namespace PrinoNo.CoreLib.Runtime.Components.Conditions
{
	/// <item>
	/// <description>Usage: Enable Canvas if Device is mobile.</description>
	/// </item>
	public class ContainerAsCondition : BaseCondition
	{
		[SerializeField] 
		private ConditionsContainer _container;
	
		[SerializeField]
		private bool _areRespected = true;

		protected override void AddHandlersImpl()
		{
			_container.OnStateChanged += UpdateStateImpl;
		}
		
		protected override void RemoveHandlersImpl()
		{
			_container.OnStateChanged -= UpdateStateImpl;
		}
		
		protected override bool IsConditionRespected() 
			=> _container.AreRespected == _areRespected;
	}
}
