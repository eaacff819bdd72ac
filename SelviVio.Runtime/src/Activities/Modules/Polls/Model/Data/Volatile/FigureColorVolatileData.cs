/*
 * Firestore-mapped room message giving the chosen figure and colour as indexes.
 */
using Firebase.Firestore;

using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile;

namespace SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Volatile
{
    [FirestoreData]
    public class FigureColorVolatileData : VolatileRoomData
    {
        [FirestoreProperty]
        public int FigureIndex { get; set; }

        [FirestoreProperty]
        public int ColorIndex { get; set; }
    }
}
