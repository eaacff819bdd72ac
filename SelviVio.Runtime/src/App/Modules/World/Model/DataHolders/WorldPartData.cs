/*
 * Serializable entry that ties a GameObject to a world-part id and a mode defaulting to
 * LoadRelease; WorldModule shows the object only while some respected group lists that id.
 */
using SelviVio.Runtime.App.Modules.World.Model.Enumerations;
using SelviVio.Runtime.App.Modules.World.Model.EnumAttributes;
using UnityEngine;
using PrinoNo.CoreLib.Runtime.Attributes;

namespace SelviVio.Runtime.App.Modules.World.Model.DataHolders
{
    [System.Serializable]
    public class WorldPartData
    {
        [AutoSet]
        public GameObject _gameObject;
        [WorldPartEnum]
        public int _worldPartId;
        public WorldPartMode _mode = WorldPartMode.LoadRelease;
    }
}
