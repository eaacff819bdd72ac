/*
 * Communication pause modes; None is 0 and so the default.
 */
namespace SelviVio.Runtime.Core.Models.Communication.Enumerations
{
    public enum CommunicationPauseMode
    {
        None,
        CallAndZone,
        Video,
        Voice,
    }
}
