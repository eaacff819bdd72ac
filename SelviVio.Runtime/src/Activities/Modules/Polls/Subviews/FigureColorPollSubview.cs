/*
 * Two-step popup, shared by a team, that asks for a figure and then a colour; only the captain's
 * taps count. When the captain picks a figure, a step message moves the other members to the
 * colour step. When the captain picks a colour, both indexes are broadcast. Every member, captain
 * included, then stores the pair in its own session user data, sends it and closes. Members whose
 * session data already carry this poll's start id are not shown it again.
 */
using System.Collections.Generic;
using SelviVio.Runtime.Activities.Modules.Polls.Components.Items.Common;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Common;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Volatile;
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using SelviVio.Runtime.Core.Services.PhotonChat;
using SelviVio.Runtime.Core.Subviews;
using SelviVio.Runtime.Core.Systems.Communication;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;
using SelviVio.Runtime.Libs.SerializationLib.Model.Enumerations;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Patterns.Pool;

namespace SelviVio.Runtime.Activities.Modules.Polls.Subviews
{
    public class FigureColorPollSubview : BasePopupSubview
    {
        [SerializeField] private string _aboutCaptain = "Остаточну відповідь надає капітан команди";
        [SerializeField] private string[] _questions = new[] {"Оберіть фігуру", "Оберіть кольор"};
        [SerializeField] private Transform _transformItemsContainer=null;
        [SerializeField] private TextProLocalizer _textQuestion=null;
        [SerializeField] private PictureAnswerItem _itemPrefab=null;


        private readonly List<PictureAnswerItem> _items=new List<PictureAnswerItem>();

        private FigureColorPollData _figureColorPollData=null;
        
        private bool _isCaptain;
        private int _currentQuestionIndex;
        private int _figureIndex;
        private int _colorIndex;
        private UniversalSessionUserData _userData=null;

        /// <summary>
        /// Role and user data are set before opening so that OnEnable subscribes according to the
        /// current role. The popup opens only when the stored Long differs from ActivityStartId,
        /// which SendResult writes after answering; for example, a stored 17 against a start id of
        /// 17 keeps it closed.
        /// </summary>
        public void Show(FigureColorPollData data)
        {
            _figureColorPollData = data;
            _isCaptain = UsersModel.HasCurrentRole(data.PlayerRoleCaptain);
            _userData = UsersModel.CurrentUniversalSession;
            if (_userData.Data.Long != data.ActivityStartId) Show();
        }

        protected override void Awake()
        {
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            AddDataHandlersIfNeed();

            GoQuestion(0);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            RemoveDataHandlersIfNeed();
        }

        protected override void Update()
        {
            // Captains skip the base per-frame update, and other members run it.
            if(!_isCaptain) base.Update();
        }

        private void AddDataHandlersIfNeed()
        {
            // Only non-captains listen, since the captain is the one who sends both messages.
            if (!_isCaptain)
            {
                PhotonChatService.DataEvents.AddHandler<FigureColorVolatileData>(FigureColorVolatileHandler);
                PhotonChatService.DataEvents.AddHandler<StepVolatileData>(GoQuestionVolatileHandler);
            }
        }

        private void RemoveDataHandlersIfNeed()
        {
            // Uses the same role check as subscription, so _isCaptain must not change between
            // enable and disable, or the handlers stay registered.
            if (!_isCaptain)
            {
                PhotonChatService.DataEvents.RemoveHandler<FigureColorVolatileData>(FigureColorVolatileHandler);
                PhotonChatService.DataEvents.RemoveHandler<StepVolatileData>(GoQuestionVolatileHandler);
            }
        }

        //Методы, в которых типа заполняется список
        private void GoQuestion(int questionIndex)
        {
            _currentQuestionIndex = questionIndex;
            _textQuestion.ChangeId(_questions[questionIndex]);

            // Previous answer items go back to the pool first, so switching step leaves no old
            // items on screen.
            PoolPrefabs.ReleaseAndClear(_items,_itemPrefab,_transformItemsContainer);

            var figures = _figureColorPollData.Sprites;
            var colors = _figureColorPollData.Colors;

            // Index 0 is the figure step, with one white-tinted item per sprite; any other index
            // is the colour step, with one sprite-less item per colour.
            var questionIsFigure = questionIndex == 0;

            var answerCount = questionIsFigure?figures.Count:colors.Count;

            for (int i = 0; i < answerCount; i++)
            {
                var pictureAnswerItem = PoolPrefabs.Get(_itemPrefab, _transformItemsContainer);
                var sprite = questionIsFigure ? figures[i] : null;
                var color = questionIsFigure ? Color.white : colors[i];

                pictureAnswerItem.Set(sprite, color, i, AnswerSelectedHandler);
                
                _items.Add(pictureAnswerItem);
            }
        }

        private void AnswerSelectedHandler(int index)
        {
            // Non-captains only get a notice that the captain answers, and their tap changes
            // nothing.
            if (!_isCaptain)
            {
                Message.Show(_aboutCaptain, "cmn.Ok");
                return;
            }
            
            if (_currentQuestionIndex == 0)
            {
                _figureIndex = index;
                // Broadcast before switching locally, so other members move to the colour step
                // along with the captain.
                PhotonChatService.SendHiddenPublic(new StepVolatileData{ StepIndex = 1});
                GoQuestion(1);
            }
            else
            {
                _colorIndex = index;
                PhotonChatService.SendHiddenPublic(new FigureColorVolatileData
                {
                    FigureIndex = _figureIndex, ColorIndex = _colorIndex
                });
                SendAndHide();
            }
        }

        private void FigureColorVolatileHandler(FigureColorVolatileData data)
        {
            // Non-captains copy the captain's final choice and record it as their own answer.
            _figureIndex = data.FigureIndex;
            _colorIndex = data.ColorIndex;
            SendAndHide();
        }
        
        private void GoQuestionVolatileHandler(StepVolatileData data)
        {
            GoQuestion(data.StepIndex);
        }

        private void SendAndHide()
        {
            SendResult();
            Hide();
        }

        private void SendResult()
        {
            // Writing the start id marks this poll as answered, which Show checks. The answer is
            // stored as figure then colour; for example, figure 2 and colour 0 give {2, 0}.
            _userData.Data.Long = _figureColorPollData.ActivityStartId;
            _userData.Data.IntArray = new[] {_figureIndex,_colorIndex};
            CommunicationSystem.SendSessionUser(_userData, VolatileLevel.NearbyRooms);
        }
    }
}
