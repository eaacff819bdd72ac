/*
 * On Awake, calls HandleLoaded on the content object a subclass supplies, as if it had been
 * loaded. A null object is skipped.
 */
using UnityEngine;
using PrinoNo.AddressablesLib.Runtime.Model.Data;

namespace PrinoNo.AddressablesLib.Runtime.Components
{
    public abstract class BaseContentObjectLoaderEmulator : MonoBehaviour
    {
        protected abstract BaseContentObject GetContentObject();

        private void Awake()
        {
            var contentObject = GetContentObject();
            if (contentObject != null)
            {
                contentObject.HandleLoaded();
            }
        }
    }
}
