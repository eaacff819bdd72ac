/*
 * Three floating modes: None, Default and Minimal.
 */
namespace PrinoNo.AssFramework.Runtime.App.Modules.Window.Model.Enumerations
{
	public enum FloatingMode
	{
		None,
		Default,
		Minimal
	}
}
