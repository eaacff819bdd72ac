/*
 * A call request and its two possible responses, valued 0 to 2.
 */
namespace SelviVio.Runtime.Activities.Modules.Communication.Models.Call.Enumerations
{
    public enum CallAction
    {
        Request,
        ResponseAccept,
        ResponseReject,
    }
}
