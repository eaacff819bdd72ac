/*
 * Firestore-stored options shared by channels: a user limit with its delay and message id, plus a
 * frame count for user positions.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data;


namespace SelviVio.Runtime.Core.Models.Communication.Data
{
    [FirestoreData]
    public class CommonOptionsData : SerializedData
    {
        /// <summary>
        /// Defaults to int.MaxValue, the largest limit an int can hold.
        /// </summary>
        [FirestoreProperty]
        public int UsersLimit { get; set; } = int.MaxValue;

        [FirestoreProperty]
        public float UsersLimitDelay { get; set; } = 3;

        [FirestoreProperty]
        public string UsersLimitMessageId { get; set; } = "act.cmu.UsersLimit";


        [FirestoreProperty]
        public short UsersPositionsFrames { get; set; } = 10;
    }
}
