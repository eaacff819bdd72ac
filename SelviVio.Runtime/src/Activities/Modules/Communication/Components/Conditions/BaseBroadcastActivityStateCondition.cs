/*
 * Activity state condition that can add a second test to the base state check: when
 * _requiresAllowQuestions is set, a broadcast activity in _activityState must have settings whose
 * Broadcast.AllowQuestions is true. With the flag cleared, only the base check counts.
 */
using System;
using SelviVio.Runtime.Activities.Components.Conditions;
using SelviVio.Runtime.Activities.Modules.Communication.Entities;
using SelviVio.Runtime.Activities.Modules.Communication.Model.Data;
using SelviVio.Runtime.Core.Models.Activities;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Communication.Components.Conditions {
	public abstract class BaseBroadcastActivityStateCondition<TSettings, TActivity> : BaseActivityStateCondition<TActivity>
        where TSettings : BaseBroadcastSettings, new()
        where TActivity : BaseCommunicationActivity<TSettings>, new() {
        
        [SerializeField]
        private bool _requiresAllowQuestions;
        
        protected override bool IsConditionRespected() {
            return base.IsConditionRespected() && IsAllowQuestionsRespected();
        }
        
        private bool IsAllowQuestionsRespected() {
            return !_requiresAllowQuestions || ActivitiesModel.HasSettingsWhere<TActivity, TSettings>(_activityState, Predicate);
        }

        // Members

        private static readonly Predicate<TSettings> Predicate = d => d.Broadcast.AllowQuestions;
    }
}
