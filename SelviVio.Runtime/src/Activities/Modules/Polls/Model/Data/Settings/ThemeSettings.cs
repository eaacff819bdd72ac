/*
 * Firestore-mapped theme settings: a title, a theme list, and an offset added to the role position
 * before choosing a theme with wraparound.
 */
using Firebase.Firestore;

using SelviVio.Runtime.Core.Models.Activities.Data;

namespace SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Settings
{
    [FirestoreData]
    public class ThemeSettings : BaseSettings
    {
        [FirestoreProperty]
        public int IndexOffset { get; set; }

        [FirestoreProperty]
        public string Title { get; set; } = string.Empty;

        [FirestoreProperty]
        public string[] Themes { get; set; } = new string[0];
    }
}
