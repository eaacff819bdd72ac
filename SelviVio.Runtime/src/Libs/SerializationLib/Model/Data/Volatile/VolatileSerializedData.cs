/*
 * Base for volatile data. Each subclass fixes a VolatileLevel through the abstract Level, which is
 * unmarked and so never serialized, while SenderUserId is serialized.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Enumerations;

namespace SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile
{
    [FirestoreData]
    public abstract class VolatileSerializedData : SerializedData
    {
        public abstract VolatileLevel Level { get; }
        [FirestoreProperty] public int SenderUserId { get; set; }
    }
}
