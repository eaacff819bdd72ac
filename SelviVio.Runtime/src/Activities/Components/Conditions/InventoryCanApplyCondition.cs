/*
 * Condition polled every update frame instead of driven by events. While enabled it is registered
 * with PlayerLoopModule, and each ProcessUpdate calls UpdateStateImpl, which reads CanApply for
 * item _itemId in the activity taken from BaseActivityCondition.
 */
using SelviVio.Runtime.Activities.Models.Inventory;
using UnityEngine;
using PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop;
using PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop.Model.Interfaces;

namespace SelviVio.Runtime.Activities.Components.Conditions
{
    public class InventoryCanApplyCondition : BaseActivityCondition, IUpdateLooped
    {
        [SerializeField]
        private int _itemId;

        void IUpdateLooped.ProcessUpdate()
        {
            UpdateStateImpl();
        }

        /// <summary>
        /// Left empty because polling through the player loop takes the place of event
        /// subscriptions.
        /// </summary>
        protected override void AddHandlersImpl()
        {
            //Not needed..
        }

        protected override void RemoveHandlersImpl()
        {
            //Not needed..
        }

        protected override bool IsConditionRespected()
        {
            return InventoryModel.GetInventoryItem(ActivityId, _itemId).CanApply;
        }

        private void OnEnable()
        {
            PlayerLoopModule.Add(this);
        }

        private void OnDisable()
        {
            PlayerLoopModule.Remove(this);
        }
    }
}
