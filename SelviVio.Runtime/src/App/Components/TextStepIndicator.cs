/*
 * Shows the step as one-based text, e.g. index 1 of 5 gives "2 / 5"; one step or fewer gives empty
 * text.
 */
using TMPro;
using UnityEngine;

namespace SelviVio.Runtime.App.Components
{
	public class TextStepIndicator : BaseStepIndicator
	{
		[SerializeField]
		private string _stepFormat = "{0} / {1}";
		[SerializeField]
		private TMP_Text _textStep;

		public override void Show(int stepIndex, int numSteps)
		{
			_textStep.text = numSteps > 1 ? string.Format(_stepFormat, (stepIndex + 1), numSteps) : string.Empty;
		}
	}
}
