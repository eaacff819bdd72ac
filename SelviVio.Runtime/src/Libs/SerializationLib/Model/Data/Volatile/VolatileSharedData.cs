/*
 * Volatile data that reports VolatileLevel.Shared. The level is fixed by the class and not
 * serialized.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Enumerations;

namespace SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile
{
    [FirestoreData]
    public abstract class VolatileSharedData : VolatileSerializedData
    {
        public override VolatileLevel Level => VolatileLevel.Shared;
    }
}
