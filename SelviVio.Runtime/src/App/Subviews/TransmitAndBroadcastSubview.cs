/*
 * Binds the transmit and broadcast controls to CommunicationModel and LocalModel in both
 * directions. On enable it first copies the current model state into the controls and then
 * subscribes to control and model events; on disable it unsubscribes from the same set. User
 * actions call CommunicationModel methods, and model change events redraw the matching controls.
 * An M hotkey, read only in the listed UI modes, holds audio on in push-to-talk and flips the
 * audio toggle otherwise.
 */
using SelviVio.Runtime.Core.Models.Communication;
using SelviVio.Runtime.Core.Models.Local;
using SelviVio.Runtime.Core.Subviews;
using SelviVio.Runtime.Libs.InputLib.Modules.Input.Model.Enumerations;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.UILib.Runtime.Components.Helpers;
using InputModule = SelviVio.Runtime.Libs.InputLib.Modules.Input.InputModule;

namespace SelviVio.Runtime.App.Subviews
{
    public class TransmitAndBroadcastSubview : BaseSubview
    {
        /// <summary>
        /// The input UI modes in which the M hotkey is read; in any other mode, Update ignores the
        /// key.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("_uiInputModesForHotKey")]
        private List<UIMode> _uiModesForHotKey = new List<UIMode> { UIMode.Hud, UIMode.Middle, UIMode.Popup };

        [SerializeField] private Button _buttonBasicStart;
        [SerializeField] private Button _buttonBasicStop;
        [SerializeField] private Button _buttonScreenStart;
        [SerializeField] private Button _buttonScreenStop;
        [SerializeField] private PressingHelper _pressingHelperAudio;
        [SerializeField] private Toggle _toggleAudio;
        [SerializeField] private Toggle _toggleVideo;

        /// <summary>
        /// The broadcast buttons come in optional pairs. A pair is wired and shown only when both
        /// of its buttons are assigned.
        /// </summary>
        private bool UseBroadcastBasicUI => _buttonBasicStart != null && _buttonBasicStop != null;
        private bool UseBroadcastScreenUI => _buttonScreenStart != null && _buttonScreenStop != null;

        private void OnEnable()
        {
            // The view is synced before the handlers are added, so control changes made during the
            // sync reach no listener and call no model method.
            UpdateView();
            AddHandlers();
        }

        private void OnDisable()
        {
            RemoveHandlers();
        }

        private void Update()
        {
            if (_uiModesForHotKey.Contains(InputModule.UIMode))
            {
                ProcessHotKey();
            }
        }

        private void AddHandlers()
        {
            AddHandlersUI();
            AddHandlersModels();
        }

        private void RemoveHandlers()
        {
            RemoveHandlersUI();
            RemoveHandlersModels();
        }

        private void AddHandlersUI()
        {
            if (UseBroadcastScreenUI)
            {
                _buttonScreenStart.onClick.AddListener(CommunicationModel.DispatchWantBroadcastScreen);
                _buttonScreenStop.onClick.AddListener(CommunicationModel.StopBroadcastScreen);
            }

            if (UseBroadcastBasicUI)
            {
                _buttonBasicStart.onClick.AddListener(CommunicationModel.StartBroadcast);
                _buttonBasicStop.onClick.AddListener(CommunicationModel.StopBroadcast);
            }

            _pressingHelperAudio.OnStateChanged += PressingHelperHandler;
            // The toggle is wired straight to the model, so any change to isOn, including one made
            // by the hotkey, calls ChangeTransmitAudio.
            _toggleAudio.onValueChanged.AddListener(CommunicationModel.ChangeTransmitAudio);

            _toggleVideo.onValueChanged.AddListener(CommunicationModel.ChangeTransmitVideo);
        }

        private void RemoveHandlersUI()
        {
            if (UseBroadcastScreenUI)
            {
                _buttonScreenStart.onClick.RemoveListener(CommunicationModel.DispatchWantBroadcastScreen);
                _buttonScreenStop.onClick.RemoveListener(CommunicationModel.StopBroadcastScreen);
            }

            if (UseBroadcastBasicUI)
            {
                _buttonBasicStart.onClick.RemoveListener(CommunicationModel.StartBroadcast);
                _buttonBasicStop.onClick.RemoveListener(CommunicationModel.StopBroadcast);
            }

            _pressingHelperAudio.OnStateChanged -= PressingHelperHandler;
            _toggleAudio.onValueChanged.RemoveListener(CommunicationModel.ChangeTransmitAudio);

            _toggleVideo.onValueChanged.RemoveListener(CommunicationModel.ChangeTransmitVideo);
        }

