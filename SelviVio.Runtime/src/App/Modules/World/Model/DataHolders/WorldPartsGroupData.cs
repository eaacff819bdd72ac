/*
 * Serializable group that pairs a ConditionsContainer with world-part ids; while its conditions
 * are respected, WorldModule counts every listed id as active.
 */
using System.Collections.Generic;
using SelviVio.Runtime.App.Modules.World.Model.EnumAttributes;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Conditions;

namespace SelviVio.Runtime.App.Modules.World.Model.DataHolders
{
    [System.Serializable]
    public class WorldPartsGroupData
    {
        [AutoSet]
        public ConditionsContainer _conditions;
        [WorldPartEnum]
        public List<int> _worldParts = new();
    }
}
