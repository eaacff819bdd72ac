/*
 * Drives the URL video HUD. The alternative toggle appears only while some running video has an
 * alternative URL, and the refresh button with its progress indicator appears only while any video
 * is registered. Toggle and button changes go to UrlVideosModel, and the progress indicator hides
 * once the video player reports any URL as visible.
 */
using SelviVio.Runtime.App.Components;
using SelviVio.Runtime.Core.Services.VideoPlayer;
using SelviVio.Runtime.Core.Subviews;
using SelviVio.Runtime.Activities.Modules.UrlVideos.Model;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.Activities.Modules.UrlVideos.Subviews
{
  public class UrlVideosHudSubview : BaseHudSubview
  {
    [SerializeField] private Button _buttonRefresh;
    [SerializeField] private ProgressHelper _progressHelper;
    [SerializeField] private Toggle _toggleAlternative;

    protected override void Awake()
    {
      base.Awake();

      _buttonRefresh.onClick.AddListener(RefreshHandler);
      _toggleAlternative.onValueChanged.AddListener(AlternativeHandler);
    }

    protected override void OnEnable()
    {
      base.OnEnable();

      // Syncs the toggle with the model before subscribing; if this fires AlternativeHandler, the
      // value already equals the model's, so no change event is raised.
      _toggleAlternative.isOn = UrlVideosModel.UseAlternative;
      UrlVideosModel.OnHasAlternativeChanged += UpdateAlternativeState;
      UrlVideosModel.OnHasVideoChanged += UpdateRefreshState;
      VideoPlayerService.OnUpdated += VideoPlayingHandler;

      UpdateAlternativeState();
      UpdateRefreshState();
    }

    protected override void OnDisable()
    {
      base.OnDisable();

      UrlVideosModel.OnHasAlternativeChanged -= UpdateAlternativeState;
      UrlVideosModel.OnHasVideoChanged -= UpdateRefreshState;
      VideoPlayerService.OnUpdated -= VideoPlayingHandler;
    }

    private void UpdateAlternativeState()
    {
      _toggleAlternative.gameObject.SetActive(UrlVideosModel.HasAlternative);
    }

    private void UpdateRefreshState()
    {
      var hasVideo = UrlVideosModel.HasVideo;
      _buttonRefresh.gameObject.SetActive(hasVideo);
      _progressHelper.gameObject.SetActive(hasVideo);
    }

    private void AlternativeHandler(bool value)
    {
      UrlVideosModel.ChangeUseAlternativeVideo(value);

      // Shows the progress indicator again after a switch or refresh, until the player reports a
      // visible video.
      UpdateRefreshState();
    }

    private void RefreshHandler()
    {
      UrlVideosModel.DispatchWantRefresh();

      UpdateRefreshState();
    }

    private void VideoPlayingHandler(string url)
    {
      if (VideoPlayerService.IsVisible(url))
      {
        _progressHelper.gameObject.SetActive(false);
      }
    }
  }
}
