/*
 * Firestore-mapped payload type that marks a card as a business card.
 */
using Firebase.Firestore;

namespace SelviVio.Runtime.Activities.Modules.Contacts.Model.Data
{
    [FirestoreData]
    public class BusinessCardData : BaseCardData
    {
    }
}
