/*
 * Runs the final questionnaire at most once per activity start for the current user. At start it
 * requests the user's universal server data, then after _delay seconds checks the stored data. If
 * that data does not belong to this start, or holds no answers, the poll starts. A confirmation
 * dialog comes first when _confirmId is set. Starting collects the questions from the data holders
 * under _questionsContainer, shuffles them if configured, and sends the results to universal
 * server data.
 */
using System.Collections.Generic;

using SelviVio.Runtime.Activities.Entities;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Common;
using SelviVio.Runtime.Activities.Modules.Polls.Model.DataHolders;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Enumerations;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Systems.Communication;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;

using UnityEngine;

using PrinoNo.CoreLib.Runtime.Patterns.DataHolder;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Activities.Modules.Polls.Entities
{
    public class FinalPollActivity : ActivityWithoutSettings
    {
        [SerializeField]
        private string _confirmId = string.Empty;

        /// <summary>
        /// Seconds between the server data request and the check; the check runs on this timer, not
        /// in response to the reply.
        /// </summary>
        [SerializeField]
        private float _delay = 10f;

        [SerializeField]
        private GameObject _questionsContainer;

        [SerializeField]
        private string _resultId = string.Empty;

        /// <summary>
        /// The same list instance is refilled on each start and handed to PollsModule.
        /// </summary>
        private readonly List<QuestionData> _questions = new List<QuestionData>();

        [SerializeField]
        private bool _toRandomizeQuestionsOrder;

        protected override void StartActivityRunning()
        {
            base.StartActivityRunning();

            CommunicationSystem.RequestUser<UniversalServerUserData>(UsersModel.CurrentUserId, 0, null);
            CoroutinesUtil.CallAfter(_delay, this, StartPollIfNeed);
        }

        private void InitQuestions()
        {
            List<QuestionData> allQuestions = DataHolderUtil.GetAllFrom<QuestionData>(_questionsContainer, false);
            if (_toRandomizeQuestionsOrder)
            {
                RandomUtil.Randomize(allQuestions);
            }

            CollectionsUtil.ReplaceWith(_questions, allQuestions);
        }

        private void StartPoll()
        {
            InitQuestions();
            PollsModule.StartFinalPoll(new QuestionsData
            {
                ActivityId = _activityId,
                ActivityStartId = ActivityStartId,
                ResultTextId = _resultId,
                SendResultKind = SendResultKind.UniversalServer,
                ShowResultKind = string.IsNullOrEmpty(_resultId) ? ShowResultKind.DoNotShow : ShowResultKind.Default,
                Questions = _questions
            });
        }

        private void StartPollIfNeed()
        {
            UniversalServerUserData data = UsersModel.GetOrInitServer<UniversalServerUserData>(UsersModel.CurrentUserId, 0);
            // Because || short-circuits, FloatArray is read only when the stored Long already
            // equals this start id. Example: stored data from an earlier start gives true at once,
            // while data for this start with answers present gives false and the poll is skipped.
            bool isFirstStarted = data.Data.Long != ActivityStartId || data.Data.FloatArray.Length == 0;
            if (isFirstStarted)
            {
                if (string.IsNullOrEmpty(_confirmId))
                {
                    StartPoll();
                }
                else
                {
                    // The poll starts only through the confirm callback, so nothing starts until
                    // the user confirms.
                    Confirm.Show(_confirmId, StartPoll);
                }
            }
        }
    }
}
