/*
 * Serializable answer: a text id and a score, which defaults to zero.
 */
using System;

namespace SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Common
{
    [Serializable]
    public class AnswerData
    {
        public int _score;
        public string _textId = string.Empty;
    }
}
