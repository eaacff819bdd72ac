/*
 * Edits UrlVideoSettings through input fields and toggles. SetUIFromData writes every value into
 * the controls as invariant-culture text and then sets which chromakey and start-time controls are
 * visible. SetDataFromUI parses the controls back into Data. While enabled, the chromakey and time
 * toggles show or hide their dependent controls as the user flips them.
 */
using System.Globalization;
using SelviVio.Runtime.Activities.Modules.UrlVideos.Model.Data;
using SelviVio.Runtime.Activities.Subviews.Settings;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.Activities.Modules.UrlVideos.Subviews
{
  public class UrlVideoSettingsSubview : BaseSettingsSubview<UrlVideoSettings>
  {
    [SerializeField] private TMP_InputField _inputFieldChromakeyLeft;
    [SerializeField] private TMP_InputField _inputFieldChromakeyRight;
    [SerializeField] private TMP_InputField _inputFieldChromakeyBottom;
    [SerializeField] private TMP_InputField _inputFieldChromakeyTop;
    [SerializeField] private TMP_InputField _inputFieldChromakeyOffsetX;
    [SerializeField] private TMP_InputField _inputFieldChromakeyOffsetY;
    [SerializeField] private TMP_InputField _inputFieldChromakeyOffsetZ;
    [SerializeField] private TMP_InputField _inputFieldChromakeyPower;
    [SerializeField] private TMP_InputField _inputFieldTime;
    [SerializeField] private TMP_InputField _inputFieldUrl;
    [SerializeField] private TMP_InputField _inputFieldUrlAlternative;
    [SerializeField] private TMP_InputField _inputFieldVolume;
    [SerializeField] private Toggle _toggleChromakeyDecreaseGreen;
    [SerializeField] private Toggle _toggleChromakeyRotate;
    [SerializeField] private Toggle _toggleIsLoop;
    [SerializeField] private Toggle _toggleUseChromakey;
    [SerializeField] private Toggle _toggleUseTime;

    protected override void OnEnable()
    {
      base.OnEnable();

      // These listeners exist only while the subview is enabled; SetUIFromData sets visibility
      // itself, so it does not depend on them.
      _toggleUseChromakey.onValueChanged.AddListener(UpdateChromakeyVisibility);
      _toggleUseTime.onValueChanged.AddListener(UpdateTimeVisibility);
    }

    protected override void OnDisable()
    {
      base.OnDisable();

      _toggleUseChromakey.onValueChanged.RemoveListener(UpdateChromakeyVisibility);
      _toggleUseTime.onValueChanged.RemoveListener(UpdateTimeVisibility);
    }

    protected override void SetDataFromUI()
    {
      // Invariant culture matches the ToString calls in SetUIFromData, so 0.5 round-trips on any
      // device locale. float.Parse throws on empty or malformed text, and hidden chromakey fields
      // are still parsed, so they must still hold numbers.
      Data.ChromakeyLeft = float.Parse(_inputFieldChromakeyLeft.text, CultureInfo.InvariantCulture);
      Data.ChromakeyRight = float.Parse(_inputFieldChromakeyRight.text, CultureInfo.InvariantCulture);
      Data.ChromakeyBottom = float.Parse(_inputFieldChromakeyBottom.text, CultureInfo.InvariantCulture);
      Data.ChromakeyTop = float.Parse(_inputFieldChromakeyTop.text, CultureInfo.InvariantCulture);
      Data.ChromakeyOffsetX = float.Parse(_inputFieldChromakeyOffsetX.text, CultureInfo.InvariantCulture);
      Data.ChromakeyOffsetY = float.Parse(_inputFieldChromakeyOffsetY.text, CultureInfo.InvariantCulture);
      Data.ChromakeyOffsetZ = float.Parse(_inputFieldChromakeyOffsetZ.text, CultureInfo.InvariantCulture);
      Data.ChromakeyPower = float.Parse(_inputFieldChromakeyPower.text, CultureInfo.InvariantCulture);
      // With the time toggle off the field is not read and -1 is stored, the value meaning no
      // start time; with it on, the typed value is parsed.
      Data.Time = _toggleUseTime.isOn ? float.Parse(_inputFieldTime.text, CultureInfo.InvariantCulture) : -1;
      Data.Url = _inputFieldUrl.text;
      Data.UrlAlternative = _inputFieldUrlAlternative.text;
      Data.Volume = float.Parse(_inputFieldVolume.text, CultureInfo.InvariantCulture);
      Data.ChromakeyDecreaseGreen = _toggleChromakeyDecreaseGreen.isOn;
      Data.ChromakeyRotate = _toggleChromakeyRotate.isOn;
      Data.IsLoop = _toggleIsLoop.isOn;
      Data.UseChromakey = _toggleUseChromakey.isOn;
    }

    protected override void SetUIFromData(UrlVideoSettings data)
    {
      _inputFieldChromakeyLeft.text = data.ChromakeyLeft.ToString(CultureInfo.InvariantCulture);
      _inputFieldChromakeyRight.text = data.ChromakeyRight.ToString(CultureInfo.InvariantCulture);
      _inputFieldChromakeyBottom.text = data.ChromakeyBottom.ToString(CultureInfo.InvariantCulture);
      _inputFieldChromakeyTop.text = data.ChromakeyTop.ToString(CultureInfo.InvariantCulture);
      _inputFieldChromakeyOffsetX.text = data.ChromakeyOffsetX.ToString(CultureInfo.InvariantCulture);
      _inputFieldChromakeyOffsetY.text = data.ChromakeyOffsetY.ToString(CultureInfo.InvariantCulture);
      _inputFieldChromakeyOffsetZ.text = data.ChromakeyOffsetZ.ToString(CultureInfo.InvariantCulture);
      _inputFieldChromakeyPower.text = data.ChromakeyPower.ToString(CultureInfo.InvariantCulture);
      // Time is written even when negative, so an unset time shows -1 in a field that the toggle
      // below then hides.
      _inputFieldTime.text = data.Time.ToString(CultureInfo.InvariantCulture);
      _inputFieldUrl.text = data.Url;
      _inputFieldUrlAlternative.text = data.UrlAlternative;
      _inputFieldVolume.text = data.Volume.ToString(CultureInfo.InvariantCulture);
      _toggleChromakeyDecreaseGreen.isOn = data.ChromakeyDecreaseGreen;
      _toggleChromakeyRotate.isOn = data.ChromakeyRotate;
      _toggleIsLoop.isOn = data.IsLoop;
      _toggleUseChromakey.isOn = data.UseChromakey;
      // The toggle mirrors the sentinel: Time -1 gives off, and Time 0 or above gives on.
      _toggleUseTime.isOn = data.Time >= 0;

      // Called directly because setting isOn to its current value raises no onValueChanged, and
      // the listeners are absent while disabled; without these calls, visibility could stay stale
      // from earlier data.
      UpdateChromakeyVisibility(_toggleUseChromakey.isOn);
      UpdateTimeVisibility(_toggleUseTime.isOn);
    }

    /// <summary>
    /// Shows or hides all ten chromakey inputs and toggles together; the use-chromakey toggle
    /// itself stays visible.
    /// </summary>
    private void UpdateChromakeyVisibility(bool isVisible)
    {
      _inputFieldChromakeyLeft.gameObject.SetActive(isVisible);
      _inputFieldChromakeyRight.gameObject.SetActive(isVisible);
      _inputFieldChromakeyBottom.gameObject.SetActive(isVisible);
      _inputFieldChromakeyTop.gameObject.SetActive(isVisible);
      _inputFieldChromakeyOffsetX.gameObject.SetActive(isVisible);
      _inputFieldChromakeyOffsetY.gameObject.SetActive(isVisible);
      _inputFieldChromakeyOffsetZ.gameObject.SetActive(isVisible);
      _inputFieldChromakeyPower.gameObject.SetActive(isVisible);
      _toggleChromakeyDecreaseGreen.gameObject.SetActive(isVisible);
      _toggleChromakeyRotate.gameObject.SetActive(isVisible);
    }

    /// <summary>
    /// Only the input is hidden; the use-time toggle stays so that the time can be turned back on.
    /// </summary>
    private void UpdateTimeVisibility(bool isVisible)
    {
      _inputFieldTime.gameObject.SetActive(isVisible);
    }
  }
}
