/*
 * Immutable indication settings: Interval, Smooth, Vad and Volume, stored by the constructor
 * exactly as passed, with no validation.
 */
namespace PrinoNo.AgoraLib.Runtime.Model.VO
{
	public readonly struct IndicationOptions
	{
		public readonly short Interval;
		public readonly byte Smooth;
		public readonly bool Vad;
		public readonly byte Volume;

		public IndicationOptions( short interval, byte smooth, bool vad, byte volume ) {
			Interval = interval;
			Smooth   = smooth;
			Vad      = vad;
			Volume   = volume;
		}
	}
}
