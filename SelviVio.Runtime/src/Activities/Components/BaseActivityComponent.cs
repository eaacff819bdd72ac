/*
 * Base for components that act on one activity, whose id comes from a serialized
 * ActivityIdProvider; the generic variant looks up typed settings from ActivitiesModel on every
 * read of Settings.
 */
using SelviVio.Runtime.Activities.Components.Providers;
using SelviVio.Runtime.Core.Models.Activities;
using SelviVio.Runtime.Core.Models.Activities.Data;
using SelviVio.Runtime.Core.Models.Users;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Components
{
    public abstract class BaseActivityComponent : MonoBehaviour
    {
        [SerializeField]
        ActivityIdProvider _activityIdProvider;

        protected int ActivityId => _activityIdProvider.ActivityId;
        /// <summary>
        /// True when the current universal session's Long value equals the provider's activity
        /// start id.
        /// </summary>
        protected bool IsActivityStartIdAsInUniversalSessionUser()
        {
            return UsersModel.CurrentUniversalSession.Data.Long
                   == _activityIdProvider.ActivityStartId;
        }

    }

    public abstract class BaseActivityComponent<T> : BaseActivityComponent where T : BaseSettings, new()
    {
        protected T Settings => ActivitiesModel.GetSettings<T>(ActivityId);
    }
}
