/*
 * Tracks whether the pointer is pressing this object and shows or hides its objects to match.
 * Pointer down sets the state, and pointer up or exit clears it. Every change goes through
 * ChangeStateIfNeed, which ignores repeats, applies the activation and raises OnStateChanged
 * unless the caller asked for no notice.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using PrinoNo.CoreLib.Runtime.Components.Activators;

namespace PrinoNo.UILib.Runtime.Components.Helpers
{
    [AddComponentMenu("PrinoNo/" + nameof(PressingHelper))]
    public class PressingHelper : BaseGameObjectsActivator, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        public bool IsPressing { get; private set; }
        public event Action OnStateChanged = () => { };

        public void SetState(bool isPressing)
        {
            ChangeStateIfNeed(isPressing);
        }

        public void SetStateWithoutNotify(bool isPressing)
        {
            ChangeStateIfNeed(isPressing, false);
        }

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            ChangeStateIfNeed(true);
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            ChangeStateIfNeed(false);
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            // Leaving the object counts as a release, even while the button is still held.
            ChangeStateIfNeed(false);
        }

        private void Awake()
        {
            // Awake hides the objects directly because IsPressing starts false, so the OnEnable
            // call sees no change and does nothing.
            ActivateDeactivate(false);
        }

        private void OnEnable()
        {
            ChangeStateIfNeed(false);
        }

        private void OnDisable()
        {
            ChangeStateIfNeed(false);
        }

        private void ChangeStateIfNeed(bool value, bool toNotify = true)
        {
            if (IsPressing == value)
            {
                return;
            }

            IsPressing = value;
            ActivateDeactivate(IsPressing);

            if (toNotify)
            {
                OnStateChanged?.Invoke();
            }
        }
    }
}
