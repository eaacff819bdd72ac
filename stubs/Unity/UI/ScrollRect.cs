// Stand-in for the Unity engine's ScrollRect (UnityEngine.UI): content moved inside a viewport, normalized position computed from their rects, movement clamped.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        Vector2 prevContentMin, prevContentSize, prevViewSize;

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public ScrollRectEvent onValueChanged { get; } = new ScrollRectEvent();

        RectTransform ViewRect { get { return viewport != null ? viewport : GetComponent<RectTransform>(); } }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(GetNormalized(0), GetNormalized(1)); }
            set
            {
                SetNormalized(value.x, 0);
                SetNormalized(value.y, 1);
                // onValueChanged is invoked at once if the bounds moved; Unity raises it later,
                // from its own LateUpdate in the frame.
                LateUpdate();
            }
        }

        // Content bounds in the view's space: x, y = min; returns size.
        Vector2 ContentBounds(out Vector2 min)
        {
            var view = ViewRect;
            var r = content.rect;
            min = new Vector2(float.MaxValue, float.MaxValue);
            var max = new Vector2(float.MinValue, float.MinValue);
            foreach (var corner in new[] { new Vector2(r.xMin, r.yMin), new Vector2(r.xMin, r.yMax), new Vector2(r.xMax, r.yMax), new Vector2(r.xMax, r.yMin) })
            {
                Vector2 p = view.InverseTransformPoint(content.TransformPoint(corner));
                min = Vector2.Min(min, p);
                max = Vector2.Max(max, p);
            }
            return max - min;
        }

        float GetNormalized(int axis)
        {
            var view = ViewRect.rect;
            var size = ContentBounds(out var min);
            var hidden = size[axis] - view.size[axis];
            if (hidden <= 0f || Mathf.Approximately(hidden, 0f)) return view.min[axis] > min[axis] ? 1f : 0f;
            return (view.min[axis] - min[axis]) / hidden;
        }

        void SetNormalized(float value, int axis)
        {
            var view = ViewRect;
            var size = ContentBounds(out var min);
            var hidden = Mathf.Max(0f, size[axis] - view.rect.size[axis]);
            // The value is clamped to 0..1 and the hidden length to at least 0, unlike Unity,
            // which uses both as they are.
            var targetMin = view.rect.min[axis] - Mathf.Clamp01(value) * hidden;
            var delta = Vector3.zero;
            delta[axis] = targetMin - min[axis];
            if (Mathf.Abs(delta[axis]) <= 0.01f) return;
            content.position = view.TransformPoint(view.InverseTransformPoint(content.position) + delta);
        }

        protected virtual void LateUpdate()
        {
            if (content == null) return;
            var viewSize = ViewRect.rect.size;
            var size = ContentBounds(out var min);
            if (min == prevContentMin && size == prevContentSize && viewSize == prevViewSize) return;
            prevContentMin = min;
            prevContentSize = size;
            prevViewSize = viewSize;
            onValueChanged.Invoke(normalizedPosition);
        }
    }
}
