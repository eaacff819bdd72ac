/*
 * Makes a condition that holds while the slots entry chosen by _slotsId is available, as reported
 * by SlotsModel.AreSlotsAvailable. It subscribes to SlotsModel.OnAvailableSlotsChanged so each
 * change reaches the inherited UpdateStateImpl.
 */
using SelviVio.Runtime.Activities.Models.Slots;
using SelviVio.Runtime.Activities.Models.Slots.EnumAttributes;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Components.Conditions;
using PrinoNo.EnumLib.Runtime.Model.Interfaces;

namespace SelviVio.Runtime.Activities.Components.Conditions
{
    public class ActivitiesSlotsCondition : BaseCondition, IWithEnumAttributes
    {
        /// <summary>
        /// Integer id picked in the inspector through the ActivitiesSlotsEnum attribute and passed
        /// unchanged to SlotsModel.
        /// </summary>
        [SerializeField]
        [ActivitiesSlotsEnum]
        private int _slotsId;

        protected override void AddHandlersImpl()
        {
            SlotsModel.OnAvailableSlotsChanged += UpdateStateImpl;
        }

        protected override void RemoveHandlersImpl()
        {
            SlotsModel.OnAvailableSlotsChanged -= UpdateStateImpl;
        }

        protected override bool IsConditionRespected()
        {
            return SlotsModel.AreSlotsAvailable(_slotsId);
        }
    }
}
