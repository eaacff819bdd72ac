/*
 * Declares a location enum attribute whose persistent names are "None" and "StartSpawn", with
 * CanSlidePersistent true, and an empty container type built on that attribute.
 */
using System.Collections.Generic;
using PrinoNo.EnumLib.Runtime.Model.EnumAttributes;

namespace SelviVio.Runtime.Core.Modules.Navigation.Model.EnumAttributes
{
    public class LocationEnumAttribute : BaseEnumAttribute
    {
        public override List<string> Persistent => Names;
        public override bool CanSlidePersistent => true;

        private static readonly List<string> Names = new List<string>
        {
            "None",
            "StartSpawn"
        };
    }

    public class LocationEnumContainer : BaseEnumContainer<LocationEnumAttribute>
    {
    }
}
