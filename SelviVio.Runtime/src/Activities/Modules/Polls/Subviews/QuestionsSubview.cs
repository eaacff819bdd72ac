/*
 * Runs a multi-question poll popup. StepIndex walks from 0 to the question count, and each step
 * rebuilds pooled answer items and records the selection as a bitmask plus a text value; the final
 * step scores, reports and shows the result. Show(QuestionsData) must set Data before the view is
 * enabled, because OnEnable resets to step 0 and starts the optional per-question timer, and both
 * read Data. In team polls only the captain sends step, answer and finish messages over
 * PhotonChatService, and the other members replay them through GoStep. Solo players and captains
 * compute and send the result, while other members take score and time from the finish message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SelviVio.Runtime.Activities.Models.Scoreboard;
using SelviVio.Runtime.Activities.Modules.Polls.Components.Items.Common;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Common;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Volatile;
using SelviVio.Runtime.Activities.Modules.Polls.Model.DataHolders;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Enumerations;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using SelviVio.Runtime.Core.Services.PhotonChat;
using SelviVio.Runtime.Core.Subviews;
using SelviVio.Runtime.Core.Systems.Communication;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Common;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;
using SelviVio.Runtime.Libs.SerializationLib.Model.Enumerations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using Object = UnityEngine.Object;

namespace SelviVio.Runtime.Activities.Modules.Polls.Subviews
{
    public class QuestionsSubview : BasePopupSubview
    {
        /// <summary>
        /// Binds one QuestionStyle to the parent transform and item prefab used for it. Items holds
        /// the pooled items currently spawned under that parent, and CurrentItems points at the
        /// list of whichever container matches the current question.
        /// </summary>
        [Serializable]
        private class StyleContainer
        {
            public Transform _container;
            public AnswerItem _itemPrefab;
            public readonly List<AnswerItem> Items = new List<AnswerItem>();
            public QuestionStyle _questionStyle;
        }

        /// <summary>
        /// Seconds between countdown refreshes in TimerRoutine; it is also the delay before an
        /// expired question advances.
        /// </summary>
        private const  float                   TimerTick = 1.0f;
        /// <summary>
        /// Step label format, filled with the 1-based step number and the question count.
        /// </summary>
        private const  string                  StepFormat = "{0} / {1}";

        [SerializeField] private   Button              _buttonBlocker;
        [SerializeField] private   Button              _buttonFinish;
        [SerializeField] private   Button              _buttonNext;
        [SerializeField] private   BaseTextLocalizer   _textQuestion;
        [SerializeField] private   BaseTextLocalizer   _textResult;
        [SerializeField] private   TMP_Text            _textStep;
        [SerializeField] private   TMP_Text            _textTime;
        [SerializeField] private   StyleContainer[]    _styleContainers = Array.Empty<StyleContainer>();

        /// <summary>
        /// Escape may close the popup while no data is set or when the poll allows finishing early;
        /// otherwise the player has to reach the finish step.
        /// </summary>
        protected override bool                   UseEscapeForHide => Data == null || Data.EarlyFinishAllowed;
        /// <summary>
        /// One answer mask per question, indexed by step. It holds the index of each item that was
        /// on when that step was last recorded, and it is protected so subclasses can read it.
        /// </summary>
        protected                  int[]          AnswersIntValues         { get; private set; }
        private                    string[]       AnswersStringValues      { get; set; }
        private                    List<AnswerItem>         CurrentItems             { get; set; }
        private                    QuestionData   CurrentQuestion          { get; set; }
        private                    QuestionsData  Data                     { get; set; }
        private                    bool           IsCaptain                { get; set; }
        /// <summary>
        /// A StepIndex equal to NumQuestions is the finish state, so there is no current question
        /// and no answer slot for it.
        /// </summary>
        private                    bool           IsFinish                 => StepIndex >= NumQuestions;
        private                    int            LastAnswerInt            { get; set; }
        private                    float          LastQuestionTime         { get; set; }
        private                    int            NumQuestions             => Data?.Questions.Count ?? 0;
        private                    int            ResultScore              { get; set; }
        private                    int            ResultTime               { get; set; }
        private                    float          StartTime                { get; set; }
        private                    int            StepIndex                { get; set; }
        
        /// <summary>
        /// Allocates fresh answer arrays sized to the question list, decides captain status from
        /// the role named in the data, and starts the total-time clock that ResultTime is later
        /// measured from.
        /// </summary>
        public virtual void Show(QuestionsData data)
        {
            AnswersIntValues = new int[data.Questions.Count];
            AnswersStringValues = new string[data.Questions.Count];
            Data = data;
            IsCaptain = UsersModel.HasCurrentRole(Data.PlayerRoleCaptain);
            StartTime = Time.realtimeSinceStartup;
            Show();
        }
        
        /// <summary>
        /// Buttons are optional in the prefab, so each listener is added only when its reference is
        /// set. Finish simply hides the popup.
        /// </summary>
        protected override void Awake()
        {
            if (_buttonBlocker != null)
                _buttonBlocker.onClick.AddListener(BlockerHandler);
            
            if (_buttonFinish != null)
                _buttonFinish.onClick.AddListener(Hide);
            
            if (_buttonNext != null)
                _buttonNext.onClick.AddListener(GoNext);
        }
        
        /// <summary>
        /// Each enable restarts at the first question and, if the poll has a time limit, starts a
        /// new countdown. Handlers are registered before that so team messages can move this view.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            
            AddDataHandlers();
            
            GoStep(0);
            StartTimerIfNeed();
        }
        
        protected override void OnDisable()
        {
            base.OnDisable();
            
            RemoveDataHandlers();
        }
        
        /// <summary>
        /// Hook for subclasses, used when ShowResultKind is Custom in place of the localized result
        /// text.
        /// </summary>
        protected virtual void SetCustomTextResult(BaseTextLocalizer textResult) {}
        
        private   void GoNext()
        {
            GoStep(StepIndex + 1);
        }
        
        /// <summary>
        /// Central transition used by buttons, the timer and team messages. The order matters:
        /// items are rebuilt for the new question before UpdateLastAnswer reads their toggles, and
        /// buttons and texts depend on LastAnswerInt and IsFinish, so HandleStepChanged runs last.
        /// Resetting LastQuestionTime here restarts the per-question countdown.
        /// </summary>
        private   void GoStep(int stepIndex)
        {
            StepIndex = stepIndex;
            CurrentQuestion = IsFinish ? null : Data.Questions[stepIndex];
            LastQuestionTime = Time.realtimeSinceStartup;
            
            UpdateAnswerItems();
            UpdateLastAnswer();
            UpdateButtonsStates();
            UpdateTexts();
            
            HandleStepChanged();
        }
        
        /// <summary>
        /// On reaching the finish step the score is computed before it is broadcast and reported,
        /// so both carry fresh values, and with DoNotShow the popup closes at once. Any other step
        /// is broadcast to the team by the captain.
        /// </summary>
        private   void HandleStepChanged()
        {
            if (IsFinish)
            {
                UpdateResultIfNeed();
                SendFinishVolatileIfNeed();
                SendResultIfNeed();
                
                if (Data.ShowResultKind == ShowResultKind.DoNotShow)
                    Hide();
            }
            else
                SendStepVolatileIfNeed();
        }

        /// <summary>
        /// Rebuilds LastAnswerInt by adding the index of every item that is on, and takes
        /// LastAnswerString from the last such item, so when several are on only the highest
        /// index's input survives. The pair is stored at StepIndex only before the finish step,
        /// since the arrays have no slot for it.
        /// </summary>
        private   void UpdateLastAnswer()
        {
            LastAnswerInt = 0;
            LastAnswerString = string.Empty;
            
            if (!IsFinish)
            {
                for (int i = 0; i < CurrentItems.Count; i++)
                {
                    AnswerItem item = CurrentItems[i];
                    
                    if (item.IsOn)
                    {
                        LastAnswerInt = BitMaskUtil.Add(LastAnswerInt, i);
                        LastAnswerString = item.InputValue;
                    }
                }
                
                AnswersIntValues[StepIndex] = LastAnswerInt;
                AnswersStringValues[StepIndex] = LastAnswerString;
            }
        }

        private string LastAnswerString { get; set; } = string.Empty;

        /// <summary>
        /// Sums, over every question, the _score of each answer whose index is in that question's
        /// mask; for example, a mask holding indices 0 and 2 with scores 1 and 3 adds 4. Time is
        /// whole seconds since Show, truncated. Non-captain team members skip this and keep the
        /// values set by FinishVolatileHandler.
        /// </summary>
        private   void UpdateResultIfNeed()
        {
            if (IsCaptain || !Data.IsForTeam)
            {
                ResultScore = 0;
                ResultTime = (int)(Time.realtimeSinceStartup - StartTime);
                
                for (int i = 0; i < AnswersIntValues.Length; i++)
                {
                    int                        answer  = AnswersIntValues[i];
                    List<AnswerData> answers = Data.Questions[i]._answers;
                    
                    for (int j = 0; j < answers.Count; j++)
                    {
                        if (BitMaskUtil.Contains(answer, j))
                            ResultScore += answers[j]._score;
                    }
                }
            }
        }

        /// <summary>
        /// The blocker covers non-captain team members, and tapping it shows the explanatory
        /// message if one is configured. With null Data the comparison is false and nothing is
        /// shown.
        /// </summary>
        private   void BlockerHandler()
        {
            if (Data?.AboutCaptainTextId.Length > 0)
                Message.Show(Data.AboutCaptainTextId, "cmn.Ok");
        }
        
        /// <summary>
        /// Called by an answer item when its state changes. Button-style questions treat the click
        /// itself as the answer and advance; other kinds stay on the step and let the captain
        /// broadcast the new selection.
        /// </summary>
        private   void AnswerChangedHandler()
        {
            UpdateLastAnswer();
            UpdateButtonsStates();
            
            if (CurrentQuestion?._answersKind == AnswerKind.Button)
                GoNext();
            else
                SendAnswerVolatileIfNeed();
        }

        /// <summary>
        /// Paired with RemoveDataHandlers on disable, so a hidden view stops reacting to team
        /// messages.
        /// </summary>
        private   void AddDataHandlers()
        {
            PhotonChatService.DataEvents.AddHandler<AnswerVolatileData>(AnswerVolatileHandler);
            PhotonChatService.DataEvents.AddHandler<FinishVolatileData>(FinishVolatileHandler);
            PhotonChatService.DataEvents.AddHandler<StepVolatileData>(StepVolatileHandler);
        }

        private   void RemoveDataHandlers()
        {
            PhotonChatService.DataEvents.RemoveHandler<AnswerVolatileData>(AnswerVolatileHandler);
            PhotonChatService.DataEvents.RemoveHandler<FinishVolatileData>(FinishVolatileHandler);
            PhotonChatService.DataEvents.RemoveHandler<StepVolatileData>(StepVolatileHandler);
        }
        
        /// <summary>
        /// The upper bound is inclusive because NumQuestions is the finish step and is a valid
        /// target.
        /// </summary>
        private   bool IsStepIndexInRange(int stepIndex)
        {
            return stepIndex >= 0 && stepIndex <= NumQuestions;
        }
        
        /// <summary>
        /// Mirrors the captain's selection. It first jumps to the captain's step so that
        /// CurrentItems belong to that question, then sets each item on or off from the received
        /// mask and gives every item the received text.
        /// </summary>
        private   void AnswerVolatileHandler(AnswerVolatileData data)
        {
            if (!IsStepIndexInRange(data.StepIndex))
                return;
            
            if (data.StepIndex != StepIndex)
                GoStep(data.StepIndex);

            if (!IsFinish)
            {
                for (int i = 0; i < CurrentItems.Count; i++)
                {
                    AnswerItem item  = CurrentItems[i];
                    bool       isOn  = BitMaskUtil.Contains(data.AnswerInt, i);
                    item.SetValues(isOn, data.AnswerString);
                }
            }
        }
        
        /// <summary>
        /// Takes the captain's score and time before moving to the finish step, so the result text
        /// built inside GoStep uses them; UpdateResultIfNeed leaves them unchanged for
        /// non-captains.
        /// </summary>
        private   void FinishVolatileHandler(FinishVolatileData data)
        {
            ResultScore = data.ResultScore;
            ResultTime = data.ResultTime;
            
            GoStep(NumQuestions);
        }
        
        /// <summary>
        /// Follows the captain to the sent step and drops indices outside 0..NumQuestions.
        /// </summary>
        private   void StepVolatileHandler(StepVolatileData data)
        {
            if (!IsStepIndexInRange(data.StepIndex))
                return;
            
            GoStep(data.StepIndex);
        }
        
        /// <summary>
        /// Only a team captain broadcasts. The shared Instance object is refilled before each send,
        /// so values from an earlier send are overwritten.
        /// </summary>
        private   void SendAnswerVolatileIfNeed()
        {
            if (IsCaptain && Data.IsForTeam)
            {
                AnswerVolatileData.Instance.ActivityId = Data.ActivityId;
                AnswerVolatileData.Instance.AnswerInt = LastAnswerInt;
                AnswerVolatileData.Instance.AnswerString = LastAnswerString;
                AnswerVolatileData.Instance.StepIndex = StepIndex;
                PhotonChatService.SendHiddenPublic(AnswerVolatileData.Instance);
            }
        }
        
        private   void SendFinishVolatileIfNeed()
        {
            if (IsCaptain && Data.IsForTeam)
            {
                FinishVolatileData.Instance.ActivityId = Data.ActivityId;
                FinishVolatileData.Instance.ResultScore = ResultScore;
                FinishVolatileData.Instance.ResultTime = ResultTime;
                PhotonChatService.SendHiddenPublic(FinishVolatileData.Instance);
            }
        }
        
        private   void SendStepVolatileIfNeed()
        {
            if (IsCaptain && Data.IsForTeam)
            {
                StepVolatileData.Instance.ActivityId = Data.ActivityId;
                StepVolatileData.Instance.StepIndex = StepIndex;
                PhotonChatService.SendHiddenPublic(StepVolatileData.Instance);
            }
        }

        /// <summary>
        /// Score passes the score with index 0, and ScoreAndTime also passes the time with index 1.
        /// The universal kinds store the full answers per user instead, and any other value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private   void SendResultIfNeed()
        {
            if (IsCaptain || !Data.IsForTeam)
            {
                switch (Data.SendResultKind)
                {
                    case SendResultKind.Score:              ScoreboardModel.SetVisualScore(Data.ActivityId, ResultScore, 0); break;
                    case SendResultKind.ScoreAndTime:       ScoreboardModel.SetVisualScore(Data.ActivityId, ResultTime, 1); ScoreboardModel.SetVisualScore(Data.ActivityId, ResultScore, 0); break;
                    case SendResultKind.UniversalServer:    SendUniversalServer(); break;
                    case SendResultKind.UniversalSession:   SendUniversalSession(); break;
                    
                    default: throw new ArgumentOutOfRangeException();
                }
            }
        }
        
        /// <summary>
        /// Fetches or creates the current user's server record, fills it with this run's results
        /// and sends it at the NearbyRooms level.
        /// </summary>
        private   void SendUniversalServer()
        {
            UniversalServerUserData serializationData = UsersModel.GetOrInitServer<UniversalServerUserData>(UsersModel.CurrentUserId, 0);
            SetUniversalSerialized(serializationData.Data);
            
            CommunicationSystem.SendServerUser(serializationData, VolatileLevel.NearbyRooms);
        }
        
        /// <summary>
        /// Same as SendUniversalServer, but for the current user's session record.
        /// </summary>
        private   void SendUniversalSession()
        {
            UniversalSessionUserData sessionData = UsersModel.GetOrInitSession<UniversalSessionUserData>(UsersModel.CurrentUserId, 0);
            SetUniversalSerialized(sessionData.Data);
            
            CommunicationSystem.SendSessionUser(sessionData, VolatileLevel.NearbyRooms);
        }

        /// <summary>
        /// Packs the result: Long holds the activity start id, Int and FloatArray[0] hold the
        /// score, FloatArray[1] holds the time, and IntArray and StringArray hold the per-question
        /// masks and texts in step order.
        /// </summary>
        private   void SetUniversalSerialized(UniversalSerializedData data)
        {
            data.Long = Data.ActivityStartId;
            data.Int = ResultScore;
            data.FloatArray = new float[] { ResultScore, ResultTime };
            data.IntArray = AnswersIntValues;
            data.StringArray = AnswersStringValues;
        }
        
        /// <summary>
        /// Runs only when the poll has a time limit. Because GoStep resets LastQuestionTime, each
        /// question gets the full QuestionTimeLimit.
        /// </summary>
        private   void StartTimerIfNeed()
        {
            if (Data.HasTimeLimit)
                StartCoroutine(TimerRoutine());
        }

        /// <summary>
        /// Shows the current question's remaining seconds once per tick; for example, a 30 s limit
        /// with the question shown at 100 s and the clock at 112 s displays 18 s. A tick that shows
        /// zero waits one more tick and then advances, so 00:00 stays visible briefly. The loop
        /// ends at the finish step.
        /// </summary>
        private   IEnumerator TimerRoutine()
        {
            while (!IsFinish)
            {
                int   limit = Data.QuestionTimeLimit;
                float timeLeft = Mathf.Max(0, limit + LastQuestionTime - Time.realtimeSinceStartup);
                
                if (_textTime != null)
                    _textTime.text = StringUtil.GetTimeMmSs(timeLeft);
                
                yield return CoroutinesUtil.GetWaitForSeconds(TimerTick);
                
                if (timeLeft <= 0)
                    GoNext();
            }
        }

        /// <summary>
        /// Every container returns its items to the pool, then only the one whose style matches the
        /// current question spawns one item per answer, in answer order, so item index equals
        /// answer index for the masks. At the finish step nothing is spawned.
        /// </summary>
        private   void UpdateAnswerItems()
        {
            foreach (StyleContainer container in _styleContainers)
            {
                PoolPrefabs.ReleaseAndClear(container.Items, container._itemPrefab, container._container);
            
                if (CurrentQuestion != null && CurrentQuestion._questionStyle == container._questionStyle)
                {
                    CurrentItems = container.Items;
                    
                    foreach (AnswerData answerData in CurrentQuestion._answers)
                    {
                        AnswerItem item = PoolPrefabs.Get(container._itemPrefab, container._container);
                        item.Init(answerData, CurrentQuestion, AnswerChangedHandler);
                        CurrentItems.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// The background responds only when early finishing is allowed or the poll is done, and
        /// the blocker covers non-captain team members until the end. Next appears for non-Button
        /// questions when the question is optional or at least one item is on.
        /// </summary>
        private   void UpdateButtonsStates()
        {
            if (_buttonBackground != null)
                _buttonBackground.interactable = Data.EarlyFinishAllowed || IsFinish;
            
            if (_buttonBlocker != null)
                _buttonBlocker.gameObject.SetActive(Data.IsForTeam && !IsCaptain && !IsFinish);
            
            if (_buttonFinish != null)
                _buttonFinish.gameObject.SetActive(IsFinish);
            
            if (_buttonNext != null)
                _buttonNext.gameObject.SetActive(!IsFinish && CurrentQuestion?._answersKind != AnswerKind.Button && (CurrentQuestion?._isRequired == false || LastAnswerInt > 0));
        }

        /// <summary>
        /// Custom delegates to the subclass hook. Otherwise the localized result text gets format
        /// arguments matching what was reported: the score, the score and time, or nothing for the
        /// universal kinds.
        /// </summary>
        private   void SetTextResult()
        {
            if (Data.ShowResultKind == ShowResultKind.Custom)
                SetCustomTextResult(_textResult);
            else
            {
                object[] args = Data.SendResultKind switch
                {
                    SendResultKind.Score        => new object[] { ResultScore },
                    SendResultKind.ScoreAndTime => new object[] { ResultScore, ResultTime },
                    
                    _ => Array.Empty<object>()
                };

                _textResult.ChangeId(Data.ResultTextId, args);
            }
        }

        /// <summary>
        /// At the finish step the question id becomes empty, the result text is filled, and the
        /// step and timer labels are cleared; the step label is also empty for single-question
        /// polls. For example, StepIndex 1 of 5 shows "2 / 5".
        /// </summary>
        private   void UpdateTexts()
        {
            if (_textQuestion != null)
                _textQuestion.ChangeId(CurrentQuestion?._questionId ?? string.Empty);
            
            if (_textResult != null)
            {
                _textResult.ResetText();
                
                if (IsFinish)
                    SetTextResult();
            }
            
            if (_textStep != null)
                _textStep.text = IsFinish || NumQuestions <= 1 ? string.Empty : string.Format(StepFormat, StepIndex + 1, NumQuestions);
            
            if (_textTime != null && IsFinish)
                _textTime.text = string.Empty;
        }
    }
}
