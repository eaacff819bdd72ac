/*
 * Lays the active children of a container along a circular arc and slides them along it as the
 * ScrollRect scrolls. The arc length of the fill angle becomes the viewport size and the items'
 * linear extent becomes the content size. The normalized scroll position therefore maps to a
 * distance along the arc, which each item turns into an angle and a point on the circle. OnEnable
 * collects items and sizes before positioning them, and the scroll listener repositions them on
 * every value change. ExecuteAlways makes this run in edit mode too.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace PrinoNo.UILib.Runtime.Components.Items
{
    [ExecuteAlways]
    [AddComponentMenu("PrinoNo/ArcScroll")]
    public class ArcScroll : BaseScroll
    {
        [SerializeField] [Range(0f, 360f)] private float _angleStart = 180f;
        [SerializeField] [Range(0f, 360f)] private float _angleFill = 90f;
        [SerializeField] private float _radius = 100f;
        [SerializeField] private float _padding = 10f;
        [SerializeField] private float _itemSize = 50f;
        /// <summary>
        /// Where items outside the visible arc are parked.
        /// </summary>
        [SerializeField] private Vector2 _hidePosition = Vector2.down * 1000f;
        [SerializeField] private Transform _transformContainer;
        [SerializeField] private Vector2 _scrollPositionOnEnable;
        [SerializeField] private Vector2 _centerOffset;

        private readonly List<RectTransform> _transformsItems = new List<RectTransform>();
        private int _itemsCount;
        private RectTransform.Axis _axisScroll;
        private float _viewportSize = 0f;
        private float _contentSize;

        /// <summary>
        /// Recollects items and resizes viewport and content, but item positions only change on the
        /// next scroll value change or enable.
        /// </summary>
        public void HandleChildrenAsItems()
        {
            UpdateTransformsItems();
            UpdateContentAndViewportSize();
        }

        private void OnEnable()
        {
            HandleChildrenAsItems();
            UpdateItemsPositions();
            // The listener is added before the saved position is applied, so any value change
            // caused by applying it reaches ScrollValueHandler.
            _scrollRect.onValueChanged.AddListener(ScrollValueHandler);
            _scrollRect.normalizedPosition = _scrollPositionOnEnable;
        }

        private void OnDisable()
        {
            _scrollRect.onValueChanged.RemoveListener(ScrollValueHandler);
        }

        private void ScrollValueHandler(Vector2 value)
        {
            UpdateItemsPositions();
        }

        private void UpdateTransformsItems()
        {
            _transformsItems.Clear();
            var count = _transformContainer != null ? _transformContainer.childCount : 0;
            for (var i = 0; i < count; i++)
            {
                var transformItem = _transformContainer.GetChild(i) as RectTransform;
                // Only self-active children count, so hidden children take no slot on the arc.
                if (transformItem != null && transformItem.gameObject.activeSelf)
                {
                    _transformsItems.Add(transformItem);
                }
            }
        }

        private void UpdateContentAndViewportSize()
        {
            _itemsCount = _transformsItems.Count;
            _axisScroll = _scrollRect.horizontal ? RectTransform.Axis.Horizontal : RectTransform.Axis.Vertical;
            // Arc length of the fill: radius 100 and fill 90 give 2π·100·90/360 ≈ 157.08.
            _viewportSize = _radius * 2f * Mathf.PI * _angleFill / 360f;
            // Example: 5 items of size 50 with padding 10 and spacing 10 give 20 + 40 + 250 = 310.
            _contentSize = _padding * 2f + (_itemsCount - 1) * _spacing + _itemsCount * _itemSize;
            _scrollRect.viewport.SetSizeWithCurrentAnchors(_axisScroll, _viewportSize);
            _scrollRect.content.SetSizeWithCurrentAnchors(_axisScroll, _contentSize);
        }

        private void UpdateItemsPositions()
        {
            var normalizedPosition = _scrollRect.normalizedPosition;
            var normalized = _axisScroll == RectTransform.Axis.Horizontal ? normalizedPosition.x : normalizedPosition.y;
            // How far the content has moved along the arc. With the sizes above, a normalized
            // value of 1 shifts items back by 310 - 157.08 ≈ 152.9.
            var contentOffset = (_contentSize - _viewportSize) * normalized;
            for (var i = 0; i < _itemsCount; i++)
            {
                var positionItem = _padding + _itemSize / 2f + i * (_itemSize + _spacing) - contentOffset;
                // One item size of margin at each end lets items slide past the arc ends instead
                // of vanishing exactly at them.
                var needToHide = positionItem < -_itemSize || positionItem > _viewportSize + _itemSize;
                if (needToHide)
                {
                    _transformsItems[i].localPosition = _hidePosition;
                    continue;
                }

                // An item center at 0 maps to _angleStart, and one at the viewport size maps to
                // _angleStart + _angleFill.
                var angle = _angleStart + _angleFill * positionItem / _viewportSize;
                var radians = angle * Mathf.Deg2Rad;
                var x = _radius * Mathf.Sin(radians);
                // Sin for x and cos for y put angle 0 at the top, with angles growing clockwise,
                // so the default start of 180 is the bottom.
                var y = _radius * Mathf.Cos(radians);
                _transformsItems[i].localPosition = new Vector2(x, y) + _centerOffset;
                // Rotating by minus the angle about z keeps each item's up direction pointing away
                // from the arc's center.
                _transformsItems[i].localEulerAngles = -Vector3.forward * angle;
            }
        }
    }
}
