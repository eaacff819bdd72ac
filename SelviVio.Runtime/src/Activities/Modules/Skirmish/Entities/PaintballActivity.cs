/*
 * Runs the paintball activity. While it runs, it turns on gamer input mode, sets up inventory slot
 * 0 and connects bullet events to the chat service. It also counts, in the universal session, the
 * hits the local user receives. StartActivityRunning and FinishActivityRunning add and remove the
 * same handlers, so they must be called in pairs.
 */
using SelviVio.Runtime.Activities.Entities;
using SelviVio.Runtime.Activities.Modules.Skirmish.Model.Data;
using SelviVio.Runtime.Activities.Modules.Skirmish.Models;
using SelviVio.Runtime.Activities.Models.Inventory;
using SelviVio.Runtime.Activities.Models.Inventory.Data;
using SelviVio.Runtime.Activities.Models.Scoreboard;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Services.PhotonChat;
using SelviVio.Runtime.Core.Systems.Communication;
using SelviVio.Runtime.Libs.InputLib.Modules.Input;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;

namespace SelviVio.Runtime.Activities.Modules.Skirmish.Entities {
    public class PaintballActivity : ActivityWithScoreboard<PaintballSettings> {
        protected override void StartActivityRunning() {
            base.StartActivityRunning();
            
            InputModule.ChangeIsGamerMode(true);

            InventoryModel.InitInventoryItem(_activityId, 0, new InventoryItemParamsData());

            AddHandlers();
        }

        protected override void FinishActivityRunning() {
            base.FinishActivityRunning();
            
            InputModule.ChangeIsGamerMode(false);
            
            RemoveHandlers();
        }

        private void AddHandlers() {
            CommunicationSystem.Data.AddHandler<HitPlayerVolatileData>(BulletOtherPlayerHandler);
            // Strike and obstacle data are forwarded unchanged. Removing them in RemoveHandlers
            // works because two delegates to the same static method compare equal.
            BulletsModel.OnStrike += PhotonChatService.SendHiddenPublic<StrikeVolatileData>;
            BulletsModel.OnHitPlayer += HitPlayerHandler;
            BulletsModel.OnObstacle += PhotonChatService.SendHiddenPublic<ObstacleVolatileData>;
        }

        private void RemoveHandlers() {
            CommunicationSystem.Data.RemoveHandler<HitPlayerVolatileData>(BulletOtherPlayerHandler);
            BulletsModel.OnStrike -= PhotonChatService.SendHiddenPublic<StrikeVolatileData>;
            BulletsModel.OnHitPlayer -= HitPlayerHandler;
            BulletsModel.OnObstacle -= PhotonChatService.SendHiddenPublic<ObstacleVolatileData>;
        }

        /// <summary>
        /// A hit made by this client is both broadcast and counted as one visual scoreboard point.
        /// </summary>
        private void HitPlayerHandler(HitPlayerVolatileData data) {
            PhotonChatService.SendHiddenPublic(data);

            ScoreboardModel.AddVisualScore(_activityId, 1);
        }

        private void BulletOtherPlayerHandler(HitPlayerVolatileData data) {
            int otherId = data.OtherId;
            // Only hits aimed at the current user change the session; hits on other players are
            // ignored here.
            if (otherId == UsersModel.CurrentUserId) {
                UpdateUniversalSession();
            }
        }

        private void UpdateUniversalSession() {
            UniversalSessionUserData userData = UsersModel.CurrentUniversalSession;
            // Int counts hits per activity start. With Long = A and Int = 3, a hit during start B
            // sets Long to B, resets Int to 0 and then raises it to 1; a further hit during B
            // gives 2.
            if (userData.Data.Long != ActivityStartId) {
                userData.Data.Long = ActivityStartId;
                userData.Data.Int = 0;
            }

            userData.Data.Int++;
            CommunicationSystem.SendSessionUser(userData, _activityId);
        }
    }
}
