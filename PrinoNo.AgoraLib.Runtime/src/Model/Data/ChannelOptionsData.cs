/*
 * Mutable channel-wide settings: indication options, three video profiles and flags for profile,
 * dual stream, screen-share frames, latency and video.
 */
using PrinoNo.AgoraLib.Runtime.Model.VO;


namespace PrinoNo.AgoraLib.Runtime.Model.Data
{
	public class ChannelOptionsData
	{
		/// <summary>
		/// These option properties are structs, so unset ones hold all-zero fields rather than
		/// null.
		/// </summary>
		public IndicationOptions	Indication		{ get; set; }
		public VideoOptions			VideoHigh		{ get; set; }
		public VideoOptions			VideoLow		{ get; set; }
		public VideoOptions			VideoScreenShare{ get; set; }

		public bool UseBroadcastProfile { get; set; }
		public bool UseDualStream		{ get; set; }
		public bool UseScreenShareFrame { get; set; }
		public bool UseUltraLatency		{ get; set; }
		public bool UseVideo			{ get; set; }
	}
}
