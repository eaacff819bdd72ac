/*
 * Byte enum of two voice vendors, valued 0 and 1.
 */
namespace SelviVio.Runtime.Core.Models.Communication.Enumerations
{
    public enum VoiceCommunicationVendor : byte
    {
        Agora,
        PhotonVoice,
    }
}
