/*
 * Four activity states, from Sleeping 0 to Running 3.
 */
namespace SelviVio.Runtime.Core.Models.Activities.Enumerations
{
    public enum ActivityState
    {
        Sleeping,
        Waking,
        PreparingToRun,
        Running
    }
}
