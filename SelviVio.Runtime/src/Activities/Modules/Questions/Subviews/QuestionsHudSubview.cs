/*
 * While the HUD is enabled, connects QuestionsModel's contest request to the contest subview, so a
 * dispatch opens it with the registered questions.
 */
using UnityEngine;

using SelviVio.Runtime.Activities.Modules.Questions.Model;
using SelviVio.Runtime.Core.Subviews;

namespace SelviVio.Runtime.Activities.Modules.Questions.Subviews
{
    public class QuestionsHudSubview : BaseHudSubview
    {
        [SerializeField]
        private ContestTopSubview _contestSubview = default;

        protected override void OnEnable()
        {
            base.OnEnable();
            // Removal on disable works because delegates built from the same method on the same
            // instance compare equal.
            QuestionsModel.OnWantActivateContest += _contestSubview.Show;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            QuestionsModel.OnWantActivateContest -= _contestSubview.Show;
        }
    }
}
