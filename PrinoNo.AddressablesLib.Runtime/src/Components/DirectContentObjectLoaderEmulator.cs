/*
 * Emulator subclass that supplies a content object assigned directly in the inspector, so its
 * HandleLoaded runs on Awake.
 */
using UnityEngine;
using PrinoNo.AddressablesLib.Runtime.Model.Data;

namespace PrinoNo.AddressablesLib.Runtime.Components
{
    public class DirectContentObjectLoaderEmulator : BaseContentObjectLoaderEmulator
    {
        [SerializeField] private BaseContentObject _baseContentObject;
        
        protected override BaseContentObject GetContentObject()
        {
            return _baseContentObject;
        }
    }
}
