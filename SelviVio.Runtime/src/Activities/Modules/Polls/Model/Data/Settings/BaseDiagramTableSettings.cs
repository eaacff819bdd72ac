/*
 * Firestore-mapped settings shared by diagram and table polls: the question time limit and whether
 * several answers can be chosen.
 */
using Firebase.Firestore;

using SelviVio.Runtime.Core.Models.Activities.Data;
using SelviVio.Runtime.Core.Models.Users.EnumAttributes;

using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Settings
{
    [FirestoreData]
    public abstract class BaseDiagramTableSettings : BasePollSettings
    {
        [FirestoreProperty]
        public int QuestionTimeLimit { get; set; }

        [FirestoreProperty]
        public bool CanSelectMany { get; set; }
    }
}
