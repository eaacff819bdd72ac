/*
 * Regular expression patterns; FormatSearch is a string.Format template.
 */
namespace PrinoNo.CoreLib.Runtime.Constants
{
	public static class CoreLibRegulars
	{
		/// <summary>
		/// With {0} set to "tex", this matches a whole word starting with it, such as "texture_01".
		/// </summary>
		public const string FormatSearch = @"\b({0}\S*)\b";
		
		/// <summary>
		/// (?i) makes the match case-insensitive, so a name ending in "_lod2" matches too.
		/// </summary>
		public const string LodSuffix = "(?i)_LOD[0-9]{1,}$";
		
		public const string Numeric = "[0-9]";
		
		public const string NumericPrefix = "^[0-9]{1,}_";
		
		public const string NonNumeric = "[^0-9]";
		
		public const string NonAlphanumericOrUnderscore = @"[^a-zA-Z0-9_]";
		
		public const string TextureSuffix = "(?i)_(AL|N|U)$";
	}
}
