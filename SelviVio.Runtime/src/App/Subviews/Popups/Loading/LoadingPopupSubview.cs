/*
 * Shows a loading overlay with an optional smoothed percentage and closes itself when a completion
 * check passes. Show sets which parts of the overlay are visible, resets the progress and stores
 * the progress and completion delegates. Every frame, Update eases the shown value toward the
 * reported one and then hides the popup once the completion check returns true. The progress and
 * timing state is static, so every instance shares it and each Show resets it.
 */
using System;
using SelviVio.Runtime.App.Apps;
using SelviVio.Runtime.App.Components;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using SelviVio.Runtime.Core.Subviews;
using TMPro;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.App.Subviews.Popups.Loading
{
    public class LoadingPopupSubview : BasePopupSubview
    {
        public enum Mode
        {
            Full,
            Transparent,
            Minimal
        }

        private const int MinShownProgress = 1;

        /// <summary>
        /// Reads _timeToHide when called rather than when created, so each timed Show moves the
        /// deadline for this single shared delegate.
        /// </summary>
        private static readonly Func<bool> IsCompletedByTimeFunc = () => Time.time >= _timeToHide;

        [SerializeField] private GameObject _container;
        [SerializeField] private GameObject _opaqueBackground;
        [SerializeField] private ProgressHelper _progressHelper;
        [SerializeField] private GameObject _quitSubview;
        [SerializeField] private BaseTextLocalizer _textContent;
        [SerializeField] private TMP_Text _textProgress;

        [SerializeField] private float _progressSmoothTime = 2f;

        protected override bool UseEscapeForHide => false;

        private static Func<float> _getProgressFunc;
        private static Func<bool> _isCompletedFunc;
        private static Action _onHide;
        private static float _progressSpeed;
        private static float _realProgress;
        private static float _shownProgress;
        private static float _timeToHide;

        public void Show(string localizationId, Func<float> getProgressFunc, Func<bool> isCompletedFunc = null,
            Action onHide = null, float progressHelperDuration = 5f, Mode mode = Mode.Full)
        {
            _opaqueBackground.SetActive(mode == Mode.Full);
            // The quit part appears only in Full mode, and only while no GameApp exists.
            _quitSubview.SetActive(mode == Mode.Full && BaseApp.Exists<GameApp>() == false);
            _container.SetActive(mode != Mode.Minimal);

            _textProgress.text = string.Empty;

            _realProgress = 0;
            _shownProgress = 0;

            _progressHelper.SetDuration(progressHelperDuration);
            _textContent.ChangeId(localizationId);

            _getProgressFunc = getProgressFunc;
            _isCompletedFunc = isCompletedFunc;
            _onHide = onHide;

            Show();
        }

        /// <summary>
        /// Passes no completion check, so this popup never hides itself and must be hidden by the
        /// caller.
        /// </summary>
        public void Show(string localizationId, float progressHelperDuration = 5f, Mode mode = Mode.Full)
        {
            Show(localizationId, null, null, null, progressHelperDuration, mode);
        }

        public void Show(string localizationId, float delayBeforeHide, Action onHide, Mode mode = Mode.Transparent)
        {
            // Example: a delay of 2 called at Time.time 10 hides the popup once time reaches 12,
            // and the helper duration becomes 3.
            _timeToHide = Time.time + delayBeforeHide;

            var progressHelperDuration = delayBeforeHide + MinShownProgress;

            Show(localizationId, null, IsCompletedByTimeFunc, onHide, progressHelperDuration, mode);
        }

        public void ShowMinimal(float progressHelperDuration = 3f)
        {
            Show(string.Empty, progressHelperDuration, Mode.Minimal);
        }

        protected override void Update()
        {
            base.Update();
            UpdateProgressView();
            HideIfCompleted();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            _onHide.SafeInvoke();
        }

        private static string GetProgressText()
        {
            // Truncates, then raises the result to MinShownProgress. A shown value of 0.004 gives
            // 0 and is raised to "1 %"; 0.505 gives "50 %".
            var progress = Mathf.Max(MinShownProgress, (int) (_shownProgress * 100f));
            return $"{progress} %";
        }

        private void UpdateProgressView()
        {
            if (_getProgressFunc != null)
            {
                _realProgress = _getProgressFunc();
                // Speed is the remaining gap divided by the smooth time, per second, and is
                // clamped at zero so the shown value never moves back. Example: real 0.8, shown
                // 0.2 and smooth time 2 give 0.3 per second, which is about 0.006 in a 0.02 s
                // frame.
                _progressSpeed = Mathf.Max(0, (_realProgress - _shownProgress) / _progressSmoothTime);

                _shownProgress = Mathf.MoveTowards(_shownProgress, _realProgress, _progressSpeed * Time.deltaTime);

                _textProgress.text = GetProgressText();
            }
        }

        private void HideIfCompleted()
        {
            if (_isCompletedFunc != null && _isCompletedFunc())
            {
                Hide();
            }
        }
    }
}
