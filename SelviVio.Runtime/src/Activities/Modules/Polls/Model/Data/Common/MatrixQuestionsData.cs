/*
 * Matrix poll input: questions with no time limit, no team mode and no captain role, plus matrix
 * result holders and result strings.
 */
using System.Collections.Generic;

using SelviVio.Runtime.Activities.Modules.Polls.Model.DataHolders;

namespace SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Common
{
    public class MatrixQuestionsData : QuestionsData
    {
        public MatrixQuestionsData()
        {
            QuestionTimeLimit = 0;
            IsForTeam = false;
            PlayerRoleCaptain = 0;
        }

        public List<MatrixResultData> MatrixResults { get; set; }
        public List<string> Results { get; set; }
    }
}
