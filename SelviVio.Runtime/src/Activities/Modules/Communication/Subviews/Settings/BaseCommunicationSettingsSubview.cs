/*
 * Copies communication settings between data objects and Inspector-assigned input fields and
 * toggles in both directions. Static SetDataFromUI and SetUIFromData overloads handle one option
 * group each (broadcast, call, common, video, voice, zone), and subclasses pick the groups they
 * need. The base overrides handle only the common group, so a subclass calls them first and then
 * adds its own groups. Reading from the UI also clamps a few values into range.
 */
using System.Globalization;
using SelviVio.Runtime.Activities.Modules.Communication.Model.Data;
using SelviVio.Runtime.Activities.Subviews.Settings;
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Models.Communication.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.Activities.Modules.Communication.Subviews.Settings
{
    /// <summary>
    /// TSettings must derive from BaseCommunicationSettings and have a parameterless constructor,
    /// which is what lets the overrides below read Data.Common on the inherited Data object.
    /// </summary>
    public abstract class BaseCommunicationSettingsSubview<TSettings> : BaseSettingsSubview<TSettings> where TSettings : BaseCommunicationSettings, new()
    {
        /// <summary>
        /// Upper bound for SpatialFading when it is read back from the UI.
        /// </summary>
        private const int SpatialFadingMax = 8;

        /// <summary>
        /// Lower bound for SpatialFading; together with the maximum it keeps the value within 1 to
        /// 8.
        /// </summary>
        private const int SpatialFadingMin = 1;

        [SerializeField]
        private CommonOptionsUI _commonOptionsUI;

        /// <summary>
        /// Toggles are copied straight into the booleans, with no parsing or validation.
        /// </summary>
        protected static void SetDataFromUI(BroadcastOptionsData data, BroadcastOptionsUI ui)
        {
            data.AllowQuestions = ui._toggleAllowQuestions.isOn;
            data.AutoStartQuestions = ui._toggleAutoStartQuestions.isOn;
            data.UseBroadcastProfile = ui._toggleUseBroadcastProfile.isOn;
            data.UseUltraLatency = ui._toggleUseUltraLatency.isOn;
        }

        protected static void SetDataFromUI(CallOptionsData data, CallOptionsUI ui)
        {
            // The field and the current AloneDuration are both passed to the parser, and its
            // result replaces the stored value.
            data.AloneDuration = InputFieldsUtil.Parse(ui._inputAloneDuration, data.AloneDuration);
        }

        protected static void SetDataFromUI(CommonOptionsData data, CommonOptionsUI ui)
        {
            data.UsersLimit = InputFieldsUtil.Parse(ui._inputUsersLimit, data.UsersLimit);
            data.UsersLimitDelay = InputFieldsUtil.Parse(ui._inputUsersLimitDelay, data.UsersLimitDelay);
            // The message id is kept as text, not parsed, and only surrounding whitespace is
            // trimmed off.
            data.UsersLimitMessageId = ui._inputUsersLimitMessageId.text.Trim();
            data.UsersPositionsFrames = InputFieldsUtil.Parse(ui._inputUsersPositionsFrames, data.UsersPositionsFrames);
            
            // Raises the parsed frame count to at least 1, so 0 or -5 becomes 1 while 3 stays 3.
            // Mathf.Max returns an int, so the result is cast back to the short member.
            data.UsersPositionsFrames = (short)Mathf.Max(1, data.UsersPositionsFrames);
        }

        protected static void SetDataFromUI(VideoOptionsData data, VideoOptionsUI ui)
        {
            data.FrameRateHigh = InputFieldsUtil.Parse(ui._inputFrameRateHigh, data.FrameRateHigh);
            data.WidthHigh = InputFieldsUtil.Parse(ui._inputWidthHigh, data.WidthHigh);
            data.HeightHigh = InputFieldsUtil.Parse(ui._inputHeightHigh, data.HeightHigh);
            data.FrameRateLow = InputFieldsUtil.Parse(ui._inputFrameRateLow, data.FrameRateLow);
            data.WidthLow = InputFieldsUtil.Parse(ui._inputWidthLow, data.WidthLow);
            data.HeightLow = InputFieldsUtil.Parse(ui._inputHeightLow, data.HeightLow);
            data.FrameRateScreenShare = InputFieldsUtil.Parse(ui._inputFrameRateScreenShare, data.FrameRateScreenShare);
            data.WidthScreenShare = InputFieldsUtil.Parse(ui._inputWidthScreenShare, data.WidthScreenShare);
            data.HeightScreenShare = InputFieldsUtil.Parse(ui._inputHeightScreenShare, data.HeightScreenShare);
            data.UseDualStream = ui._toggleUseDualStream.isOn;
            data.UseScreenShareFrame = ui._toggleUseScreenShareFrame.isOn;
        }

        protected static void SetDataFromUI(VoiceOptionsData data, VoiceOptionsUI ui)
        {
            data.IndicationInterval = InputFieldsUtil.Parse(ui._inputIndicationInterval, data.IndicationInterval);
            data.IndicationSmooth = InputFieldsUtil.Parse(ui._inputIndicationSmooth, data.IndicationSmooth);
            data.IndicationVolume = InputFieldsUtil.Parse(ui._inputIndicationVolume, data.IndicationVolume);
            data.SpatialDistanceMax = InputFieldsUtil.Parse(ui._inputSpatialDistanceMax, data.SpatialDistanceMax);
            data.SpatialDistanceMin = InputFieldsUtil.Parse(ui._inputSpatialDistanceMin, data.SpatialDistanceMin);
            data.SpatialFactor = InputFieldsUtil.Parse(ui._inputSpatialFactor, data.SpatialFactor);
            // Forces the factor into 0..1 after parsing, so 1.5 becomes 1 and -0.2 becomes 0.
            data.SpatialFactor = Mathf.Clamp01(data.SpatialFactor);
            data.SpatialFading = InputFieldsUtil.Parse(ui._inputSpatialFading, data.SpatialFading);
            // Clamps to SpatialFadingMin..SpatialFadingMax, so 12 becomes 8 and 0 becomes 1.
            // Because the clamped int always fits that range, the cast to byte cannot wrap.
            data.SpatialFading = (byte)Mathf.Clamp(data.SpatialFading, SpatialFadingMin, SpatialFadingMax);
            data.IndicationVad = ui._toggleIndicationVad.isOn;
        }

        protected static void SetDataFromUI(ZoneOptionsData data, ZoneOptionsUI ui)
        {
            data.MuteDistance = InputFieldsUtil.Parse(ui._inputMuteDistance, data.MuteDistance);
            data.ToMuteByDistance = ui._toggleToMuteByDistance.isOn;
        }

        protected static void SetUIFromData(BroadcastOptionsUI ui, BroadcastOptionsData data)
        {
            ui._toggleAllowQuestions.isOn = data.AllowQuestions;
            ui._toggleAutoStartQuestions.isOn = data.AutoStartQuestions;
            ui._toggleUseBroadcastProfile.isOn = data.UseBroadcastProfile;
            ui._toggleUseUltraLatency.isOn = data.UseUltraLatency;
        }

        protected static void SetUIFromData(CallOptionsUI ui, CallOptionsData data)
        {
            // Numbers are written with the invariant culture, so a fractional value such as 0.5
            // shows as "0.5" on every device locale.
            ui._inputAloneDuration.text = data.AloneDuration.ToString(CultureInfo.InvariantCulture);
        }

        protected static void SetUIFromData(CommonOptionsUI ui, CommonOptionsData data)
        {
            ui._inputUsersLimit.text = data.UsersLimit.ToString(CultureInfo.InvariantCulture);
            ui._inputUsersLimitDelay.text = data.UsersLimitDelay.ToString(CultureInfo.InvariantCulture);
            // The message id is a string and is written as is, with no formatting.
            ui._inputUsersLimitMessageId.text = data.UsersLimitMessageId;
            ui._inputUsersPositionsFrames.text = data.UsersPositionsFrames.ToString(CultureInfo.InvariantCulture);
        }

        protected static void SetUIFromData(VideoOptionsUI ui, VideoOptionsData data)
        {
            ui._inputFrameRateHigh.text = data.FrameRateHigh.ToString(CultureInfo.InvariantCulture);
            ui._inputWidthHigh.text = data.WidthHigh.ToString(CultureInfo.InvariantCulture);
            ui._inputHeightHigh.text = data.HeightHigh.ToString(CultureInfo.InvariantCulture);
            ui._inputFrameRateLow.text = data.FrameRateLow.ToString(CultureInfo.InvariantCulture);
            ui._inputWidthLow.text = data.WidthLow.ToString(CultureInfo.InvariantCulture);
            ui._inputHeightLow.text = data.HeightLow.ToString(CultureInfo.InvariantCulture);
            ui._inputFrameRateScreenShare.text = data.FrameRateScreenShare.ToString(CultureInfo.InvariantCulture);
            ui._inputWidthScreenShare.text = data.WidthScreenShare.ToString(CultureInfo.InvariantCulture);
            ui._inputHeightScreenShare.text = data.HeightScreenShare.ToString(CultureInfo.InvariantCulture);
            ui._toggleUseDualStream.isOn = data.UseDualStream;
            ui._toggleUseScreenShareFrame.isOn = data.UseScreenShareFrame;
        }

        protected static void SetUIFromData(VoiceOptionsUI ui, VoiceOptionsData data)
        {
            ui._inputIndicationInterval.text = data.IndicationInterval.ToString(CultureInfo.InvariantCulture);
            ui._inputIndicationSmooth.text = data.IndicationSmooth.ToString(CultureInfo.InvariantCulture);
            ui._inputIndicationVolume.text = data.IndicationVolume.ToString(CultureInfo.InvariantCulture);
            ui._inputSpatialDistanceMax.text = data.SpatialDistanceMax.ToString(CultureInfo.InvariantCulture);
            ui._inputSpatialDistanceMin.text = data.SpatialDistanceMin.ToString(CultureInfo.InvariantCulture);
            ui._inputSpatialFactor.text = data.SpatialFactor.ToString(CultureInfo.InvariantCulture);
            ui._inputSpatialFading.text = data.SpatialFading.ToString(CultureInfo.InvariantCulture);
            ui._toggleIndicationVad.isOn = data.IndicationVad;
        }

        protected static void SetUIFromData(ZoneOptionsUI ui, ZoneOptionsData data)
        {
            ui._inputMuteDistance.text = data.MuteDistance.ToString(CultureInfo.InvariantCulture);
            ui._toggleToMuteByDistance.isOn = data.ToMuteByDistance;
        }

        /// <summary>
        /// Writes only the common group into Data. Derived subviews call this first and then write
        /// their own groups.
        /// </summary>
        protected override void SetDataFromUI()
        {
            SetDataFromUI(Data.Common, _commonOptionsUI);
        }

        /// <summary>
        /// Fills only the common fields, taking them from Data.Common. Derived subviews call this
        /// before filling their own groups.
        /// </summary>
        protected override void SetUIFromData(TSettings data)
        {
            SetUIFromData(_commonOptionsUI, Data.Common);
        }

        /// <summary>
        /// Serializable groups of controls, one per option group, so each group's fields can be
        /// assigned in the Inspector and handed to the matching static overloads.
        /// </summary>
        [System.Serializable]
        protected class BroadcastOptionsUI
        {
            [SerializeField]
            public Toggle _toggleAllowQuestions;

            [SerializeField]
            public Toggle _toggleAutoStartQuestions;

            [SerializeField]
            public Toggle _toggleUseBroadcastProfile;

            [SerializeField]
            public Toggle _toggleUseUltraLatency;
        }

        /// <summary>
        /// Holds only the single input for AloneDuration.
        /// </summary>
        [System.Serializable]
        protected class CallOptionsUI
        {
            [SerializeField]
            public TMP_InputField _inputAloneDuration;
        }

        /// <summary>
        /// Inputs for the common group; the base class always reads and writes this group through
        /// _commonOptionsUI.
        /// </summary>
        [System.Serializable]
        protected class CommonOptionsUI
        {
            [SerializeField]
            public TMP_InputField _inputUsersLimit;

            [SerializeField]
            public TMP_InputField _inputUsersLimitDelay;

            [SerializeField]
            public TMP_InputField _inputUsersLimitMessageId;

            [SerializeField]
            public TMP_InputField _inputUsersPositionsFrames;
        }

        /// <summary>
        /// Inputs for the high, low and screen-share resolution and frame rate, plus the two video
        /// toggles.
        /// </summary>
        [System.Serializable]
        protected class VideoOptionsUI
        {
            [SerializeField]
            public TMP_InputField _inputFrameRateHigh;

            [SerializeField]
            public TMP_InputField _inputWidthHigh;

            [SerializeField]
            public TMP_InputField _inputHeightHigh;

            [SerializeField]
            public TMP_InputField _inputFrameRateLow;

            [SerializeField]
            public TMP_InputField _inputWidthLow;

            [SerializeField]
            public TMP_InputField _inputHeightLow;

            [SerializeField]
            public TMP_InputField _inputFrameRateScreenShare;

            [SerializeField]
            public TMP_InputField _inputWidthScreenShare;

            [SerializeField]
            public TMP_InputField _inputHeightScreenShare;

            [SerializeField]
            public Toggle _toggleUseDualStream;

            [SerializeField]
            public Toggle _toggleUseScreenShareFrame;
        }

        /// <summary>
        /// Inputs for the voice indication and spatial settings; SpatialFactor and SpatialFading
        /// are clamped when read.
        /// </summary>
        [System.Serializable]
        protected class VoiceOptionsUI
        {
            [SerializeField]
            public TMP_InputField _inputIndicationInterval;

            [SerializeField]
            public TMP_InputField _inputIndicationSmooth;

            [SerializeField]
            public TMP_InputField _inputIndicationVolume;

            [SerializeField]
            public TMP_InputField _inputSpatialDistanceMax;

            [SerializeField]
            public TMP_InputField _inputSpatialDistanceMin;

            [SerializeField]
            public TMP_InputField _inputSpatialFactor;

            [SerializeField]
            public TMP_InputField _inputSpatialFading;

            [SerializeField]
            public Toggle _toggleIndicationVad;
        }

        /// <summary>
        /// Mute distance input and its on/off toggle.
        /// </summary>
        [System.Serializable]
        protected class ZoneOptionsUI
        {
            [SerializeField]
            public TMP_InputField _inputMuteDistance;

            [SerializeField]
            public Toggle _toggleToMuteByDistance;
        }
    }
}
