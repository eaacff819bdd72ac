/*
 * Firestore-mapped root of the broadcast, call and zone settings bases, extending BaseSettings
 * with a common options block that starts as a new instance.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Core.Models.Activities.Data;
using SelviVio.Runtime.Core.Models.Communication.Data;

namespace SelviVio.Runtime.Activities.Modules.Communication.Model.Data
{
    [FirestoreData]
    public abstract class BaseCommunicationSettings : BaseSettings
    {
        /// <summary>
        ///     Данные о режиме связи.
        /// </summary>
        [FirestoreProperty]
        public CommonOptionsData Common { get; set; } = new CommonOptionsData();
    }
}
