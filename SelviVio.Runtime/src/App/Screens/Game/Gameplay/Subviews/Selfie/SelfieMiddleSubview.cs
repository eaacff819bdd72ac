/*
 * Runs the selfie camera screen. On enable it takes the local character's selfie manager, matches
 * the orientation toggles to it, shows its render texture, and picks photo or video mode from the
 * camera module's current mode. The record button or key takes a photo in SelfieA mode, or starts
 * and stops a video in SelfieB mode. While a video records, LateUpdate fills the progress ring and
 * stops at the time limit, and the toggles are locked. Back or Escape first stops a recording and
 * otherwise hides the screen. Disabling closes the result panels, removes the handlers and
 * deactivates the selfie.
 */
using SelviVio.Runtime.App.Modules.Character;
using static SelviVio.Runtime.App.Modules.Character.Components.My.Selfie;
using SelviVio.Runtime.Core.Modules.TextureRecording;
using SelviVio.Runtime.Core.Modules.VideoRecording;
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras;
using PrinoNo.AssFramework.Runtime.App.Modules.Cameras.Model.Enumerations;
using DeviceOrientation = SelviVio.Runtime.App.Modules.Character.Components.My.Selfie.DeviceOrientation;

namespace SelviVio.Runtime.App.Screens.Game.Gameplay.Subviews.Selfie
{
    public class SelfieMiddleSubview : BaseMiddleSubview
    {
        /// <summary>
        /// This limit is in seconds and is compared with the Time.time elapsed since recording
        /// started.
        /// </summary>
        private const float MaxVideoDuration = 20f;

        [SerializeField] private AspectRatioFitter _aspectRatioFitter;
        [SerializeField] private RawImage _rawImageCameraRender;
        [SerializeField] private Button _buttonRecord;
        
        [SerializeField] private Canvas _canvasMoveJoystick;
        [SerializeField] private Graphic _graphicPhotoMode, _graphicVideoMode;
        [SerializeField] private Toggle _toggleCameraOrientation, _toggleDeviceOrientation, _toggleVideoMode;
        [SerializeField] private PrinoNo.UILib.Runtime.Components.Graphics.BaseCircleGraphic _circleProgress;

        [SerializeField] private PhotoResultSubview _photoResultSubview;
        [SerializeField] private VideoResultSubview _videoResultSubview;
        
        [SerializeField] private KeyCode _keyCodeCameraOrientation = KeyCode.C;
        [SerializeField] private KeyCode _keyCodeDeviceOrientation = KeyCode.O;
        [SerializeField] private KeyCode _keyCodeRecord = KeyCode.Return;
        [SerializeField] private KeyCode _keyCodeVideo = KeyCode.V;
        
        /// <summary>
        /// This is fetched again on every enable, before AddHandlers subscribes to its event.
        /// RemoveHandlers must unsubscribe from the same instance.
        /// </summary>
        private IManager _selfieManager;
        /// <summary>
        /// This flag decides whether the record button stops or starts, whether Back stops or
        /// hides, and whether LateUpdate advances the ring.
        /// </summary>
        private bool _isVideoRecordingNow;

