/*
 * Settings panel that, on each enable, loads current values from the local model, rendering and
 * window modules into its controls, then subscribes handlers that write changes back; on disable
 * it unsubscribes and saves the game settings. Camera and microphone start as buttons, and a click
 * requests permission and, via callback, swaps the button for a dropdown of device names. The
 * localized quality and vegetation lists are rebuilt when the language changes. The static lists
 * are shared buffers refilled before each use.
 */
using System;
using System.Collections.Generic;
using SelviVio.Runtime.App.Constants;
using SelviVio.Runtime.App.Modules.Admin;
using SelviVio.Runtime.Core.Models.Local;
using SelviVio.Runtime.Core.Modules.Localization;
using SelviVio.Runtime.Core.Subviews;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.AssFramework.Runtime.App.Modules.Window;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.RenderingLib.Runtime.Model;
using PrinoNo.UILib.Runtime.Model.Utils;
using System.Linq;

namespace SelviVio.Runtime.App.Screens.Game.Gameplay.Subviews.GameSettings
{
  public class GameSettingsTopSubview : BaseTopSubview
  {
    [SerializeField]
    private Button _buttonAdmin;
    [SerializeField]
    private Button _buttonCamera;
    [SerializeField]
    private Button _buttonMicrophone;
    [SerializeField]
    private TMP_Dropdown _dropdownCamera;
    [SerializeField]
    private TMP_Dropdown _dropdownMicrophone;
    [SerializeField]
    private TMP_Dropdown _dropdownQuality;
    [SerializeField]
    private TMP_Dropdown _dropdownResolution;
    [SerializeField]
    private TMP_Dropdown _dropdownVegetation;
    [SerializeField]
    private Slider _sliderRotateSensitivity;
    [SerializeField]
    private Toggle _toggleBadges;
    [SerializeField]
    private Toggle _toggleChatNotifications;
    [SerializeField]
    private Toggle _togglePushToTalk;
    [SerializeField]
    private Toggle _toggleShowHotKeys;
    [SerializeField]
    private Toggle _toggleThirdPerson;

    /// <summary>
    /// Enabled vegetation ids start here: choosing level 3 enables ids 1, 2 and 3.
    /// </summary>
    private const int MinVegetationId = 1;
    /// <summary>
    /// The quality dropdown lists the keys stng.Quality0 through stng.Quality5.
    /// </summary>
    private const int NumQualityLevels = 6;

    private static readonly List<string> CameraNames = new List<string>();
    private static readonly List<string> QualityLevels = new List<string>();
    /// <summary>
    /// Scratch buffer for VegetationHandler, refilled on every call.
    /// </summary>
    private static readonly List<int> SpecialObjectLocalIds = new List<int>();
    private static readonly List<string> VegetationLevels = new List<string>();

    /// <summary>
    /// One more level than vegetation ids, so level 0 means none enabled: with 3 ids, levels 0 to 3
    /// are listed.
    /// </summary>
    private static int NumVegetationLevels => VegetationIds.Length + 1;
    private static int[] VegetationIds => SpecialObjectLocalId.VegetationIds;

    protected override void OnEnable()
    {
      base.OnEnable();

      // Device dropdowns are hidden behind their buttons again on every enable until permission is
      // requested.
      ChangeCameraState(false);
      ChangeMicrophoneState(false);

      InitDropdownQuality();
      InitDropdownResolution();
      InitDropdownVegetation();
      InitSliders();
      InitToggles();

      // The toggle, slider and dropdown values above are set before these listeners exist, so
      // loading does not write back to the model.
      AddHandlers();
    }

    protected override void OnDisable()
    {
      base.OnDisable();

      RemoveHandlers();

      // Saved on every disable, covering all changes made while the panel was open.
      LocalModel.SaveGameSettings();
    }

    private static void FillCameraNames()
    {
      CameraNames.Clear();

      foreach (var webCamDevice in WebCamTexture.devices)
        CameraNames.Add(webCamDevice.name);
    }

    private static void FillQualityLevels()
    {
      QualityLevels.Clear();

      for (var i = 0; i < NumQualityLevels; i++)
      {
        var localizedLevel = LocalizationModule.GetLocalizationFor($"stng.Quality{i}");
        QualityLevels.Add(localizedLevel);
      }
    }

    private static void FillVegetationLevels()
    {
      VegetationLevels.Clear();

      for (var i = 0; i < NumVegetationLevels; i++)
      {
        // Shown numbers are 1-based: dropdown index 0 passes 1.
        var localizedLevel = LocalizationModule.GetLocalizationFor("stng.VegetationLevel#", i + 1);
        VegetationLevels.Add(localizedLevel);
      }
    }

