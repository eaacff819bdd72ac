/*
 * Holds a WorldPartData entry; WorldModule gathers these holders into its list of world parts.
 */
using PrinoNo.CoreLib.Runtime.Patterns.DataHolder;
using PrinoNo.EnumLib.Runtime.Model.Interfaces;

namespace SelviVio.Runtime.App.Modules.World.Model.DataHolders
{
    public class WorldPartHolder : DataHolder<WorldPartData>, IWithEnumAttributes { }
}
