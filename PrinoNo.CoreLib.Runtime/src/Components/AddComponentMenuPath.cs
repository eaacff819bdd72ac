/*
 * Keeps one constant root prefix; its trailing slash begins nested paths.
 */
namespace PrinoNo.CoreLib.Runtime.Components
{
	public static class AddComponentMenuPath
	{
		public const string Root = "PrinoNo/";
	}
}
