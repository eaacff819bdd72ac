// Stand-in for the Unity engine's RectTransform (UnityEngine): a Transform with anchors, pivot and size; rect computed from them and the parent's rect.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        Vector2 anchorMinField = new Vector2(0.5f, 0.5f);
        Vector2 anchorMaxField = new Vector2(0.5f, 0.5f);
        Vector2 pivotField = new Vector2(0.5f, 0.5f);
        Vector2 anchoredPositionField = Vector2.zero;

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 anchorMin { get { return anchorMinField; } set { anchorMinField = value; } }
        public Vector2 anchorMax { get { return anchorMaxField; } set { anchorMaxField = value; } }
        public Vector2 pivot { get { return pivotField; } set { pivotField = value; } }
        public Vector2 anchoredPosition { get { return anchoredPositionField; } set { anchoredPositionField = value; } }
        internal float z;

        Vector2 ParentSize()
        {
            var pr = parentField as RectTransform;
            if (pr == null) return Vector2.zero;
            var r = pr.rect;
            return new Vector2(r.width, r.height);
        }
        Vector2 AnchorReference()
        {
            var pr = parentField as RectTransform;
            if (pr == null) return Vector2.zero;
            var r = pr.rect;
            float ax = anchorMinField.x + (anchorMaxField.x - anchorMinField.x) * pivotField.x;
            float ay = anchorMinField.y + (anchorMaxField.y - anchorMinField.y) * pivotField.y;
            return new Vector2(r.x + r.width * ax, r.y + r.height * ay);
        }
        internal override Vector3 GetLocalPosition()
        {
            var a = AnchorReference();
            return new Vector3(a.x + anchoredPositionField.x, a.y + anchoredPositionField.y, z);
        }
        internal override void SetLocalPosition(Vector3 v)
        {
            var a = AnchorReference();
            anchoredPositionField = new Vector2(v.x - a.x, v.y - a.y);
            z = v.z;
        }

        public Rect rect
        {
            get
            {
                var ps = ParentSize();
                float w = ps.x * (anchorMaxField.x - anchorMinField.x) + sizeDelta.x;
                float h = ps.y * (anchorMaxField.y - anchorMinField.y) + sizeDelta.y;
                return new Rect(-pivotField.x * w, -pivotField.y * h, w, h);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var ps = ParentSize();
            if (axis == Axis.Horizontal) sizeDelta = new Vector2(size - ps.x * (anchorMaxField.x - anchorMinField.x), sizeDelta.y);
            else sizeDelta = new Vector2(sizeDelta.x, size - ps.y * (anchorMaxField.y - anchorMinField.y));
        }

        /// <summary>
        /// This is private here, while Unity's RectTransform offers GetLocalCorners publicly.
        /// </summary>
        void GetLocalCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin, 0);
            corners[1] = new Vector3(r.xMin, r.yMax, 0);
            corners[2] = new Vector3(r.xMax, r.yMax, 0);
            corners[3] = new Vector3(r.xMax, r.yMin, 0);
        }
        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
        }
    }
}
