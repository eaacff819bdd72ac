/*
 * Shared constants for complaint reasons and for the sanction kinds offered for display.
 */
using SelviVio.Runtime.Core.Models.Users.Enumerations;

namespace SelviVio.Runtime.Activities.Modules.Sanctions.Constants
{
    public static class SanctionsConstants
    {
        public const int ComplaintStartReasonIndex = 1;
        /// <summary>
        /// 1 &lt;&lt; 6 is 64, the same as the number of bits in the long ReasonsMask that
        /// SanctionsActivity stores per user.
        /// </summary>
        public const int MaxNumReasons = 1 << 6;
        /// <summary>
        /// 1 &lt;&lt; 0 is 1.
        /// </summary>
        public const int MinNumReasons = 1 << 0;

        /// <summary>
        /// Four localization ids used as the default reason texts.
        /// </summary>
        public static readonly string[] DefaultReasonIds = { "act.SanctionsReason0", "act.SanctionsReason1", "act.SanctionsReason2", "act.SanctionsReason3" };

        public static readonly SanctionKinds[] VisibleSanctionKinds =
        {
            SanctionKinds.Prevention,
            SanctionKinds.BadgePhoto,
            SanctionKinds.Chat,
            SanctionKinds.VideoAndVoice,
            SanctionKinds.Interaction,
            SanctionKinds.Invisible,
            SanctionKinds.InvisibleAll,
        };
    }
}
