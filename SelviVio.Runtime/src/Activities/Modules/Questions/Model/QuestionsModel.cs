/*
 * Holds the most recently registered contest questions and passes them to OnWantActivateContest
 * when asked. RegisterContest has to run before DispatchWantActivateContest, or the dispatch does
 * nothing.
 */
using System;
using System.Collections.Generic;

using SelviVio.Runtime.Activities.Modules.Questions.Model.DataHolders;

namespace SelviVio.Runtime.Activities.Modules.Questions.Model
{
    public static class QuestionsModel
    {
        public static event Action<List<QuestionData>> OnWantActivateContest = _ => { };

        private static List<QuestionData> _contestQuestions;

        public static void RegisterContest(List<QuestionData> questions)
        {
            // Keeps a reference to the list; the next registration replaces it.
            _contestQuestions = questions;
        }

        public static void DispatchWantActivateContest()
        {
            DispatchIfCan(_contestQuestions, OnWantActivateContest);
        }

        private static void DispatchIfCan<T>(T data, Action<T> action)
        {
            // Skips the call when no contest is registered, or when the event field has become
            // null.
            if (data != null && action != null)
            {
                action(data);
            }
        }
    }
}
