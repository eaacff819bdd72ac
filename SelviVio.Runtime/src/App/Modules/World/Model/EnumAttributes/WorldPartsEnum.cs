/*
 * Declares enum attributes and containers for special-object and world-part ids; only the local
 * special-object attribute supplies its own name list, and the other two attributes add nothing to
 * their base.
 */
using System.Collections.Generic;
using PrinoNo.EnumLib.Runtime.Model.EnumAttributes;

namespace SelviVio.Runtime.App.Modules.World.Model.EnumAttributes
{
    public class SpecialObjectLocalEnumAttribute : BaseEnumAttribute
    {
        /// <summary>
        /// Persistent returns this same static instance, so any change to it is seen by every use
        /// of the attribute.
        /// </summary>
        private static readonly List<string> Names = new()
        {
            "None",
            "Vegetation0",
            "Vegetation1",
            "Vegetation2",
            "Vegetation3"
        };
        public override List<string> Persistent => Names;
        public override bool CanSlidePersistent => true;
    }
    public class SpecialObjectLocalEnumContainer : BaseEnumContainer<SpecialObjectLocalEnumAttribute> { }
    public class SpecialObjectServerEnumAttribute : BaseEnumAttribute { }
    public class SpecialObjectServerEnumContainer : BaseEnumContainer<SpecialObjectServerEnumAttribute> { }
    public class WorldPartEnumAttribute : BaseEnumAttribute { }
    public class WorldPartEnumContainer : BaseEnumContainer<WorldPartEnumAttribute> { }
}
