/*
 * Base for an admin panel. Its activation button is moved into the parent's button container, and
 * clicking it shows the panel and runs the parent's callback. The panel registers itself with the
 * nearest AdminParentSubview on Start.
 */
using System;
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;
using UnityEngine.UI;

namespace SelviVio.Runtime.App.Screens.Game.Admin.Subviews
{
    public abstract class BaseAdminSubview : BaseTopSubview
    {
        [SerializeField] private Button _buttonActivate;

        /// <summary>
        /// Starts as a no-op so ActivateHandler can run before InitActivateButton sets the real
        /// callback.
        /// </summary>
        private Action _onActivated = () => { };

        public void InitActivateButton(Transform containerButtons, Action onActivated)
        {
            Transform buttonTransform = _buttonActivate.transform;
            buttonTransform.SetParent(containerButtons);
            // SetParent keeps world scale by default, so local scale is reset to one inside the
            // container.
            buttonTransform.localScale = Vector3.one;
            _buttonActivate.onClick.AddListener(ActivateHandler);

            _onActivated = onActivated;
        }

        protected virtual void Start()
        {
            GetComponentInParent<AdminParentSubview>().Register(this);
        }

        protected virtual void OnDestroy()
        {
            _buttonActivate.onClick.RemoveAllListeners();
            // The button now lives under the container, not under this object, so it is destroyed
            // explicitly here.
            Destroy(_buttonActivate.gameObject);
        }

        private void ActivateHandler()
        {
            Show();
            _onActivated();
        }
    }
}
