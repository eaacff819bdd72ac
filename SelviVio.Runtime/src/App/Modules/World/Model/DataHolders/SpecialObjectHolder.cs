/*
 * Holds a SpecialObjectData entry; WorldModule gathers these holders into its list of special
 * objects.
 */
using PrinoNo.CoreLib.Runtime.Patterns.DataHolder;
using PrinoNo.EnumLib.Runtime.Model.Interfaces;

namespace SelviVio.Runtime.App.Modules.World.Model.DataHolders
{
    public class SpecialObjectHolder : DataHolder<SpecialObjectData>, IWithEnumAttributes { }
}
