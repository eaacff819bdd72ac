/*
 * Two video quality levels; default(VideoMode) is Low, the first member.
 */
namespace PrinoNo.AgoraLib.Runtime.Model.Enumerations
{
	public enum VideoMode
	{
		Low,
		High
	}
}
