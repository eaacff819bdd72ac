/*
 * Fills sanctions UI text from model data. The complaint count and the note go through a
 * BaseTextLocalizer by localization id. Reason and sanction-kind lists are built into a
 * caller-supplied StringBuilder and copied into a TMP_Text. Each list method clears the builder
 * first, so one builder can be reused across calls.
 */
using System.Text;
using SelviVio.Runtime.Activities.Modules.Sanctions.Constants;
using SelviVio.Runtime.Activities.Modules.Sanctions.Model.Data;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Users.Enumerations;
using SelviVio.Runtime.Core.Modules.Localization;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using TMPro;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;

namespace SelviVio.Runtime.Activities.Modules.Sanctions.Model.Utils
{
    public static class SanctionsUtil
    {
        const string Separator = "; ";

        /// <summary>
        /// forFormat needs at least two slots. Slot 0 gets the total complaint count and slot 1 the
        /// number of distinct complainers, since NoteByUserId gets one entry per sender even when
        /// the note is empty. For three complaints from two users, the values are 3 and 2.
        /// </summary>
        public static void UpdateNumComplaints(ComplaintsData complaints, BaseTextLocalizer text, object[] forFormat)
        {
            var numComplaints = complaints.NumComplaints;
            var numNotes = complaints.NoteByUserId.Count;

            if (complaints.NumComplaints > 0)
            {
                forFormat[0] = numComplaints;
                forFormat[1] = numNotes;

                text.ChangeId("act.NumComplaints", forFormat);
            }
            else
            {
                text.ResetText();
            }
        }

        /// <summary>
        /// The null-conditional compare is false for a null note as well as an empty one, so both
        /// reset the text.
        /// </summary>
        public static void UpdateNote(BaseTextLocalizer textNote, string noteId)
        {
            if (noteId?.Length > 0)
            {
                textNote.ChangeId(noteId);
            }
            else
            {
                textNote.ResetText();
            }
        }

        /// <summary>
        /// Walks ids by index and appends the localized text of each reason the mask contains,
        /// followed by Separator. Ids beyond the length of the ids array are never shown.
        /// </summary>
        public static void UpdateReasons(TMP_Text text, StringBuilder stringBuilder, long mask, string[] ids)
        {
            stringBuilder.Clear();

            for (var i = 0; i < ids.Length; i++)
            {
                if (!mask.Contains(i))
                {
                    continue;
                }

                var str = LocalizationModule.GetLocalizationFor(ids[i]);

                stringBuilder.Append(str, Separator);
            }

            text.text = stringBuilder.ToString();
        }

        public static void UpdateSanctionKinds(TMP_Text text, StringBuilder stringBuilder, SanctionKinds sanctionKinds)
        {
            stringBuilder.Clear();

            // The flag order in VisibleSanctionKinds must match
            // LocalizationId.ActVisibleSanctionKinds, because both arrays are read with the same
            // index.
            for (var i = 0; i < SanctionsConstants.VisibleSanctionKinds.Length; i++)
            {
                if (!sanctionKinds.HasFlag(SanctionsConstants.VisibleSanctionKinds[i]))
                {
                    continue;
                }

                var localizationId = LocalizationId.ActVisibleSanctionKinds[i];
                var str = LocalizationModule.GetLocalizationFor(localizationId);

                stringBuilder.Append(str, Separator);
            }

            text.text = stringBuilder.ToString();
        }
    }
}
