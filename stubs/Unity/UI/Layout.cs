// Stand-in for the Unity engine's UI layout helpers (UnityEngine.UI, UnityEngine): Canvas, CanvasScaler and AspectRatioFitter hold their settings; RectTransformUtility maps screen points onto rects.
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
}

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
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
            if (distance < 0f) return false;
            localPoint = rect.InverseTransformPoint(origin + direction * distance);
            return true;
        }
    }
}
