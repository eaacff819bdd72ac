// Stand-in for the Unity engine's UI layout helpers (UnityEngine.UI, UnityEngine): Canvas, CanvasGroup, CanvasScaler, AspectRatioFitter and
// GridLayoutGroup hold their settings (no layout pass runs, so a rebuild changes nothing); RectTransformUtility maps screen points onto rects.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
        public float matchWidthOrHeight { get; set; }
    }

    public class AspectRatioFitter : UIBehaviour
    {
        public float aspectRatio { get; set; } = 1f;
    }

    public class GridLayoutGroup : UIBehaviour
    {
        int constraintCountField = 2;

        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public int constraintCount { get { return constraintCountField; } set { constraintCountField = Mathf.Max(1, value); } }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public bool overrideSorting { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        float alphaField = 1f;

        public float alpha { get { return alphaField; } set { alphaField = Mathf.Clamp01(value); } }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 origin, direction;
            if (cam == null)
            {
                origin = new Vector3(screenPoint.x, screenPoint.y, -100f);
                direction = Vector3.forward;
            }
            else
            {
                origin = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
                direction = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 1f)) - origin;
            }
            var normal = rect.rotation * Vector3.back;
            var denominator = Vector3.Dot(direction, normal);
            if (Mathf.Abs(denominator) < 1e-6f) return false;
            var distance = Vector3.Dot(rect.position - origin, normal) / denominator;
            // A hit at distance exactly 0 counts here, while Unity needs a distance above 0.
            if (distance < 0f) return false;
            localPoint = rect.InverseTransformPoint(origin + direction * distance);
            return true;
        }
    }
}
