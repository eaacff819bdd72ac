// Stand-in for the Unity engine's UI event system (UnityEngine.EventSystems): the current EventSystem with its selection, event data and handler interfaces.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Camera enterEventCamera { get; set; }
        public Camera pressEventCamera { get; set; }
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        GameObject selected;
        bool selecting;

        public static EventSystem current { get { return systems.Count > 0 ? systems[0] : null; } }
        public GameObject currentSelectedGameObject { get { return selected; } }

        public void SetSelectedGameObject(GameObject value)
        {
            // A call made while a selection is running is dropped, without the error Unity logs.
            if (selecting || value == selected) return;
            selecting = true;
            var data = new BaseEventData(this);
            var previous = selected;
            // currentSelectedGameObject already returns the new object while the deselect handlers
            // run; Unity changes it only after them.
            selected = value;
            Send<IDeselectHandler>(previous, h => h.OnDeselect(data));
            Send<ISelectHandler>(value, h => h.OnSelect(data));
            selecting = false;
        }

        // No UI raycasters here: nothing is ever found under a pointer.
        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }
        public bool IsPointerOverGameObject(int pointerId) { return false; }

        static void Send<T>(GameObject target, Action<T> call)
        {
            if (target == null) return;
            foreach (var handler in target.GetComponents<T>())
                if (!(handler is Behaviour b) || b.isActiveAndEnabled) call(handler);
        }

        protected override void OnEnable() { systems.Add(this); }
        protected override void OnDisable() { systems.Remove(this); }
    }
}
