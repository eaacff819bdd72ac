/*
 * Firestore-mapped settings base for broadcast activities, adding a broadcast options block,
 * created non-null, to the common communication settings.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Core.Models.Communication.Data;

namespace SelviVio.Runtime.Activities.Modules.Communication.Model.Data
{
    [FirestoreData]
    public abstract class BaseBroadcastSettings : BaseCommunicationSettings
    {
        /// <summary>
        ///     Данные о режиме трансляции.
        /// </summary>
        [FirestoreProperty]
        public BroadcastOptionsData Broadcast { get; set; } = new BroadcastOptionsData();
    }
}
