/*
 * Enum attribute whose enum count ActivitiesModel uses as the activity id range.
 */
using PrinoNo.EnumLib.Runtime.Model.EnumAttributes;


namespace SelviVio.Runtime.Core.Models.Activities.EnumAttributes
{
    public class ActivityEnumAttribute : BaseEnumAttribute
    {
    }
}
