/*
 * Base for views that show the current step out of a total.
 */
namespace SelviVio.Runtime.App.Components
{
	public abstract class BaseStepIndicator : UnityEngine.MonoBehaviour
	{
		public abstract void Show(int stepIndex, int numSteps);
	}
}
