/*
 * Serializable entry that pairs a GameObject with a server id, a local id and an activation mode;
 * WorldModule reads the mode to decide which id lists switch the object on.
 */
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Attributes;
using SelviVio.Runtime.App.Modules.World.Model.EnumAttributes;

namespace SelviVio.Runtime.App.Modules.World.Model.DataHolders
{
    [System.Serializable]
    public class SpecialObjectData
    {
        public enum ActivationMode
        {
            Server,
            Local,
            Any,
            Both
        }
        [SpecialObjectServerEnum]
        public int _specialObjectServerId;
        [SpecialObjectLocalEnum]
        public int _specialObjectLocalId;
        public ActivationMode _activationMode;
        [AutoSet]
        public GameObject _gameObject;
    }
}
