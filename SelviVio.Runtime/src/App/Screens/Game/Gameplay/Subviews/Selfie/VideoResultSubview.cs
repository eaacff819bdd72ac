/*
 * Plays back a recorded selfie video. Show(path) clears the old frame, prepares the file saver for
 * the path and opens the panel. On enable the panel starts playback and listens for player
 * updates, copying each new frame and its flip-corrected UV rect into the image. On disable it
 * stops playback and deletes the video file.
 */
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Services.VideoPlayer;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.App.Screens.Game.Gameplay.Subviews.Selfie
{
    public class VideoResultSubview : BaseResultSubview
    {
        private string _videoPath = string.Empty;
        protected override string MessageId => LocalizationId.SlfVideoSaved;
        
        public void Show(string videoPath)
        {
            // The image is cleared so the previous video's frame does not show before the first
            // update arrives.
            _rawImageFitter.SetTexture(null);
            // The path must be stored before Show, because OnEnable plays _videoPath.
            _videoPath = videoPath;
            
            MediaFileUtil.PrepareSaver(_fileSaver, _videoPath);
            
            Show();
        }
        
        protected override void OnEnable()
        {
            base.OnEnable();
            
            VideoPlayerService.OnUpdated += VideoPlayingHandler;
            VideoPlayerService.Play(_videoPath, this);
        }
        
        protected override void OnDisable()
        {
            base.OnDisable();
            
            VideoPlayerService.OnUpdated -= VideoPlayingHandler;
            VideoPlayerService.Stop(_videoPath, this);

            // The recorded file is removed every time this panel is disabled.
            PathsUtil.EnsureFileDeleted(_videoPath);
        }
        
        private void VideoPlayingHandler(string url)
        {
            // Updates for any other URL played by the shared service are ignored.
            if (url == _videoPath)
            {
                var texture = VideoPlayerService.GetTexture(url);
                var flipModes = VideoPlayerService.GetFlips(url);
                
                _rawImageFitter.RectUV = RectUtil.GetRectUV(flipModes);
                _rawImageFitter.SetTexture(texture);
            }
        }
    }
}
