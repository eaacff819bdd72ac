/*
 * Enum container bound to ActivitiesSlotsEnumAttribute; it declares no members of its own.
 */
using PrinoNo.EnumLib.Runtime.Model.EnumAttributes;

namespace SelviVio.Runtime.Activities.Models.Slots.EnumAttributes
{
    public class ActivitiesSlotsEnumContainer : BaseEnumContainer<ActivitiesSlotsEnumAttribute>
    {
    }
}
