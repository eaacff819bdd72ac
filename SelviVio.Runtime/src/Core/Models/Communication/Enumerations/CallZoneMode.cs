/*
 * Byte enum of five call or zone modes; None is 0.
 */
namespace SelviVio.Runtime.Core.Models.Communication.Enumerations
{
    public enum CallZoneMode : byte
    {
        None,
        VideoCall,
        VideoZone,
        VoiceCall,
        VoiceZone,
    }
}
