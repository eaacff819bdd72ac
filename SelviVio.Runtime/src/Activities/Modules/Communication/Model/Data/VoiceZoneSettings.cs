using Firebase.Firestore;
using SelviVio.Runtime.Core.Models.Communication.Data;

namespace SelviVio.Runtime.Activities.Modules.Communication.Model.Data
{
    /// <summary>
    ///     Данные активности для окружения в голосовом формате.
    /// </summary>
    [FirestoreData]
    public class VoiceZoneSettings : BaseZoneSettings
    {
        /// <summary>
        ///     Данные об параметрах входа в окружение.
        /// </summary>
        [FirestoreProperty]
        public VoiceOptionsData Voice { get; set; } = new VoiceOptionsData();
    }
}
