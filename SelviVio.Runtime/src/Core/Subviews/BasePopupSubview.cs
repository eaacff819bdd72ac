/*
 * Popup subviews push the Popup UI mode and a None spin mode while they are enabled.
 */
using SelviVio.Runtime.Libs.InputLib.Modules.Input.Model.Enumerations;

namespace SelviVio.Runtime.Core.Subviews
{
	public abstract class BasePopupSubview : BaseAffectsInputSubview
	{
		protected override UIMode UIMode       => UIMode.Popup;
		
		protected override bool   ToChangeSpinMode => true;
	}
}
