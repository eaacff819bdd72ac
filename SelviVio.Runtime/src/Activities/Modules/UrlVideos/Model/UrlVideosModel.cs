/*
 * Shares URL video state across activities, visualizers and the HUD through static fields and
 * events. Running activities register by id, with whether they have an alternative URL. Each
 * register or unregister recomputes two aggregate flags, and every flag or URL setter raises its
 * event only when the value actually changes. The alternative switch and the refresh request
 * travel the other way, from the HUD to the activities.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelviVio.Runtime.Activities.Modules.UrlVideos.Model
{
  public static class UrlVideosModel
  {
    /// <summary>
    /// Each event starts with an empty delegate, so raising it with no subscribers does not throw.
    /// </summary>
    public static event Action OnHasAlternativeChanged = delegate { };
    public static event Action OnHasVideoChanged = delegate { };
    public static event Action OnUseAlternativeChanged = delegate { };
    public static event Action<int> OnVideoUrlChanged = delegate { };
    public static event Action OnWantRefresh = delegate { };

    private static readonly Dictionary<int, bool> HasAlternativeById = new();
    private static readonly Dictionary<int, string> UrlById = new();

    public static bool HasAlternative { get; private set; }
    public static bool HasVideo { get; private set; }
    public static bool UseAlternative { get; private set; }

    public static void ChangeUseAlternativeVideo(bool value)
    {
      if (UseAlternative != value)
      {
        UseAlternative = value;

        OnUseAlternativeChanged();
      }
    }

    public static void ChangeVideoUrl(int id, string url)
    {
      if (GetVideoUrl(id) != url)
      {
        UrlById[id] = url;

        OnVideoUrlChanged(id);
      }
    }

    public static void DispatchWantRefresh()
    {
      OnWantRefresh();
    }

    public static string GetVideoUrl(int id)
    {
      // Unknown ids read as empty, so clearing the URL of an id that was never set neither stores
      // an entry nor raises OnVideoUrlChanged.
      return UrlById.TryGetValue(id, out var url) ? url : string.Empty;
    }

    public static void RegisterVideo(int id, bool hasAlternative)
    {
      HasAlternativeById[id] = hasAlternative;

      HandleVideos();
    }

    public static void UnregisterVideo(int id)
    {
      HasAlternativeById.Remove(id);

      HandleVideos();
    }

    private static void HandleVideos()
    {
      var hasVideo = HasAlternativeById.Count > 0;
      ChangeHasAlternativeVideo(HasAlternativeById.Values.Contains(true));
      ChangeHasVideo(hasVideo);
    }

    private static void ChangeHasAlternativeVideo(bool value)
    {
      if (HasAlternative != value)
      {
        HasAlternative = value;

        OnHasAlternativeChanged();
      }
    }

    private static void ChangeHasVideo(bool value)
    {
      if (HasVideo != value)
      {
        HasVideo = value;

        OnHasVideoChanged();
      }
    }
  }
}
