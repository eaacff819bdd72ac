/*
 * Fires a paintball shot. When inventory item 0 is applied in this component's activity, it builds
 * strike data from the rifle sight and dispatches it through BulletsModel.
 */
using SelviVio.Runtime.Activities.Components;
using SelviVio.Runtime.Activities.Modules.Skirmish.Model.Data;
using SelviVio.Runtime.Activities.Modules.Skirmish.Models;
using SelviVio.Runtime.Activities.Models.Inventory;
using SelviVio.Runtime.App.Modules.Character;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Common;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Skirmish.Components.Performers
{
    public class BulletStriker : BaseActivityComponent<PaintballSettings>
    {
        [SerializeField] private Transform _transformRifleSight;

        private void OnEnable()
        {
            InventoryModel.OnInventoryItemApplied += InventoryItemAppliedHandler;
        }

        private void OnDisable()
        {
            InventoryModel.OnInventoryItemApplied -= InventoryItemAppliedHandler;
        }

        private void InventoryItemAppliedHandler(int activityId, int itemId)
        {
            // Applying any other item, or item 0 in another activity, is ignored.
            if (activityId != ActivityId || itemId != 0) return;

            BulletsModel.DispatchStrike(CreateStrikeData());
        }

        private StrikeVolatileData CreateStrikeData()
        {
            var position = _transformRifleSight.position;
            // The start point is also stored relative to the local character, so BulletSpawner can
            // re-anchor it to its local copy of the shooter.
            var positionLocal = CharacterModule.GetMyLocalCharacter().InverseTransformPoint(position);
            // Speed 20 gives a vector of length 20 along the sight's axis, since forward is a unit
            // vector.
            var speed = _transformRifleSight.forward * Settings.Speed;

            return new StrikeVolatileData
            {
                SenderUserId = UsersModel.CurrentUserId,
                ActivityId = ActivityId,

                StartPosition = position,
                StartPositionLocal = positionLocal,
                StartSpeed = speed,
                MaxFlyDuration = Settings.MaxFlyDuration,
                FallDelay = Settings.FallDelay,
                FallMultiplier = Settings.FallMultiplier
            };
        }
    }
}
