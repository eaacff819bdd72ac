/*
 * Mutable local-participant settings for a channel: role, which media to publish, dual stream and
 * video mode.
 */
using PrinoNo.AgoraLib.Runtime.Model.Enumerations;


namespace PrinoNo.AgoraLib.Runtime.Model.Data
{
	public class ChannelLocalOptionsData
	{
		public bool IsAudience { get; set; }

		public bool PublishAudio { get; set; }

		public bool PublishVideo { get; set; }

		public bool UseDualStream { get; set; }

		public VideoMode VideoMode { get; set; } = VideoMode.High;
	}
}
