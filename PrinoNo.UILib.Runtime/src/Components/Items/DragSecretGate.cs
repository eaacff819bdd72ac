/*
 * Raises the gate's event when a press and a release on this object are far enough apart on screen
 * in the required direction. Each axis is measured as a fraction of the screen's size on that
 * axis.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace PrinoNo.UILib.Runtime.Components.Items
{
    [AddComponentMenu("PrinoNo/DragSecretGate")]
    public class DragSecretGate : BaseSecretGate, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private Vector2 _normalizedTargetDistance = Vector2.one * 0.3f;

        private Vector2 _startDragPosition;

        /// <summary>
        /// Unity sends pointer-up only to an object that handled the pointer-down, so both handlers
        /// are needed even though only the start position is stored here.
        /// </summary>
        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            _startDragPosition = eventData.position;
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            var distance = eventData.position - _startDragPosition;
            // Example: on a 1920x1080 screen, a drag of (700, 400) pixels gives about (0.36,
            // 0.37), which passes the default (0.3, 0.3).
            var normalizedDistance = new Vector2(distance.x / Screen.width, distance.y / Screen.height);
            if (IsTargetPassedFor(_normalizedTargetDistance.x, normalizedDistance.x) &&
                IsTargetPassedFor(_normalizedTargetDistance.y, normalizedDistance.y))
            {
                DispatchSuccessfullyPassed();
            }
        }

        /// <summary>
        /// Mathf.Sign returns 1 for 0, so a zero target accepts any non-negative distance on that
        /// axis. A negative target needs a drag in the negative direction at least as long.
        /// </summary>
        private static bool IsTargetPassedFor(float target, float distance)
        {
            return Mathf.Sign(target).Equals(Mathf.Sign(distance)) &&
                   Mathf.Abs(distance) >= Mathf.Abs(target);
        }
    }
}
