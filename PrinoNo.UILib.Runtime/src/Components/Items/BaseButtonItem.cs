/*
 * Base for items that react to a serialized Button. The click listener is attached while enabled
 * and removed on disable, and subclasses implement HandleClick.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrinoNo.UILib.Runtime.Components.Items
{
    public abstract class BaseButtonItem : MonoBehaviour
    {
        [SerializeField] private Button _button;

        /// <summary>
        /// Overrides must call base, or the listener is never attached or removed.
        /// </summary>
        protected virtual void OnEnable()
        {
            _button.onClick.AddListener(HandleClick);
        }

        protected virtual void OnDisable()
        {
            _button.onClick.RemoveListener(HandleClick);
        }

        protected abstract void HandleClick();
    }
}
