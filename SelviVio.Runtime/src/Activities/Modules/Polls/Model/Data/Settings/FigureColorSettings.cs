/*
 * Firestore-mapped figure-colour settings that add no fields of their own.
 */
using Firebase.Firestore;

namespace SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Settings
{
    [FirestoreData]
    public class FigureColorSettings : BasePollSettings { }
}
