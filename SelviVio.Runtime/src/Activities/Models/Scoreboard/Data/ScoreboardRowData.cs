/*
 * One scoreboard row: the owner's id, name and email, plus a score per score index, serialized for
 * Firestore.
 */
using System;
using System.Linq;
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data;

namespace SelviVio.Runtime.Activities.Models.Scoreboard.Data
{

    [FirestoreData]
    public class ScoreboardRowData : SerializedData
    {
        /// <summary>
        /// Compares rhs to lhs, so higher totals sort first; for example, totals 3 and 5 order as
        /// 5, 3. List.Sort is unstable, so equal totals may swap places.
        /// </summary>
        public static readonly Comparison<ScoreboardRowData> Comparison =
            (lhs, rhs) => rhs.TotalScore.CompareTo(lhs.TotalScore);
        #region PropertiesAndFields

        [FirestoreProperty]
        public int OwnerId { get; set; }

        [FirestoreProperty]
        public float[] Scores { get; set; }

        [FirestoreProperty]
        public string OwnerEmail { get; set; } = string.Empty;

        [FirestoreProperty]
        public string OwnerName { get; set; } = string.Empty;

        /// <summary>
        /// Summed again on every read. ActivityWithScoreboard compares it for ranking, and only
        /// positive totals are accepted.
        /// </summary>
        public float TotalScore => Scores.Sum();

        #endregion
    }
}
