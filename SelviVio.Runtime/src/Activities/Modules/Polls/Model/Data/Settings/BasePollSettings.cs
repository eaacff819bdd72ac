/*
 * Firestore-mapped base for poll settings; BasePollVisualizerItem waits DelayBefore seconds after
 * the activity start before showing results.
 */
using Firebase.Firestore;

using SelviVio.Runtime.Core.Models.Activities.Data;
using SelviVio.Runtime.Core.Models.Users.EnumAttributes;

using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Settings
{
    [FirestoreData]
    public abstract class BasePollSettings : BaseSettings
    {
        [FirestoreProperty]
        public int DelayBefore { get; set; }
    }
}
