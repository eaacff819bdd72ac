/*
 * Network payload for a bullet hitting another player, stored through Firestore attributes. It
 * carries the hit offset from that player's position, the target's id, and both user names for
 * display.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Common;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile;

namespace SelviVio.Runtime.Activities.Modules.Skirmish.Model.Data {
    [FirestoreData]
    public class HitPlayerVolatileData : VolatileActivityData {
        [FirestoreProperty] public Vector3SerializedData PositionRelativeToPlayer { get; set; } = default;
        [FirestoreProperty] public int OtherId { get; set; }
        [FirestoreProperty] public string SenderName { get; set; } = null;
        [FirestoreProperty] public string OtherName { get; set; } = null;
    }
}
