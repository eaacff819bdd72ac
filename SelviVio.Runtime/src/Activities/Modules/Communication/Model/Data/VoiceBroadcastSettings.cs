using Firebase.Firestore;
using SelviVio.Runtime.Core.Models.Communication.Data;

namespace SelviVio.Runtime.Activities.Modules.Communication.Model.Data
{
    /// <summary>
    ///     Данные активности для трансляции в голосовом формате.
    /// </summary>
    [FirestoreData]
    public class VoiceBroadcastSettings : BaseBroadcastSettings
    {
        /// <summary>
        ///     Данные об параметрах входа на трансляцию.
        /// </summary>
        [FirestoreProperty]
        public VoiceOptionsData Voice { get; set; } = new VoiceOptionsData();
    }
}