    private static int GetVegetationLevel()
    {
      var localIds = LocalModel.SpecialObjectLocalIds;

      // Scans from the highest level down and returns the first level number present among the
      // stored ids: with ids {1, 2} and 4 levels, 3 misses and 2 hits, giving 2. Returns 0 when
      // none of 1 up to the top level is stored.
      for (var i = NumVegetationLevels - 1; i > 0; i--)
      {
        var index = Array.IndexOf(localIds, i);
        if (index >= 0)
          return i;
      }

      return 0;
    }

    private static bool IsVegetationId(int id)
    {
      return Array.IndexOf(VegetationIds, id) >= 0;
    }

    private static void ResolutionHandler(int value)
    {
      WindowModule.SelectResolution(value);

      // Reads the variant back from WindowModule instead of storing value, so the saved setting is
      // whatever the module selected.
      LocalModel.GameSettings.ResolutionVariant = WindowModule.ResolutionVariant;
    }

    private static void VegetationHandler(int value)
    {
      // The dropdown index is also the count of enabled ids: value 2 gives ids 1 and 2, value 0
      // gives none.
      var enabledVegetationIds = Enumerable.Range(MinVegetationId, value);

      // Copies the stored ids, removes every vegetation id, then appends the chosen range, so
      // other ids survive: if 1 and 2 are vegetation ids, {1, 2, 50} with value 1 becomes {50, 1}.
      CollectionsUtil.ReplaceWith(SpecialObjectLocalIds, LocalModel.SpecialObjectLocalIds);
      SpecialObjectLocalIds.RemoveAll(IsVegetationId);
      SpecialObjectLocalIds.AddRange(enabledVegetationIds);

      LocalModel.ChangeSpecialObjectLocalIds(SpecialObjectLocalIds);
    }

    private void InitDropdownCamera()
    {
      ChangeCameraState(true);

      FillCameraNames();
      // Preselects the saved camera name among the listed devices.
      UIUtil.SetDropdownOptions(_dropdownCamera, CameraNames, LocalModel.CameraName);
    }

    private void InitDropdownMicrophone()
    {
      ChangeMicrophoneState(true);

      var options = PrinoNo.NativeLib.Runtime.NativeWrapper.GetMicrophoneDevices();

      UIUtil.SetDropdownOptions(_dropdownMicrophone, options, LocalModel.MicrophoneName);
    }

    private void InitDropdownQuality()
    {
      FillQualityLevels();
      // The quality level is used directly as the dropdown index, so option i must correspond to
      // quality level i.
      UIUtil.SetDropdownOptions(_dropdownQuality, QualityLevels, RenderingModel.QualityLevel);
    }

    private void InitDropdownResolution()
    {
      // Ensures the resolution list exists before its names and selected variant are read.
      WindowModule.EnsureResolutions();
      var options = WindowModule.ResolutionsNames;
      var value = WindowModule.ResolutionVariant;

      UIUtil.SetDropdownOptions(_dropdownResolution, options, value);
    }

    private void InitDropdownVegetation()
    {
      FillVegetationLevels();
      UIUtil.SetDropdownOptions(_dropdownVegetation, VegetationLevels, GetVegetationLevel());
    }

    private void InitSliders()
    {
      _sliderRotateSensitivity.value = LocalModel.RotateSensitivity;
    }

    private void InitToggles()
    {
      _togglePushToTalk.isOn = LocalModel.UsePushToTalk;
      _toggleBadges.isOn = LocalModel.ShowBadges;
      _toggleThirdPerson.isOn = LocalModel.UseThirdPersonCamera;
      _toggleChatNotifications.isOn = LocalModel.ShowChatNotifications;
      _toggleShowHotKeys.isOn = LocalModel.ShowHotKeys;
    }

