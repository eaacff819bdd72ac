/*
 * Firestore-mapped pointer message from the presenter. It says whether the pointer is shown and
 * gives its position inside the slide area as fractions from 0 to 1.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Volatile;

namespace SelviVio.Runtime.Activities.Modules.Presentations.Model.Data {
    [FirestoreData]
    public class PresentationVolatileData : VolatileActivityData {
        [FirestoreProperty]
        public bool ToShowPointer { get; set; }
        [FirestoreProperty]
        public float PointerNormalizedX { get; set; }
        [FirestoreProperty]
        public float PointerNormalizedY { get; set; }
    }
}
