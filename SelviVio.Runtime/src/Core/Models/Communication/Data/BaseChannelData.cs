/*
 * Abstract per-channel communication state: name, active flag, kind, mode, priority, other users
 * and voice options.
 */
using System.Collections.Generic;
using SelviVio.Runtime.Core.Models.Communication.Enumerations;


namespace SelviVio.Runtime.Core.Models.Communication.Data
{
    public abstract class BaseChannelData
    {
        // ReSharper disable once MemberCanBePrivate.Global
        public string ChannelName { get; private set; }
        public bool IsActive { get; set; }
        public CommunicationKind Kind { get; set; }
        public CommunicationMode Mode { get; set; }
        /// <summary>
        /// Has no setter, so the list is created once and changed in place.
        /// </summary>
        public List<int> OtherUsers { get; } = new();
        public int Priority { get; set; }
        public VoiceOptionsData VoiceOptions { get; set; }  = new ();


        /// <summary>
        /// ChannelName can only be set here. Being virtual, subclasses can extend initialisation.
        /// </summary>
        public virtual void Init (string channelName) => ChannelName = channelName;
    }
}
