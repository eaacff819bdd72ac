/*
 * Firestore-mapped settings for UrlActivity: the link, an optional popup text id, the browser
 * choice and whether to ask before opening.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Activities.Modules.Marketing.Model.Enumerations;
using SelviVio.Runtime.Core.Models.Activities.Data;

namespace SelviVio.Runtime.Activities.Modules.Marketing.Model.Data
{
    [FirestoreData]
    public class UrlSettings : BaseSettings
    {
        [FirestoreProperty] public string Url { get; set; } = string.Empty;
        [FirestoreProperty] public string PopupTextId { get; set; } = string.Empty;
        [FirestoreProperty] public int Browser { get; set; } = 1;
        [FirestoreProperty] public bool ToShowPopup { get; set; } = true;
        
        /// <summary>
        /// This is a plain cast with no range check, so stored numbers outside the enum pass
        /// through as unnamed BrowserKind values.
        /// </summary>
        public BrowserKind BrowserKind => (BrowserKind)Browser;
    }
}
