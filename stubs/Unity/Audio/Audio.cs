// Stand-in for the Unity engine's audio (UnityEngine: AudioSource, AudioListener, AudioSettings, AudioSpeakerMode):
// there is no sound device; sources and listeners hold the values set on them and nothing is heard.
namespace UnityEngine
{
    public enum AudioSpeakerMode
    {
        Stereo = 2,
    }

    public static class AudioSettings
    {
        public static int outputSampleRate => 48000;
        public static AudioSpeakerMode speakerMode => AudioSpeakerMode.Stereo;
    }

    public class AudioListener : Behaviour
    {
    }

    public class AudioSource : Behaviour
    {
        float pan, level = 1f;

        public bool mute { get; set; }
        public float panStereo { get => pan; set => pan = Mathf.Clamp(value, -1f, 1f); }
        public float volume { get => level; set => level = Mathf.Clamp01(value); }

        // There is no sound device: playing starts nothing that is heard.
        public void Play() { }
    }
}
