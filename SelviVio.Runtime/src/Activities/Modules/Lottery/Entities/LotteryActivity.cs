/*
 * Runs a timed lottery on the activity's scoreboard. While the activity runs, a coroutine randomly
 * adds visual score to this activity until the minimum duration has passed, then waits a further
 * delay. If the local player's entry is the winner, it grants a winner role, broadcasts the
 * updated roles to nearby rooms and shows a message. StartActivityRunning launches the routine and
 * FinishActivityRunning stops it while it is still held, so ending the activity early skips the
 * winner step.
 */
using System.Collections;
using SelviVio.Runtime.Activities.Entities;
using SelviVio.Runtime.Activities.Models.Scoreboard;
using SelviVio.Runtime.Activities.Modules.Lottery.Model.Data;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Models.Users.EnumAttributes;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Systems.Communication;
using SelviVio.Runtime.Libs.SerializationLib.Model.Enumerations;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using Random = UnityEngine.Random;

namespace SelviVio.Runtime.Activities.Modules.Lottery.Entities
{
    public class LotteryActivity : ActivityWithScoreboard<LotterySettings>
    {
        [SerializeField] private string _defaultWinnerMessageId;
        [PlayerRoleEnum]
        [SerializeField] private int _roleLotteryWinner;
        
        private Coroutine _coroutine;

        protected override void StartActivityRunning()
        {
            base.StartActivityRunning();
            _coroutine = StartCoroutine(ProcessLotteryRoutine());
        }

        protected override void FinishActivityRunning()
        {
            base.FinishActivityRunning();
            CoroutinesUtil.StopIfNotNull(ref _coroutine, this);
        }

        private void FinishLottery()
        {
            // Only the winning player's client grants the role and shows the message; other
            // players see nothing here.
            if (ScoreboardModel.IsOwnWinner(_activityId))
            {
                string winnerMessage = Settings.WinnerMessageId;

                // The settings leave the id empty by default, and the serialized default message
                // is used then.
                if (string.IsNullOrEmpty(winnerMessage))
                {
                    winnerMessage = _defaultWinnerMessageId;
                }
                
                // The role is added before the broadcast, so the CurrentPlayerRoles read for it is
                // taken after the change.
                UsersModel.AddRoleToCurrent(_roleLotteryWinner);
                CommunicationSystem.SendSessionUser(UsersModel.CurrentPlayerRoles, VolatileLevel.NearbyRooms);
                
                Message.Show(winnerMessage, "cmn.Cool");
            }

            // The routine is ending by itself here, so the handle is dropped and a later finish
            // has nothing to stop.
            _coroutine = null;
        }

        private IEnumerator ProcessLotteryRoutine()
        {
            // The condition is checked before each wait, so the last addition can land up to one
            // AddInterval after MinDuration.
            while (TimeFromStart <= Settings.MinDuration)
            {
                yield return CoroutinesUtil.GetWaitForSeconds(Settings.AddInterval);

                // With the defaults, a 0.025 chance every 0.25 s gives about one addition per 10 s
                // on average.
                if (Random.value <= Settings.AddChance)
                {
                    // Unity's integer Random.Range excludes the maximum, so the defaults of 100
                    // and 500 yield scores from 100 to 499.
                    int score = Random.Range(Settings.AddMin, Settings.AddMax);
                    ScoreboardModel.AddVisualScore(_activityId, score);
                }
            }
            
            yield return CoroutinesUtil.GetWaitForSeconds(Settings.DelayWinners);
            FinishLottery();
        }
    }
}
