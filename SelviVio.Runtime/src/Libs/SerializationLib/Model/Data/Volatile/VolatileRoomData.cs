/*
 * Volatile data that reports VolatileLevel.Room. The level is fixed by the class and not
 * serialized.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Enumerations;

namespace SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile
{
    [FirestoreData]
    public abstract class VolatileRoomData : VolatileSerializedData
    {
        public override VolatileLevel Level => VolatileLevel.Room;
    }
}
