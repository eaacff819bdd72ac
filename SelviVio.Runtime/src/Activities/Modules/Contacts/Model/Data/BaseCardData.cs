/*
 * Firestore-mapped base for card payloads: the chosen prefab index and the entered texts, which
 * default to an empty array, not null.
 */
using System;
using Firebase.Firestore;
using SelviVio.Runtime.Core.Models.Users.Data;

namespace SelviVio.Runtime.Activities.Modules.Contacts.Model.Data
{
    [FirestoreData]
    public abstract class BaseCardData : WithBadgePrivateData
    {
        [FirestoreProperty] public int CardIndex { get; set; }
        [FirestoreProperty] public string[] StringArray { get; set; } = Array.Empty<string>();
    }
}
