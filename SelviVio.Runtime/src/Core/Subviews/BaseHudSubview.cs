/*
 * HUD subviews push no UI or spin mode and ignore keys, so Escape never hides them.
 */
using SelviVio.Runtime.Libs.InputLib.Modules.Input.Model.Enumerations;

namespace SelviVio.Runtime.Core.Subviews
{
	public abstract class BaseHudSubview : BaseAffectsInputSubview
	{
		protected override UIMode UIMode       => UIMode.Hud;
		
		protected override bool   ToChangeSpinMode => false;
		
		protected override void ProcessKeysInput() { }
	}
}
