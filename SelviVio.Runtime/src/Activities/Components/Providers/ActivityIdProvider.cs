/*
 * Supplies an activity id and the start id derived from it; the generic provider finds the id of
 * the activity of type T in a chosen state.
 */
using SelviVio.Runtime.Activities.Model.Utils;
using SelviVio.Runtime.Core.Models.Activities;
using SelviVio.Runtime.Core.Models.Activities.Enumerations;
using SelviVio.Runtime.Core.Models.Activities.Interfaces;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Components.Providers
{
    public abstract class ActivityIdProvider : MonoBehaviour
    {
        public abstract int ActivityId { get; }

        public long ActivityStartId => ActivityTimeUtil.GetActivityStartId(ActivityId);
    }

    public abstract class ActivityIdProvider<T> : ActivityIdProvider where T : class, IActivity, new()
    {
        [SerializeField]
        protected ActivityState _activityState = ActivityState.Running;
        int? _activityId;

        /// <summary>
        /// Resolved on first read and cached; when none is found the cached value is 0, so later
        /// reads don't search again.
        /// </summary>
        public override int ActivityId => _activityId ??= ActivitiesModel.FindActivityId<T>(_activityState) ?? 0;
    }
}
