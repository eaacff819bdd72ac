/*
 * Plays videos shared by URL. Each URL has one Info record that holds its consumers, state,
 * player, texture and cloned materials. Play moves a record from Off to Preparing and opens a
 * media player, reusing a pooled one or adding a new component. Events from the player then apply
 * loop, seek, pause and volume, and switch the state to Visible once a texture exists. Stop drops
 * one consumer, and when none are left it closes the player and returns it to a pool. Init must
 * run for changes to the global video volume to reach playing videos.
 */
using System;
using System.Collections.Generic;
using SelviVio.Runtime.Core.Models.Local;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.Events;
using PrinoNo.AssFramework.Runtime.Core.Services;
using PrinoNo.CoreLib.Runtime.Enumerations;
using PrinoNo.CoreLib.Runtime.Patterns;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Core.Services.VideoPlayer
{
    public class VideoPlayerService : BaseMonoService<VideoPlayerService>
    {
        /// <summary>
        /// Seconds a released player must wait in the pool before GetMediaPlayer may hand it out
        /// again.
        /// </summary>
        private const float DelayInPool = 3.0f;

        /// <summary>
        /// Raised with the URL after every handled player event and after Stop. The empty default
        /// handler lets Invoke run without a null check.
        /// </summary>
        public static event Action<string> OnUpdated = _ => { };
                
        /// <summary>
        /// Holds one record per URL, made on first lookup by any public method, including read-only
        /// ones such as IsPaused. Stop does not remove entries.
        /// </summary>
        private static readonly Dictionary<string, Info> InfoByUrl    = new();
        private static readonly List<PooledPlayer>       PlayersPool  = new();

        public static void Init()
        {
            LocalModel.OnVideosVolumeChanged += VideosVolumeHandler;
        }
        
        /// <summary>
        /// Loop, pause and start-time settings live on the shared record, so the latest caller
        /// overrides them for every consumer of the URL. TimePlayCalled lets ApplyLoopAndTime add
        /// the time spent opening the media to the requested offset.
        /// </summary>
        public static void Play(string url, object consumer, bool isLoop = false, float? time = null)
        {
            var info = GetInfo(url);
            CollectionsUtil.EnsureAdded(info.Consumers, consumer);
            info.IsLoop = isLoop;
            info.Paused = false;
            info.Time = time;
            info.TimePlayCalled = Time.realtimeSinceStartup;
            Play(info, url);
        }
        
        /// <summary>
        /// With no player yet, only the flag is set. HandlePlayOrPause reads it when the first
        /// frame is ready.
        /// </summary>
        public static void Pause(string url)
        {
            var info = GetInfo(url);
            info.Paused = true;
            if (info.MediaPlayer != null) PlayOrPause(info);
        }

        /// <summary>
        /// Removes one consumer reference, and removing an unknown consumer changes nothing. The
        /// player is closed only when the list becomes empty.
        /// </summary>
        public static void Stop(string url, object consumer)
        {
            var info = GetInfo(url);
            info.Consumers.Remove(consumer);
            if (info.Consumers.Count == 0)
            {
                Stop(info, url);
            }
        }

        /// <summary>
        /// The stored volume is multiplied by LocalModel.VideosVolume. Before the URL is Visible it
        /// is only stored and gets applied by later player events.
        /// </summary>
        public static void SetVolume(string url, float volume)
        {
            var info = GetInfo(url);
            info.Volume = volume;
            ApplyVolume(info);
        }

        public static FlipModes GetFlips(string url) => GetInfo(url).FlipModes;

        /// <summary>
        /// Keeps one clone per draft for each URL, so the shared draft is never changed. A new
        /// clone starts with the current texture and flip UVs.
        /// </summary>
        public static Material GetMaterial(string url, Material draft)
        {
            var info = GetInfo(url);
            return info.MaterialByDraft.TryGetValue(draft, out var material) 
                ? material 
                : AddMaterial(info, draft);
        }

        public static Texture GetTexture(string url) => GetInfo(url).Texture;

        public static bool IsPaused(string url) => GetInfo(url).Paused;

        public static bool IsVisible(string url) => GetInfo(url).State == State.Visible;

        private static Info GetInfo(string url) => CollectionsUtil.GetOrAddNew(url, InfoByUrl);

        /// <summary>
        /// Finds the record through the player's media path. Events for an Off record, such as
        /// those arriving after Stop, are ignored. Duration must be read before loop and seek
        /// because the seek wraps by it. The texture step must come before volume because volume
        /// applies only once the state is Visible.
        /// </summary>
        private static void MediaPlayerHandler(MediaPlayer player, MediaPlayerEvent.EventType eventType, ErrorCode errorCode)
        {
            var url = player.MediaPath.Path;
            var info = GetInfo(url);
            if (info.State == State.Off) return;
            
            HandleDuration(info, player);
            HandleLoopAndTime(info, eventType);
            HandlePlayOrPause(info, eventType);
            HandleTexture(info, player);
            ApplyVolume(info);
            OnUpdated.Invoke(url);
        }

        private static void VideosVolumeHandler()
        {
            foreach (var info in InfoByUrl.Values)
            {
                ApplyVolume(info);
            }
        }

        private static void HandleDuration(Info info, MediaPlayer player)
        {
            if (player.Info == null) return;
            var mediaPlayerDuration = player.Info.GetDuration();
            // GetDuration returns a double, which is narrowed to float and capped at
            // float.MaxValue.
            info.Duration = mediaPlayerDuration < float.MaxValue ? (float)mediaPlayerDuration : float.MaxValue;
        }
        
        private static void HandleLoopAndTime(Info info, MediaPlayerEvent.EventType eventType)
        {
            // Loop and seek are applied again on metadata, start and recovery from a stall,
            // because the player may not accept them earlier.
            if (eventType is MediaPlayerEvent.EventType.MetaDataReady
                                                or MediaPlayerEvent.EventType.Started
                                                or MediaPlayerEvent.EventType.Unstalled)
            {
                ApplyLoopAndTime(info);
            }
        }
        
        private static void HandlePlayOrPause(Info info, MediaPlayerEvent.EventType eventType)
        {
            // Applies the stored Paused flag once the first frame exists.
            if (eventType == MediaPlayerEvent.EventType.FirstFrameReady)
            {
                PlayOrPause(info);
            }
        }
        
        private static void HandleTexture(Info info, MediaPlayer player)
        {
            var textureProducer = player.TextureProducer;
            var texture = textureProducer?.GetTexture();
            if (texture != null)
            {
                // The first event that yields a texture makes the URL Visible. Every event pushes
                // the texture and flip to all cloned materials.
                info.FlipModes = textureProducer.RequiresVerticalFlip() ? FlipModes.Vertical : FlipModes.None;
                info.State = State.Visible;
                UpdateTexture(info, texture);
            }
        }
        
        /// <summary>
        /// In Preparing nothing is done, because the settings already stored on the record are
        /// applied by later events. In Visible they take effect at once.
        /// </summary>
        private static void Play(Info info, string url)
        {
            switch (info.State)
            {
                case State.Off:
                    info.State = State.Preparing;
                    OpenMedia(info, url);
                    break;
                
                case State.Preparing: break;
                
                case State.Visible:
                    PlayOrPause(info);
                    ApplyLoopAndTime(info);
                    break;
                
                default: throw new ArgumentOutOfRangeException();
            }
        }

        private static void PlayOrPause(Info info)
        {
            if (info.Paused)
            {
                info.MediaPlayer.Pause();
            }
            else
            {
                info.MediaPlayer.Play();
            }
        }

        private static void Stop(Info info, string url)
        {
            // Set to Off first so that events the player still raises are ignored. A null texture
            // clears every cloned material.
            info.State = State.Off;
            UpdateTexture(info, null);
            
            CloseMedia(info);
            
            OnUpdated.Invoke(url);
        }
        
        private static void OpenMedia(Info info, string url)
        {
            var mediaPath = new MediaPath(url, MediaPathType.AbsolutePathOrURL);
            // HLS playlists ending in .m3u8, in any letter case, use the hls.js library on WebGL.
            // Every other URL uses none.
            var externalLibrary = url.EndsWith(".m3u8", StringComparison.OrdinalIgnoreCase)
                ? WebGL.ExternalLibrary.HlsJs
                : WebGL.ExternalLibrary.None;

            info.MediaPlayer ??= GetMediaPlayer();
            // Audio stays muted until ApplyVolume unmutes it once the URL is Visible.
            info.MediaPlayer.AudioMuted = true;
            info.MediaPlayer.PlatformOptionsWebGL.externalLibrary = externalLibrary;
            info.MediaPlayer.OpenMedia(mediaPath, true);
        }
        
        private static void CloseMedia(Info info)
        {
            var mediaPlayer = info.MediaPlayer;
            if (mediaPlayer != null)
            {
                mediaPlayer.CloseMedia();
                // The record drops the player before it is pooled, so a later Play calls
                // GetMediaPlayer again.
                info.MediaPlayer = null;
                ReleaseMediaPlayer(mediaPlayer);
            }
        }

        /// <summary>
        /// Seeks to the start offset plus the time elapsed since Play, wrapped by the duration. For
        /// example, offset 10, elapsed 2.5 and duration 8 give 12.5 % 8 = 4.5. While the duration
        /// is unknown it stays float.MaxValue and the modulo changes nothing. Time is not cleared,
        /// so each later unstall seeks again from the original Play moment.
        /// </summary>
        private static void ApplyLoopAndTime(Info info)
        {
            var mediaPlayer = info.MediaPlayer;
            var mediaControl = mediaPlayer.Control;
            mediaPlayer.Loop = info.IsLoop;

            if (info.Time is float startTime)
            {
                var delayTime = Time.realtimeSinceStartup - info.TimePlayCalled;
                var realTime = (startTime + delayTime) % info.Duration;
                mediaControl?.SeekFast(realTime);
            }
        }
        
        private static void ApplyVolume(Info info)
        {
            if (info.State == State.Visible)
            {
                // A URL volume of 0.5 with a global volume of 0.8 gives 0.4.
                var volume = info.Volume * LocalModel.VideosVolume;
                info.MediaPlayer.AudioMuted = false;
                info.MediaPlayer.Control?.SetVolume(volume);
            }
        }
        
        /// <summary>
        /// Scans from the newest entry and takes the first one whose delay has passed. If none has,
        /// it adds a fresh component.
        /// </summary>
        private static MediaPlayer GetMediaPlayer()
        {
            var time = Time.realtimeSinceStartup;
            for (var i = PlayersPool.Count - 1; i >= 0; i--)
            {
                var item = PlayersPool[i];
                if (time >= item.ReadyTime)
                {
                    PlayersPool.RemoveAt(i);
                    return item.MediaPlayer;
                }
            }
            return AddMediaPlayer();
        }
        
        private static MediaPlayer AddMediaPlayer()
        {
            // Players are components on the service's own Instance GameObject.
            var result = Instance.gameObject.AddComponent<MediaPlayer>();
            // Auto open and auto start are off so playback begins only through OpenMedia.
            result.AutoOpen = false;
            result.AutoStart = false;
            result.PlatformOptionsAndroid.videoApi = Android.VideoApi.MediaPlayer;
            result.PlatformOptionsIOS.audioMode = MediaPlayer.OptionsApple.AudioMode.SystemDirect;
            result.PlatformOptionsIOS.textureFormat = MediaPlayer.OptionsApple.TextureFormat.BGRA;
            // OpenMedia overwrites this default for each URL.
            result.PlatformOptionsWebGL.externalLibrary = WebGL.ExternalLibrary.HlsJs;
            result.PlatformOptionsWindows.videoApi = Windows.VideoApi.WinRT;
            // All players share one static handler, which tells them apart by media path.
            result.Events.AddListener(MediaPlayerHandler);
            return result;
        }
        
        private static void ReleaseMediaPlayer(MediaPlayer player)
        {
            // A player released at 100 s becomes reusable at 103 s.
            var readyTime = Time.realtimeSinceStartup + DelayInPool;
            var item = new PooledPlayer(player, readyTime);
            PlayersPool.Add(item);
        }
        
        private static Material AddMaterial(Info info, Material draft)
        {
            var draftMaterial = new Material(draft);
            info.MaterialByDraft[draft] = draftMaterial;
            UpdateMaterial(info, draftMaterial);
            return draftMaterial;
        }
        
        private static void UpdateMaterial(Info info, Material material)
        {
            var uv = RectUtil.GetRectUV(info.FlipModes);
            material.mainTexture = info.Texture;
            material.mainTextureOffset = uv.position;
            material.mainTextureScale = uv.size;
        }

        private static void UpdateTexture(Info info, Texture texture)
        {
            info.Texture = texture;
            foreach (var material in info.MaterialByDraft.Values)
            {
                UpdateMaterial(info, material);
            }
        }

        private readonly struct PooledPlayer
        {
            public readonly MediaPlayer MediaPlayer;
            public readonly float ReadyTime;

            public PooledPlayer(MediaPlayer mediaPlayer, float readyTime)
            {
                MediaPlayer = mediaPlayer;
                ReadyTime = readyTime;
            }
        }

        /// <summary>
        /// Lifecycle of a URL: Off, then Preparing while opening, then Visible once a texture
        /// exists. Stop returns it to Off.
        /// </summary>
        private enum State
        {
            Off,
            Preparing,
            Visible,
        }
        
        private class Info
        {
            public List<object> Consumers { get; } = new();
            public Dictionary<Material, Material> MaterialByDraft { get; } = new();
            /// <summary>
            /// Starts at float.MaxValue so the seek modulo is a no-op until the player reports a
            /// duration.
            /// </summary>
            public float Duration { get; set; } = float.MaxValue;
            public float Volume { get; set; } = 1;
            
            public FlipModes FlipModes { get; set; }
            public bool IsLoop { get; set; }
            public MediaPlayer MediaPlayer { get; set; }
            public bool Paused { get; set; }
            public State State { get; set; }
            public Texture Texture { get; set; }
            /// <summary>
            /// Null means no seek. A value is a start offset in seconds.
            /// </summary>
            public float? Time { get; set; }
            public float TimePlayCalled { get; set; }
        }
    }
}
