/*
 * When enabled, asks QuestionsModel one frame later to dispatch the contest, unless the activity's
 * start id already matches the one held for the universal session user.
 */
using SelviVio.Runtime.Activities.Components;
using SelviVio.Runtime.Activities.Modules.Questions.Model;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Activities.Modules.Questions.Components
{
    public class ContestActivator : BaseActivityComponent
    {
        private void OnEnable()
        {
            if (!IsActivityStartIdAsInUniversalSessionUser())
            {
                CoroutinesUtil.CallNextFrame(this, QuestionsModel.DispatchWantActivateContest);
            }
        }
    }
}
