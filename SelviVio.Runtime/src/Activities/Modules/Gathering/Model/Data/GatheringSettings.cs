/*
 * Firestore-mapped settings for the gathering activity that add a spawn multiplier, defaulting to
 * 1, to the shared scoreboard settings.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Core.Models.Activities.Data;

namespace SelviVio.Runtime.Activities.Modules.Gathering.Model.Data
{
    [FirestoreData]
    public class GatheringSettings : BaseScoreboardSettings
    {
        [FirestoreProperty] public float SpawnMultiplier { get; set; } = 1f;
    }
}
