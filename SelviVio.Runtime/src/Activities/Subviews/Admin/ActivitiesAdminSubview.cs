/*
 * Lists the activities of one configured kind as pooled items and lets an admin wake one up, put
 * it to sleep or open its settings panel. Items are rebuilt on every enable, and an item's buttons
 * are refreshed when the model reports a state change or when the settings panel hides. Wake and
 * sleep requests edit the shared server activities data, which is then sent behind a minimal
 * loading indicator. Opening settings first releases any tracked panel, so at most one settings
 * instance is tracked at a time, and it is also released on disable.
 */
using System.Collections.Generic;
using SelviVio.Runtime.Activities.Subviews.Settings;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.App.Utils;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Activities;
using SelviVio.Runtime.Core.Models.Activities.Data;
using SelviVio.Runtime.Core.Models.Activities.Enumerations;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Services.Firebase;
using SelviVio.Runtime.Core.Systems.Communication;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;

namespace SelviVio.Runtime.Activities.Subviews.Admin
{
    public class ActivitiesAdminSubview : App.Screens.Game.Admin.Subviews.BaseAdminSubview
    {
        #region Fields

        [SerializeField]
        private ActivityKind _activityKind;

        [SerializeField]
        private ActivityItem _itemPrefab;

        [SerializeField]
        private Transform _itemsContainer;

        [SerializeField]
        private Transform _settingsContainer;

        /// <summary>
        /// Items stay subscribed to this view's handlers, so they must be unsubscribed before they
        /// go back to the pool.
        /// </summary>
        private readonly List<ActivityItem> _items = new();

        /// <summary>
        /// The prefab is kept alongside the instance because releasing into the pool needs the same
        /// prefab that was used to get it.
        /// </summary>
        private GameObject _currentSettingsInstance;
        private BaseSettingsSubview _currentSettingsSubview;
        private GameObject _currentSettingsPrefab;

        #endregion

        #region MonoBehaviour

        protected override void OnEnable()
        {
            base.OnEnable();

            // Releasing first clears items left from an earlier enable, so items are not
            // duplicated.
            RecreateItems();

            ActivitiesModel.OnActivityStateChanged += ActivityStateHandler;
        }
        protected override void OnDisable()
        {
            base.OnDisable();

            ActivitiesModel.OnActivityStateChanged -= ActivityStateHandler;

            // Frees a settings panel that is still open so it does not stay pooled under this
            // view.
            RemoveSettingsItemIfNeed();
        }

        #endregion

        #region Private

        private static void WantSleepHandler(int id) => UpdateStateAndSend(id, false);

        private static void WantWakeUpHandler(int id) => UpdateStateAndSend(id, true);

        /// <summary>
        /// Waking adds an entry stamped with the server time only if none exists for the id, and
        /// sleeping removes it only if present, so repeated clicks never duplicate entries. The
        /// whole activities data is sent even when nothing changed.
        /// </summary>
        private static void UpdateStateAndSend(int id, bool isNonSleeping)
        {
            var activitiesData = SharedModel.GetOrInitServer<ActivitiesData>(DataIds.Activities);
            var activityData = activitiesData.FindNonSleepingActivity(id);

            if (isNonSleeping)
            {
                if (activityData == null)
                {
                    activitiesData.NonSleepingActivities.Add(new ActivityData
                    {
                        ActivityId = id,
                        StartServerTime = FirebaseService.GetServerTime()
                    });
                }
            }
            else
            {
                if (activityData != null)
                {
                    activitiesData.NonSleepingActivities.Remove(activityData);
                }
            }

            Loading.ShowMinimal();

            CommunicationSystem.SendServerShared(activitiesData, PopupsUtil.ProcessSuccess, PopupsUtil.ProcessFail);
        }

        private void ActivityStateHandler(int id, ActivityState oldState, ActivityState newState)
        {
            UpdateItemState(id);
        }
        private void AddSettingsItemIfCan(int id)
        {
            if (ActivitiesModel.CanHaveSettings(id))
            {
                _currentSettingsPrefab = ActivitiesModel.GetSettingsPrefab(id);

                // The panel is taken from the pool, then initialised and hooked up before being
                // activated.
                _currentSettingsInstance = _currentSettingsPrefab.Get(_settingsContainer, false);
                _currentSettingsSubview = _currentSettingsInstance.GetComponent<BaseSettingsSubview>();
                _currentSettingsSubview.Init(id);
                // Hiding the panel refreshes the matching item and releases the panel.
                _currentSettingsSubview.OnHide += SettingsHideHandler;
                _currentSettingsSubview.gameObject.SetActive(true);
            }
        }
        private void CreateItem(int activityId)
        {
            var item = _itemPrefab.Get(_itemsContainer);
            item.Init(activityId);
            item.UpdateState();
            item.OnWantWakeUp += WantWakeUpHandler;
            item.OnWantSleep += WantSleepHandler;
            item.OnWantSettings += WantSettingsHandler;

            _items.Add(item);
        }
        private void CreateItems()
        {
            var ids = ActivitiesModel.GetActivitiesIds(_activityKind);

            foreach (var id in ids)
            {
                CreateItem(id);
            }
        }
        private void RecreateItems()
        {
            ReleaseItems();

            CreateItems();
        }
        private void ReleaseItems()
        {
            foreach (var item in _items)
            {
                item.OnWantWakeUp -= WantWakeUpHandler;
                item.OnWantSleep -= WantSleepHandler;
                item.OnWantSettings -= WantSettingsHandler;
            }

            // Returns every item to the pool keyed by the item prefab and empties the list.
            _items.ReleaseAndClear(_itemPrefab, _itemsContainer);
        }
        private void RemoveSettingsItemIfNeed()
        {
            // Only the subview field marks an open panel; the instance and prefab fields keep
            // their old values after release.
            if (_currentSettingsSubview != null)
            {
                _currentSettingsSubview.OnHide -= SettingsHideHandler;
                _currentSettingsSubview = null;

                _currentSettingsInstance.Release(_currentSettingsPrefab, _settingsContainer);
            }
        }
        private void SettingsHideHandler()
        {
            // Reads the activity id before RemoveSettingsItemIfNeed clears the subview, so this
            // order must stay.
            UpdateItemState(_currentSettingsSubview.ActivityId);

            RemoveSettingsItemIfNeed();
        }
        private void UpdateItemState(int id)
        {
            // Find returns null when the id is not in this view's list, for example an activity of
            // another kind, so nothing is updated then.
            var item = _items.Find(i => i.ActivityId == id);

            item?.UpdateState();
        }

        private void WantSettingsHandler(int id)
        {
            RemoveSettingsItemIfNeed();

            AddSettingsItemIfCan(id);
        }

        #endregion
    }
}
