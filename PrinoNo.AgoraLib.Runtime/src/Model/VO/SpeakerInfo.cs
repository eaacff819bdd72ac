/*
 * Immutable per-user record of Vad and Volume values, keyed by Uid.
 */
namespace PrinoNo.AgoraLib.Runtime.Model.VO
{
	public readonly struct SpeakerInfo
	{
		public readonly uint Uid;
		public readonly uint Vad;
		public readonly uint Volume;

		public SpeakerInfo( uint uid, uint vad, uint volume ) {
			Uid    = uid;
			Vad    = vad;
			Volume = volume;
		}
	}
}
