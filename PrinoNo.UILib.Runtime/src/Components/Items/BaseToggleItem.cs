/*
 * Base for items bound to a serialized Toggle. The value listener is attached while enabled and
 * removed on disable, and each change goes to the subclass's HandleValueChanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrinoNo.UILib.Runtime.Components.Items
{
    public abstract class BaseToggleItem : MonoBehaviour
    {
        [SerializeField] protected Toggle _toggle;

        /// <summary>
        /// Overrides must call base to keep the listener in step with the enabled state.
        /// </summary>
        protected virtual void OnEnable()
        {
            _toggle.onValueChanged.AddListener(HandleValueChanged);
        }

        protected virtual void OnDisable()
        {
            _toggle.onValueChanged.RemoveListener(HandleValueChanged);
        }

        protected abstract void HandleValueChanged(bool value);
    }
}
