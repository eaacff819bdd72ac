/*
 * Poll input passed to PollsModule: questions, timing, activity ids, team and captain options, and
 * how results are shown and sent.
 */
using System.Collections.Generic;

using SelviVio.Runtime.Activities.Modules.Polls.Model.DataHolders;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Enumerations;

namespace SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Common
{
    public class QuestionsData
    {
        public List<QuestionData> Questions { get; set; }
        public int QuestionTimeLimit { get; set; }
        public long ActivityStartId { get; set; }
        public int ActivityId { get; set; }
        public bool IsForTeam { get; set; }
        public int PlayerRoleCaptain { get; set; }
        /// <summary>
        /// Only a positive limit counts; 0 or below means the questions have no time limit.
        /// </summary>
        public bool HasTimeLimit => QuestionTimeLimit > 0;
        public string AboutCaptainTextId { get; set; } = string.Empty;
        public bool EarlyFinishAllowed { get; set; } = true;
        public string ResultTextId { get; set; } = string.Empty;
        public ShowResultKind ShowResultKind { get; set; }
        /// <summary>
        /// Defaults to session data; FinalPollActivity sets it to universal server data.
        /// </summary>
        public SendResultKind SendResultKind { get; set; } = SendResultKind.UniversalSession;
    }
}