        private float _recordingStartTime;
        
        
        /// <summary>
        /// The video-mode toggle starts hidden. While it is hidden, the V-key branch in
        /// ProcessTogglesInput cannot fire, because of its isActiveAndEnabled check.
        /// </summary>
        protected override void Awake()
        {
            _toggleVideoMode.gameObject.SetActive(false);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Every enable starts in the not-recording state with an empty progress ring.
            _isVideoRecordingNow = false;
            _circleProgress.AngleFill = 0;
            
            _selfieManager = CharacterModule.GetMyLocalCharacter().SelfieManager;

            // The toggles are set before their listeners are added. If the value changes, no
            // handler runs, so the manager is not told to switch to the orientation it already
            // has.
            _toggleCameraOrientation.isOn = _selfieManager.CurrentCameraOrientation == CameraOrientation.Front;
            _toggleDeviceOrientation.isOn = _selfieManager.CurrentDeviceOrientation == DeviceOrientation.Landscape;

            // The joystick canvas uses its own sorting order only while this screen is enabled;
            // OnDisable turns it off again.
            _canvasMoveJoystick.overrideSorting = true;
            
            AddHandlers();
            UpdateCameraRenderView(_selfieManager.RenderTexture);
            ChangeUIState(true);
            
            // This runs after AddHandlers. ChangeRecordingMode updates the toggle without
            // notifying listeners, so this call does not trigger itself again.
            ChangeRecordingMode(CamerasModule.CurrentMode == CameraMode.SelfieB);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            _canvasMoveJoystick.overrideSorting = false;
            
            _photoResultSubview.Hide();
            _videoResultSubview.Hide();

            RemoveHandlers();
            
            // The selfie is deactivated last, after the handlers on its manager have been removed.
            CharacterModule.DeactivateSelfie();
        }

        protected override void ProcessKeysInput()
        {
            ProcessTogglesInput();
            ProcessEnter();
            ProcessBack();
        }
        
        private void LateUpdate()
        {
            if (_isVideoRecordingNow)
            {
                // For example, with recording started at 5.0 s: at 15.0 s this gives 10 / 20 =
                // 0.5, so the ring fills 180 degrees. At 25.0 s it clamps to 1, giving 360
                // degrees.
                var percentageValue = Mathf.Clamp01((Time.time - _recordingStartTime) / MaxVideoDuration);
                _circleProgress.AngleFill = percentageValue * 360;
                
                // Reaching the limit stops the recording the same way a button press does.
                if (percentageValue >= 1)
                    StopVideoRecording();
            }
        }
        
        private void AddHandlers()
        {
            _buttonBackground.onClick.AddListener(HandleBack);
            
            _toggleVideoMode.onValueChanged.AddListener(ChangeRecordingMode);
            _toggleCameraOrientation.onValueChanged.AddListener(ChangeCameraOrientation);
            _toggleDeviceOrientation.onValueChanged.AddListener(ChangeDeviceOrientation);
            _buttonRecord.onClick.AddListener(HandleRecordButton);

            // The view follows the manager whenever it swaps to a new render texture.
            _selfieManager.OnRenderTextureChanged += UpdateCameraRenderView;

            // The video result panel opens when the module raises OnRecorded, not directly from
            // StopVideoRecording.
            VideoRecordingModule.OnRecorded += VideoRecordedHandler;
        }
        
        private void RemoveHandlers()
        {
            _buttonBackground.onClick.RemoveListener(HandleBack);
            
            _toggleVideoMode.onValueChanged.RemoveListener(ChangeRecordingMode);
            _toggleCameraOrientation.onValueChanged.RemoveListener(ChangeCameraOrientation);
            _toggleDeviceOrientation.onValueChanged.RemoveListener(ChangeDeviceOrientation);
            _buttonRecord.onClick.RemoveListener(HandleRecordButton);
            
            _selfieManager.OnRenderTextureChanged -= UpdateCameraRenderView;
            
            VideoRecordingModule.OnRecorded -= VideoRecordedHandler;
        }
        
        private void ProcessTogglesInput()
        {
            // Toggle keys are ignored while recording, matching ChangeUIState(false). The else-if
            // chain handles at most one toggle per frame, in the order V, C, O.
            if (!_isVideoRecordingNow)
            {
                if (Input.GetKeyDown(_keyCodeVideo) && _toggleVideoMode.isActiveAndEnabled)
                {
                    // Setting isOn fires onValueChanged, so a key press goes through the same
                    // handler as a click.
                    _toggleVideoMode.isOn = !_toggleVideoMode.isOn;
                }
                else if (Input.GetKeyDown(_keyCodeCameraOrientation))
                {
                    _toggleCameraOrientation.isOn = !_toggleCameraOrientation.isOn;
                }
                else if (Input.GetKeyDown(_keyCodeDeviceOrientation))
                {
                    _toggleDeviceOrientation.isOn = !_toggleDeviceOrientation.isOn;
                }
            }
        }
        
