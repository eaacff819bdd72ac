/*
 * Enum container bound to the activity attribute; it adds no members of its own.
 */
using PrinoNo.EnumLib.Runtime.Model.EnumAttributes;


namespace SelviVio.Runtime.Core.Models.Activities.EnumAttributes
{
    public class ActivityEnumContainer : BaseEnumContainer<ActivityEnumAttribute>
    {
    }
}
