/*
 * Serializable description of one poll question: its localization id, display style, answers, the
 * kind of input they use, and whether an answer is needed before Next appears.
 */
using System;
using System.Collections.Generic;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Common;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Enumerations;

namespace SelviVio.Runtime.Activities.Modules.Polls.Model.DataHolders
{
    [Serializable]
    public class QuestionData
    {
        public QuestionStyle          _questionStyle;
        public List<AnswerData>       _answers = new List<AnswerData>();
        public AnswerKind             _answersKind = AnswerKind.ToggleOne;
        public bool                   _isRequired = true;
        public string                 _questionId = string.Empty;
    }
}
