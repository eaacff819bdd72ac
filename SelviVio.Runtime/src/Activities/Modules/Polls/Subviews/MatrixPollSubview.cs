/*
 * Questions popup whose result text is picked from matrix rules matched against the given answers.
 */
using SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Common;
using SelviVio.Runtime.Activities.Modules.Polls.Model.DataHolders;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Activities.Modules.Polls.Subviews
{
    public class MatrixPollSubview : QuestionsSubview
    {
        private MatrixQuestionsData _data;

        public void Show(MatrixQuestionsData data)
        {
            _data = data;
            base.Show(data);
        }
        
        protected override void SetCustomTextResult(BaseTextLocalizer textResult)
        {
            var result = _data.MatrixResults.Find(m => m.IsSuitable(AnswersIntValues));
            // When no rule matches, a random rule is used. The modulo wraps its index, so index 5
            // over 3 results selects result 2.
            if (result == null) result = _data.MatrixResults.GetRandomFrom();
            textResult.ChangeId(_data.Results[result._resultIndex % _data.Results.Count]);
        }
    }
}
