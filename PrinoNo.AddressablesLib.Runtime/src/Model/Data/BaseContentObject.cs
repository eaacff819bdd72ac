using UnityEngine;

namespace PrinoNo.AddressablesLib.Runtime.Model.Data
{
    /// <summary>
    /// Base class for content assets that must be told when they have been loaded.
    /// </summary>
    public abstract class BaseContentObject : ScriptableObject
    {
        public abstract void HandleLoaded();
    }
}
