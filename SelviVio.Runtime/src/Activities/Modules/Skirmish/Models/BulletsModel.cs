/*
 * Static event hub between bullets and the activity. Each dispatch method raises an event that
 * starts with a no-op handler, so dispatching with no subscribers does nothing instead of failing.
 */
using System;
using SelviVio.Runtime.Activities.Modules.Skirmish.Model.Data;

namespace SelviVio.Runtime.Activities.Modules.Skirmish.Models {
    public static class BulletsModel {
        public static event Action<HitPlayerVolatileData> OnHitPlayer = _ => { };
        public static event Action<ObstacleVolatileData> OnObstacle = _ => { };
        public static event Action<StrikeVolatileData> OnStrike = _ => { };

        public static void DispatchHitPlayer(HitPlayerVolatileData data) => OnHitPlayer.Invoke(data);
        public static void DispatchObstacle(ObstacleVolatileData data) => OnObstacle.Invoke(data);
        public static void DispatchStrike(StrikeVolatileData data) => OnStrike.Invoke(data);
    }
}
