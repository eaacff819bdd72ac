/*
 * Network payload for a fired bullet, stored through Firestore attributes. It carries the
 * trajectory inputs that Bullet.CalculatePosition reads (start position, start velocity, fall
 * delay and multiplier) plus MaxFlyDuration, so every client computes the same path from elapsed
 * time.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Common;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile;

namespace SelviVio.Runtime.Activities.Modules.Skirmish.Model.Data {
    [FirestoreData]
    public class StrikeVolatileData : VolatileActivityData {
        [FirestoreProperty] public Vector3SerializedData StartPosition { get; set; } = default;
        [FirestoreProperty] public Vector3SerializedData StartPositionLocal { get; set; } = default;
        [FirestoreProperty] public Vector3SerializedData StartSpeed { get; set; } = default;
        [FirestoreProperty] public float MaxFlyDuration { get; set; } = default;
        [FirestoreProperty] public float FallDelay { get; set; } = default;
        [FirestoreProperty] public float FallMultiplier { get; set; } = default;
    }
}
