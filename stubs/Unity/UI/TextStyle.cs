// Stand-in for the Unity engine's text style types (UnityEngine: TextAnchor, FontStyle, GUIStyle, GUIStyleState): styles hold their values; nothing is drawn.
namespace UnityEngine
{
    public enum TextAnchor
    {
        LowerCenter = 7,
    }

    public enum FontStyle
    {
        Bold = 1,
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }
}
