/*
 * Complaints received by one target user: the running total, plus the latest note and reasons mask
 * from each complaining user id.
 */
using System.Collections.Generic;

namespace SelviVio.Runtime.Activities.Modules.Sanctions.Model.Data
{
    public class ComplaintsData
    {
        public Dictionary<int, string> NoteByUserId { get; } = new Dictionary<int, string>();

        public int NumComplaints { get; set; }

        public Dictionary<int, long> ReasonsMaskByUserId { get; } = new Dictionary<int, long>();
    }
}
