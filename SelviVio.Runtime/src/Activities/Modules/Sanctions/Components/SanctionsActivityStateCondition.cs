/*
 * Adds an optional requirement to the base sanctions activity condition. When it is set, the
 * activity's SanctionsSettings must also allow complaints, and both checks must pass.
 */
using System;
using UnityEngine;

using SelviVio.Runtime.Activities.Modules.Sanctions.Entities;
using SelviVio.Runtime.Activities.Modules.Sanctions.Model.Data;
using SelviVio.Runtime.Activities.Components.Conditions;
using SelviVio.Runtime.Core.Models.Activities;

namespace SelviVio.Runtime.Activities.Modules.Sanctions.Components
{
    public class SanctionsActivityStateCondition : BaseActivityStateCondition<SanctionsActivity>
    {
        [SerializeField]
        private bool _requiresAllowComplaints;

        protected override bool IsConditionRespected()
        {
            return
                base.IsConditionRespected() &&
                IsAllowComplaintsRespected();
        }

        private bool IsAllowComplaintsRespected()
        {
            // With the flag off, the settings are never consulted and only the base condition
            // counts.
            return
                !_requiresAllowComplaints ||
                ActivitiesModel.HasSettingsWhere<SanctionsActivity, SanctionsSettings>(
                    _activityState,
                    Predicate
                );
        }

        /// <summary>
        /// Kept in a static field, so every check reuses one delegate instead of creating a new
        /// one.
        /// </summary>
        private static readonly Predicate<SanctionsSettings> Predicate = (SanctionsSettings d) => d.AllowComplaints;
    }
}
