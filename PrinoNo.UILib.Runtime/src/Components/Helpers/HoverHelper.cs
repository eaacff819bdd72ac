/*
 * Activates its objects while the pointer is over them and deactivates them a set delay after the
 * pointer leaves. A static event links all instances: when an instance with the exclusive option
 * is entered, it announces itself, and every other subscribed instance deactivates at once.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using PrinoNo.CoreLib.Runtime.Components.Activators;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace PrinoNo.UILib.Runtime.Components.Helpers
{
    [AddComponentMenu("PrinoNo/" + nameof(HoverHelper))]
    public class HoverHelper : BaseGameObjectsActivator, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private bool _deactivateWhenOtherActivate = true;
        [SerializeField] private float _delayBeforeDeactivate = 2F;

        public event Action OnHover = () => { };

        protected static event Action<HoverHelper> OnActivated = _ => { };

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            if (_deactivateWhenOtherActivate)
            {
                ActionsUtil.SafeInvoke(OnActivated, this);
            }

            // Stopping coroutines cancels a delayed deactivate left over from an earlier exit, so
            // re-entering within the delay keeps the objects active.
            StopAllCoroutines();
            ActivateDeactivate(true);
            ActionsUtil.SafeInvoke(OnHover);
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            CoroutinesUtil.CallAfter(_delayBeforeDeactivate, this, Deactivate);
        }

        private void OnEnable()
        {
            AddHandlers();
            // Both enabling and disabling reset the objects to the deactivated state.
            Deactivate();
        }

        private void OnDisable()
        {
            RemoveHandlers();
            Deactivate();
        }

        private void AddHandlers()
        {
            if (_deactivateWhenOtherActivate)
            {
                OnActivated += ActivatedHandler;
            }
        }

        private void RemoveHandlers()
        {
            if (_deactivateWhenOtherActivate)
            {
                OnActivated -= ActivatedHandler;
            }
        }

        private void ActivatedHandler(HoverHelper hoverHelper)
        {
            // The entering instance also receives its own broadcast, so it skips itself here.
            if (hoverHelper != this)
            {
                Deactivate();
            }
        }
    }
}