        private void AddHandlersModels()
        {
            CommunicationModel.OnBroadcastBasicChanged += UpdateViewBroadcast;
            CommunicationModel.OnBroadcastScreenChanged += UpdateViewBroadcast;
            CommunicationModel.OnTransmitAudioChanged += UpdateViewAudio;
            CommunicationModel.OnTransmitVideoChanged += UpdateViewVideo;

            // Switching push-to-talk redraws the audio controls, which changes which of the two is
            // visible.
            LocalModel.OnUsePushToTalkChanged += UpdateViewAudio;
        }

        private void RemoveHandlersModels()
        {
            CommunicationModel.OnBroadcastBasicChanged -= UpdateViewBroadcast;
            CommunicationModel.OnBroadcastScreenChanged -= UpdateViewBroadcast;
            CommunicationModel.OnTransmitAudioChanged -= UpdateViewAudio;
            CommunicationModel.OnTransmitVideoChanged -= UpdateViewVideo;

            LocalModel.OnUsePushToTalkChanged -= UpdateViewAudio;
        }

        private void UpdateView()
        {
            UpdateViewAudio();
            UpdateViewBroadcast();
            UpdateViewVideo();
        }

        private void UpdateViewAudio()
        {
            _pressingHelperAudio.SetStateWithoutNotify(CommunicationModel.TransmitAudio);
            // A Unity Toggle raises onValueChanged only when isOn actually changes, so writing the
            // model's own value back does not call ChangeTransmitAudio again.
            _toggleAudio.isOn = CommunicationModel.TransmitAudio;

            // Push-to-talk shows the hold control and hides the toggle, and otherwise the reverse,
            // so only one audio control is active at a time.
            GameObjectUtil.EnsureState(_pressingHelperAudio.gameObject, LocalModel.UsePushToTalk);
            GameObjectUtil.EnsureState(_toggleAudio.gameObject, LocalModel.UsePushToTalk == false);
        }

        private void UpdateViewBroadcast()
        {
            if (UseBroadcastBasicUI)
            {
                // Basic start and stop are shown one at a time according to BroadcastBasic.
                _buttonBasicStart.gameObject.SetActive(CommunicationModel.BroadcastBasic == false);
                _buttonBasicStop.gameObject.SetActive(CommunicationModel.BroadcastBasic);
            }

            if (UseBroadcastScreenUI)
            {
                // Screen start needs basic broadcasting on and screen broadcasting off. Basic true
                // with screen false shows start; basic false hides start, and stop shows only
                // while screen is true.
                var enabled = CommunicationModel.BroadcastBasic && CommunicationModel.BroadcastScreen == false;
                _buttonScreenStart.gameObject.SetActive(enabled);
                _buttonScreenStop.gameObject.SetActive(CommunicationModel.BroadcastScreen);
            }
        }

        private void UpdateViewVideo()
        {
            _toggleVideo.isOn = CommunicationModel.TransmitVideo;
        }

        private void ProcessHotKey()
        {
            // Push-to-talk decides the hotkey mode on every frame, so changing it takes effect on
            // the next frame.
            if (LocalModel.UsePushToTalk)
            {
                ProcessHotKeyPressing();
                return;
            }

            ProcessHotKeyToggle();
        }

        private void ProcessHotKeyPressing()
        {
            // Key down and key up are both handled in the same frame, so a tap that falls within
            // one frame still ends released.
            if (Input.GetKeyDown(KeyCode.M))
            {
                _pressingHelperAudio.SetState(true);
            }

            if (Input.GetKeyUp(KeyCode.M))
            {
                _pressingHelperAudio.SetState(false);
            }
        }

        private void ProcessHotKeyToggle()
        {
            if (Input.GetKeyDown(KeyCode.M))
            {
                // Flipping isOn goes through the toggle's listener, so ChangeTransmitAudio updates
                // the model rather than this method.
                _toggleAudio.isOn = !_toggleAudio.isOn;
            }
        }

        private void PressingHelperHandler()
        {
            // The pressing helper drives audio only in push-to-talk; in toggle mode its state
            // changes are ignored.
            if (LocalModel.UsePushToTalk)
            {
                CommunicationModel.ChangeTransmitAudio(_pressingHelperAudio.IsPressing);
            }
        }
    }
}
