/*
 * Makes an activity wait for its settings of type T before it starts running. The activity
 * registers with ActivitiesModel in Awake and unregisters in OnDestroy. When it prepares to run,
 * it starts at once if settings for this activity have already arrived. Otherwise it subscribes to
 * T data events and starts when a matching T arrives. Sleep drops any pending subscription.
 * Settings are also requested from the server, with id 1, on top of the base requests.
 */
using System.Collections.Generic;
using SelviVio.Runtime.Core.Models.Activities;
using SelviVio.Runtime.Core.Models.Activities.Data;
using SelviVio.Runtime.Core.Models.Activities.Interfaces;
using SelviVio.Runtime.Core.Systems.Communication;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Entities
{
    public abstract class ActivityWithSettings<T> : BaseActivity, IActivityWithSettings
        where T : BaseSettings, new()
    {
        [SerializeField]
        private GameObject _prefabSettings;

        private bool _settingsHandlerAdded;

        GameObject IActivityWithSettings.GetSettingsPrefab() => _prefabSettings;
        
        protected override List<int> ActivityServerDataIds { get; } = new() { 0, 1 };

        /// <summary>
        /// Read from ActivitiesModel on every access rather than cached, so it always reflects the
        /// latest received settings.
        /// </summary>
        protected T Settings => ActivitiesModel.GetSettings<T>(_activityId);

        protected virtual void Awake() => ActivitiesModel.RegisterActivity(this);

        protected virtual void OnDestroy() => ActivitiesModel.UnregisterActivity(this);

        #region Private methods
        
        protected override void Sleep()
        {
            base.Sleep();
            RemoveSettingsHandlerIfNeed();
        }

        /// <summary>
        /// Subscribing comes first, then the check. If settings are already there,
        /// RunIfSettingsReceived starts the activity and removes any subscription.
        /// </summary>
        protected override void PrepareActivityRunning()
        {
            base.PrepareActivityRunning();
            PrepareIfSettingsNotReceived();
            RunIfSettingsReceived();
        }
        
        protected override void RequestActivityDataFromServer()
        { 
            base.RequestActivityDataFromServer(); 
            CommunicationSystem.RequestActivityUntilSuccess<T>(_activityId, 1, 5f);
        }

        private void RemoveSettingsHandlerIfNeed()
        {
            if (_settingsHandlerAdded)
            {
                ActivitiesModel.DataEvents.RemoveHandler<T>(DataSettingsHandler);
                _settingsHandlerAdded = false;
            }
        }

        private void PrepareIfSettingsNotReceived()
        {
            if (!ActivitiesModel.HasReceivedSettings(_activityId) && !_settingsHandlerAdded)
            {
                ActivitiesModel.DataEvents.AddHandler<T>(DataSettingsHandler);
                _settingsHandlerAdded = true;
            }
        }

        private void RunIfSettingsReceived()
        {
            if (ActivitiesModel.HasReceivedSettings(_activityId))
            {
                RemoveSettingsHandlerIfNeed();
                StartActivityRunning();
            }
        }

        /// <summary>
        /// The handler receives T for every activity, so it starts only for its own activity id. It
        /// then checks again whether the model has recorded the settings before starting.
        /// </summary>
        private void DataSettingsHandler(T data)
        {
            if (data.ActivityId == _activityId)
            {
                RunIfSettingsReceived();
            }
        }

        #endregion
    }
}
