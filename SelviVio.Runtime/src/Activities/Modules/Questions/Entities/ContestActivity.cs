/*
 * A scoreboard activity that, when it starts running, hands its list of questions to
 * QuestionsModel. The questions are read from the data holders under an assigned container object.
 */
using System.Collections.Generic;
using UnityEngine;

using SelviVio.Runtime.Activities.Entities;
using SelviVio.Runtime.Activities.Modules.Questions.Model;
using SelviVio.Runtime.Activities.Modules.Questions.Model.DataHolders;
using SelviVio.Runtime.Activities.Modules.Questions.Model.Data;
using PrinoNo.CoreLib.Runtime.Patterns.DataHolder;

namespace SelviVio.Runtime.Activities.Modules.Questions.Entities
{
    public class ContestActivity : ActivityWithScoreboard<ContestSettings>
    {
        [SerializeField]
        private GameObject _questionsContainer = default;

        private List<QuestionData> _questions = default;
        /// <summary>
        /// The list is gathered on first access and then cached, so holders added to the container
        /// afterwards are not picked up; if GetAllFrom returns null, the lookup runs again on the
        /// next access.
        /// </summary>
        private List<QuestionData> Questions => _questions ??= DataHolderUtil.GetAllFrom<QuestionData>(_questionsContainer, false);

        protected override void StartActivityRunning()
        {
            // Registration comes before the base start runs.
            QuestionsModel.RegisterContest(Questions);
            base.StartActivityRunning();
        }
    }
}
