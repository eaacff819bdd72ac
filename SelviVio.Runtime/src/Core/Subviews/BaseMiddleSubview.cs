/*
 * Middle-layer subviews push the Middle UI mode, leave spin mode alone, and can be hidden by
 * Escape.
 */
using SelviVio.Runtime.Libs.InputLib.Modules.Input.Model.Enumerations;

namespace SelviVio.Runtime.Core.Subviews
{
	public abstract class BaseMiddleSubview : BaseAffectsInputSubview
	{
		protected override UIMode UIMode       => UIMode.Middle;
		
		protected override bool   ToChangeSpinMode => false;
	}
}
