/*
 * Presenter control panel for one presentation activity. It edits a shared server record and sends
 * it through CommunicationSystem. The record holds the slide index in IntArray[0], the caption in
 * StringArray[0], the auto-advance interval in FloatArray[0] and the run's start id in Long. The
 * panel also streams the presenter's pointer as volatile data through PhotonChatService.
 * Show(activityId) binds the activity, slides and record. Button and key handlers only change
 * _dataServer and send it. The input fields, index label and local SlideVisualizer are updated
 * only in PresentationServerHandler, for records arriving through ActivitiesModel.DataEvents. The
 * panel hides itself once the module no longer reports the activity as loaded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DG.Tweening;
using SelviVio.Runtime.Activities.Model.Utils;
using SelviVio.Runtime.Activities.Modules.Presentations.Components.Visualizers;
using SelviVio.Runtime.Activities.Modules.Presentations.Model.Data;
using SelviVio.Runtime.Core.Models.Activities;
using SelviVio.Runtime.Core.Services.PhotonChat;
using SelviVio.Runtime.Core.Subviews;
using SelviVio.Runtime.Core.Systems.Communication;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Activity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Activities.Modules.Presentations.Subviews {
    public class PresentationsTopSubview : BaseTopSubview {
        /// <summary>
        /// Buffer reused on every frame by GetWorldCorners. Unity fills it in the order
        /// bottom-left, top-left, top-right, bottom-right.
        /// </summary>
        private readonly Vector3[] _worldCorners = new Vector3[4];

        [SerializeField]
        private Button _buttonNext;
        [SerializeField]
        private Button _buttonPrev;
        [SerializeField]
        private Button _buttonSend;
        [SerializeField]
        private TMP_InputField _inputFieldAutoInterval;
        [SerializeField]
        private TMP_InputField _inputFieldTextOnSlide;
        [SerializeField]
        private SlideVisualizer _slideVisualizer;
        [SerializeField]
        private TMP_Text _textSlideIndex;
        [SerializeField]
        private Toggle _togglePointer;
        [SerializeField]
        private float _pointerIntervalToSend = 0.3f; // in seconds
        [SerializeField]
        private RectTransform _transformPresentation;
        [SerializeField]
        private RectTransform _transformPointer;
        [SerializeField]
        private string _slideFormat = "{0} / {1}";

        /// <summary>
        /// Identifies the current run of the activity. Records whose Long differs are ignored by
        /// PresentationServerHandler.
        /// </summary>
        private long _activityStartId;
        private UniversalServerActivityData _dataServer;
        private PresentationVolatileData _dataVolatile;
        /// <summary>
        /// Realtime of the last pointer send, used to limit how often it is sent.
        /// </summary>
        private float _lastSendPointerTime;
        private int _presentationActivityId;
        private List<string> _slides;

        public void Show(int activityId) {
            _activityStartId =
                ActivityTimeUtil.GetActivityStartId(activityId);
            _togglePointer.isOn = false;
            _transformPointer.gameObject.SetActive(false);

            _presentationActivityId = activityId;
            _slides = PresentationsModule.GetSlidesOrNull(activityId);
            _dataServer = ActivitiesModel.GetOrInitServer<UniversalServerActivityData>(activityId, 0);
            _dataVolatile = new PresentationVolatileData {
                ActivityId = _presentationActivityId
            };

            // The record is kept only if it belongs to this activity and this run. Otherwise the
            // index is reset to 0, the caption to empty and the interval to 0, which means auto
            // mode is off. The record is then stamped with the activity id and start id so that
            // later records of this run pass the handler's check.
            if (_dataServer.ActivityId != activityId || _dataServer.Data.Long != _activityStartId) {
                _dataServer.Data.IntArray = new[] {
                    0
                };
                _dataServer.Data.StringArray = new[] {
                    string.Empty
                };
                _dataServer.Data.FloatArray = new[] {
                    0f
                };

                _dataServer.ActivityId = activityId;
                _dataServer.Data.Long = _activityStartId;
            }

            Show();
        }

        protected override void OnEnable() {
            base.OnEnable();
            AddHandlers();
            // Sends the record that Show prepared, possibly just reset, when the panel is enabled,
            // without waiting for a button press.
            SendServerData();
        }

        protected override void Update() {
            base.Update();
            ProcessPointer();
        }

        protected override void OnDisable() {
            base.OnDisable();
            RemoveHandlers();
        }

        protected override void ProcessKeysInput() {
            base.ProcessKeysInput();

            // The arrow keys act like the buttons, but only while the matching button is active
            // and enabled. The return keeps it to one step when both arrows go down in the same
            // frame.
            if (Input.GetKeyDown(KeyCode.RightArrow) && _buttonNext.isActiveAndEnabled) {
                HandleNext();
                return;
            }

            if (Input.GetKeyDown(KeyCode.LeftArrow) && _buttonPrev.isActiveAndEnabled) {
                HandlePrev();
            }
        }

        private void ProcessPointer() {
            // Runs only while the pointer toggle is on, since the toggle is what activates the
            // pointer object.
            if (_transformPointer.gameObject.activeSelf) {
                _transformPresentation.GetWorldCorners(_worldCorners);
                Vector2 mousePosition = InputUtil.TouchPosition;
                // InverseLerp clamps to 0..1, so a cursor outside the slide pins the pointer to
                // its edge. For example, corners at x 100 and 900 with the cursor at 300 give
                // 0.25.
                float positionX = Mathf.InverseLerp(_worldCorners[0].x, _worldCorners[3].x, mousePosition.x);
                float positionY = Mathf.InverseLerp(_worldCorners[0].y, _worldCorners[1].y, mousePosition.y);
                var normalizedPosition = new Vector2(positionX, positionY);
                // The local pointer follows the cursor on every frame, but remote updates are
                // limited below.
                _transformPointer.SetNormalizedPosition(_transformPresentation, normalizedPosition);

                // Sends at most once per _pointerIntervalToSend of real time. With the default 0.3
                // and a send at 10.0 s, the next send happens on the first frame after 10.3 s.
                if (Time.realtimeSinceStartup > _lastSendPointerTime + _pointerIntervalToSend) {
                    _lastSendPointerTime = Time.realtimeSinceStartup;

                    SendVolatileData(true, normalizedPosition);
                }
            }
        }

        private void AddHandlers() {
            PresentationsModule.OnStateChanged += StateHandler;

            ActivitiesModel.DataEvents.AddHandler<UniversalServerActivityData>(PresentationServerHandler);

            _buttonPrev.onClick.AddListener(HandlePrev);
            _buttonNext.onClick.AddListener(HandleNext);

            _buttonSend.onClick.AddListener(SendClickHandler);

            _togglePointer.onValueChanged.AddListener(ToggleValueChangedHandler);
        }

        private void RemoveHandlers() {
            PresentationsModule.OnStateChanged -= StateHandler;

            ActivitiesModel.DataEvents.RemoveHandler<UniversalServerActivityData>(PresentationServerHandler);

            _buttonPrev.onClick.RemoveListener(HandlePrev);
            _buttonNext.onClick.RemoveListener(HandleNext);

            _buttonSend.onClick.RemoveListener(SendClickHandler);

            _togglePointer.onValueChanged.RemoveListener(ToggleValueChangedHandler);
        }

        private void PresentationServerHandler(UniversalServerActivityData data) {
            // Ignores records for other activities and records from earlier runs of this one.
            if (data.ActivityId == _presentationActivityId && data.Data.Long == _activityStartId) {
                // Reads the fields from the incoming data before it replaces _dataServer.
                var text = data.Data.StringArray.FirstOrDefault();
                float autoInterval = data.Data.FloatArray.FirstOrDefault();
                // The label is one-based, so IntArray[0] = 2 with five slides shows "3 / 5" in the
                // default format.
                int index = data.Data.IntArray.FirstOrDefault() + 1;

                // The reads above take the new values from data.
                _dataServer = data;

                _inputFieldTextOnSlide.text = text;
                // Uses the invariant culture so that the shown text, for example "2.5", parses
                // back the same way in SendClickHandler.
                _inputFieldAutoInterval.text = autoInterval.ToString(CultureInfo.InvariantCulture);

                _textSlideIndex.text = string.Format(_slideFormat, index, _slides.Count);

                // The local preview is driven by the same accepted record as the controls.
                _slideVisualizer.UpdateSlideView(_slides, _dataServer);
            }
        }

        private void HandlePrev() {
            // Clamped at 0, so Prev on the first slide sends index 0 again. Every slide change
            // clears the caption.
            _dataServer.Data.IntArray[0] = Mathf.Max(0, _dataServer.Data.IntArray[0] - 1);
            _dataServer.Data.StringArray[0] = string.Empty;
            SendServerData();
        }

        private void HandleNext() {
            // Clamped to the last index, so with 5 slides an index of 4 stays 4.
            _dataServer.Data.IntArray[0] = Mathf.Min(_slides.Count - 1, _dataServer.Data.IntArray[0] + 1);
            _dataServer.Data.StringArray[0] = string.Empty;
            SendServerData();
        }

        private void SendClickHandler() {
            // The caption and interval are sent together from their input fields, and the slide
            // index is kept.
            _dataServer.Data.StringArray[0] = _inputFieldTextOnSlide.text;
            // Invalid input or 0 turns auto mode off; the text is parsed and displayed with the
            // invariant culture.
            _dataServer.Data.FloatArray[0] = float.TryParse(_inputFieldAutoInterval.text, NumberStyles.Float, CultureInfo.InvariantCulture, out float interval)
                ? interval
                : 0f;
            SendServerData();
        }

        private void ToggleValueChangedHandler(bool value) {
            // Turning the toggle on makes ProcessPointer start sending positions. Turning it off
            // sends a single hide message at (0, 0).
            _transformPointer.gameObject.SetActive(value);

            if (!value) {
                SendVolatileData(false, Vector2.zero);
            }
        }

        private void SendServerData() {
            CommunicationSystem.SendServerActivity(_dataServer);
        }

        private void SendVolatileData(bool toShowPointer, Vector2 position) {
            // One message object is created in Show and overwritten for every send.
            _dataVolatile.ToShowPointer = toShowPointer;
            _dataVolatile.PointerNormalizedX = position.x;
            _dataVolatile.PointerNormalizedY = position.y;

            PhotonChatService.SendHiddenPublic(_dataVolatile);
        }

        private void StateHandler() {
            // Closes the panel once its presentation is no longer loaded.
            if (!PresentationsModule.IsLoaded(_presentationActivityId)) {
                Hide();
            }
        }
    }
}
