// Stand-in for Photon Voice (Photon.Voice, Photon.Voice.Unity): the voice client connects and joins rooms like the
// Realtime loopback client (this client alone, so no remote voice is ever linked); the recorder records nothing on a
// machine without a microphone (level 0), speakers play nothing, and device enumeration lists no devices.
using System;
using System.Collections;
using System.Collections.Generic;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Voice
{
    public class LoadBalancingTransport : LoadBalancingClient
    {
    }

    public struct DeviceInfo
    {
        public DeviceInfo(string name) { Name = name; }
        public string Name { get; }
    }

    public interface IDeviceEnumerator : IEnumerable<DeviceInfo>
    {
        bool IsSupported { get; }
    }

    public class LevelMeter
    {
        public float CurrentPeakAmp { get; }
    }

    public static class Platform
    {
        // The platform's own audio input has no support on this machine.
        public static IDeviceEnumerator CreateAudioInEnumerator(LoadBalancingTransport logger)
        {
            return new DeviceList(false, new DeviceInfo[0]);
        }
    }

    class DeviceList : IDeviceEnumerator
    {
        readonly DeviceInfo[] devices;

        public DeviceList(bool supported, DeviceInfo[] devices)
        {
            IsSupported = supported;
            this.devices = devices;
        }

        public bool IsSupported { get; }
        public IEnumerator<DeviceInfo> GetEnumerator() { return ((IEnumerable<DeviceInfo>)devices).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}

namespace Photon.Voice.Unity
{
    public class VoiceConnection : MonoBehaviour
    {
        LoadBalancingTransport client;

        public AppSettings Settings;
        public event Action<Speaker> SpeakerLinked;

        public LoadBalancingTransport Client => client ?? (client = new LoadBalancingTransport());

        public bool ConnectUsingSettings(AppSettings overwriteSettings = null)
        {
            return Client.Connect(overwriteSettings ?? Settings);
        }
    }

    // The engine's microphones (UnityEngine.Microphone.devices).
    public class AudioInEnumerator : IDeviceEnumerator
    {
        public AudioInEnumerator(LoadBalancingTransport logger) { }

        public bool IsSupported => true;

        public IEnumerator<DeviceInfo> GetEnumerator()
        {
            foreach (var name in Microphone.devices) yield return new DeviceInfo(name);
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Recorder : MonoBehaviour
    {
        public enum MicType { Unity, Photon }

        readonly LevelMeter levelMeter = new LevelMeter();

        public byte InterestGroup { get; set; }
        public bool RecordingEnabled { get; set; }
        public bool RecordWhenJoined { get; set; }
        public bool ReliableMode { get; set; }
        public bool StopRecordingWhenPaused { get; set; }
        public bool TransmitEnabled { get; set; }
        public bool VoiceDetection { get; set; }
        public float VoiceDetectionThreshold { get; set; } = 0.01f;
        public MicType MicrophoneType { get; set; }
        public DeviceInfo MicrophoneDevice { get; set; }
        public LevelMeter LevelMeter => levelMeter;

        // Nothing is captured (no input device), so the level meter stays at 0.
        public void RestartRecording()
        {
        }
    }

    public class RemoteVoiceLink
    {
        public int PlayerId { get; internal set; }
    }

    public class Speaker : MonoBehaviour
    {
        public Action<Speaker> OnRemoteVoiceRemoveAction;
        public RemoteVoiceLink RemoteVoice { get; internal set; }
        public bool IsPlaying => false;
    }

    public class WebRtcAudioDsp : MonoBehaviour
    {
        public bool AEC { get; set; }
        public bool AecHighPass { get; set; }
        public bool HighPass { get; set; }
        public bool NoiseSuppression { get; set; }
        public bool AGC { get; set; }
        public bool VAD { get; set; }
    }
}
