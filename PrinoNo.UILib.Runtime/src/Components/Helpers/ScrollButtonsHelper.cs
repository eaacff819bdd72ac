/*
 * Drives two buttons that page a ScrollRect back or forward, and shows each button only while it
 * can still move the content. A step is a fraction of the viewport, expressed in normalized scroll
 * units. Button visibility is recomputed whenever the scroll position changes. One button serves
 * left or bottom and the other right or top, so they cover horizontal and vertical scrolling at
 * the same time.
 */
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace PrinoNo.UILib.Runtime.Components.Helpers
{
    public class ScrollButtonsHelper : MonoBehaviour
    {
        private const float DirectionLeftBottom = -1F;
        private const float DirectionRightTop = 1F;

        [SerializeField, Range01] private float _speed = 0.5F;
        [SerializeField] private Button _buttonLeftBottom;
        [SerializeField] private Button _buttonRightTop;
        [SerializeField] private ScrollRect _scrollRect;

        private void OnEnable()
        {
            AddHandlers();
            UpdateButtonsStates();
            // Checks again one frame later, after layout may have changed the content and viewport
            // sizes.
            CoroutinesUtil.CallNextFrame(this, UpdateButtonsStates);
        }

        private void OnDisable()
        {
            RemoveHandlers();
        }

        private void AddHandlers()
        {
            _buttonLeftBottom.onClick.AddListener(LeftBottomHandler);
            _buttonRightTop.onClick.AddListener(RightTopHandler);
            _scrollRect.onValueChanged.AddListener(ScrollHandler);
        }

        private void RemoveHandlers()
        {
            _buttonLeftBottom.onClick.RemoveListener(LeftBottomHandler);
            _buttonRightTop.onClick.RemoveListener(RightTopHandler);
            _scrollRect.onValueChanged.RemoveListener(ScrollHandler);
        }

        private void LeftBottomHandler()
        {
            MoveScroll(DirectionLeftBottom);
        }

        private void RightTopHandler()
        {
            MoveScroll(DirectionRightTop);
        }

        private void ScrollHandler(Vector2 value)
        {
            UpdateButtonsStates();
        }

        private void UpdateButtonsStates()
        {
            var normalizedStep = GetNormalizedStep();
            var position = _scrollRect.normalizedPosition;

            // A zero step means the axis is off or the content fits the viewport, which hides that
            // axis's buttons; positions within 0.00001 of 0 count as the start.
            var visibilityLeftBottomX = normalizedStep.x > 0F && _scrollRect.horizontal
                                                              && position.x > 0.00001F;
            var visibilityRightTopX = normalizedStep.x > 0F && _scrollRect.horizontal
                                                            && position.x < 1F;
            var visibilityLeftBottomY = normalizedStep.y > 0F && _scrollRect.vertical
                                                              && position.y > 0.00001F;
            var visibilityRightTopY = normalizedStep.y > 0F && _scrollRect.vertical
                                                            && position.y < 1F;
            _buttonLeftBottom.gameObject.SetActive(visibilityLeftBottomX || visibilityLeftBottomY);
            _buttonRightTop.gameObject.SetActive(visibilityRightTopX || visibilityRightTopY);
        }

        private void MoveScroll(float direction)
        {
            // Moves both axes at once; an axis with a zero step stays where it is.
            _scrollRect.normalizedPosition += direction * GetNormalizedStep();
        }

        private Vector2 GetNormalizedStep()
        {
            var step = Vector2.zero;
            var contentSize = _scrollRect.content.rect.size;
            var viewportSize = _scrollRect.viewport.rect.size;
            var size = contentSize - viewportSize;
            // With content 1000 wide, a viewport 200 wide and speed 0.5, the scrollable range is
            // 800, so one click moves 0.5 * 200 / 800 = 0.125, which is half a viewport.
            step.x = _scrollRect.horizontal && size.x > 0F ? _speed * viewportSize.x / size.x : 0F;
            step.y = _scrollRect.vertical && size.y > 0F ? _speed * viewportSize.y / size.y : 0F;
            return step;
        }
    }
}
