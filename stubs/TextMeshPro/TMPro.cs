// Stand-in for TextMesh Pro (TMPro): texts that hold their text, size and colours (the text info lists the <link> tags found in the text;
// nothing is laid out, so no point hits a link); input field and dropdown with their events.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public struct VertexGradient
    {
        public Color topLeft;
        public Color topRight;
        public Color bottomLeft;
        public Color bottomRight;
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        string textField = string.Empty;
        float fontSizeField = 36f;
        bool enableVertexGradientField;
        VertexGradient colorGradientField = new VertexGradient { topLeft = Color.white, topRight = Color.white, bottomLeft = Color.white, bottomRight = Color.white };

        public virtual string text
        {
            get { return textField; }
            set
            {
                if (textField == value) return;
                textField = value;
                SetVerticesDirty();
            }
        }

        public float fontSize { get { return fontSizeField; } set { fontSizeField = value; SetVerticesDirty(); } }

        static readonly Regex LinkTag = new Regex("<link=\"?([^\">]*)\"?>");

        /// <summary>
        /// Each read builds a new info object by scanning the current text for &lt;link&gt; tags,
        /// so links are listed without any layout. In TextMesh Pro, textInfo is one cached object
        /// that is filled when the mesh is generated.
        /// </summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                var info = new TMP_TextInfo();
                foreach (Match m in LinkTag.Matches(text ?? string.Empty))
                    info.linkInfoList.Add(new TMP_LinkInfo(m.Groups[1].Value));
                return info;
            }
        }
        public bool enableVertexGradient { get { return enableVertexGradientField; } set { enableVertexGradientField = value; SetVerticesDirty(); } }
        public VertexGradient colorGradient { get { return colorGradientField; } set { colorGradientField = value; SetVerticesDirty(); } }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public struct TMP_LinkInfo
    {
        readonly string id;

        internal TMP_LinkInfo(string id) { this.id = id; }

        public string GetLinkID() { return id; }
    }

    public class TMP_TextInfo
    {
        internal readonly List<TMP_LinkInfo> linkInfoList = new List<TMP_LinkInfo>();

        /// <summary>
        /// Each read copies the list into a new array whose length equals the number of links
        /// found. In TextMesh Pro, linkInfo is a field that is read together with linkCount.
        /// </summary>
        public TMP_LinkInfo[] linkInfo { get { return linkInfoList.ToArray(); } }
    }

    public static class TMP_TextUtilities
    {
        // Nothing is laid out, so no character sits under any point: -1, as for a point off every link.
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera) { return -1; }
    }

    public class TMP_InputField : Selectable, ISubmitHandler
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }
        public class SelectionEvent : UnityEvent<string> { }

        string textField = string.Empty;
        bool focused;

        public OnChangeEvent onValueChanged { get; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; } = new SubmitEvent();
        public SelectionEvent onSelect { get; } = new SelectionEvent();

        public enum ContentType { Standard = 0, IntegerNumber = 2, DecimalNumber = 3, Password = 7 }

        int characterLimitField;

        public int caretPosition { get; set; }
        public int stringPosition { get { return caretPosition; } set { caretPosition = value; } }
        public bool readOnly { get; set; }
        public bool shouldHideMobileInput { get; set; }
        public ContentType contentType { get; set; }
        // 0 means no limit; a longer text is cut to the limit when set.
        public int characterLimit { get { return characterLimitField; } set { characterLimitField = System.Math.Max(0, value); } }

        /// <summary>
        /// The shift argument is ignored: the caret moves to the end and nothing is selected.
        /// TextMesh Pro extends the selection when shift is true.
        /// </summary>
        public void MoveTextEnd(bool shift) { caretPosition = textField.Length; }

        public string text
        {
            get { return textField; }
            set
            {
                var v = value ?? string.Empty;
                if (characterLimitField > 0 && v.Length > characterLimitField) v = v.Substring(0, characterLimitField);
                if (textField == v) return;
                textField = v;
                onValueChanged.Invoke(textField);
            }
        }

        public void SetTextWithoutNotify(string value) { textField = value ?? string.Empty; }

        /// <summary>
        /// Selecting only marks the field as focused and raises onSelect. TextMesh Pro also
        /// activates the field for typing.
        /// </summary>
        public override void OnSelect(BaseEventData eventData)
        {
            focused = true;
            onSelect.Invoke(textField);
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            if (!focused) return;
            focused = false;
            onEndEdit.Invoke(textField);
        }

        // Submitting (the Enter key) ends the edit.
        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            focused = false;
            onSubmit.Invoke(textField);
            onEndEdit.Invoke(textField);
        }
    }

    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }

            public string text { get; set; }
            public Sprite image { get; set; }
        }

        public class DropdownEvent : UnityEvent<int> { }

        int valueField;

        public List<OptionData> options { get; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; } = new DropdownEvent();
        public TMP_Text captionText { get; set; }

        public int value
        {
            get { return valueField; }
            set
            {
                if (value == valueField || options.Count == 0) return;
                valueField = Mathf.Clamp(value, 0, options.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(valueField);
            }
        }

        public void SetValueWithoutNotify(int input)
        {
            if (options.Count == 0) return;
            valueField = Mathf.Clamp(input, 0, options.Count - 1);
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            if (captionText == null) return;
            captionText.text = valueField >= 0 && valueField < options.Count ? options[valueField].text ?? string.Empty : string.Empty;
        }

        public void AddOptions(List<string> texts)
        {
            foreach (var t in texts) options.Add(new OptionData(t));
            RefreshShownValue();
        }

        public void AddOptions(List<OptionData> newOptions)
        {
            options.AddRange(newOptions);
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            options.Clear();
            valueField = 0;
            RefreshShownValue();
        }
    }
}
