/*
 * Format strings: F3 gives three decimals, and mm\:ss is a TimeSpan minutes:seconds format.
 */
namespace PrinoNo.CoreLib.Runtime.Constants
{
	public static class CoreLibStrings
	{
		public const string FormatF3 = "F3";
		public const string FormatMmSs = "mm\\:ss";
	}
}
