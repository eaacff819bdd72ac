using Firebase.Firestore;
using SelviVio.Runtime.Core.Models.Communication.Data;

namespace SelviVio.Runtime.Activities.Modules.Communication.Model.Data
{
    /// <summary>
    ///     Данные активности для звонков в видео-формате.
    /// </summary>
    [FirestoreData]
    public class VideoCallSettings : BaseCallSettings
    {
        /// <summary>
        ///     Данные об параметрах входа в звонок для голоса.
        /// </summary>
        [FirestoreProperty]
        public VoiceOptionsData Voice { get; set; } = new VoiceOptionsData();

        /// <summary>
        ///     Данные об параметрах входа в звонок для видео.
        /// </summary>
        [FirestoreProperty]
        public VideoOptionsData Video { get; set; } = new VideoOptionsData();
    }
}
