/*
 * Debug panel for voice capture settings. OnEnable locates the scene's Recorder and
 * WebRtcAudioDsp, including inactive ones, and the launch-time voice options. It fills the toggles
 * from the live components, except UsePhotonMics, which comes from the options. Pressing update
 * writes each toggle both to the live component and to the options, then restarts recording.
 */
using SelviVio.Runtime.App.Modules.Launcher;
using SelviVio.Runtime.Core.Services.Firebase.Model.Data;
using SelviVio.Runtime.Core.Subviews;
using Photon.Voice.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.App.Screens.Game.Admin.Subviews.CommonAdmin
{
    public class DebugVoiceSubview : BaseSubview
    {
        [SerializeField] private Button _buttonUpdate;

        [SerializeField] private Toggle _toggleReliableMode;
        [SerializeField] private Toggle _toggleUseAec;
        [SerializeField] private Toggle _toggleUseAecHighPass;
        [SerializeField] private Toggle _toggleUseAgc;
        [SerializeField] private Toggle _toggleUseHighPass;
        [SerializeField] private Toggle _toggleUseNoiseSuppression;
        [SerializeField] private Toggle _toggleUsePhotonMics;
        [SerializeField] private Toggle _toggleUseVad;
        [SerializeField] private Toggle _toggleUseWebRtc;

        private Recorder _recorder;
        private WebRtcAudioDsp _webRtcAudio;

        private LaunchingData.PhotonVoiceOptions _voiceValues;

        private void OnEnable()
        {
            _recorder = FindObjectOfType<Recorder>(true);
            _webRtcAudio = FindObjectOfType<WebRtcAudioDsp>(true);
            _voiceValues = LauncherModule.LaunchingData.PhotonVoice;

            _toggleReliableMode.isOn = _recorder.ReliableMode;
            _toggleUseAec.isOn = _webRtcAudio.AEC;
            _toggleUseAecHighPass.isOn = _webRtcAudio.AecHighPass;
            _toggleUseAgc.isOn = _webRtcAudio.AGC;
            _toggleUseHighPass.isOn = _webRtcAudio.HighPass;
            _toggleUseNoiseSuppression.isOn = _webRtcAudio.NoiseSuppression;
            _toggleUsePhotonMics.isOn = _voiceValues.UsePhotonMics;
            _toggleUseVad.isOn = _webRtcAudio.VAD;
            _toggleUseWebRtc.isOn = _webRtcAudio.enabled;

            _buttonUpdate.onClick.AddListener(UpdateHandler);
        }

        private void OnDisable()
        {
            _buttonUpdate.onClick.RemoveListener(UpdateHandler);
        }

        private void UpdateHandler()
        {
            // Each chained assignment stores the toggle in the options and puts the same value on
            // the component. For example, switching AGC on sets both UseAgc and the DSP's AGC to
            // true. UsePhotonMics only updates the options.
            _webRtcAudio.AEC = _voiceValues.UseAec = _toggleUseAec.isOn;
            _webRtcAudio.AecHighPass = _voiceValues.UseAecHighPass = _toggleUseAecHighPass.isOn;
            _webRtcAudio.AGC = _voiceValues.UseAgc = _toggleUseAgc.isOn;
            _webRtcAudio.HighPass = _voiceValues.UseHighPass = _toggleUseHighPass.isOn;
            _webRtcAudio.NoiseSuppression = _voiceValues.UseNoiseSuppression = _toggleUseNoiseSuppression.isOn;
            _voiceValues.UsePhotonMics = _toggleUsePhotonMics.isOn;
            _webRtcAudio.VAD = _voiceValues.UseVad = _toggleUseVad.isOn;
            _webRtcAudio.enabled = _voiceValues.UseWebRtc = _toggleUseWebRtc.isOn;
            _recorder.ReliableMode = _voiceValues.ReliableMode = _toggleReliableMode.isOn;
            // Recorder voice detection is the inverse of the WebRTC VAD option. With VAD on, the
            // Recorder's own detection is turned off, and the other way round.
            _recorder.VoiceDetection = !_voiceValues.UseVad;

            // Recording is restarted only after all values are written, so it runs with the full
            // new set.
            _recorder.RestartRecording();
        }
    }
}
