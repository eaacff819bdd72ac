/*
 * Byte enum: Broadcast 0, Call 1, Zone 2.
 */
namespace SelviVio.Runtime.Core.Models.Communication.Enumerations
{
    public enum CommunicationKind : byte
    {
        Broadcast,
        Call,
        Zone,
    }
}
