/*
 * Base for preparing-flow screens, which routes their navigation through PreparingApp's screens
 * manager.
 */
using SelviVio.Runtime.App.Apps;

namespace SelviVio.Runtime.App.Screens.Preparing
{
	public abstract class BasePreparingScreen : BaseAppScreen<PreparingApp>
	{
		protected BasePreparingScreen() { }
	}
}
