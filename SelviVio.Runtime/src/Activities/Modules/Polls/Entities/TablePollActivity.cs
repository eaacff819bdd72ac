/*
 * Collects the table poll's questions once from the data holders under
 * _gameObjectQuestionsContainer, either in Awake or on first use of Questions. Each time the
 * activity starts running, it sends a new QuestionsData to PollsModule with those questions, the
 * start id, the team flag, the captain role and the time limit from settings.
 */
using System.Collections.Generic;

using SelviVio.Runtime.Activities.Entities;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Common;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Settings;
using SelviVio.Runtime.Activities.Modules.Polls.Model.DataHolders;
using SelviVio.Runtime.Core.Models.Users.EnumAttributes;

using UnityEngine;

using PrinoNo.CoreLib.Runtime.Patterns.DataHolder;

namespace SelviVio.Runtime.Activities.Modules.Polls.Entities
{
    public class TablePollActivity : ActivityWithSettings<TablePollSettings>
    {
        [SerializeField]
        private GameObject _gameObjectQuestionsContainer;

        [PlayerRoleEnum]
        [SerializeField]
        private int _playerRoleCaptain;

        [SerializeField]
        private bool _isForTeam;

        private List<QuestionData> _questions;

        protected override void StartActivityRunning()
        {
            base.StartActivityRunning();
            QuestionsData data = new QuestionsData
            {
                Questions = Questions,
                ActivityStartId = ActivityStartId,
                IsForTeam = _isForTeam,
                PlayerRoleCaptain = _playerRoleCaptain,
                QuestionTimeLimit = Settings.QuestionTimeLimit
            };
            PollsModule.HandleTablePollStarted(data);
        }

        protected override void Awake()
        {
            // The base Awake runs before the questions are collected; keep the call so base setup
            // still happens in this override.
            base.Awake();
            if (_questions == null)
            {
                InitData();
            }
        }

        private void InitData()
        {
            _questions = DataHolderUtil.GetAllFrom<QuestionData>(_gameObjectQuestionsContainer, false);
        }

        /// <summary>
        /// Builds the list if it is still missing, so a start that comes before Awake still gets
        /// the questions.
        /// </summary>
        private List<QuestionData> Questions
        {
            get
            {
                if (_questions == null)
                {
                    InitData();
                }

                return _questions;
            }
        }
    }
}
