/*
 * Immutable summary of one call/zone mode. The constructor derives from that mode alone whether it
 * is active, its communication kind and its media mode, and the two properties combine these to
 * tell whether the user is in a call or in a zone.
 */
using SelviVio.Runtime.Core.Models.Communication.Enumerations;


namespace SelviVio.Runtime.Core.Models.Communication.VO
{
    public readonly struct CallZoneState
    {
        public readonly CallZoneMode CallZoneMode;
        public readonly bool IsActive;
        public readonly CommunicationKind Kind;
        public readonly CommunicationMode Mode;


        public CallZoneState (CallZoneMode callZoneMode)
        {
            CallZoneMode = callZoneMode;

            // None is the only inactive mode.
            IsActive = callZoneMode != CallZoneMode.None;

            // Example: VoiceZone maps to Zone kind and Voice mode. None and any unlisted value map
            // to Broadcast and Video.
            Kind = callZoneMode switch
            {
                CallZoneMode.VideoCall => CommunicationKind.Call,
                CallZoneMode.VideoZone => CommunicationKind.Zone,
                CallZoneMode.VoiceCall => CommunicationKind.Call,
                CallZoneMode.VoiceZone => CommunicationKind.Zone,
                _ => CommunicationKind.Broadcast
            };

            Mode = callZoneMode switch
            {
                CallZoneMode.VideoCall => CommunicationMode.Video,
                CallZoneMode.VideoZone => CommunicationMode.Video,
                CallZoneMode.VoiceCall => CommunicationMode.Voice,
                CallZoneMode.VoiceZone => CommunicationMode.Voice,
                _ => CommunicationMode.Video
            };
        }

        /// <summary>
        /// True for VideoCall and VoiceCall. IsInZone is true for VideoZone and VoiceZone.
        /// </summary>
        public bool IsInCall => IsActive && Kind == CommunicationKind.Call;
        public bool IsInZone => IsActive && Kind == CommunicationKind.Zone;
    }
}
