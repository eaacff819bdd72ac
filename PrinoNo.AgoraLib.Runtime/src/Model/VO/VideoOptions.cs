/*
 * Immutable video profile: width, height and frame rate, limited to 32767, 32767 and 255 by their
 * types.
 */
namespace PrinoNo.AgoraLib.Runtime.Model.VO
{
	public readonly struct VideoOptions
	{
		public readonly short Width;
		public readonly short Height;
		public readonly byte FrameRate;

		public VideoOptions( short width, short height, byte frameRate ) {
			Width		= width;
			Height		= height;
			FrameRate	= frameRate;
		}
	}
}
