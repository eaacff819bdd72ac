/*
 * Network payload for a bullet hitting scenery. The Pose holds the hit point with its forward axis
 * along the surface normal, and the sender's name comes with it.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Common;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile;

namespace SelviVio.Runtime.Activities.Modules.Skirmish.Model.Data {
    [FirestoreData]
    public class ObstacleVolatileData : VolatileActivityData {
        [FirestoreProperty] public PoseSerializedData Pose { get; set; } = default;
        [FirestoreProperty] public string SenderName { get; set; } = null;
    }
}
