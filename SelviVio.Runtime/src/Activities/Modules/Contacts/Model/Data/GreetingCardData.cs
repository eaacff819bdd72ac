/*
 * Firestore-mapped payload type that marks a card as a greeting card.
 */
using Firebase.Firestore;

namespace SelviVio.Runtime.Activities.Modules.Contacts.Model.Data
{
    [FirestoreData]
    public class GreetingCardData : BaseCardData
    {
    }
}
