/*
 * Builds one MatrixQuestionsData from the question and matrix-result data holders under two
 * containers plus the inspector result list. On each start it stamps the object with the current
 * activity start id and passes it to PollsModule. The data is built on first need, either in Awake
 * or through the Data getter, so a start that comes before Awake still finds it built. The same
 * object is reused on every start, with the lists gathered at first build and a custom results
 * display.
 */
using System.Collections.Generic;

using SelviVio.Runtime.Activities.Entities;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Common;
using SelviVio.Runtime.Activities.Modules.Polls.Model.DataHolders;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Enumerations;
using SelviVio.Runtime.Core.Models.Users.EnumAttributes;

using UnityEngine;

using PrinoNo.CoreLib.Runtime.Patterns.DataHolder;

namespace SelviVio.Runtime.Activities.Modules.Polls.Entities
{
    public sealed class MatrixPollActivity : ActivityWithoutSettings
    {
        private MatrixQuestionsData _data;

        [SerializeField]
        private GameObject _gameObjectMatrixResultsContainer;

        [SerializeField]
        private GameObject _gameObjectQuestionsContainer;

        [SerializeField]
        private List<string> _results = new List<string>();

        protected override void StartActivityRunning()
        {
            base.StartActivityRunning();
            // Only the start id changes between runs; the lists stay as they were at first build.
            Data.ActivityStartId = ActivityStartId;
            PollsModule.StartMatrixPoll(Data);
        }

        private void Awake()
        {
            if (_data == null)
            {
                InitData();
            }
        }

        private void InitData()
        {
            _data = new MatrixQuestionsData
            {
                Questions = DataHolderUtil.GetAllFrom<QuestionData>(_gameObjectQuestionsContainer, false),
                MatrixResults = DataHolderUtil.GetAllFrom<MatrixResultData>(_gameObjectMatrixResultsContainer, false),
                Results = _results,
                ShowResultKind = ShowResultKind.Custom,
            };
        }

        private MatrixQuestionsData Data
        {
            get
            {
                if (_data == null)
                {
                    InitData();
                }

                return _data;
            }
        }
    }
}
