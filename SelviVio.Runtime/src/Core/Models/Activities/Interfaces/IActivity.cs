/*
 * Every activity reports its kind and its integer activity id.
 */
using SelviVio.Runtime.Core.Models.Activities.Enumerations;

namespace SelviVio.Runtime.Core.Models.Activities.Interfaces
{
    public interface IActivity
    {
        ActivityKind ActivityKind { get; }

        int GetActivityId();
    }
}
