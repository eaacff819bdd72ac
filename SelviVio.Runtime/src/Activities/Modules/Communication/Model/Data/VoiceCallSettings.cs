using Firebase.Firestore;
using SelviVio.Runtime.Core.Models.Communication.Data;

namespace SelviVio.Runtime.Activities.Modules.Communication.Model.Data
{
    /// <summary>
    ///     Данные активности для звонков в голосовом формате.
    /// </summary>
    [FirestoreData]
    public class VoiceCallSettings : BaseCallSettings
    {
        /// <summary>
        ///     Данные об параметрах входа в звонок.
        /// </summary>
        [FirestoreProperty]
        public VoiceOptionsData Voice { get; set; } = new VoiceOptionsData();
    }
}
