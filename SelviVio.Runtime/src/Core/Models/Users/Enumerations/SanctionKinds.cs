/*
 * Byte-backed flags using all eight bits, so sanctions combine with | and None (0) means no bits
 * set.
 */
using System;

namespace SelviVio.Runtime.Core.Models.Users.Enumerations {

    [Flags]
    public enum SanctionKinds : byte {
        None = 0,
        WasUnderSanctions = 1 << 0,
        Prevention = 1 << 1,
        BadgePhoto = 1 << 2,
        Chat = 1 << 3,
        VideoAndVoice = 1 << 4,
        Interaction = 1 << 5,
        Invisible = 1 << 6,
        /// <summary>
        /// InvisibleAll holds the top bit (128); 1 &lt;&lt; 8 would not fit in a byte.
        /// </summary>
        InvisibleAll = 1 << 7,
    }
}
