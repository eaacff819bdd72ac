/*
 * Emulator subclass holding a serialized ContentReference. GetContentObject returns null, so the
 * base Awake calls no HandleLoaded.
 */
using UnityEngine;
using PrinoNo.AddressablesLib.Runtime.Model.Data;

namespace PrinoNo.AddressablesLib.Runtime.Components
{
    public class ReferenceContentObjectLoaderEmulator : BaseContentObjectLoaderEmulator
    {
        [SerializeField] private ContentReference _reference;
        
        protected override BaseContentObject GetContentObject()
        {
            return null;
        }
    }
}
