/*
 * Base for poll result views that stay hidden until the running activity's DelayBefore has passed,
 * then show themselves and let the subclass draw its content. On enable it hides the container,
 * finds the running activity of type TGame, caches that activity's start id and settings, and sets
 * a show time. Update compares that time with Time.time and, once it has passed, makes the
 * container visible and calls UpdateView. While enabled it listens for universal session user
 * data. If the view is already visible, each such event moves the refresh to _delayOffset seconds
 * later, so a burst of events ends in one redraw. Subclasses use the two query helpers to read
 * players' session data for the current activity start.
 */
using System.Collections.Generic;
using System.Linq;

using SelviVio.Runtime.App.Models.Players;
using SelviVio.Runtime.Activities.Model.Utils;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Settings;
using SelviVio.Runtime.Core.Models.Activities;
using SelviVio.Runtime.Core.Models.Activities.Enumerations;
using SelviVio.Runtime.Core.Models.Activities.Interfaces;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;

using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Polls.Components.Items
{
    public abstract class BasePollVisualizerItem<TGame, TSettings> : MonoBehaviour
        where TGame : class, IActivity, new()
        where TSettings : BasePollSettings, new()
    {
        [SerializeField]
        private GameObject _gameObjectContainer;

        /// <summary>
        /// Null when no activity of type TGame was running at the last enable; in that case nothing
        /// is scheduled and the view stays hidden.
        /// </summary>
        private int? _activityId;
        private long _activityStartId;
        /// <summary>
        /// Time.time at which to show or refresh the view; float.MaxValue means nothing is pending.
        /// </summary>
        private float _timeToShowOrUpdateView = float.MaxValue;

        /// <summary>
        /// Extra seconds added to every scheduled show or refresh.
        /// </summary>
        [SerializeField]
        private float _delayOffset = 0.2f;

        protected abstract void UpdateView();

        protected TSettings Settings { get; private set; }

        protected virtual void OnEnable()
        {
            _gameObjectContainer.SetActive(false);
            _activityId = ActivitiesModel.FindActivityId<TGame>(ActivityState.Running);
            // Clears any show time left from a previous enable so it cannot fire before the new
            // schedule is set.
            _timeToShowOrUpdateView = float.MaxValue;
            // Must run before ShowViewAfterDelay, which reads Settings.
            InitValues();
            ShowViewAfterDelay();
            UsersModel.DataEvents.AddHandler<UniversalSessionUserData>(UniversalSessionUserHandler);
        }

        protected virtual void Update()
        {
            if (Time.time > _timeToShowOrUpdateView)
            {
                // Reset before showing so the view is shown or refreshed once per scheduled time
                // rather than on every frame.
                _timeToShowOrUpdateView = float.MaxValue;
                ShowView();
            }
        }

        protected virtual void OnDisable()
        {
            UsersModel.DataEvents.RemoveHandler<UniversalSessionUserData>(UniversalSessionUserHandler);
        }

        protected IEnumerable<UniversalSessionUserData> GetSuitableUserDataCollection()
        {
            // Keeps only players whose stored session Long equals this activity's start id, so
            // data left from an earlier start is ignored; the result is built into a list.
            var result = PlayersModel.GetAllObservedPlayers()
                .Select(UsersModel.GetUniversalSession)
                .Where(userData => userData.Data.Long == _activityStartId)
                .ToList();

            return result;
        }

        /// <summary>
        /// Picks at most one user per role in teamsRoleIds, taking the first user of each role in
        /// the order of GetSuitableUserDataCollection, and skips users who have none of those
        /// roles. For example, with roles [5, 6] and users A(5), B(5), C(6), the result is A and C.
        /// The loop stops once the number of roles found reaches the number of ids in the list.
        /// </summary>
        protected IEnumerable<UniversalSessionUserData> GetSuitableUserDataCollectionFor(List<int> teamsRoleIds)
        {
            var originalCollection = GetSuitableUserDataCollection();
            var result = new List<UniversalSessionUserData>();
            var roleIds = new List<int>();
            foreach (var sessionUserData in originalCollection)
            {
                var userId = sessionUserData.UserId;
                var roleId = UsersModel.GetRoleFrom(userId, teamsRoleIds);
                if (roleId != null && !roleIds.Contains(roleId.Value))
                {
                    roleIds.Add(roleId.Value);
                    result.Add(sessionUserData);

                    if (roleIds.Count >= teamsRoleIds.Count)
                        break;
                }
            }

            return result;
        }

        private void InitValues()
        {
            if (_activityId != null)
            {
                int activityId = (int)_activityId;
                _activityStartId = ActivityTimeUtil.GetActivityStartId(activityId);
                Settings = ActivitiesModel.GetSettings<TSettings>(activityId);
            }
        }

        private void ShowViewAfterDelay()
        {
            if (_activityId != null)
            {
                float timeFromStart = ActivityTimeUtil.GetTimeFromStart((int)_activityId);
                // Example: DelayBefore 10 and 4 seconds since start give 6, so the view shows at
                // Time.time + 6.2 with the default offset; if the delay has already passed, Max
                // clamps the wait to 0 and only the offset remains.
                float showPeriod = Mathf.Max(0, Settings.DelayBefore - timeFromStart);
                _timeToShowOrUpdateView = Time.time + showPeriod + _delayOffset;
            }
        }

        private void ShowView()
        {
            _gameObjectContainer.SetActive(true);
            UpdateView();
        }

        private void UniversalSessionUserHandler(UniversalSessionUserData data)
        {
            // Events that arrive before the first show are ignored, so they cannot cut the initial
            // delay short.
            if (_gameObjectContainer.activeSelf)
            {
                _timeToShowOrUpdateView = Time.time + _delayOffset;
            }
        }
    }
}
