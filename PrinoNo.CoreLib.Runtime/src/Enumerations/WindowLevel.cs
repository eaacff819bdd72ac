/*
 * Byte enum; Unknown is 0, the default of an unset field.
 */
namespace PrinoNo.CoreLib.Runtime.Enumerations
{
	public enum WindowLevel : byte
	{
		Unknown = 0,
		Normal = 1,
		Floating = 2
	}
}
