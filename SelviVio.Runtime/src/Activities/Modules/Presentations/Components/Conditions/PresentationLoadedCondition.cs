/*
 * Condition that holds while the presentation of one activity, chosen in the inspector by id, is
 * loaded. It is checked again on each presentations state change through the base class.
 */
using SelviVio.Runtime.Core.Models.Activities.EnumAttributes;
using UnityEngine;
using UnityEngine.Serialization;
using PrinoNo.EnumLib.Runtime.Model.Interfaces;

namespace SelviVio.Runtime.Activities.Modules.Presentations.Components.Conditions {
    public class PresentationLoadedCondition : BasePresentationCondition, IWithEnumAttributes {
        /// <summary>
        /// FormerlySerializedAs lets values stored under the "_gameId" name load into this field.
        /// </summary>
        [FormerlySerializedAs("_gameId")]
        [ActivityEnum]
        [SerializeField]
        private int _activityId;

        protected override bool IsConditionRespected() {
            return PresentationsModule.IsLoaded(_activityId);
        }
    }
}
