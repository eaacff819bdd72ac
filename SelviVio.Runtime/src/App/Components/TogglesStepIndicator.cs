/*
 * Shows steps as pooled toggles, one per step, with only the current step's toggle on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;

namespace SelviVio.Runtime.App.Components
{
	public class TogglesStepIndicator : BaseStepIndicator
	{
		[SerializeField]
		private Toggle _togglePrefab;
		[SerializeField]
		private Transform _togglesContainer;
		
		private readonly List<Toggle> _toggleItems = new List<Toggle>();

		public override void Show(int stepIndex, int numSteps)
		{
			// Previous toggles go back to the pool before the row is rebuilt.
			_toggleItems.ReleaseAndClear(_togglePrefab, _togglesContainer);

			// With one step or fewer no toggles are created.
			for (int i = 0; i < (numSteps > 1 ? numSteps : 0); i++)
			{
				var toggle = _togglePrefab.Get(_togglesContainer);
				toggle.isOn = i == stepIndex;
				
				_toggleItems.Add(toggle);
			}
		}
	}
}
