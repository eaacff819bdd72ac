/*
 * Value describing a user's sanctions: which kinds apply, a reasons mask, a note id and whether to
 * notify the user. None, unlike default(SanctionsInfo), has an empty NoteId rather than null.
 */
using SelviVio.Runtime.Core.Models.Users.Enumerations;

namespace SelviVio.Runtime.Core.Models.Users.VO
{
    public struct SanctionsInfo
    {
        public static readonly SanctionsInfo None = new SanctionsInfo()
            {
                NoteId = string.Empty,
                NotifyUser = false,
                ReasonsMask = 0,
                SanctionKinds = SanctionKinds.None,
            };

        public string NoteId;
        public bool NotifyUser;
        public long ReasonsMask;
        public SanctionKinds SanctionKinds;
    }
}
