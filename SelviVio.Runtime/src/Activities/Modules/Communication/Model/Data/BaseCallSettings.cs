/*
 * Firestore-mapped settings base for call activities, adding a call options block, created
 * non-null, to the common communication settings.
 */
using Firebase.Firestore;
using SelviVio.Runtime.Core.Models.Communication.Data;

namespace SelviVio.Runtime.Activities.Modules.Communication.Model.Data
{
    [FirestoreData]
    public abstract class BaseCallSettings : BaseCommunicationSettings
    {
        /// <summary>
        ///     Данные о режиме звонков.
        /// </summary>
        [FirestoreProperty]
        public CallOptionsData Call { get; set; } = new CallOptionsData();
    }
}
