/*
 * Byte enum with implicit values 0 to 4; Unknown is the default zero.
 */
namespace PrinoNo.CoreLib.Runtime.Enumerations
{
	public enum WindowStyle : byte
	{
		Unknown,
		Default,
		DefaultFullScreen,
		Borderless,
		Titled
	}
}
