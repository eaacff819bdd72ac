/*
 * The server copy of an activity's scoreboard, stored through Firestore.
 */
using System.Collections.Generic;
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.Activity;

namespace SelviVio.Runtime.Activities.Models.Scoreboard.Data
{
    [FirestoreData]
    public class ScoreboardData : ServerActivityData
    {
        [FirestoreProperty]
        public long ActivityStartId { get; set; }

        [FirestoreProperty]
        public List<ScoreboardRowData> Rows { get; set; } = new();
    }
}
