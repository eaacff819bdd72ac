/*
 * Base for conditions tied to one activity, reading its id from an inspector-assigned
 * ActivityIdProvider each time ActivityId is read.
 */
using SelviVio.Runtime.Activities.Components.Providers;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Components.Conditions;

namespace SelviVio.Runtime.Activities.Components.Conditions
{
    public abstract class BaseActivityCondition : BaseCondition
    {
        [SerializeField]
        private ActivityIdProvider _activityIdProvider = default!;

        protected int ActivityId => _activityIdProvider.ActivityId;
    }
}
