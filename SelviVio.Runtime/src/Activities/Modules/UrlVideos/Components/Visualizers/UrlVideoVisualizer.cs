/*
 * Swaps a video material into a set of renderers while the video for one activity is visible. It
 * reacts to URL changes for its activity id in UrlVideosModel and to player updates for that URL.
 * Each reaction recomputes one flag, which drives a GameObjectsActivator, the video material slot
 * and the renderers' material arrays. Two arrays are kept: the renderers' original materials, and
 * a copy whose one slot takes the player's material, with chromakey shader values set when the
 * settings ask for it.
 */
using System;
using System.Linq;
using SelviVio.Runtime.Activities.Modules.UrlVideos.Model;
using SelviVio.Runtime.Activities.Modules.UrlVideos.Model.Data;
using SelviVio.Runtime.Core.Models.Activities;
using SelviVio.Runtime.Core.Models.Activities.EnumAttributes;
using SelviVio.Runtime.Core.Services.VideoPlayer;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Activators;
using PrinoNo.CoreLib.Runtime.Components.Common;
using PrinoNo.EnumLib.Runtime.Model.Interfaces;
using PrinoNo.RenderingLib.Runtime.Constants;
using UnityEngine;
using UnityEngine.Rendering;

namespace SelviVio.Runtime.Activities.Modules.UrlVideos.Components.Visualizers
{
  public class UrlVideoVisualizer : AutoSetOnValidateMonoBehaviour, IWithEnumAttributes
  {
    [SerializeField, AutoSet] private GameObjectsActivator _activatorWhenVideos;
    [SerializeField, ActivityEnum] private int _activityId;
    [SerializeField] private Renderer[] _renderers = Array.Empty<Renderer>();
    [SerializeField] private Material _material;
    [SerializeField] private Material _materialChromakey;
    [SerializeField] private int _materialIndex;

    /// <summary>
    /// The default array is the first renderer's original materials and is not written to
    /// afterwards; the video array is a separate copy whose _materialIndex slot is overwritten.
    /// </summary>
    private Material[] _materialsDefault;
    private Material[] _materialsVideo;

    private string Url => UrlVideosModel.GetVideoUrl(_activityId);

    private UrlVideoSettings Settings => ActivitiesModel.GetSettings<UrlVideoSettings>(_activityId);

    private void Awake()
    {
      InitMaterials();
    }

    private void OnEnable()
    {
      AddHandlers();
      UpdateVisualization();
    }

    private void OnDisable()
    {
      RemoveHandlers();
    }

    private void InitMaterials()
    {
      // Needs at least one renderer. The first renderer's materials become the default for every
      // renderer, since UpdateRenderers gives them all the same array.
      _materialsDefault = _renderers[0].sharedMaterials;
      _materialsVideo = _materialsDefault.ToArray();
    }

    private void AddHandlers()
    {
      UrlVideosModel.OnVideoUrlChanged += VideoUrlHandler;
      VideoPlayerService.OnUpdated += VideoPlayingHandler;
    }

    private void RemoveHandlers()
    {
      UrlVideosModel.OnVideoUrlChanged -= VideoUrlHandler;
      VideoPlayerService.OnUpdated -= VideoPlayingHandler;
    }

    private void UpdateVisualization()
    {
      // A null or empty URL counts as no video, because null?.Length > 0 is false; otherwise the
      // player must report that URL as visible.
      var hasVideo = Url?.Length > 0 && VideoPlayerService.IsVisible(Url);

      UpdateActivator(hasVideo);
      UpdateMaterials(hasVideo);
      UpdateRenderers(hasVideo);
    }

    private void UpdateActivator(bool hasVideo)
    {
      _activatorWhenVideos.PerformActivateDeactivate(hasVideo);
    }

    private void UpdateMaterials(bool hasVideo)
    {
      // With no video the video array keeps its last material, but UpdateRenderers then assigns
      // the default array instead.
      if (hasVideo)
      {
        UpdateMaterialsVideo();
      }
    }

    private void UpdateRenderers(bool hasVideo)
    {
      var materials = hasVideo ? _materialsVideo : _materialsDefault;

      foreach (var it in _renderers)
      {
        it.sharedMaterials = materials;
      }
    }

    private void UpdateMaterialsVideo()
    {
      // The chromakey flag picks both the base material handed to the player and whether shader
      // values are set on the material it returns.
      var materialBase = Settings.UseChromakey ? _materialChromakey : _material;

      var material = VideoPlayerService.GetMaterial(Url, materialBase);

      if (Settings.UseChromakey)
      {
        UpdateChromakey(material);
      }

      // Only the slot at _materialIndex changes; the other slots keep the renderer's original
      // materials.
      _materialsVideo[_materialIndex] = material;
    }

    private void UpdateChromakey(Material material)
    {
      var xMin = Settings.ChromakeyLeft;
      var yMin = Settings.ChromakeyBottom;
      // Right and top are margins from the far edges, so they become maximum coordinates: left 0.1
      // and right 0.2 give x from 0.1 to 0.8.
      var xMax = 1 - Settings.ChromakeyRight;
      var yMax = 1 - Settings.ChromakeyTop;
      var frame = new Vector4(xMin, yMin, xMax, yMax);
      var offset = new Vector3(Settings.ChromakeyOffsetX, Settings.ChromakeyOffsetY, Settings.ChromakeyOffsetZ);

      material.SetVector(ShadersProperties.IdFrame, frame);
      material.SetVector(ShadersProperties.IdOffset, offset);
      material.SetFloat(ShadersProperties.IdPower, Settings.ChromakeyPower);
      // Bool settings go to the shader as ints, 1 for true and 0 for false.
      material.SetInt(ShadersProperties.IdUseDecreaseGreen, Settings.ChromakeyDecreaseGreen ? 1 : 0);
      material.SetInt(ShadersProperties.IdUseRotate, Settings.ChromakeyRotate ? 1 : 0);
    }

    private void VideoUrlHandler(int id)
    {
      if (_activityId == id)
      {
        UpdateVisualization();
      }
    }

    /// <summary>
    /// Player updates for other URLs are ignored; a match re-evaluates visibility for this
    /// activity's current URL.
    /// </summary>
    private void VideoPlayingHandler(string url)
    {
      if (url == Url)
      {
        UpdateVisualization();
      }
    }
  }
}
