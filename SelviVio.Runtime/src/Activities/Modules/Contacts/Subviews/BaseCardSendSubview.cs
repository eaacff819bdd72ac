/*
 * Panel where the user composes a card of type T and sends it to another user. Show stores the
 * recipient and either sends at once or opens the panel. On enable, it prefills the inputs, copies
 * their texts into the shared payload, shows a random starting card and wires the buttons. Card
 * items are instantiated lazily per index from the provider registered for T, cached, and all
 * destroyed on disable. Sending stamps the current card index into the payload and posts it
 * privately over Photon Chat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.Activities.Modules.Contacts.Components.Items;
using SelviVio.Runtime.Activities.Modules.Contacts.Model;
using SelviVio.Runtime.Activities.Modules.Contacts.Model.Data;
using SelviVio.Runtime.Activities.Modules.Contacts.Model.Interfaces;
using SelviVio.Runtime.App.Subviews.Popups;
using SelviVio.Runtime.Core.Modules.Localization;
using SelviVio.Runtime.Core.Services.PhotonChat;
using SelviVio.Runtime.Core.Subviews;
using SelviVio.Runtime.Core.Models.Shared;
using SelviVio.Runtime.Core.Models.Users;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using TMPro;

namespace SelviVio.Runtime.Activities.Modules.Contacts.Subviews
{
    /// <summary>
    /// Non-generic base so the HUD can keep subviews of every card type in one list and route by
    /// CardType.
    /// </summary>
    public abstract class BaseCardSendSubview : BaseTopSubview
    {
        public abstract Type CardType { get; }
        
        public abstract void Show(int userId);
    }

    public abstract class BaseCardSendSubview<T> : BaseCardSendSubview  where T : BaseCardData, new()
    {
        public override Type CardType => typeof(T);

        protected abstract string SentMessageId { get; }
        
        private static ICardsProvider CardsProvider => ContactsModel.GetCardsProvider<T>();
        /// <summary>
        /// The prev and next buttons are shown only when the provider has more than one prefab.
        /// </summary>
        private static bool HasCardsChoice => CardsProvider.CardsCount > 1;
        
        public override void Show(int userId)
        {
            _userId = userId;
            
            _data.SenderUserId = UsersModel.CurrentUserId;
            
            // Sends without opening the panel, so the payload carries the card index and texts
            // left from the last time the panel was used, or index 0 and empty texts the first
            // time.
            if (_toSendImmediately)
            {
                SendCard();
                return;
            }
            
            Show();
        }
        
        protected override void OnEnable()
        {
            base.OnEnable();
            
            // Inputs are prefilled before UpdateData so the payload and the first rendered card
            // include them, and listeners are added last so InputHandler does not run for these
            // assignments.
            UpdateInputs();
            UpdateData();
            ShowStartCard();
            AddHandlers();
        }
        
        protected override void OnDisable()
        {
            base.OnDisable();
            
            RemoveHandlers();
            RemoveCards();
        }
        
        private void UpdateInputs()
        {
            if (_inputEmail != null)
            {
                _inputEmail.text = SharedModel.StartEventData._userEmail;
            }
            
            if (_inputName != null)
            {
                _inputName.text = UsersModel.CurrentName;
            }
           
            // Each default id applies to the input at the same index; ids beyond the input count,
            // and null or empty ids, are skipped.
            for (var i = 0; i < _valuesIdsDefault.Count; i++)
            {
                if (i < _inputs.Count && _valuesIdsDefault[i]?.Length > 0)
                {
                    _inputs[i].text = LocalizationModule.GetLocalizationFor(_valuesIdsDefault[i]);
                }
            }
        }
        
        private void ShowStartCard()
        {
            // Random.Range with ints excludes the upper bound, so with 3 prefabs the start is 0, 1
            // or 2.
            var startIndex = HasCardsChoice ? Random.Range(0, CardsProvider.CardsCount) : 0;
                
            ChangeCard(startIndex);
        }

        private void AddHandlers()
        {
            _buttonBack.onClick.AddListener(Hide);
            _buttonNextCard.onClick.AddListener(NextCardClickHandler);
            _buttonPrevCard.onClick.AddListener(PrevCardClickHandler);
            _buttonSend.onClick.AddListener(SendClickHandler); 
            
            foreach (var input in _inputs)
            {
                input.onValueChanged.AddListener(InputHandler);
            }
        }
        
        private void RemoveHandlers()
        {
            _buttonBack.onClick.RemoveListener(Hide);
            _buttonNextCard.onClick.RemoveListener(NextCardClickHandler);
            _buttonPrevCard.onClick.RemoveListener(PrevCardClickHandler);
            _buttonSend.onClick.RemoveListener(SendClickHandler); 
            
            foreach (var input in _inputs)
            {
                input.onValueChanged.RemoveListener(InputHandler);
            }
        }
        
        /// <summary>
        /// Stays in range because UpdatePrevNextStates disables the button at the last index.
        /// </summary>
        private void NextCardClickHandler() => ChangeCard(_currentCardIndex + 1);

        private void PrevCardClickHandler() => ChangeCard(_currentCardIndex - 1);

        /// <summary>
        /// Any edit rebuilds the whole text array in input order and redraws the current card.
        /// </summary>
        private void InputHandler(string _)
        {
            UpdateData();
            UpdateCardItem();
        }
        
        private void UpdateData()
        {
            _data.StringArray = _inputs.Select(input => input.text).ToArray();
        }

        private void UpdateCardItem()
        {
            // Refits once now, and again from CardFillHandler when the fill reports its size.
            _currentCardItem.FillWith(_data, CardFillHandler);
            _currentCardItem.gameObject.SetActive(true);
            _currentCardItem.FitInParentByScale();
        }

        private void SendClickHandler()
        {
            SendCard();
            Hide();
        }
        
        private void CardFillHandler(Vector2Int _) => _currentCardItem.FitInParentByScale();
        
        private void ChangeCard(int index)
        {
            HideCurrentCard();
            ShowCard(index);
            UpdatePrevNextStates();
        }

        private void HideCurrentCard()
        {
            if (_currentCardItem != null)
            {
                _currentCardItem.gameObject.SetActive(false);
            }
        }
        
        private void ShowCard(int index)
        {
            // Instantiates each index at most once while the panel is enabled; _cards keeps the
            // instances so RemoveCards can destroy them.
            if (!_cardByIndex.ContainsKey(index))
            {
                _cardByIndex[index] = Instantiate(CardsProvider.GetCardPrefab(index), _transformContainer);
                _cards.Add(_cardByIndex[index]);
            }
            
            _currentCardIndex = index;
            _currentCardItem = _cardByIndex[index];

            UpdateCardItem();
        }
        
        private void UpdatePrevNextStates()
        {
            _buttonPrevCard.interactable = _currentCardIndex > 0;
            // With 3 prefabs, index 0 disables prev and index 2 disables next.
            _buttonNextCard.interactable = _currentCardIndex < CardsProvider.CardsCount - 1;
            _buttonPrevCard.gameObject.SetActive(HasCardsChoice);
            _buttonNextCard.gameObject.SetActive(HasCardsChoice);
        }

        private void RemoveCards()
        {
            // Clearing the cache and the current item means the next enable builds fresh instances
            // and HideCurrentCard has nothing to hide.
            _cards.ForEach(c => Destroy(c.gameObject));
            _cards.Clear();
            _cardByIndex.Clear();

            _currentCardItem = null;
        }

        private void SendCard()
        {
            // The receiver uses this index to pick its own prefab, wrapped by its prefab count.
            _data.CardIndex = _currentCardIndex;
            PhotonChatService.SendHiddenPrivate(_userId, _data);
            
            BasicPopups.Message.Show(SentMessageId, "cmn.Cool");
        }
        
        private readonly Dictionary<int, CardItem> _cardByIndex= new Dictionary<int, CardItem>();
        private readonly List<CardItem> _cards = new List<CardItem>();
        /// <summary>
        /// One payload instance is reused for every send; SenderUserId is reset on each Show.
        /// </summary>
        private readonly T _data = new T();
        
        [SerializeField] private Button _buttonBack = default;
        [SerializeField] private Button _buttonNextCard = default;
        [SerializeField] private Button _buttonPrevCard = default;
        [SerializeField] private Button _buttonSend = default;
        [SerializeField] private List<TMP_InputField> _inputs = new List<TMP_InputField>();
        [SerializeField] private TMP_InputField _inputEmail = default;
        [SerializeField] private TMP_InputField _inputName = default;
        [SerializeField] private List<string> _valuesIdsDefault = new List<string>();
        [SerializeField] private bool _toSendImmediately = default;
        [SerializeField] private Transform _transformContainer = default;
        
        private int _currentCardIndex = default;
        private CardItem _currentCardItem = default;
        private int _userId = default;
    }
}
