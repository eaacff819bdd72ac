/*
 * Debug levels, with values rising from None up to Uttermost.
 */
namespace PrinoNo.AssFramework.Runtime.App.Modules.Debug.Model.Enumerations
{
	public enum DebugLevel
	{
		None,
		Low,
		Medium,
		High,
		Uttermost
	}
}
