/*
 * Two bulk call actions: JoinAll is 0 and LeaveAll is 1.
 */
namespace SelviVio.Runtime.Activities.Modules.Communication.Models.Call.Enumerations
{
    public enum CallAdminAction
    {
        JoinAll,
        LeaveAll
    }
}
