/*
 * Plays a video for one running activity. Starting registers the activity in UrlVideosModel with
 * whether it has an alternative URL, subscribes to the model's alternative and refresh events, and
 * starts playback; finishing undoes each of these steps and stops the video. Every URL it plays or
 * clears is published to the model under the activity id, which is how visualizers learn what to
 * show.
 */
using SelviVio.Runtime.Activities.Entities;
using SelviVio.Runtime.Activities.Modules.UrlVideos.Model;
using SelviVio.Runtime.Activities.Modules.UrlVideos.Model.Data;
using SelviVio.Runtime.Core.Models.Activities.Enumerations;
using SelviVio.Runtime.Core.Services.VideoPlayer;

namespace SelviVio.Runtime.Activities.Modules.UrlVideos.Entities
{
  public class UrlVideoActivity : ActivityWithSettings<UrlVideoSettings>
  {
    /// <summary>
    /// Empty means nothing is playing; StopVideo checks this before stopping.
    /// </summary>
    private string _currentVideoUrl = string.Empty;

    public override ActivityKind ActivityKind => ActivityKind.UrlVideo;

    private bool HasAlternative => Settings.UrlAlternative.Length > 0;

    private float? Time
    {
      get
      {
        // A negative setting means no start time, so -1 yields null. Otherwise TimeFromStart is
        // added: Time 10 with TimeFromStart 3 starts at 13.
        return Settings.Time < 0 ? null : Settings.Time + TimeFromStart;
      }
    }

    protected override void StartActivityRunning()
    {
      base.StartActivityRunning();

      UrlVideosModel.RegisterVideo(_activityId, HasAlternative);

      AddHandlers();

      RefreshVideo();
    }

    protected override void FinishActivityRunning()
    {
      base.FinishActivityRunning();

      UrlVideosModel.UnregisterVideo(_activityId);

      RemoveHandlers();

      StopVideo();
    }

    private void AddHandlers()
    {
      UrlVideosModel.OnUseAlternativeChanged += UseAlternativeHandler;
      UrlVideosModel.OnWantRefresh += RefreshVideo;
    }

    private void RemoveHandlers()
    {
      UrlVideosModel.OnUseAlternativeChanged -= UseAlternativeHandler;
      UrlVideosModel.OnWantRefresh -= RefreshVideo;
    }

    private void RefreshVideo()
    {
      // Stopping first clears the old URL, so a refresh stops and replays the video even when the
      // URL is unchanged.
      StopVideo();
      StartVideo();
    }

    private void StartVideo()
    {
      UpdateVideoUrl();

      if (_currentVideoUrl?.Length > 0)
      {
        VideoPlayerService.SetVolume(_currentVideoUrl, Settings.Volume);
        VideoPlayerService.Play(_currentVideoUrl, this, Settings.IsLoop, Time);
      }
    }

    private void StopVideo()
    {
      if (_currentVideoUrl.Length > 0)
      {
        VideoPlayerService.Stop(_currentVideoUrl, this);
        ChangeVideoUrl(string.Empty);
      }
    }

    private void UpdateVideoUrl()
    {
      var url = GetVideoUrl();
      ChangeVideoUrl(url);
    }

    private string GetVideoUrl()
    {
      // The alternative is used only when the shared switch is on and this activity has a
      // non-empty alternative URL; otherwise the main URL is used.
      return UrlVideosModel.UseAlternative && HasAlternative ? Settings.UrlAlternative : Settings.Url;
    }

    private void ChangeVideoUrl(string url)
    {
      // The model is updated before the field; its change event fires only when the URL differs
      // from the stored one.
      UrlVideosModel.ChangeVideoUrl(_activityId, url);
      _currentVideoUrl = url;
    }

    private void UseAlternativeHandler()
    {
      // Activities without an alternative would pick the same URL, so they skip the restart.
      if (HasAlternative)
      {
        RefreshVideo();
      }
    }
  }
}
