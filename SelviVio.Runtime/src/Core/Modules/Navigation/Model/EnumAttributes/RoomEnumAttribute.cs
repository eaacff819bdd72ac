/*
 * Declares an empty room enum attribute and a container type built on it.
 */
using PrinoNo.EnumLib.Runtime.Model.EnumAttributes;

namespace SelviVio.Runtime.Core.Modules.Navigation.Model.EnumAttributes
{
    public class RoomEnumAttribute : BaseEnumAttribute
    {
    }

    public class RoomEnumContainer : BaseEnumContainer<RoomEnumAttribute>
    {
    }
}