    private void AddHandlers()
    {
      _buttonAdmin.onClick.AddListener(AdminHandler);
      _buttonCamera.onClick.AddListener(CameraHandler);
      _buttonMicrophone.onClick.AddListener(MicrophoneHandler);

      // The parameterless CameraHandler and MicrophoneHandler handle button clicks; the int
      // overloads handle dropdown selection.
      _dropdownCamera.onValueChanged.AddListener(CameraHandler);
      _dropdownMicrophone.onValueChanged.AddListener(MicrophoneHandler);
      _dropdownQuality.onValueChanged.AddListener(QualityHandler);
      _dropdownResolution.onValueChanged.AddListener(ResolutionHandler);
      _dropdownVegetation.onValueChanged.AddListener(VegetationHandler);

      _toggleBadges.onValueChanged.AddListener(LocalModel.ChangeShowBadges);
      _toggleChatNotifications.onValueChanged.AddListener(LocalModel.ChangeShowChatNotifications);
      _togglePushToTalk.onValueChanged.AddListener(LocalModel.ChangeUsePushToTalk);
      _toggleShowHotKeys.onValueChanged.AddListener(LocalModel.ChangeShowHotKeys);
      _toggleThirdPerson.onValueChanged.AddListener(LocalModel.ChangeUseThirdPersonCamera);

      _sliderRotateSensitivity.onValueChanged.AddListener(LocalModel.ChangeRotateSensitivity);

      // Every listener added here has a matching removal in RemoveHandlers using the same method
      // targets; an unmatched one would stay attached across enables.
      LocalizationModule.OnLocalizationChanged += LocalizationChangedHandler;
    }

    private void RemoveHandlers()
    {
      _buttonAdmin.onClick.RemoveListener(AdminHandler);
      _buttonCamera.onClick.RemoveListener(CameraHandler);
      _buttonMicrophone.onClick.RemoveListener(MicrophoneHandler);

      _dropdownCamera.onValueChanged.RemoveListener(CameraHandler);
      _dropdownMicrophone.onValueChanged.RemoveListener(MicrophoneHandler);
      _dropdownQuality.onValueChanged.RemoveListener(QualityHandler);
      _dropdownResolution.onValueChanged.RemoveListener(ResolutionHandler);
      _dropdownVegetation.onValueChanged.RemoveListener(VegetationHandler);

      _toggleBadges.onValueChanged.RemoveListener(LocalModel.ChangeShowBadges);
      _toggleChatNotifications.onValueChanged.RemoveListener(LocalModel.ChangeShowChatNotifications);
      _togglePushToTalk.onValueChanged.RemoveListener(LocalModel.ChangeUsePushToTalk);
      _toggleShowHotKeys.onValueChanged.RemoveListener(LocalModel.ChangeShowHotKeys);
      _toggleThirdPerson.onValueChanged.RemoveListener(LocalModel.ChangeUseThirdPersonCamera);

      _sliderRotateSensitivity.onValueChanged.RemoveListener(LocalModel.ChangeRotateSensitivity);

      LocalizationModule.OnLocalizationChanged -= LocalizationChangedHandler;
    }

    private void AdminHandler()
    {
      // Closes this panel before requesting the admin view.
      Hide();

      AdminModule.DispatchWantShowAdmin();
    }

    private void CameraHandler()
    {
      // InitDropdownCamera is the permission callback, so the dropdown replaces the button only
      // when the request calls back.
      Utils.PermissionsUtil.RequestCamera(InitDropdownCamera);
    }

    private void CameraHandler(int value)
    {
      // The selected option's text, not its index, is saved, so the camera is identified by device
      // name.
      var option = UIUtil.GetDropdownValueText(_dropdownCamera);
      LocalModel.ChangeCameraName(option);
    }

    private void MicrophoneHandler()
    {
      Utils.PermissionsUtil.RequestMicrophone(InitDropdownMicrophone);
    }

    private void MicrophoneHandler(int value)
    {
      var option = UIUtil.GetDropdownValueText(_dropdownMicrophone);
      LocalModel.ChangeMicrophoneName(option);
    }

    private void QualityHandler(int value)
    {
      // Skips when the index already equals Unity's current quality level; otherwise the change is
      // deferred to the next frame with the captured value.
      if (value != QualitySettings.GetQualityLevel())
        this.CallNextFrame(() => RenderingModel.ChangeQualityLevel(value));
    }

    private void LocalizationChangedHandler()
    {
      // Only the two lists built from localization keys are refilled; device and resolution names
      // are left as they are.
      InitDropdownQuality();
      InitDropdownVegetation();
    }

    private void ChangeCameraState(bool value)
    {
      // Exactly one of the button and dropdown is active: false shows the button, true the
      // dropdown.
      _buttonCamera.gameObject.SetActive(!value);
      _dropdownCamera.gameObject.SetActive(value);
    }

    private void ChangeMicrophoneState(bool value)
    {
      _buttonMicrophone.gameObject.SetActive(!value);
      _dropdownMicrophone.gameObject.SetActive(value);
    }
  }
}
