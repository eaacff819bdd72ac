/*
 * Runs one pass through a contest: it shows one question page at a time and adds the score of each
 * right answer. After the last answer it shows the result, reports time and score, and sends the
 * session user. Show(questions) must store the list before the base Show, because OnEnable
 * immediately builds page 0 from _questions. Each page instantiates the question prefab and the
 * answers container, plus one answer prefab per answer wired back to AnswerHandler. A null or
 * empty list therefore fails as soon as the subview is enabled.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

using SelviVio.Runtime.Activities.Models.Scoreboard;
using SelviVio.Runtime.Activities.Modules.Questions.Components;
using SelviVio.Runtime.Activities.Modules.Questions.Model.DataHolders;
using SelviVio.Runtime.Activities.Components.Providers;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using SelviVio.Runtime.Core.Subviews;
using SelviVio.Runtime.Core.Systems.Communication;

using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;

namespace SelviVio.Runtime.Activities.Modules.Questions.Subviews
{
    public class ContestTopSubview : BaseTopSubview
    {
        [SerializeField]
        private ActivityIdProvider _activityIdProvider = default;

        [SerializeField]
        private Transform _pageContainer = default;
        [SerializeField]
        private GameObject _gameObjectResult = default;
        [SerializeField]
        private BaseTextLocalizer _textResult = default;
        [SerializeField]
        private BaseTextLocalizer _textTime = default;
        [SerializeField]
        private Button _buttonFinish = default;

        private GameObject _gameObjectQuestion = default;
        private GameObject _gameObjectAnswersContainer = default;
        private List<QuestionData> _questions = default;
        /// <summary>
        /// Index of the page on screen; UpdateScore and GoNextQuestionOrResults both depend on it.
        /// </summary>
        private int _questionIndex = default;
        private float _totalScore = default;
        /// <summary>
        /// Taken from realtimeSinceStartup, so the measured time is not affected by Time.timeScale.
        /// </summary>
        private float _startTime = default;

        public void Show(List<QuestionData> questions)
        {
            _questions = questions;
            Show();
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Each enable resets the result panel, timer and score, so reopening the subview
            // starts a fresh run.
            _buttonFinish.onClick.AddListener(FinishHandler);
            _gameObjectResult.SetActive(false);
            _startTime = Time.realtimeSinceStartup;
            _totalScore = 0;

            GoQuestion(0);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            _buttonFinish.onClick.RemoveListener(FinishHandler);
        }

        private void GoQuestion(int index)
        {
            _questionIndex = index;
            // The previous page is destroyed before the next one is built, so only one question
            // and one answer set exist at a time.
            ClearPage();
            FillPage(_questions[index]);
        }

        private void ClearPage()
        {
            GameObjectUtil.DestroyAndSetNull(ref _gameObjectQuestion);
            GameObjectUtil.DestroyAndSetNull(ref _gameObjectAnswersContainer);
        }

        private void FillPage(QuestionData question)
        {
            // The question prefab must carry a ContentItem and each answer prefab an
            // AnswerContentItem; GetComponent returns null otherwise, and the Set call throws.
            _gameObjectQuestion = Instantiate(question._questionPrefab, _pageContainer);
            _gameObjectAnswersContainer = Instantiate(question._answersContainerPrefab, _pageContainer);

            _gameObjectQuestion
                .GetComponent<ContentItem>()
                .Set(question._question);

            Transform answersParent = _gameObjectAnswersContainer.transform;

            for (int i = 0; i < question._answers.Count; i++)
            {
                var answer = question._answers[i];
                GameObject gameObjectAnswer = Instantiate(question._answerPrefab, answersParent);

                gameObjectAnswer
                    .GetComponent<AnswerContentItem>()
                    .Set(answer, i, AnswerHandler);
            }
        }

        private void AnswerHandler(int answerIndex)
        {
            UpdateScore(answerIndex);
            GoNextQuestionOrResults();
        }

        private void UpdateScore(int answerIndex)
        {
            var currentQuestion = _questions[_questionIndex];

            // Example: with _rightIndex 2 and _score 1.5, clicking the third answer (index 2) adds
            // 1.5, and any other answer adds nothing.
            if (currentQuestion._rightIndex == answerIndex)
            {
                _totalScore += currentQuestion._score;
            }
        }

        private void GoNextQuestionOrResults()
        {
            // Example: with 3 questions, answers on pages 0 and 1 advance to the next page, and an
            // answer on page 2 clears the page and shows the results.
            if (_questionIndex < _questions.Count - 1)
            {
                GoQuestion(_questionIndex + 1);
            }
            else
            {
                ClearPage();
                GoResults();
            }
        }

        private void GoResults()
        {
            // Seconds since the last OnEnable, for example 83.4.
            float time =  Time.realtimeSinceStartup - _startTime;
            UniversalSessionUserData currentUserData = UsersModel.CurrentUniversalSession;

            // Writes this run's activity start id into the current session user data before
            // sending it for this activity.
            currentUserData.Data.Long = _activityIdProvider.ActivityStartId;
            CommunicationSystem.SendSessionUser(currentUserData, _activityIdProvider.ActivityId);

            // Both the elapsed time and the total score go to the scoreboard for this activity;
            // the score call also passes ScoreboardWeights.Equally as an int weight.
            ScoreboardModel.SetVisualScore(_activityIdProvider.ActivityId, time);
            ScoreboardModel.SetVisualScore(_activityIdProvider.ActivityId, _totalScore, (int)ScoreboardWeights.Equally);
            // Invariant culture makes a score of 2.5 read "2.5" on every device locale; the string
            // is passed as the localizer's id.
            _textResult.ChangeId(_totalScore.ToString(CultureInfo.InvariantCulture));
            _textTime.ChangeId(StringUtil.GetTimeMmSs(time));
            _gameObjectResult.SetActive(true);
        }

        private void FinishHandler()
        {
            // Hiding leads to OnDisable, which removes this listener again.
            Hide();
        }
    }
}
