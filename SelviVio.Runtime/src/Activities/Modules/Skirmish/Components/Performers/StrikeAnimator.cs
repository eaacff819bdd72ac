/*
 * Plays the strike animation. Applying inventory item 0 in this activity puts the local character
 * into the Custom0 action state. A per-frame check from PlayerLoopModule puts it back to None once
 * that item can be applied again.
 */
using SelviVio.Runtime.Activities.Components;
using SelviVio.Runtime.Activities.Models.Inventory;
using SelviVio.Runtime.App.Modules.Character;
using SelviVio.Runtime.App.Modules.Character.Model.Enumerations;
using PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop;
using PrinoNo.AssFramework.Runtime.App.Modules.PlayerLoop.Model.Interfaces;

namespace SelviVio.Runtime.Activities.Modules.Skirmish.Components.Performers
{
    public class StrikeAnimator : BaseActivityComponent, IUpdateLooped
    {
        private bool _wasAnimationStarted;

        void IUpdateLooped.ProcessUpdate()
        {
            // The flag keeps this from resetting the action state every frame while the item stays
            // ready.
            if (InventoryModel.GetInventoryItem(ActivityId, 0).CanApply && _wasAnimationStarted)
            {
                // With no local character the state change is skipped, but the flag is still
                // cleared.
                CharacterModule.GetMyLocalCharacter()?.ChangeActionState(CharacterActionState.None);
                _wasAnimationStarted = false;
            }
        }

        private void OnEnable()
        {
            PlayerLoopModule.Add(this);
            InventoryModel.OnInventoryItemApplied += InventoryItemAppliedHandler;
        }

        private void OnDisable()
        {
            PlayerLoopModule.Remove(this);
            InventoryModel.OnInventoryItemApplied -= InventoryItemAppliedHandler;
        }

        private void InventoryItemAppliedHandler(int activityId, int itemId)
        {
            if (activityId != ActivityId || itemId != 0) return;

            CharacterModule.GetMyLocalCharacter()?.ChangeActionState(CharacterActionState.Custom0);
            _wasAnimationStarted = true;
        }
    }
}
