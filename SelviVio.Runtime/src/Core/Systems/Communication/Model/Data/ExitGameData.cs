/*
 * Has no fields of its own; CommunicationSystem.SendExitGame broadcasts its shared instance as a
 * hidden public chat message.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile;

namespace SelviVio.Runtime.Core.Systems.Communication.Model.Data
{
    [FirestoreData]
    public class ExitGameData : VolatileNearbyRoomsData
    {
        public static readonly ExitGameData Instance = new ExitGameData();
    }
}
