/*
 * Verbatim string, so it holds the six escape characters literally, not one character.
 */
namespace PrinoNo.CoreLib.Runtime.Constants
{
	public static class CoreLibUnicodeStrings
	{
		public const string Ampersand = @"\u0026";
	}
}
