/*
 * Runs the team flipchart editor, where cards are dragged from a left or right zone into a shared
 * working zone and kept in sync between players through one FlipChartRealtimeData session record.
 * Initialize sizes the grids and sets leader status. On the first call, or when a reset is asked
 * for, it also creates the cards, the question text and the background choices. It then restarts a
 * coroutine that reads the shared record every 0.3 seconds of real time, applies other players'
 * zones and positions, and sends this player's dragged positions. Every frame, Update eases cards
 * toward their last shared positions. A drop or a cancel writes that one card into the record and
 * sends it. On disable, a leader who also holds the team role stores the working-zone cards as
 * results and marks the record finished; other clients that see a finished record for the current
 * activity start hide the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Runtime.Activities.Model.Utils;
using SelviVio.Runtime.Activities.Modules.Flipchart.Model;
using SelviVio.Runtime.Activities.Modules.Flipchart.Model.Data;
using SelviVio.Runtime.Core.Models.Activities;
using SelviVio.Runtime.Core.Models.Users;
using SelviVio.Runtime.Core.Modules.Localization;
using SelviVio.Runtime.Core.Subviews;
using SelviVio.Runtime.Core.Systems.Communication;
using SelviVio.Runtime.Libs.InputLib.Modules.Input.Model.Enumerations;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Activities.Modules.Flipchart.Components
{
    public class FlipchartEditingPopupSubview : BasePopupSubview
    {
        /// <summary>
        /// Real-time seconds between sync ticks of the coroutine; it uses WaitForSecondsRealtime,
        /// so the interval is not affected by time scale.
        /// </summary>
        private const float RealtimeUpdateIntervalInSeconds = 0.3f;
        /// <summary>
        /// Anchored-position units per second used by MoveTowards for cards another player is
        /// dragging. At 60 fps that is about 33 units per frame.
        /// </summary>
        private const float SmoothedMovingSpeed = 2000f;

        /// <summary>
        /// The two grids share this fixed panel size; InitializeGridLayouts divides it among
        /// columns and rows.
        /// </summary>
        private const float PanelWidth = 320f;
        private const float PanelHeight = 900f;
        private const int MaxRows = 9;

        [SerializeField] private TMP_Text _textQuestion = default;
        [SerializeField] private Image _imageCustomBackground = default;
        
        [SerializeField] private Button _buttonFinish = default;
        [SerializeField] private GameObject _captionDraggingHelp = default;
        [SerializeField] private FlipchartEditingSelectBackgroundPopup _selectBackgroundPopup = default;
        [SerializeField] private Button _buttonOpenSelectBackgroundPopup = default;
        
        
        [Space]
        
        [SerializeField] private Transform _leftZoneParent = default;
        [SerializeField] private Transform _workingZoneParent = default;
        [SerializeField] private Transform _rightZoneParent = default;
        [SerializeField] private GridLayoutGroup _leftGrid = default;
        [SerializeField] private GridLayoutGroup _rightGrid = default;
        
        [Space]
        
        [SerializeField] private CanvasGroup _canvasGroup = default;

        
        /// <summary>
        /// Left cards first, then right cards. A card's index here is its index in every shared
        /// array (positions, zones, editing list) and in the saved results, so the order must not
        /// change after InitializeCards.
        /// </summary>
        private readonly List<FlipchartCard> _allCards = new List<FlipchartCard>();

        private int _activityId;
        private int _teamRoleId;
        private FlipchartSettings _settings;
        private bool _isLeader;
        /// <summary>
        /// Set only after a full initialization; while it is true, later Initialize calls skip
        /// rebuilding the cards.
        /// </summary>
        private bool _wasInit;
        private Coroutine _coroutineUpdatingRealtimeCardsPositions;
        /// <summary>
        /// The shared session record, read from and written back to ActivitiesModel and sent
        /// through CommunicationSystem; the coroutine replaces it whenever session data exists.
        /// </summary>
        private FlipChartRealtimeData _lastData;
        private Sprite[] _spritesBackground;

        protected override void Awake()
        {
            base.Awake();
            
            _buttonFinish.onClick.AddListener(OnFinishButtonClick);
            _selectBackgroundPopup.OnSpriteChanged += OnBackgroundImageChanged;
            _buttonOpenSelectBackgroundPopup.onClick.AddListener(OnButtonOpenSelectBackgroundPopupClick);
        }

        /// <summary>
        /// Hides the panel until the sync coroutine reveals it again. SendResultsOnce runs on every
        /// disable, but it returns early for anyone who is not the leader holding the team role.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();

            _canvasGroup.alpha = 0f;
            SendResultsOnce();
        }

        /// <summary>
        /// Only non-leaders run the base update. Card smoothing runs for everyone.
        /// </summary>
        protected override void Update()
        {
            if (!_isLeader)
            {
                base.Update();
            }

            MoveCardSmoothed();
        }

        protected override UIMode UIMode => UIMode.Popup;

        /// <summary>
        /// Each grid is sized for the longer of the two card lists, so both zones use the same cell
        /// size.
        /// </summary>
        public void Initialize(int activityId, FlipchartSettings settings, int teamRoleId, FlipchartCard[] leftCards,
            FlipchartCard[] rightCards, string question, Sprite[] spritesBackground, bool needToReset)
        {
            InitializeGridLayouts(Mathf.Max(leftCards.Length, rightCards.Length));
            
            // needToReset clears the flag so that the full rebuild below runs even after an
            // earlier initialization.
            if (_wasInit & needToReset)
            {
                _wasInit = false;
            }

            _canvasGroup.alpha = 0f;
            
            _activityId = activityId;
            _settings = settings;
            _isLeader = UsersModel.HasCurrentRole(_settings.LeaderRoleId);
            _buttonFinish.gameObject.SetActive(_isLeader);
            
            // A repeat call without reset keeps the existing cards, question and backgrounds. It
            // only refreshes leader status and the Finish button, then restarts sync.
            if (_wasInit)
            {
                UpdateRealtimeCardsPositions();
                return;
            }

            _textQuestion.text = LocalizationModule.GetLocalizationFor(question);
            _teamRoleId = teamRoleId;
            
            InitializeCards(leftCards, rightCards);
            
            UpdateRealtimeCardsPositions();

            _spritesBackground = spritesBackground;

            // With no background sprites, the picker button is hidden and the picker is never
            // initialized.
            if (spritesBackground == null || spritesBackground.Length == 0)
            {
                _buttonOpenSelectBackgroundPopup.gameObject.SetActive(false);
            }
            else
            {
                _buttonOpenSelectBackgroundPopup.gameObject.SetActive(true);
                _selectBackgroundPopup.Initialize(spritesBackground);
            }
            
            _wasInit = true;
        }

        /// <summary>
        /// One column up to MaxRows cards, two above that. Example: 12 cards gives 2 columns of
        /// width 160, ceil(12/2)=6 rows of height 150. 5 cards gives 1 column of width 320 and 5
        /// rows of height 180.
        /// </summary>
        private void InitializeGridLayouts(int numCards)
        {
            var numCols = numCards > MaxRows ? 2 : 1;
            var cellWidth = PanelWidth / numCols;

            var numRows = Mathf.CeilToInt(numCards * 1f / numCols);

            var cellHeight = PanelHeight / numRows;
            
            _leftGrid.constraintCount = _rightGrid.constraintCount = numCols;
            _leftGrid.cellSize = _rightGrid.cellSize = new Vector2(cellWidth, cellHeight);
        }

        /// <summary>
        /// Destroys the cards from any earlier build before cloning the new templates, so _allCards
        /// indexes start at 0 each time.
        /// </summary>
        private void InitializeCards(FlipchartCard[] leftCards, FlipchartCard[] rightCards)
        {
            foreach (var _card in _allCards)
            {
                Destroy(_card.gameObject);
            }

            _allCards.Clear();

            foreach (var _card in leftCards)
            {
                _allCards.Add(InstantiateCard(_card, FlipchartCard.Position.Left));
            }

            foreach (var _card in rightCards)
            {
                _allCards.Add(InstantiateCard(_card, FlipchartCard.Position.Right));
            }
        }

        /// <summary>
        /// Both anchors are set to top-left (Vector2.up), so anchoredPosition is measured from the
        /// parent's top-left corner. This is the frame in which positions are shared and saved.
        /// </summary>
        private FlipchartCard InstantiateCard(FlipchartCard prefab, FlipchartCard.Position initialPosition)
        {
            var newCard = Instantiate(prefab,
                initialPosition == FlipchartCard.Position.Left ? _leftZoneParent : _rightZoneParent, false);

            var newCardRectTransform = newCard.GetComponent<RectTransform>();

            newCardRectTransform.anchorMin = Vector2.up;
            newCardRectTransform.anchorMax = Vector2.up;

            newCard.Initialize(initialPosition);
            
            newCard.CurrentPosition = initialPosition;

            // Each handler captures its own newCard, so a card's events always refer to that card.
            newCard.OnStartMoving += () => OnStartMoving(newCard);
            newCard.OnEndMoving += () => OnEndMoving(newCard);
            newCard.OnCancel += () => OnCancel(newCard);

            return newCard;
        }
        
        /// <summary>
        /// Reparents the card to the container for its CurrentPosition, keeping its local values.
        /// The drag hint caption is shown only while no card sits in the working zone.
        /// </summary>
        private void UpdateCardPosition(FlipchartCard card)
        {
            var parent = card.transform;

            switch (card.CurrentPosition)
            {
                case FlipchartCard.Position.Left:
                    parent.SetParent(_leftZoneParent, false);
                    break;
                case FlipchartCard.Position.Right:
                    parent.SetParent(_rightZoneParent, false);
                    break;
                case FlipchartCard.Position.Working:
                    parent.SetParent(_workingZoneParent, false);
                    break;
            }

            _captionDraggingHelp.SetActive(!_allCards.Exists(c => c.CurrentPosition == FlipchartCard.Position.Working));
        }

        /// <summary>
        /// While a card is being dragged it belongs to the working zone container, whatever zone it
        /// came from.
        /// </summary>
        private void OnStartMoving(FlipchartCard card)
        {
            card.transform.SetParent(_workingZoneParent, false);
        }

        /// <summary>
        /// A card counts as placed only if all four world-space corners of its rect lie inside the
        /// working zone's rect (GetWorldCorners order: bottom-left, top-left, top-right,
        /// bottom-right). If it is only partly inside, CurrentPosition keeps its earlier zone.
        /// </summary>
        private void OnEndMoving(FlipchartCard card)
        {
            var workingZoneRT = _workingZoneParent.GetComponent<RectTransform>();
            var cardRT = card.GetComponent<RectTransform>();

            var zonesCorners = new Vector3[4];
            var cardCorners = new Vector3[4];

            workingZoneRT.GetWorldCorners(zonesCorners);
            cardRT.GetWorldCorners(cardCorners);

            bool isContainedX = zonesCorners[0].x <= cardCorners[0].x && 
                                zonesCorners[0].y <= cardCorners[0].y &&
                                zonesCorners[1].x <= cardCorners[1].x && 
                                zonesCorners[1].y >= cardCorners[1].y &&
                                zonesCorners[2].x >= cardCorners[2].x && 
                                zonesCorners[2].y >= cardCorners[2].y &&
                                zonesCorners[3].x >= cardCorners[3].x && 
                                zonesCorners[3].y <= cardCorners[3].y;

            if (isContainedX)
            {
                card.CurrentPosition = FlipchartCard.Position.Working;
            }

            // The shared record is updated before reparenting, so the position sent is the
            // anchored position under the working zone container.
            UpdateOneRealtimeCard(card);
            UpdateCardPosition(card);
        }

        /// <summary>
        /// Returns the card to the zone it was created in and publishes that zone, which also
        /// removes the card from the shared editing list.
        /// </summary>
        private void OnCancel(FlipchartCard card)
        {
            card.CurrentPosition = card.InitialPosition;
            UpdateOneRealtimeCard(card);
            UpdateCardPosition(card);
        }
        
        private void OnFinishButtonClick()
        {
            Hide();
        }

        /// <summary>
        /// Only a client that holds both the team role and the leader role writes results.
        /// </summary>
        private void SendResultsOnce()
        {
            if (!UsersModel.HasCurrentRole(_teamRoleId))
                return;

            if (!_isLeader)
                return;
            
            var results = new FlipchartResultsData();
            
            
            
            // Each stored index is the card's index in _allCards. Positions and correctness are
            // appended in the same order, so entry k of every list describes the same card.
            foreach (var card in _allCards.Where(c => c.CurrentPosition == FlipchartCard.Position.Working))
            {
                results.IndexesOfUserCards.Add(_allCards.IndexOf(card));
                var rt = card.GetComponent<RectTransform>();
                results.CardsPositionsX.Add(rt.anchoredPosition.x);
                results.CardsPositionsY.Add(rt.anchoredPosition.y);
                
                if (_settings.NeedToCountResults)
                {
                    results.CardsResults.Add(card.IsAnswerCorrect);
                }

                // Because this is assigned inside the loop, the selected background is stored only
                // when at least one card is in the working zone.
                results.BackgroundSpriteIndex = _selectBackgroundPopup.SelectedSprite;
            }
            
            FlipchartModel.UpdateResults(_teamRoleId, _activityId, results);
            
            // Marking the shared record finished for the current activity start is what makes
            // other clients' coroutines hide their popups.
            _lastData.IsFinished = true;
            _lastData.ActivityStartId = ActivityTimeUtil.GetActivityStartId(_activityId);
            CommunicationSystem.SendSessionActivity(_lastData);
        }

        /// <summary>
        /// Stops any earlier sync loop, so only one coroutine writes _lastData at a time. A new one
        /// starts only while this component is enabled.
        /// </summary>
        private void UpdateRealtimeCardsPositions()
        {
            if (_coroutineUpdatingRealtimeCardsPositions != null)
            {
                StopCoroutine(_coroutineUpdatingRealtimeCardsPositions);
            }

            UpdateLastData();
            
            if (enabled)
            {
                _coroutineUpdatingRealtimeCardsPositions = StartCoroutine(CoroutineUpdatingRealtimeCardsPositions());
            }
        }

        /// <summary>
        /// Adopts the stored session record if there is one. If there is none, or it belongs to an
        /// earlier start of the activity, a fresh unfinished record is created and the leader
        /// broadcasts it. A record that is current and already finished hides the popup.
        /// </summary>
        private void UpdateLastData()
        {
            var currentActivityStartId = ActivityTimeUtil.GetActivityStartId(_activityId);

            if (ActivitiesModel.HasSessionData(_activityId, FlipChartRealtimeData.FlipChartDataId))
            {
                _lastData = ActivitiesModel.GetOrInitSession<FlipChartRealtimeData>(_activityId, FlipChartRealtimeData.FlipChartDataId);
            }

            if (_lastData == null || _lastData.ActivityStartId != currentActivityStartId)
            {
                _lastData = new FlipChartRealtimeData
                {
                    DataId = FlipChartRealtimeData.FlipChartDataId,
                    ActivityId = _activityId,
                    IsFinished = false,
                    ActivityStartId = currentActivityStartId
                };
                
                if (_isLeader)
                    CommunicationSystem.SendSessionActivity(_lastData);
            }
            else if (_lastData.IsFinished)
            {
                Hide();
            }
        }

        /// <summary>
        /// Waits one second before revealing the panel, then loops forever until the coroutine is
        /// stopped or the object is disabled.
        /// </summary>
        private IEnumerator CoroutineUpdatingRealtimeCardsPositions()
        {
            yield return CoroutinesUtil.GetWaitForSeconds(1f);
            _canvasGroup.alpha = 1f;
            
            while (true)
            {
                if (ActivitiesModel.HasSessionData(_activityId, FlipChartRealtimeData.FlipChartDataId))
                {
                    _lastData = ActivitiesModel.GetOrInitSession<FlipChartRealtimeData>(_activityId, FlipChartRealtimeData.FlipChartDataId);
                    // A finished flag is honored only when the record's start id matches the
                    // current activity start.
                    if (_lastData.ActivityStartId == ActivityTimeUtil.GetActivityStartId(_activityId) && _lastData.IsFinished)
                    {
                        Hide();
                    }
                }
                
                InitializeLastDataArraysIfNeeds();

                var needToUpdate = false;

                for (var i = 0; i < _allCards.Count; ++i)
                {
                    var card = _allCards[i];

                    // Cards this player is dragging are the sources of the shared positions. Their
                    // index is added to the editing list once, and their position is copied into
                    // the record.
                    if (card.IsCurrentPlayerDragging)
                    {
                        needToUpdate = true;
                        
                        if (!_lastData.IndexesOfEditingCards.Contains(i))
                        {
                            _lastData.IndexesOfEditingCards =
                                _lastData.IndexesOfEditingCards.Append(i).ToArray();
                        }

                        var newPosition = card.GetComponent<RectTransform>().anchoredPosition;
                        _lastData.CardsPositionsX[i] = newPosition.x;
                        _lastData.CardsPositionsY[i] = newPosition.y;
                        
                        continue;
                    }

                    // Records shorter than the card list are skipped for the missing indexes.
                    if (_lastData.CardZonePosition.Length > i)
                    {
                        var serverZone = (FlipchartCard.Position)_lastData.CardZonePosition[i];
                        card.IsAnotherPlayerDragging = _lastData.IndexesOfEditingCards.Contains(i);

                        // A card another player starts dragging is moved into the working zone at
                        // the shared position. A position with a zero X or Y is read as not yet
                        // set, because the arrays start out filled with zeros.
                        if (card.IsAnotherPlayerDragging &&
                            card.transform.parent != _workingZoneParent &&
                            Mathf.Abs(_lastData.CardsPositionsX[i]) > 0f && 
                            Mathf.Abs(_lastData.CardsPositionsY[i]) > 0f)
                        {
                            card.transform.SetParent(_workingZoneParent, false);
                            
                            card.GetComponent<RectTransform>().anchoredPosition = 
                                new Vector2(_lastData.CardsPositionsX[i], _lastData.CardsPositionsY[i]);
                        }
                        
                        // When nobody else is dragging the card, or its zone differs from the
                        // shared one, the shared zone wins and the card is reparented to match.
                        if (!card.IsAnotherPlayerDragging || card.CurrentPosition != serverZone)
                        {
                            card.CurrentPosition = serverZone;
                            UpdateCardPosition(card);

                            if (card.CurrentPosition == FlipchartCard.Position.Working)
                            {
                                card.transform.SetParent(_workingZoneParent, false);
                            }
                        }
                    }
                }

                // Sends only when this player dragged something this tick, so idle clients do not
                // send every 0.3 seconds.
                if (needToUpdate)
                {
                    _lastData.ActivityStartId = ActivityTimeUtil.GetActivityStartId(_activityId);
                    CommunicationSystem.SendSessionActivity(_lastData);
                }
                
                UpdateBackgroundImage(_lastData.BackgroundSpriteIndex);
                // Applies the shared background choice to the picker without raising
                // OnSpriteChanged, so a received change is not sent back out.
                _selectBackgroundPopup.SetNewSpriteWithoutNotify(_lastData.BackgroundSpriteIndex);
                
                yield return new WaitForSecondsRealtime(RealtimeUpdateIntervalInSeconds);
            }
        }

        /// <summary>
        /// Sizes empty arrays to the card count. Positions start at 0, and each card's zone starts
        /// as its initial zone.
        /// </summary>
        private void InitializeLastDataArraysIfNeeds()
        {
            if (_lastData.CardsPositionsX.Length == 0)
            {
                _lastData.CardsPositionsX = new float[_allCards.Count];
            }

            if (_lastData.CardsPositionsY.Length == 0)
            {
                _lastData.CardsPositionsY = new float[_allCards.Count];
            }

            if (_lastData.CardZonePosition.Length == 0)
            {
                _lastData.CardZonePosition = _allCards.Select(c => (int)c.InitialPosition).ToArray();
            }
        }

        /// <summary>
        /// Publishes the final state of one released card. Taking its index out of the editing list
        /// tells other clients to stop easing it and to snap it to the shared zone.
        /// </summary>
        private void UpdateOneRealtimeCard(FlipchartCard card)
        {
            InitializeLastDataArraysIfNeeds();
            var cardIndex = _allCards.IndexOf(card);
            var newPosition = card.GetComponent<RectTransform>().anchoredPosition;
            _lastData.CardsPositionsX[cardIndex] = newPosition.x;
            _lastData.CardsPositionsY[cardIndex] = newPosition.y;
            _lastData.CardZonePosition[cardIndex] = (int)card.CurrentPosition;
            _lastData.IndexesOfEditingCards = 
                _lastData.IndexesOfEditingCards.Where(i => i != cardIndex).ToArray();
            CommunicationSystem.SendSessionActivity(_lastData);
        }

        /// <summary>
        /// Runs every frame. Cards that others are dragging ease toward the shared position at
        /// SmoothedMovingSpeed per second; for example, a 100-unit gap at 60 fps closes in about 3
        /// frames. Other working-zone cards snap straight to the shared position. The card this
        /// player is dragging is left alone.
        /// </summary>
        private void MoveCardSmoothed()
        {
            if(_lastData == null)
                return;
            
            // Bounded by the shorter of the card list and the shared array, so a record with fewer
            // entries never indexes past its end.
            for (var i = 0; i < Mathf.Min(_allCards.Count, _lastData.CardsPositionsX.Length); ++i)
            {
                var card = _allCards[i];

                if (!card.IsCurrentPlayerDragging)
                {
                    var rt = card.GetComponent<RectTransform>();
                    var targetPosition = new Vector2(_lastData.CardsPositionsX[i], _lastData.CardsPositionsY[i]);

                    if (_lastData.IndexesOfEditingCards.Contains(i))
                    {
                        var smoothedPosition = Vector2.MoveTowards(rt.anchoredPosition, targetPosition,
                            SmoothedMovingSpeed * Time.deltaTime);
                        rt.anchoredPosition = new Vector2(smoothedPosition.x, smoothedPosition.y);
                        
                        continue;
                    }
                    
                    if (!card.IsCurrentPlayerDragging && card.CurrentPosition == FlipchartCard.Position.Working)
                    {
                        rt.anchoredPosition = new Vector2(targetPosition.x, targetPosition.y);
                    }
                }
            }
        }

        private void OnButtonOpenSelectBackgroundPopupClick()
        {
            _selectBackgroundPopup.gameObject.SetActive(true);
        }
        
        /// <summary>
        /// A local pick is applied at once and sent to other players through the shared record.
        /// </summary>
        private void OnBackgroundImageChanged(int index)
        {
            UpdateBackgroundImage(index);
            
            _lastData.BackgroundSpriteIndex = index;
            CommunicationSystem.SendSessionActivity(_lastData);
        }

        /// <summary>
        /// A negative index (the picker uses -1 for none) hides the custom background. Any other
        /// value indexes into the sprites passed to Initialize.
        /// </summary>
        private void UpdateBackgroundImage(int index)
        {
            if (index < 0)
            {
                _imageCustomBackground.enabled = false;
                return;
            }
            
            _imageCustomBackground.enabled = true;
            _imageCustomBackground.sprite = _spritesBackground[index];
        }
    }
}
