/*
 * Static, process-wide store of complaints, keyed by target user id, plus events that let views
 * ask for sanction actions without referencing their handlers. HandleComplaint updates the
 * per-target ComplaintsData, the global total and ComplaintsUserIds, then raises
 * OnComplaintHandled. The Dispatch methods only forward their arguments to the matching events, so
 * whatever subscribes decides what happens.
 */
using System;
using System.Collections.Generic;
using SelviVio.Runtime.Activities.Modules.Sanctions.Model.Data;
using SelviVio.Runtime.Core.Models.Users.VO;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;

namespace SelviVio.Runtime.Activities.Modules.Sanctions.Model
{
    public static class SanctionsModel
    {
        /// <summary>
        /// One ComplaintsData per target user, created on demand by GetComplaints.
        /// </summary>
        static readonly Dictionary<int, ComplaintsData> ComplaintsByUserId = new Dictionary<int, ComplaintsData>();

        /// <summary>
        /// Each event starts with an empty handler, so the Dispatch methods and HandleComplaint can
        /// invoke it without a null check.
        /// </summary>
        public static event Action<int> OnComplaintHandled = _ => { };

        public static event Action<int, SanctionsInfo> OnWantApplySanctions = (_, _) => { };

        public static event Action<int> OnWantComplaint = _ => { };

        public static event Action<int, bool> OnWantCancelSanctions = (_, _) => { };

        public static List<int> ComplaintsUserIds { get; } = new List<int>();

        public static List<int> SanctionsUserIds { get; } = new List<int>();

        public static int NumComplaints { get; private set; }

        public static void DispatchWantApplySanctions(int userId, SanctionsInfo info) => OnWantApplySanctions(userId, info);

        public static void DispatchWantComplaint(int userId) => OnWantComplaint(userId);

        public static void DispatchWantCancelSanctions(int userId, bool notifyUser) => OnWantCancelSanctions(userId, notifyUser);

        public static ComplaintsData GetComplaints(int userId) => CollectionsUtil.GetOrAddNew(userId, ComplaintsByUserId);

        public static void HandleComplaint(ComplaintVolatileData data)
        {
            var targetUserId = data.BadgeOther.UserId;
            var complainingUserId = data.SenderUserId;
            var complaints = GetComplaints(targetUserId);

            // A repeat complaint from the same sender still raises both counters, but it
            // overwrites that sender's note and mask. For example, if A complains twice and B
            // once, NumComplaints is 3 and each dictionary holds 2 entries.
            NumComplaints++;
            complaints.NumComplaints++;
            complaints.NoteByUserId[complainingUserId] = data.Note;
            complaints.ReasonsMaskByUserId[complainingUserId] = data.ReasonsMask;

            ComplaintsUserIds.EnsureAdded(targetUserId);
            OnComplaintHandled(targetUserId);
        }
    }
}
