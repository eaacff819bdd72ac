/*
 * Turns drag events on this object into positions inside a chosen RectTransform. It raises OnDrag
 * with the event data, the local point and the same point normalized to the rect.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using PrinoNo.CoreLib.Runtime.Attributes;

namespace PrinoNo.UILib.Runtime.Components.Helpers
{
    [AddComponentMenu("PrinoNo/" + nameof(DragHelper))]
    public class DragHelper : MonoBehaviour, IDragHandler
    {
        [SerializeField] private RectTransform _rectTransform;

        public event Action<PointerEventData, Vector2, Vector2> OnDrag = (eventData, local, normalized) => { };

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            var position = eventData.position;
            var camera = eventData.pressEventCamera;

            // A drag whose screen point can't be mapped onto the rect's plane raises no event.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_rectTransform, position,
                    camera, out var local))
            {
                var rect = _rectTransform.rect;
                // PointToNormalized clamps to 0..1, so converting back pins the local point inside
                // the rect: a drag left of a rect starting at x 0 reports x 0.
                var normalized = Rect.PointToNormalized(rect, local);
                local = Rect.NormalizedToPoint(rect, normalized);

                OnDrag(eventData, local, normalized);
            }
        }

        public Vector2 GetLocal(Vector2 normalized)
        {
            return Rect.NormalizedToPoint(_rectTransform.rect, normalized);
        }
    }
}
