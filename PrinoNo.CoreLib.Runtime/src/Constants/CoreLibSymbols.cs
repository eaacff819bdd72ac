/*
 * String constants for single characters and short separators used when building text.
 */
namespace PrinoNo.CoreLib.Runtime.Constants
{
	public static class CoreLibSymbols
	{
		public const string Alpha0 = "0";
		public const string Ampersand = "&";
		/// <summary>
		/// Arrow and Ellipsis are single non-ASCII characters, so an output encoding limited to
		/// ASCII would not keep them.
		/// </summary>
		public const string Arrow = "➡";
		public const string Asterisk = "*";
		public const string At = "@";
		/// <summary>
		/// Verbatim string, so this is one backslash; BackSlashAndSpace is a backslash followed by
		/// a space.
		/// </summary>
		public const string BackSlash = @"\";
		public const string BackSlashAndSpace = @"\ ";
		public const string CarriageReturn = "\r";
		public const string Colon = ":";
		public const string ColonAndSpace = ": ";
		public const string Comma = ",";
		public const string CommaAndSpace = ", ";
		public const string Dot = ".";
		public const string Ellipsis = "…";
		public const string Empty = "";
		/// <summary>
		/// ForwardSlash and Slash hold the same character, as do Hyphen and Minus, so either name
		/// gives identical output.
		/// </summary>
		public const string ForwardSlash = "/";
		public const string Hyphen = "-";
		public const string LeftAngleBracket = "<";
		public const string LeftCurlyBracket = "{";
		public const string Minus = "-";
		public const string NewLine = "\n";
		public const string Plus = "+";
		public const string QuotationMark = "\"";
		public const string RightAngleBracket = ">";
		public const string RightCurlyBracket = "}";
		public const string Semicolon = ";";
		public const string SemicolonAndSpace = "; ";
		public const string Slash = "/";
		public const string Space = " ";
		public const string Tab = "\t";
		public const string Underscore = "_";
	}
}
