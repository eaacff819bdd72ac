/*
 * Activates its objects when the toggle is on and deactivates them when it is off, in edit mode as
 * well as play mode. It syncs once on enable and then on every value change.
 */
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Activators;

namespace PrinoNo.UILib.Runtime.Components.Helpers
{
    [AddComponentMenu("PrinoNo/" + nameof(ToggleHelper))]
    [RequireComponent(typeof(Toggle))]
    [ExecuteAlways]
    public class ToggleHelper : BaseGameObjectsActivator
    {
        [SerializeField, AutoSet] private Toggle _toggle;

        private Toggle Toggle
        {
            get
            {
                // Looks up the required Toggle on this object when the field was not set.
                if (_toggle is null)
                {
                    _toggle = GetComponent<Toggle>();
                }

                return _toggle;
            }
        }

        private void OnEnable()
        {
            Toggle.onValueChanged.AddListener(ActivateDeactivate);
            ActivateDeactivate(Toggle.isOn);
        }

        private void OnDisable()
        {
            Toggle.onValueChanged.RemoveListener(ActivateDeactivate);
        }
    }
}
