/*
 * Firestore-stored settings shared by scoreboard activities, with defaults that apply until other
 * values are set. The derived properties and getters turn its arrays into row and score counts and
 * per-score values, falling back to defaults when an index lies past an array's end.
 */
using System;
using Firebase.Firestore;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Activities.Enumerations;


namespace SelviVio.Runtime.Core.Models.Activities.Data
{
    [FirestoreData]
    public abstract class BaseScoreboardSettings : BaseSettings
    {
        [FirestoreProperty]
        public short MinDuration { get; set; } = 30;

        [FirestoreProperty]
        public byte NumRows { get; set; } = 5;

        [FirestoreProperty]
        public byte NumWinners { get; set; } = 1;

        /// <summary>
        /// The default holds a single score kind of value 0, so NumScores starts at 1.
        /// </summary>
        [FirestoreProperty]
        public short[] ScoreKindsValues { get; set; } = new short[1];

        [FirestoreProperty]
        public short[] TeamsPlayerRolesValues { get; set; } = Array.Empty<short>();

        [FirestoreProperty]
        public bool ToResetScoreboard { get; set; } = true;

        /// <summary>
        /// The default references the constant's array itself, so changing its elements changes the
        /// default for every instance that keeps it.
        /// </summary>
        [FirestoreProperty]
        public short[] V2S { get; set; } = ActivitiesConstants.DefaultV2S;


        /// <summary>
        /// Teams mode wins: with three team role values, three rows are saved even when NumRows is
        /// 5.
        /// </summary>
        public int NumRowsToSave => UseTeams ? TeamsPlayerRolesValues.Length : NumRows;
        public int NumScores => ScoreKindsValues.Length;
        public bool UseTeams => TeamsPlayerRolesValues.Length > 0;


        /// <summary>
        /// An index past the end yields ScoreKind.Default. A negative index still throws, because
        /// only the upper bound is checked.
        /// </summary>
        public ScoreKind GetScoreKind (int scoreIndex)
        {
            if (ScoreKindsValues.Length <= scoreIndex) return ScoreKind.Default;

            return (ScoreKind)ScoreKindsValues[scoreIndex];
        }

        /// <summary>
        /// An index past the end of V2S yields the first element of DefaultV2S.
        /// </summary>
        public short GetVisual2Score (int scoreIndex)
        {
            if (V2S.Length <= scoreIndex) return ActivitiesConstants.DefaultV2S[0];

            return V2S[scoreIndex];
        }
    }
}
