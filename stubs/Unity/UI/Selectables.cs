// Stand-in for the Unity engine's UI controls (UnityEngine.UI): Selectable, Button, Toggle with ToggleGroup, Slider, Scrollbar.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        bool interactableField = true;

        /// <summary>
        /// Turning this off leaves the object selected; Unity also clears the EventSystem's
        /// selection when it is this object.
        /// </summary>
        public bool interactable { get { return interactableField; } set { interactableField = value; } }

        /// <summary>
        /// Only the flag counts here; Unity also returns false when a parent CanvasGroup forbids
        /// interaction.
        /// </summary>
        public virtual bool IsInteractable() { return interactableField; }

        public virtual void Select()
        {
            var system = EventSystem.current;
            if (system != null) system.SetSelectedGameObject(gameObject);
        }

        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button clicks here; Unity's Button and Toggle react only to the left
            // button.
            if (!IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        bool isOnField;
        ToggleGroup groupField;

        public ToggleEvent onValueChanged { get; } = new ToggleEvent();

        public bool isOn { get { return isOnField; } set { Set(value, true); } }
        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        public ToggleGroup group
        {
            get { return groupField; }
            set
            {
                if (groupField != null) groupField.Unregister(this);
                groupField = value;
                Join();
            }
        }

        void Join()
        {
            if (groupField == null || !IsActive()) return;
            groupField.Register(this);
            if (isOnField) groupField.NotifyToggleOn(this, true);
        }

        void Set(bool value, bool sendCallback)
        {
            if (isOnField == value) return;
            isOnField = value;
            if (groupField != null && groupField.isActiveAndEnabled && IsActive())
            {
                // A group that forbids switching off keeps its last toggle on.
                if (isOnField || (!groupField.AnyTogglesOn() && !groupField.allowSwitchOff))
                {
                    isOnField = true;
                    groupField.NotifyToggleOn(this, sendCallback);
                    // A toggle forced back on sends no onValueChanged here; Unity invokes it with
                    // true.
                    if (!value) return;
                }
            }
            if (sendCallback) onValueChanged.Invoke(isOnField);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        protected override void OnEnable() { Join(); }
        protected override void OnDisable() { if (groupField != null) groupField.Unregister(this); }
    }

    public class ToggleGroup : UIBehaviour
    {
        readonly List<Toggle> toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        internal void Register(Toggle toggle) { if (!toggles.Contains(toggle)) toggles.Add(toggle); }
        internal void Unregister(Toggle toggle) { toggles.Remove(toggle); }
        internal bool AnyTogglesOn() { return toggles.Exists(t => t.isOn); }

        internal void NotifyToggleOn(Toggle toggle, bool sendCallback)
        {
            // There is no check that the toggle belongs to the group; Unity throws
            // ArgumentException for one that does not.
            foreach (var other in toggles.ToArray())
            {
                if (other == toggle) continue;
                if (sendCallback) other.isOn = false;
                else other.SetIsOnWithoutNotify(false);
            }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        float minValueField;
        float maxValueField = 1f;
        float valueField;

        public SliderEvent onValueChanged { get; } = new SliderEvent();

        bool wholeNumbersField;

        public float minValue { get { return minValueField; } set { minValueField = value; Set(valueField); } }
        public float maxValue { get { return maxValueField; } set { maxValueField = value; Set(valueField); } }
        public bool wholeNumbers { get { return wholeNumbersField; } set { wholeNumbersField = value; Set(valueField); } }
        public virtual float value { get { return valueField; } set { Set(value); } }

        public virtual void SetValueWithoutNotify(float input) { Set(input, false); }

        void Set(float input, bool sendCallback = true)
        {
            var clamped = Mathf.Clamp(input, minValueField, maxValueField);
            if (wholeNumbersField) clamped = (float)System.Math.Round(clamped);
            if (valueField == clamped) return;
            valueField = clamped;
            if (sendCallback) onValueChanged.Invoke(clamped);
        }
    }

    public class Scrollbar : Selectable
    {
        float sizeField = 0.2f;

        public float size { get { return sizeField; } set { sizeField = Mathf.Clamp01(value); } }
    }
}
