/*
 * When the activity starts running, builds a single question from the diagram settings: the
 * question id, one answer per configured text id, and single or multiple choice. It sends this
 * question to PollsModule along with the activity start id, the team flag, the captain role and
 * the question time limit.
 */
using System.Collections.Generic;
using System.Linq;

using SelviVio.Runtime.Activities.Entities;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Common;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Settings;
using SelviVio.Runtime.Activities.Modules.Polls.Model.DataHolders;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Enumerations;
using SelviVio.Runtime.Core.Models.Users.EnumAttributes;

using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Polls.Entities
{
    public class DiagramPollActivity : ActivityWithSettings<DiagramPollSettings>
    {
        [PlayerRoleEnum]
        [SerializeField]
        private int _playerRoleCaptain;

        [SerializeField]
        private bool _isForTeam;

        protected override void StartActivityRunning()
        {
            base.StartActivityRunning();
            QuestionData question = new QuestionData
            {
                _answers = Settings.Answers.Select(a => new AnswerData { _textId = a }).ToList(),
                _answersKind = Settings.CanSelectMany ? AnswerKind.TogglesMany : AnswerKind.ToggleOne,
                _questionId = Settings.Question,
            };

            PollsModule.HandleDiagramPollStarted(new QuestionsData
            {
                Questions = new List<QuestionData> { question },
                ActivityStartId = ActivityStartId,
                IsForTeam = _isForTeam,
                PlayerRoleCaptain = _playerRoleCaptain,
                QuestionTimeLimit = Settings.QuestionTimeLimit,
            });
        }
    }
}
