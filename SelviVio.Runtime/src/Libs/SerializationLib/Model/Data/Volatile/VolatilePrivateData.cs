/*
 * Volatile data that reports VolatileLevel.NoVolatileDistribution, the same level as
 * VolatileVisibleChatData. The level is fixed per class and not serialized.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Enumerations;

namespace SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile
{
    [FirestoreData]
    public abstract class VolatilePrivateData : VolatileSerializedData
    {
        public override VolatileLevel Level => VolatileLevel.NoVolatileDistribution;
    }
}
