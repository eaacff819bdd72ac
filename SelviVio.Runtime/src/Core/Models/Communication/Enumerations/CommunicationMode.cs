/*
 * Byte enum with Video 0 and Voice 1.
 */
namespace SelviVio.Runtime.Core.Models.Communication.Enumerations
{
    public enum CommunicationMode : byte
    {
        Video,
        Voice,
    }
}
