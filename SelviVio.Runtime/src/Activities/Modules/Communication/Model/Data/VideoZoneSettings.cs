using Firebase.Firestore;
using SelviVio.Runtime.Core.Models.Communication.Data;

namespace SelviVio.Runtime.Activities.Modules.Communication.Model.Data
{
    /// <summary>
    ///     Данные активности для окружения в видео-формате.
    /// </summary>
    [FirestoreData]
    public class VideoZoneSettings : BaseZoneSettings
    {
        /// <summary>
        ///     Данные об параметрах входа на окружение для голоса.
        /// </summary>
        [FirestoreProperty]
        public VoiceOptionsData Voice { get; set; } = new VoiceOptionsData();

        /// <summary>
        ///     Данные об параметрах входа на окружение для видео.
        /// </summary>
        [FirestoreProperty]
        public VideoOptionsData Video { get; set; } = new VideoOptionsData();
    }
}
