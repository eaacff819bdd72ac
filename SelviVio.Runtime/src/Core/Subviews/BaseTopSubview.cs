/*
 * Top-layer subviews push the Top UI mode and a None spin mode while they are enabled.
 */
using SelviVio.Runtime.Libs.InputLib.Modules.Input.Model.Enumerations;

namespace SelviVio.Runtime.Core.Subviews
{
	public abstract class BaseTopSubview : BaseAffectsInputSubview
	{
		protected override UIMode UIMode       => UIMode.Top;
		
		protected override bool   ToChangeSpinMode => true;
	}
}
