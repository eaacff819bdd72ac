// Stand-in for the AVPro Video plug-in (RenderHeads.Media.AVProVideo): this machine has no video decoder, so a player
// that is asked to open a path reports, on its next Update, an Error event with LoadFailed through its Events; it never
// has media info, a control or a texture. Its settings hold the values set on them.
using UnityEngine;
using UnityEngine.Events;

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

        bool openFailed;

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

        // Nothing is ever opened, so there is no media to describe, control or draw.
        public IMediaInfo Info => null;
        public IMediaControl Control => null;
        public ITextureProducer TextureProducer => null;

        public bool OpenMedia(MediaPath path, bool autoPlay = true)
        {
            MediaPath = path;
            openFailed = true;
            return true;
        }

        public void CloseMedia()
        {
            openFailed = false;
        }

        public void Play() { }
        public void Pause() { }

        void Update()
        {
            if (!openFailed) return;
            openFailed = false;
            Events.Invoke(this, MediaPlayerEvent.EventType.Error, ErrorCode.LoadFailed);
        }
    }
}