        private void ProcessEnter()
        {
            if (Input.GetKeyDown(_keyCodeRecord))
            {
                HandleRecordButton();
            }
        }
        
        /// <summary>
        /// An active recording is checked before the camera mode, so pressing during a recording
        /// always stops it.
        /// </summary>
        private void HandleRecordButton()
        {
            if (_isVideoRecordingNow)
            {
                StopVideoRecording();
            }
            else if (CamerasModule.CurrentMode == CameraMode.SelfieB)
            {
                StartVideoRecording();
            }
            else
            {
                RecordPhoto();
            }
        }
        
        private void ProcessBack()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                HandleBack();
            }
        }
        
        /// <summary>
        /// During a recording, Back only stops it; a second press hides the screen.
        /// </summary>
        private void HandleBack()
        {
            if (_isVideoRecordingNow)
            {
                StopVideoRecording();
            }
            else
            {
                Hide();
            }
        }

        private void StartVideoRecording()
        {
            _isVideoRecordingNow = true;
            _recordingStartTime = Time.time;

            VideoRecordingModule.StartRecording(_selfieManager.Camera, _selfieManager.Camera);
            // The toggles are locked while recording. The record button stays enabled, so a
            // recording can still be stopped.
            ChangeUIState(false);
        }

        private void StopVideoRecording()
        {
            _isVideoRecordingNow = false;
            // The ring is emptied right away. LateUpdate stops updating it once the flag is false.
            _circleProgress.AngleFill = 0;
            
            VideoRecordingModule.StopRecording();
            ChangeUIState(true);
        }
        
        private void RecordPhoto()
        {
            // The photo result is shown from the callback, once TextureRecordingModule has a
            // recorded texture.
            TextureRecordingModule.Record(_selfieManager.Camera, RecordPhotoHandler);
        }

        private void ChangeRecordingMode(bool isVideoMode)
        {
            // True maps to SelfieB (video) and false to SelfieA (photo), which is the same check
            // HandleRecordButton uses.
            CamerasModule.ChangeCurrentMode(isVideoMode ? CameraMode.SelfieB : CameraMode.SelfieA);
            _circleProgress.AngleFill = 0;

            _graphicPhotoMode.enabled = !isVideoMode;
            _graphicVideoMode.enabled = isVideoMode;
            
            // The toggle is updated without notify, so it matches the mode without calling this
            // method again.
            _toggleVideoMode.SetIsOnWithoutNotify(isVideoMode);
        }

        private void ChangeCameraOrientation(bool isFront)
        {
            _selfieManager.Change(isFront ? CameraOrientation.Front : CameraOrientation.Back);
        }

        private void ChangeDeviceOrientation(bool isLandscape)
        {
            _selfieManager.Change(isLandscape ? DeviceOrientation.Landscape : DeviceOrientation.Portrait);
        }

        private void UpdateCameraRenderView(Texture renderTexture)
        {
            // A null texture is ignored, and the last shown texture stays in place.
            if (renderTexture != null)
            {
                // Multiplying by 1f forces float division: for example, 1080 × 1920 gives 0.5625,
                // where integer division would give 0.
                _aspectRatioFitter.aspectRatio = renderTexture.width * 1f / renderTexture.height;
                _rawImageCameraRender.texture = renderTexture;
            }
        }

        private void ChangeUIState(bool state)
        {
            _toggleCameraOrientation.interactable = state;
            _toggleDeviceOrientation.interactable = state;
            _toggleVideoMode.interactable = state;
        }

        private void RecordPhotoHandler()
        {
            _photoResultSubview.Show(TextureRecordingModule.Recorded);
        }

        private void VideoRecordedHandler()
        {
            _videoResultSubview.Show(VideoRecordingModule.RecordedPath);
        }
    }
}
