// Stand-in for the AVPro Video plug-in (RenderHeads.Media.AVProVideo): this machine has no video decoder. A player that
// is asked to open what this machine holds (a local file, a file:// URL or a Storage download address, as the web-request
// stand-in answers them) opens it as a player with no decoder would: on its next Update it reports MetaDataReady,
// FirstFrameReady and Started through its Events, with an unknown duration, a control that holds the seek time and the
// volume, and a blank texture of a fixed size as its frame. Anything else reports an Error event with LoadFailed.
// Its settings hold the values set on them.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace RenderHeads.Media.AVProVideo
{
    public enum MediaPathType
    {
        AbsolutePathOrURL = 0,
    }

    public class MediaPath
    {
        public MediaPath(string path, MediaPathType pathType)
        {
            Path = path;
            PathType = pathType;
        }

        public string Path { get; }
        public MediaPathType PathType { get; }
    }

    public enum ErrorCode
    {
        None = 0,
        LoadFailed = 100,
    }

    public class MediaPlayerEvent : UnityEvent<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>
    {
        public enum EventType
        {
            MetaDataReady,
            Started,
            FirstFrameReady,
            Error,
            Unstalled,
        }
    }

    public interface IMediaInfo
    {
        double GetDuration();
    }

    public interface IMediaControl
    {
        void SeekFast(double time);
        void SetVolume(float volume);
    }

    public interface ITextureProducer
    {
        Texture GetTexture(int index = 0);
        bool RequiresVerticalFlip();
    }

    public static class Android
    {
        public enum VideoApi
        {
            MediaPlayer = 0,
        }
    }

    public static class WebGL
    {
        public enum ExternalLibrary
        {
            None = 0,
            HlsJs = 2,
        }
    }

    public static class Windows
    {
        public enum VideoApi
        {
            WinRT = 2,
        }
    }

    public class MediaPlayer : MonoBehaviour
    {
        public class OptionsAndroid
        {
            public Android.VideoApi videoApi;
        }

        public class OptionsApple
        {
            public enum AudioMode
            {
                SystemDirect = 0,
            }

            public enum TextureFormat
            {
                BGRA = 0,
            }

            public AudioMode audioMode;
            public TextureFormat textureFormat;
        }

        public class OptionsWebGL
        {
            public WebGL.ExternalLibrary externalLibrary;
        }

        public class OptionsWindows
        {
            public Windows.VideoApi videoApi;
        }

        // What was opened and not yet reported: null while nothing is pending.
        bool? openPending;
        OpenedMedia opened;

        public OptionsAndroid PlatformOptionsAndroid = new OptionsAndroid();
        public OptionsApple PlatformOptionsIOS = new OptionsApple();
        public OptionsWebGL PlatformOptionsWebGL = new OptionsWebGL();
        public OptionsWindows PlatformOptionsWindows = new OptionsWindows();

        public bool AutoOpen { get; set; } = true;
        public bool AutoStart { get; set; } = true;
        public bool Loop { get; set; }
        public bool AudioMuted { get; set; }
        public MediaPlayerEvent Events { get; } = new MediaPlayerEvent();
        public MediaPath MediaPath { get; private set; }

        // Media is described, controlled and drawn only once it has opened.
        public IMediaInfo Info => opened;
        public IMediaControl Control => opened;
        public ITextureProducer TextureProducer => opened;

        public bool OpenMedia(MediaPath path, bool autoPlay = true)
        {
            MediaPath = path;
            opened = null;
            var request = new UnityWebRequest(path.Path);
            request.SendWebRequest();
            openPending = request.result == UnityWebRequest.Result.Success;
            return true;
        }

        public void CloseMedia()
        {
            openPending = null;
            opened = null;
        }

        public void Play() { }
        public void Pause() { }

        void Update()
        {
            if (openPending == null) return;
            bool success = openPending.Value;
            openPending = null;
            if (!success)
            {
                Events.Invoke(this, MediaPlayerEvent.EventType.Error, ErrorCode.LoadFailed);
                return;
            }
            opened = new OpenedMedia();
            Events.Invoke(this, MediaPlayerEvent.EventType.MetaDataReady, ErrorCode.None);
            Events.Invoke(this, MediaPlayerEvent.EventType.FirstFrameReady, ErrorCode.None);
            Events.Invoke(this, MediaPlayerEvent.EventType.Started, ErrorCode.None);
        }

        // Opened media without a decoder: no length is known and the frame stays blank.
        class OpenedMedia : IMediaInfo, IMediaControl, ITextureProducer
        {
            const int FrameWidth = 320, FrameHeight = 180;

            readonly Texture2D frame = new Texture2D(FrameWidth, FrameHeight);

            public double Time { get; private set; }
            public float Volume { get; private set; } = 1f;

            public double GetDuration() => double.PositiveInfinity;
            public void SeekFast(double time) => Time = time;
            public void SetVolume(float volume) => Volume = volume;
            public Texture GetTexture(int index = 0) => frame;
            public bool RequiresVerticalFlip() => false;
        }
    }
}
