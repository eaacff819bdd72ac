/*
 * Volatile data for one activity, identified by ActivityId, that reports VolatileLevel.Activity.
 * Level has no attribute, so it is not written out.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Enumerations;

namespace SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile
{
    [FirestoreData]
    public abstract class VolatileActivityData : VolatileSerializedData
    {
        [FirestoreProperty] public int ActivityId { get; set; }

        public override VolatileLevel Level => VolatileLevel.Activity;
    }
}
