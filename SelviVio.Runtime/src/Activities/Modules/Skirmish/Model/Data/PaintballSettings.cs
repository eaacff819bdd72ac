/*
 * Paintball activity settings stored through Firestore. They extend the scoreboard settings with
 * defaults of speed 20, maximum flight 2 s, fall delay 0.5 s and fall multiplier 0.5.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Core.Models.Activities.Data;

namespace SelviVio.Runtime.Activities.Modules.Skirmish.Model.Data {
    [FirestoreData]
    public class PaintballSettings : BaseScoreboardSettings {
        [FirestoreProperty] public float Speed { get; set; } = 20.0f;
        [FirestoreProperty] public float MaxFlyDuration { get; set; } = 2.0f;
        [FirestoreProperty] public float FallDelay { get; set; } = 0.5f;
        [FirestoreProperty] public float FallMultiplier { get; set; } = 0.5f;
    }
}
