/*
 * Firestore-mapped tuning values for the lottery routine in LotteryActivity: how often and how
 * likely score additions are, their range, the pause in seconds before winners are settled, and an
 * optional winner message id.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Core.Models.Activities.Data;

namespace SelviVio.Runtime.Activities.Modules.Lottery.Model.Data
{
    [FirestoreData]
    public class LotterySettings : BaseScoreboardSettings
    {
        [FirestoreProperty] public float AddChance { get; set; } = 0.025f;
        [FirestoreProperty] public float AddInterval { get; set; } = 0.25f;
        [FirestoreProperty] public short AddMax { get; set; } = 500;
        [FirestoreProperty] public short AddMin { get; set; } = 100;
        [FirestoreProperty] public short DelayWinners { get; set; } = 10;
        [FirestoreProperty] public string WinnerMessageId { get; set; } = string.Empty;
    }
}
