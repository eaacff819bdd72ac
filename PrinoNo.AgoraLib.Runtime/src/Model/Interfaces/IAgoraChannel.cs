/*
 * Contract for a channel: exposes local and channel options, joins and leaves, applies options,
 * controls remote users' audio, video, pan and gain or video mode, and starts or stops screen
 * sharing.
 */
using PrinoNo.AgoraLib.Runtime.Model.Data;
using PrinoNo.AgoraLib.Runtime.Model.Enumerations;
using PrinoNo.AgoraLib.Runtime.Model.VO;


namespace PrinoNo.AgoraLib.Runtime.Model.Interfaces
{
	public interface IAgoraChannel
	{
		ChannelLocalOptionsData LocalOptions { get; }
		ChannelOptionsData      Options { get; }


		void Join();

		void Leave();

		void ApplyLocalOptions();

		void ApplyOptions( string channelName );

		void MuteRemoteAudio( uint uid, bool mute );

		void MuteRemoteVideo( uint uid, bool mute );

		void SetRemote( uint uid, double pan, double gain );

		void SetRemote( uint uid, VideoMode mode );

		void StartScreenShare( ScreenShareVariant variant );

		void StopScreenShare();
	}
}
