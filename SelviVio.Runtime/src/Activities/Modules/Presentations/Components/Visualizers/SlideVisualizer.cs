/*
 * Renders the current slide of a presentation and an animated pointer. An image slide is loaded
 * through a LoadingHelperUI, and a video slide is played through VideoPlayerService.
 * UpdateSlideView only stores the slide list and server record and sets the caption. The actual
 * switch happens in the player-loop ProcessUpdate, which works out the wanted slide on every tick
 * and calls ChangeSlide only when it differs from the one shown. _currentVideoUrl is non-empty
 * only while this visualizer has started a video. StopVideoIfNeed clears it and the video texture
 * before another slide is shown, and again on disable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using SelviVio.Runtime.Activities.Model.Utils;
using SelviVio.Runtime.Activities.Modules.Presentations.Model.Data;
using SelviVio.Runtime.Core.Services.Loading.Components;
using SelviVio.Runtime.Core.Services.VideoPlayer;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Activity;
using TMPro;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop;
using PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop.Model.Interfaces;
using PrinoNo.CoreLib.Runtime.Enumerations;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.UILib.Runtime.Components.Helpers;

namespace SelviVio.Runtime.Activities.Modules.Presentations.Components.Visualizers {
    public class SlideVisualizer : MonoBehaviour, IUpdateLooped {
        [SerializeField]
        private LoadingHelperUI _loadingHelper;
        [SerializeField]
        private float _pointerSmoothTime = 0.3f; // in seconds
        [SerializeField]
        private RawImageFitter _rawImageFitter;
        [SerializeField]
        private TMP_Text _textOnSlide;
        [SerializeField]
        private RectTransform _transformPresentation;
        [SerializeField]
        private RectTransform _transformPointer;

        /// <summary>
        /// Slide string last passed to ChangeSlide. It is the only thing ProcessUpdate compares
        /// against, so it decides whether a switch happens.
        /// </summary>
        private string _currentSlide;
        /// <summary>
        /// Url of the video this visualizer started. An empty value means that no video is playing
        /// here.
        /// </summary>
        private string _currentVideoUrl = string.Empty;
        private UniversalServerActivityData _data;
        private List<string> _slides;

        void IUpdateLooped.ProcessUpdate() {
            // Skips ticks until a non-null, non-empty slide list has arrived, because
            // GetActualSlide indexes into it. _data is set together with _slides, so it is also
            // present here.
            if (_slides?.Count > 0) {
                string actualSlide = GetActualSlide();
                if (actualSlide != _currentSlide) {
                    ChangeSlide(actualSlide);
                }
            }
        }

        public void UpdateSlideView(List<string> slides, UniversalServerActivityData data) {
            _slides = slides;
            _data = data;
            // The caption is the first string of the record, or null if the array is empty.
            _textOnSlide.text = _data.Data.StringArray.FirstOrDefault();
        }

        public void UpdatePointerView(PresentationVolatileData data) {
            // Kills any running move first so that only one tween drives the pointer. Each update
            // then moves it linearly from wherever it is now to the new target.
            _transformPointer.DOKill();
            _transformPointer.gameObject.SetActive(data.ToShowPointer);

            if (data.ToShowPointer) {
                var normalizedPosition = new Vector2(data.PointerNormalizedX, data.PointerNormalizedY);
                // Maps the normalized point into the presentation rect's coordinates. For example,
                // (0.5, 0.25) in a rect spanning x -400..400 and y -300..300 gives (0, -150).
                var position = Rect.NormalizedToPoint(_transformPresentation.rect, normalizedPosition);
                var targetPosition = new Vector3(position.x, position.y, 0f);
                _transformPointer.DOLocalMove(targetPosition, _pointerSmoothTime).SetEase(Ease.Linear);
            }
        }

        /// <summary>
        /// Decides by extension, ignoring case. Urls ending in .mp4 or .m3u8 go to the video
        /// player, and every other slide is loaded as an image.
        /// </summary>
        private static bool IsVideo(string slide) {
            return slide.EndsWith(".mp4", StringComparison.OrdinalIgnoreCase) ||
                   slide.EndsWith(".m3u8", StringComparison.OrdinalIgnoreCase);
        }

        private void OnEnable() {
            // The pointer stays hidden until a volatile update arrives with ToShowPointer set.
            _transformPointer.gameObject.SetActive(false);
            VideoPlayerService.OnUpdated += VideoPlayingHandler;
            // Registers this component for ProcessUpdate calls. OnDisable removes it again.
            PlayerLoopModule.Add(this);
        }

        private void OnDisable() {
            // Releases the video, and clears _currentSlide so that the first tick after
            // re-enabling shows the slide again.
            StopVideoIfNeed();
            _currentSlide = string.Empty;

            VideoPlayerService.OnUpdated -= VideoPlayingHandler;
            PlayerLoopModule.Remove(this);
        }

        private string GetActualSlide() {
            // FloatArray[0] is the auto-advance interval and IntArray[0] is the manually chosen
            // index. A missing element reads as 0.
            float autoInterval = _data.Data.FloatArray.FirstOrDefault();
            int forcedIndex = _data.Data.IntArray.FirstOrDefault();

            // In auto mode the index comes from the time since the activity started, divided by
            // the interval and wrapped. For example, an interval of 10, a time of 35 and 3 slides
            // gives 35/10 = 3.5, truncated to 3, and 3 % 3 = 0, so the first slide shows.
            if (autoInterval > 0f) {
                int slideIndex =
                    (int)(ActivityTimeUtil.GetTimeFromStart(_data.ActivityId) / autoInterval);
                return _slides[slideIndex % _slides.Count];
            }

            // In manual mode, an index at or past the end of the list falls back to the first
            // slide.
            int index = forcedIndex < _slides.Count ? forcedIndex : 0;
            return _slides[index];
        }

        private void ChangeSlide(string slide) {
            // Records the slide before showing it, so the next tick does not switch again while an
            // image or video is still loading.
            _currentSlide = slide;

            // Any earlier video is stopped first, whether the new slide is a video or an image.
            StopVideoIfNeed();

            if (IsVideo(slide)) {
                ShowVideoSlide(_currentSlide);
            } else {
                ShowImageSlide(_currentSlide);
            }
        }

        private void StopVideoIfNeed() {
            if (_currentVideoUrl.Length > 0) {
                VideoPlayerService.Stop(_currentVideoUrl, this);
                _currentVideoUrl = string.Empty;

                // Hides the loading helper and resets the flips and texture, so the last video
                // frame does not stay over the next slide.
                _loadingHelper.SetVisibility(false);
                _rawImageFitter.RectUV = RectUtil.GetRectUV(FlipModes.None);
                _rawImageFitter.SetTexture(null);
            }
        }

        private void ShowVideoSlide(string url) {
            _currentVideoUrl = url;

            // Resets the loading helper and shows whatever the player already has for this url
            // before Play is called.
            _loadingHelper.ResetLoading();

            UpdateVideoSlide(url);

            VideoPlayerService.Play(url, this);
        }

        private void ShowImageSlide(string url) {
            // Skips the load when the helper already holds this url.
            if (_loadingHelper.Url != url) {
                _loadingHelper.Load(url);
            }
        }

        private void UpdateVideoSlide(string url) {
            var texture = VideoPlayerService.GetTexture(url);
            var flips = VideoPlayerService.GetFlips(url);
            var isVisible = VideoPlayerService.IsVisible(url);

            // Turns the player's flip modes into a UV rect so frames are drawn the right way
            // round, and passes its visibility flag to the loading helper.
            _rawImageFitter.RectUV = RectUtil.GetRectUV(flips);
            _rawImageFitter.SetTexture(texture);
            _loadingHelper.SetVisibility(isVisible);
        }

        private void VideoPlayingHandler(string url) {
            // The service reports updates for any url it plays. Only the video this visualizer
            // started refreshes the view.
            if (url == _currentVideoUrl) {
                UpdateVideoSlide(url);
            }
        }
    }
}
