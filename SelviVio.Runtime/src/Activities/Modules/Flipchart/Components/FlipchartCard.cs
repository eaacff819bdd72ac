/*
 * A draggable UI card for the flipchart activity that sits in one of three zones and reports drag
 * start, drag end and cancel through events. Dragging is refused while another player holds the
 * card or while it sits in Working. The pointer offset taken at drag start keeps the card from
 * jumping under the cursor. Setting CurrentPosition resets the result captions, shows the cancel
 * button only in Working and ends any local drag; SetResult later shows the correct or wrong
 * caption and hides cancel.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SelviVio.Runtime.Activities.Modules.Flipchart.Components
{
    public class FlipchartCard : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerClickHandler
    {
        public enum Position
        {
            Left,
            Working,
            Right
        }

        /// <summary>
        /// Events start as empty delegates so they can be invoked without subscribers; ClearEvents
        /// puts them back in that state and drops every subscriber.
        /// </summary>
        public event Action OnStartMoving = () => { };
        public event Action OnEndMoving = () => { };
        public event Action OnCancel = () => { };

        [SerializeField] private Button _buttonCancel;
        [SerializeField] private GameObject _correctAnswerCaption;
        [SerializeField] private GameObject _wrongAnswerCaption;
        [Space, SerializeField] private bool _isAnswerCorrect;

        private Position _currentPosition;

        private RectTransform _rectTransform;

        /// <summary>
        /// Offset from the pointer to the card at drag start. It is non-null only while this client
        /// drags, which is what IsCurrentPlayerDragging reports.
        /// </summary>
        private Vector2? _startDraggingOffset;

        public Position InitialPosition { get; set; }
        public bool IsAnotherPlayerDragging { get; set; }
        public bool IsCurrentPlayerDragging => _startDraggingOffset.HasValue;

        private void Start()
        {
            _rectTransform = GetComponent<RectTransform>();
            _buttonCancel.onClick.AddListener(OnButtonCancelClick);
        }

        public void Initialize(Position position) => InitialPosition = position;

        public void ClearEvents()
        {
            OnStartMoving = () => { };
            OnEndMoving = () => { };
            OnCancel = () => { };
        }
        
        public Position CurrentPosition
        {
            get => _currentPosition;
            set
            {
                _currentPosition = value;
                OnPositionUpdated();
            }
        }

        public bool IsAnswerCorrect => _isAnswerCorrect;

        private void OnPositionUpdated()
        {
            _correctAnswerCaption.gameObject.SetActive(false);
            _wrongAnswerCaption.gameObject.SetActive(false);
            _buttonCancel.gameObject.SetActive(CurrentPosition == Position.Working);

            // Clearing the offset makes OnDrag stop moving the card if the position changes in the
            // middle of a drag.
            _startDraggingOffset = null;
        }

        private void OnButtonCancelClick() => OnCancel?.Invoke();

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (IsAnotherPlayerDragging || CurrentPosition == Position.Working)
            {
                return;
            }
            
            // Example: a card at (100, 200) and a pointer at (110, 190) give an offset of (-10,
            // 10); when the pointer reaches (150, 250), OnDrag puts the card at (140, 260).
            _startDraggingOffset = (Vector2)_rectTransform.position - eventData.position;
            OnStartMoving?.Invoke();
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _startDraggingOffset = null;
            // This runs without a guard, so it also fires after a drag that OnBeginDrag declined;
            // listeners can't count on a matching OnStartMoving.
            OnEndMoving?.Invoke();
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!_startDraggingOffset.HasValue)
            {
                return;
            }
            
            _rectTransform.position = _startDraggingOffset.Value + eventData.position;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (CurrentPosition == Position.Working)
            {
                // Moving the card to the end of its parent's children draws it above overlapping
                // cards in the working zone.
                _rectTransform.SetAsLastSibling();
            }
        }

        /// <summary>
        /// Устанавливает результат карточки
        /// </summary>
        /// <param name="isCorrect">true - correct, false - wrong, null - no result shown</param>
        public void SetResult(bool? isCorrect)
        {
            _correctAnswerCaption.gameObject.SetActive(isCorrect.HasValue && isCorrect.Value);
            _wrongAnswerCaption.gameObject.SetActive(isCorrect.HasValue && isCorrect.Value == false);
            
            _buttonCancel.gameObject.SetActive(false);
        }
    }
}
