/*
 * Shows one activity row in the admin list, naming it and enabling its buttons from the model's
 * state, and forwards button clicks as events carrying the activity id. Init must run before
 * UpdateState, because the state is looked up by ActivityId.
 */
using System;
using SelviVio.Runtime.Core.Models.Activities;
using SelviVio.Runtime.Core.Models.Activities.EnumAttributes;
using SelviVio.Runtime.Core.Models.Activities.Enumerations;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.EnumLib.Runtime.Model;

namespace SelviVio.Runtime.Activities.Subviews.Admin
{
    public class ActivityItem : MonoBehaviour
    {
        /// <summary>
        /// Each event starts with a no-op handler, so invoking it with no subscriber is harmless.
        /// </summary>
        public event Action<int> OnWantSettings = _ => { };
        public event Action<int> OnWantSleep = _ => { };
        public event Action<int> OnWantWakeUp = _ => { };

        [SerializeField]
        private Button _buttonSettings;
        [SerializeField]
        private Button _buttonSleep;
        [SerializeField]
        private Button _buttonWakeUp;
        [SerializeField]
        private GameObject _gameObjectNonSleep;
        [SerializeField]
        private TMPro.TMP_Text _textName;

        public int ActivityId { get; private set; }

        #region Public

        public void Init(int activityId)
        {
            ActivityId = activityId;

            _textName.text = EnumModel.GetEnumName<ActivityEnumAttribute>(activityId);
        }

        /// <summary>
        /// An awake activity shows the marker and the sleep button. A sleeping one shows settings
        /// only if it can have settings, and wake-up only if its settings were received or it needs
        /// none. For example, a sleeping activity with settings not yet received shows settings but
        /// not wake-up.
        /// </summary>
        public void UpdateState()
        {
            var activityState = ActivitiesModel.GetActivityState(ActivityId);

            var isSleeping = activityState == ActivityState.Sleeping;
            var isNonSleep = !isSleeping;
            var canHaveSettings = ActivitiesModel.CanHaveSettings(ActivityId);
            var canNonSleeping = ActivitiesModel.HasReceivedSettings(ActivityId) || !canHaveSettings;

            _gameObjectNonSleep.SetActive(isNonSleep);

            _buttonSleep.gameObject.SetActive(isNonSleep);
            _buttonSettings.gameObject.SetActive(isSleeping && canHaveSettings);
            _buttonWakeUp.gameObject.SetActive(isSleeping && canNonSleeping);
        }

        #endregion

        #region MonoBehaviour

        /// <summary>
        /// Listeners follow enable and disable, so a pooled row that is reused does not add click
        /// handlers twice.
        /// </summary>
        private void OnEnable()
        {
            _buttonWakeUp.onClick.AddListener(WakeUpClickHandler);
            _buttonSleep.onClick.AddListener(WakeSleepClickHandler);
            _buttonSettings.onClick.AddListener(SettingsClickHandler);
        }
        private void OnDisable()
        {
            _buttonWakeUp.onClick.RemoveListener(WakeUpClickHandler);
            _buttonSleep.onClick.RemoveListener(WakeSleepClickHandler);
            _buttonSettings.onClick.RemoveListener(SettingsClickHandler);
        }

        #endregion

        #region Private

        private void WakeUpClickHandler() => OnWantWakeUp?.Invoke(ActivityId);
        private void WakeSleepClickHandler() => OnWantSleep?.Invoke(ActivityId);
        private void SettingsClickHandler() => OnWantSettings?.Invoke(ActivityId);

        #endregion
    }
}
