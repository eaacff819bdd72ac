/*
 * Component that holds one QuestionData for data-holder lookups.
 */
using PrinoNo.CoreLib.Runtime.Patterns.DataHolder;

namespace SelviVio.Runtime.Activities.Modules.Polls.Model.DataHolders
{
    public class QuestionHolder : DataHolder<QuestionData> { }
}
